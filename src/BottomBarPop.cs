/*
 * Slides a bottom bar in just above the ad banner's top edge, plays a crown progress fill on it,
 * holds it, then slides it back out and deactivates it. ManageStart stores the static instance and
 * gathers child objects by name once, and Start then assigns the in-game boost sprites to the
 * gathered images. Show is the entry point: it activates the object and runs two coroutines side
 * by side, CrownUpgrade for the fill and crown scaling and ShowC for the slide, which hands off to
 * HideC. Their waits are timed so the fill begins as the slide-in finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI ;

public class BottomBarPop : MonoBehaviour, IManageStart
{

    List<Image> ingame1 = new List<Image>();
    List<Image> ingame2 = new List<Image>();
    List<Image> ingame3 = new List<Image>();
    public static bool AddedCrownProgress;
    GameObject crownParent;
    GameObject crownA;
    GameObject crownB;
    GameObject crownC;
    GameObject crownBoostA;
    GameObject crownBoostB;
    GameObject crownBoostC;
    Image crownBar;
    List<GameObject> cronwList = new List<GameObject>();
    List<GameObject> crownBoosts = new List<GameObject>();
    RectTransform selfRect;
    /// <summary>
    /// Assigned in ManageStart rather than Awake, so it stays null until ManageStart has run.
    /// </summary>
    public static BottomBarPop instance = null;
    public void ManageStart()
    {
        instance = this;

        SetReferance();
    }

    /// <summary>
    /// Guards SetReferance so that a second ManageStart call does not append the same images,
    /// crowns and boosts to the lists again.
    /// </summary>
    bool referance;
    void SetReferance()
    {
        if (referance)
        {
            return;
        }
        referance = true;
        // Passing true includes inactive children, so objects hidden at startup are still found by
        // name; a name that is absent leaves its field null, and that null is still added to the
        // lists below.
        Transform[] all = this.GetComponentsInChildren<Transform>(true);
        foreach (Transform item in all)
        {
            if (item.name.Equals("ingame1"))
            {
                ingame1.Add(item.GetComponent<Image>());
            }

            if (item.name.Equals("ingame2"))
            {
                ingame2.Add(item.GetComponent<Image>());
            }

            if (item.name.Equals("ingame3"))
            {
                ingame3.Add(item.GetComponent<Image>());
            }

            if (item.name.Equals("CrownParent"))
            {
                crownParent = item.gameObject;
            }

            if (item.name.Equals("CrownIconA"))
            {
                crownA = item.gameObject;
            }

            if (item.name.Equals("CrownIconB"))
            {
                crownB = item.gameObject;
            }

            if (item.name.Equals("CrownIconC"))
            {
                crownC = item.gameObject;
            }



            if (item.name.Equals("CrownBoostA"))
            {
                crownBoostA = item.gameObject;
            }

            if (item.name.Equals("CrownBoostB"))
            {
                crownBoostB = item.gameObject;
            }

            if (item.name.Equals("CrownBoostC"))
            {
                crownBoostC = item.gameObject;
            }


            if (item.name.Equals("CrownBar_fill"))
            {
                crownBar = item.gameObject.GetComponent<Image>();

            }

        }

        // The A, B, C order is what CrownUpgrade relies on when it indexes by crown number minus
        // one.
        cronwList.Add(crownA);
        cronwList.Add(crownB);
        cronwList.Add(crownC);

        crownBoosts.Add(crownBoostA);
        crownBoosts.Add(crownBoostB);
        crownBoosts.Add(crownBoostC);
    }
    public int Priority()
    {
        return 1;
    }
    /// <summary>
    /// Requires SpritesRef.instance to exist already and to hold at least three in-game boost
    /// sprites at indexes 0 to 2.
    /// </summary>
    void Start()
    {
        foreach (Image item in ingame1)
        {
            item.sprite = SpritesRef.instance.InGameBoostSprits[0];
        }
        foreach (Image item in ingame2)
        {
            item.sprite = SpritesRef.instance.InGameBoostSprits[1];
        }
        foreach (Image item in ingame3)
        {
            item.sprite = SpritesRef.instance.InGameBoostSprits[2];
        }
    }

    public void Show()
    {
        // An active bar means a show is already running, so a second call does not restart the
        // coroutines.
        if (this.gameObject.activeSelf == true)
        {
            return;
        }

        // Progress is capped at 3, the number of crowns; zero progress shows nothing at all.
        int newCrown = Mathf.Min(3, EventStartLevelWithBoost.GetProgress());


        if (newCrown == 0)
        {
            return;
        }

        AddedCrownProgress = false;
        // Activation must come before StartCoroutine, because Unity cannot start coroutines on an
        // inactive object.
        this.gameObject.SetActive(true);
        StartCoroutine(CrownUpgrade());
        StartCoroutine(ShowC());
    }
    IEnumerator CrownUpgrade()
    {
        // Read again here instead of passed in from Show; it is 1 to 3, since Show already
        // returned on 0.
        int crownIndex = Mathf.Min(3, EventStartLevelWithBoost.GetProgress());
        foreach (GameObject item in cronwList)
        {
            item.transform.localScale = Vector3.one * 0.7f;
        }

        foreach (GameObject item in crownBoosts)
        {
            item.SetActive(false);
        }

        // The marker of the previous crown is shown during the fill: with crownIndex 3, index 1
        // (CrownBoostB) is on, and after the fill it is swapped for index 2 (CrownBoostC).
        if (crownIndex > 1)
        {
            crownBoosts[crownIndex - 2].SetActive(true);
        }


        // Each crown owns one segment of the bar: crown 1 fills 0 to 0.15, crown 2 fills 0.15 to
        // 0.5, and crown 3 fills 0.5 to 1.
        float fillStart = 0;
        float fillEnd = 0.15f;

        if (crownIndex == 2)
        {
            fillStart = 0.15f;
            fillEnd = 0.50f;
        }
        if (crownIndex == 3)
        {
            fillStart = 0.50f;
            fillEnd = 1f;
        }


        crownBar.fillAmount = fillStart;
        // Together the two waits last 0.9 seconds, matching ShowC's 0.7 second wait plus its 0.2
        // second slide, so filling starts once the bar is in place.
        yield return new WaitForSeconds(0.7f);
        yield return new WaitForSeconds(0.2f);

        float startTime = Time.time;
        float normalize = 0;
        float duration = 1f;


        // For one second the fill and the current crown's scale (0.7 up to 1) follow the same
        // normalized time; at 0.5 seconds with crownIndex 2 the fill is 0.15 + 0.35 × 0.5 = 0.325.
        while (normalize < 1)
        {
            normalize = Mathf.Min((Time.time - startTime) / duration, 1);
            crownBar.fillAmount = fillStart + (fillEnd - fillStart) * normalize;

            cronwList[crownIndex - 1].transform.localScale = Vector3.Lerp(Vector3.one * 0.7f, Vector3.one, normalize);
            yield return null;
        }



        if (crownIndex > 1)
        {
            crownBoosts[crownIndex - 2].SetActive(false);
        }

        crownBoosts[crownIndex - 1].SetActive(true);
    }

    IEnumerator ShowC()
    {


        // Both targets are worked out at show time from the banner top and the bar's own world
        // height.
        Vector3 outp = new Vector3(0, GeOutYPosition(), 0);
        Vector3 inp = new Vector3(0, GetINPosition(), 0);

        this.transform.position = outp;
        yield return new WaitForSeconds(0.7f);

        float startTime = Time.time;
        float normalize = 0;
        float duration = 0.2f;

        while (normalize < 1)
        {
            normalize = Mathf.Min((Time.time - startTime) / duration, 1);
            this.transform.position = Vector3.Lerp(outp, inp, normalize);
            yield return null;
        }

        // The bar holds its place for 3.5 seconds before hiding, so a show lasts about 4.6 seconds
        // from Show to deactivation.
        yield return new WaitForSeconds(3.5f);
        StartCoroutine(HideC());
    }
    IEnumerator HideC()
    {
        Vector3 outp = new Vector3(0, GeOutYPosition(), 0);
        Vector3 inp = new Vector3(0, GetINPosition(), 0);
        this.transform.position = outp;

        float startTime = Time.time;
        float normalize = 0;
        float duration = 0.2f;

        while (normalize < 1)
        {
            normalize = Mathf.Min((Time.time - startTime) / duration, 1);
            this.transform.position = Vector3.Lerp(inp, outp, normalize);

            yield return null;
        }

        // Deactivating lets the next Show get past its activeSelf check.
        this.gameObject.SetActive(false);

    }

    /// <summary>
    /// Height is the top-right corner (index 2) minus the bottom-left corner (index 0); the out
    /// position is half a bar height below the banner top.
    /// </summary>
    float GeOutYPosition()
    {
        selfRect = selfRect ?? GetComponent<RectTransform>();
        Vector3[] v = new Vector3[4];
        selfRect.GetWorldCorners(v);

        float internalTopCameraY = AdmobAdsImp.BannerWorldTopY(false);

        float internalHeight = v[2].y - v[0].y;

        return internalTopCameraY - internalHeight / 2;
    }

    /// <summary>
    /// The in position is half a bar height above the banner top, so with a centred pivot the bar's
    /// bottom edge rests on the banner.
    /// </summary>
    float GetINPosition()
    {
        selfRect = selfRect ?? GetComponent<RectTransform>();
        Vector3[] v = new Vector3[4];
        selfRect.GetWorldCorners(v);

        float internalTopCameraY = AdmobAdsImp.BannerWorldTopY(false);

        float internalHeight = v[2].y - v[0].y;

        return internalTopCameraY + internalHeight / 2;
    }
}
