/*
 * Base class for panels that slide across the screen in two legs, tracking the one panel in view
 * through CurrentlyIn. Show activates the object, sends the current panel out, then slides this
 * one in; Hide slides it out, and MoveInOut picks the direction from IsIn. Once out, a panel may
 * bring back ShowAfterClose before deactivating itself.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MenuPanel : MonoBehaviour {

	[HideInInspector]public bool		IsIn = false;
	[HideInInspector]public bool		IsMoving = false;
	[HideInInspector]public MenuPanel	ShowAfterClose;
	[HideInInspector]public MenuPanel   PanelShowMeAfterClose;

    public static MenuPanel CurrentlyIn;



    public virtual void OnCreate(){}


    public virtual void Show()
	{

        // Calls made while a slide is running are dropped rather than queued, so a quick second
        // Show or Hide has no effect; so is a Show of the panel already in view.
        if (IsMoving || (IsIn && CurrentlyIn == this)) {
            return;
        }
        // Activated first, since a coroutine cannot start on an inactive object.
        gameObject.SetActive(true);
        if (CurrentlyIn != null) {
            // Must come before StartCoroutine below: each MoveInOut sets CurrentlyIn as it starts,
            // so this panel's coroutine, started second, leaves CurrentlyIn pointing here.
            CurrentlyIn.Hide();
        }
        StartCoroutine (MoveInOut ());
    }
	public virtual void Hide()
	{
        if (IsMoving) {
            return;
        }
        StartCoroutine (MoveInOut ());
	}

	public virtual void OnFinishEnter(){}

    IEnumerator MoveInOut()
    {

        Audio.instance.playSound("SwishIn");

        CurrentlyIn = this;

        float outSidex = 5;
        float midX = 0.1f;

        float speedFast = 0.1f;
        float speedSlow = 0.3f;

        float y = transform.position.y;

        // Entering goes from x -5 past to 0.1, then back to 0, at 0.3 s per leg; leaving goes from
        // 0 back to -0.1, then off to 5, at 0.1 s per leg.
        Vector3 startPosition = IsIn ? new Vector3(0, y, 0) : new Vector3(-outSidex, y, 0);
        Vector3 midPosition = IsIn ? new Vector3(-midX, y, 0) :  new Vector3(midX, y, 0);
        Vector3 endPosition = IsIn ? new Vector3(outSidex, y, 0) : new Vector3(0, y, 0);

        float speedA = IsIn ? speedFast : speedSlow;
        float startTime = Time.time;
        float normalize = 0;

  
        // Flipped before moving, so IsIn names the target state during the slide.
        IsIn = !IsIn;
        IsMoving = true;

        while (normalize<1)
        {
            normalize = (Time.time - startTime) / speedA;
            normalize = normalize > 1 ? 1 : normalize;
            transform.position = Vector3.Lerp(startPosition, midPosition, normalize);
            yield return null;
        }

        startTime = Time.time;
        normalize = 0;
        while (normalize < 1)
        {
            normalize = (Time.time - startTime) / speedA;
            normalize = normalize > 1 ? 1 : normalize;
            transform.position = Vector3.Lerp(midPosition, endPosition, normalize);
            yield return null;
        }
        IsMoving = false;
        if (IsIn)
        {
            OnFinishEnter();
        }
        else
        {
            // Another panel's Show may have taken CurrentlyIn meanwhile, so it is cleared only if
            // it still holds this one.
            if (CurrentlyIn == this)
            {
                CurrentlyIn = null;
            }
            if (ShowAfterClose!=null)
            {
                // While PanelShowMeAfterClose is set, the return is held back and ShowAfterClose
                // kept for a later close.
                if (PanelShowMeAfterClose == null)
                {
                    ShowAfterClose.Show();
                    ShowAfterClose = null;
                }
                PanelShowMeAfterClose = null;
            }
            
            gameObject.SetActive(false);
        }
    }

    public virtual void OnClickClosePanel()
    {
        Audio.instance.playSound("Click");
        Hide();
    }

}
