/*
 * Drives one tile of a looping tutorial animation: when its phase comes, Act applies whatever
 * effects its flags ask for, and Reset puts the tile back as it was. The first Act or Reset caches
 * the starting state, and that is the state Reset restores. A move swaps the tile with another one
 * found by its "x,y" name, animates both, and registers on a shared counter so the manager can
 * wait for it.
 */
using UnityEngine;
using System.Collections;
using BlockBlastTwo;
using UnityEngine.UI ;

public class TutorialAnimItem : MonoBehaviour
{
    /// <summary>
    /// The phase in which the manager calls Act on this item.
    /// </summary>
    public int PhaseID;
    public bool FingerMove;
    public bool FingerExit;
    public bool FingerSwipe;
    public bool MoveLeft;
    public bool MoveRight;
    public bool MoveUp;
    public bool MoveDown;
    public bool FallDown;
    public bool V;
    public bool X;
    public bool SetOn;
    public bool SetOff;
    public bool ChangeSprite;
    public bool ChangeString;
    public Sprite spr;
    public string str;
    bool activeR;
    Sprite spriteR;
    string strR;
    /// <summary>
    /// Set once the start state is captured; Cache has to run before any change so that Reset gets
    /// the original values.
    /// </summary>
    bool cache;
    void Cache()
    {
        cache = true;
        activeR = this.gameObject.activeSelf;
        if (ChangeSprite)
        {
            spriteR = GetComponent<Image>().sprite;
        }

        if (ChangeString)
        {
            strR = GetComponent<Text>().text;
        }
        // The X and V markers are children found by those names; either may be null, and Reset
        // checks for that.
        xt = transform.Find("X");
        vt = transform.Find("V");
        positionStart = this.transform.position;
        namee = this.transform.name;
    }
    Transform xt;
    Transform vt;
    Vector3 positionStart;
    string namee;
    public void Act(Transform finger,CounterByReferance counter , ref bool fingerExit)
    {
        if(cache == false)
        {
            Cache();
        }
        if (this.SetOn)
        {
            this.gameObject.SetActive(true);
        }

        if (this.SetOff)
        {
            this.gameObject.SetActive(false);
        }

        if (this.ChangeSprite)
        {
            this.GetComponent<Image>().sprite = spr ;
        }


        if (this.ChangeString)
        {
            this.GetComponent<Text>().text = str;
        }

        // The marker is moved onto the tile's parent so it stays where it appeared instead of
        // following the tile's position or active state.
        if (this.X)
        {
            xt.gameObject.SetActive(true);
            xt.SetParent(transform.parent);
        }

        if (this.V)
        {
            vt.gameObject.SetActive(true);
            vt.SetParent(transform.parent);
        }

        if (this.MoveDown || this.MoveLeft || this.MoveRight || this.MoveUp || this.FallDown)
        {
            // The coroutine runs on this object, which has to be active at this point.
            StartCoroutine(MoveObjectToTile(finger,counter));
        }

        if (this.FingerExit)
        {

            // Sets the caller's flag through the ref parameter; the manager reads it right after
            // Act returns.
            fingerExit = true;
        }

    }

    public void Reset()
    {
        if(cache == false)
        {
            Cache();
        }
        // The tile is back at its start before its markers are parented to it again.
        this.transform.position = positionStart;
        if (vt != null)
        {
            vt.gameObject.SetActive(false);
            vt.SetParent(transform);
        }

        if (xt != null)
        {
            xt.gameObject.SetActive(false);
            xt.SetParent(transform);
        }

        this.gameObject.SetActive(this.activeR);

        if (this.ChangeSprite)
        {
            this.GetComponent<Image>().sprite = this.spriteR;
        }


        if (this.ChangeString)
        {
            this.GetComponent<Text>().text = this.strR;
        }

        // The name is restored because moves swap "x,y" names between tiles.
        this.transform.name = namee;
    }
    public IEnumerator MoveObjectToTile(Transform finger,CounterByReferance counter)
    {
        // Incremented before the first yield, so the manager sees this move as pending in the same
        // frame that Act is called.
        counter.counter++;

        float startTime= Time.time;
        float normalize= 0;

        // Coordinates are single digits at characters 0 and 2 of names like "3,4"; the S copies
        // keep the start cell for the swap.
        int indexXS = int.Parse(gameObject.name.Substring(0, 1));
        int indexYS = int.Parse(gameObject.name.Substring(2, 1));
        int indexX = int.Parse(gameObject.name.Substring(0, 1));
        int indexY = int.Parse(gameObject.name.Substring(2, 1));

        if (this.MoveUp)
        {
            indexY++;
        }
        if (this.MoveDown)
        {
            indexY--;
        }
        if (this.MoveLeft)
        {
            indexX--;
        }
        if (this.MoveRight)
        {
            indexX++;
        }


        // Drops the tile while the cell below is inactive: from "2,5", with "2,4" and "2,3"
        // inactive and "2,2" active, the tile ends at "2,3".
        if (this.FallDown)
        {
            while (indexY > 0)
            {
                if (transform.parent.Find(indexX + "," + (indexY - 1)).gameObject.activeSelf)
                {
                    break;
                }
                indexY--;
            }
        }



        Transform otherObj = transform.parent.Find(indexX + "," + indexY);
        // Names are swapped before the animation, so later lookups by cell find each tile at its
        // new place.
        otherObj.name = indexXS + "," + indexYS;
        this.name = indexX + "," + indexY;

        Vector3 fromPos = this.transform.position;
        Vector3 toPos = otherObj.position;


        // Distance in grid steps; each step takes 0.2 seconds, so the two-step fall above lasts
        // 0.4 seconds.
        float multiply = Vector3.Distance(fromPos,toPos) / TutorialAnimManager.OneDistance;

        // A tile already in its target cell (multiply 0) does not move.
        while (normalize < 1 && multiply > 0)
        {
            normalize = (Time.time - startTime) / (0.2f * multiply);
            normalize = normalize > 1 ? 1 : normalize;
            transform.position = Vector3.Lerp(fromPos, toPos, normalize);
            otherObj.position = Vector3.Lerp(toPos, fromPos, normalize);
            if(FingerSwipe == true)
            {
                finger.position = transform.position;
            }
            yield return null;
        }

        counter.counter--;
    }
}
