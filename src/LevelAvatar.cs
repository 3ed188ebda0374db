/*
 * Map marker that bobs on a sine wave and flies from the last completed level's button to the next
 * one. LateUpdate moves the bob parent every frame and bursts a particle once per trough. The
 * isMoving flag, set for the whole Move coroutine, suppresses that burst. SetPosition places the
 * marker at a level button. Move flies the marker along a curve, pops the target button's scale,
 * starts its star animation and enables it. It then re-enables map dragging and finally runs the
 * callback.
 */
using UnityEngine;
using System.Collections;
using System;

public class LevelAvatar : MonoBehaviour
{
	static public LevelAvatar instance;

    public bool isAnimating;
	public float distance = 0.03f;
	public float upDownSpeed = 0.03f;

	ParticleSystem nova;
	public Transform UpDownParent;

	bool tickNova = true;
    bool isMoving = false;

    int LastlevelNumber;


	void Awake()	
	{
		instance = this;	
	}

	void Start()	
	{
		nova = GetComponentInChildren<ParticleSystem>();
		// Running LateUpdate once sets the bob offset before the first frame. It may also fire
		// ShowParticle, which the Stop and Clear below cancel.
		LateUpdate();		
		nova.Stop(true);
		nova.Clear();
	}

	void LateUpdate()
	{
		// ypos stays in [-1, 1], so the parent moves at most distance units up or down. With
		// upDownSpeed 0.03 one full cycle lasts about 2π/0.03 ≈ 209 seconds.
		float ypos = Mathf.Sin(Time.time * upDownSpeed);

		// tickNova is rearmed only in the upper half of the wave, so the burst below -0.7 fires at
		// most once per cycle.
		if(ypos > 0)
			tickNova = true;
		
		if (ypos < -0.7f && tickNova)		
		{
			tickNova = false;

            if (!isMoving)
            {
                ShowParticle(1.3f);
            }
		}
        UpDownParent.transform.localPosition = new Vector3(0, distance * ypos, 0);
    }

	void ShowParticle(float size)
	{
		nova.Play(true);
		nova.transform.localScale = new Vector3(size, 0.8f * size,0);
    }

    public void SetPosition(int levelNumber)
    {
        // Callers pass a 1-based level number, and button positions are looked up by a 0-based
        // index, so level 1 maps to index 0.
        levelNumber -= 1;
        transform.localPosition = MapPositioner.instance.GetLevelButtonPosition(levelNumber);

        LastlevelNumber = levelNumber;
    }

	public void Move(Action action)
	{
        StartCoroutine(MoveC(action));
	}
    IEnumerator MoveC(Action action)
    {
        isMoving = true;
        yield return new WaitForSeconds(0.1f); 
		nova.Stop(true);
		nova.Clear();
        // Reads the mode-specific key, which is 0 when nothing has been saved yet.
        int maxLevel = PlayerPrefs.GetInt(Keys.MaxLevelCompleded + Common.GetCurrentGameModePrefix());
        
        LevelButton maxLevelBtn = MapPositioner.instance.GetLevelButton(maxLevel + 1);

        Vector3 startPos = MapPositioner.instance.GetLevelButton(maxLevel).transform.position;
        Vector3 endPos = maxLevelBtn.transform.position;
        // The path is a straight lerp plus a sideways bulge. deltaFlip is the direction rotated to
        // its perpendicular (-dy, dx), mirrored when the start is right of x = 0, and scaled to a
        // quarter of the distance. From (1,0) to (1,4) it is (1,0), so the halfway point sits at
        // (2,2).
        float distance = Vector3.Distance(endPos, startPos);
        Vector3 delta = (endPos - startPos).normalized;
        Vector2 midDirectionMultiply = new Vector2(-1f, 1f);
        Vector3 mid = startPos + delta * distance * 0.5f;
        Vector3 deltaFlip = new Vector2(delta.y * midDirectionMultiply.x, delta.x * midDirectionMultiply.y);
        deltaFlip *= (startPos.x > 0 ? -1 : 1);
        deltaFlip *= distance * 0.25f;

        float startTime = Time.time;
        float normalize = 0;
        while (normalize < 1f)
        {
            // The flight lasts one second. normalize is clamped to 1, and sin(π) is zero, so the
            // last frame lands on endPos.
            normalize = Mathf.Min(1f, (Time.time - startTime) / (1f));
            Vector3 pos = Vector3.Lerp(startPos, endPos, normalize);

            pos.x += deltaFlip.x * Mathf.Sin(Mathf.Clamp01(normalize) * Mathf.PI);
            pos.y += deltaFlip.y * Mathf.Sin(Mathf.Clamp01(normalize) * Mathf.PI);

            transform.position = pos;

            yield return null;
        }        
        ShowParticle(2.5f);
        startTime = Time.time;
        normalize = 0;
        Audio.instance.playSound("BlockBlast2-EndGameProjectile", 0.05f);
        // The target button scales from 1 to 1.4 over 0.2 s, then to 1.2 and to 1.3 over 0.1 s
        // each, ending at 1.3.
        while (normalize < 1f)
        {
            normalize = Mathf.Min(1f, (Time.time - startTime) / (0.2f));
            maxLevelBtn.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.4f, normalize);

            yield return null;
        }

        // The star animation runs on the button itself, so it continues on that object rather than
        // on the avatar.
        maxLevelBtn.StartCoroutine(maxLevelBtn.AnimateStarsCountC());
        maxLevelBtn.SetDisableEnableButton(true);
        startTime = Time.time;
        normalize = 0;
        while (normalize < 1f)
        {
            normalize = Mathf.Min(1f, (Time.time - startTime) / (0.1f));
            maxLevelBtn.transform.localScale = Vector3.Lerp(Vector3.one * 1.4f, Vector3.one * 1.2f, normalize);

            yield return null;
        }
        startTime = Time.time;
        normalize = 0;
        while (normalize < 1f)
        {
            normalize = Mathf.Min(1f, (Time.time - startTime) / (0.1f));
            maxLevelBtn.transform.localScale = Vector3.Lerp(Vector3.one * 1.2f, Vector3.one * 1.3f, normalize);

            yield return null;
        }
 
        yield return new WaitForSeconds(0.3f);

        // isMoving is cleared before dragging is re-enabled and the callback runs, so trough
        // particles resume first.
        isMoving = false;

        MapDrag.instance.CanDrag = true;
            
        if(action != null)
            action();
    }
}
