/*
 * Drives the league button on the map. On start it asks EventStarLeague for fresh standings and
 * animates any stars recorded in STAR_DELTA. Each frame it spins a sync icon while
 * EventStarLeague.CurrentDataIndex is zero and otherwise shows the rank and time left. The trophy
 * icon follows the stored league level and is refreshed once per second. A click refreshes again
 * and opens the league panel when no menu panel is open and the panel allows it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EventStarLeagueMapButton : MonoBehaviour, IManageStart
{
    public static EventStarLeagueMapButton instance;
    [SerializeField]
    private Image IconImage;
    [SerializeField]
    private Text TimeLeftText, RankText;
    [SerializeField]
    private Transform Sync;
    [SerializeField]
    private GameObject[] StarsCollected;
    [SerializeField]
    private GameObject effect;

    /// <summary>
    /// Stars to animate at the next ManageStart; reset to zero once the animation starts.
    /// </summary>
    public static int STAR_DELTA = 0;

    private float lastUpdate = 0;

    public int test;
    public int Priority()
    {
        return 1;
    }

    public void ManageStart()
    {
        instance = this;
        EventStarLeague.TryRefresh();
        UpdateButtonGraphic();

        if (STAR_DELTA != 0)
        {
            StartCoroutine(AnimateStarDeltaC(STAR_DELTA));
            STAR_DELTA = 0;
        }
    }
    /// <summary>
    /// Pops in the first delta star objects one by one over 0.2 s each and waits. It then moves
    /// every star object, shown or not, to the local origin over 0.1 s, hides it and restores its
    /// position.
    /// </summary>
    IEnumerator AnimateStarDeltaC(int delta)
    {
        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < StarsCollected.Length; i++)
        {
            if (i < delta)
            {
                StarsCollected[i].SetActive(i < delta);

                float startTime = Time.time;
                float normalize = 0;
                while (normalize < 1)
                {
                    // normalize passes 1 on the last frame, and Lerp clamps it, so the final scale
                    // is exactly one.
                    normalize = (Time.time - startTime) / 0.2f;
                    StarsCollected[i].transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, normalize);
                    yield return null;
                }
            }
        }

        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < StarsCollected.Length; i++)
        {
            float startTime = Time.time;
            float normalize = 0;
            Vector3 startPos = StarsCollected[i].transform.localPosition;
            while (normalize < 1)
            {
                normalize = (Time.time - startTime) / 0.1f;
                StarsCollected[i].transform.localPosition = Vector3.Lerp(startPos, Vector3.zero, normalize);
                yield return null;
            }

            StarsCollected[i].SetActive(false);

            // The position is restored after hiding so the next run starts from the same layout.
            StarsCollected[i].transform.localPosition = startPos;
        }
    }

    private void Update()
    {
       // A positive test value plays the animation once with that count and is then reset.
       if(test > 0)
        {
            StartCoroutine(AnimateStarDeltaC(test));
            test = 0;
        }

        if (EventStarLeague.CurrentDataIndex == 0)
        {
            Sync.gameObject.SetActive(EventStarLeague.CurrentDataIndex == 0);
            // Spins at 120 degrees per second about the z axis until data arrives.
            Sync.transform.localEulerAngles = Sync.transform.localEulerAngles + Vector3.forward * 120 * Time.deltaTime;
        }
        else
        {
            Sync.gameObject.SetActive(EventStarLeague.CurrentDataIndex == 0);
            RankText.text = "Rank " + EventStarLeague.LastRecivedRank;
            TimeLeftText.text = EventStarLeague.GetTimeLeft();
        }

        if( Time.time - lastUpdate > 1)
        {
            lastUpdate = Time.time;
            UpdateButtonGraphic();
        }
    }

    private void UpdateButtonGraphic()
    {
        // Leagues 1..4 map to sprite indices 0..3, and GetCurrentLeagueIndex clamps, so the index
        // stays in that range.
        IconImage.sprite = SpritesRef.instance.LeagueTrophySprites[EventStarLeague.GetCurrentLeagueIndex() - 1];
    }

    public void OnClick()
    {
        EventStarLeague.TryRefresh();
        // The refresh runs before the checks, so a click still polls even when the panel cannot
        // open.
        if (MenuPanel.CurrentlyIn != null || !EventStarLeaguePanel.instance.CanShowPanel())
        {
            return;
        }
        Audio.instance.playSound("Click", 0.05f);
        EventStarLeaguePanel.instance.Show();
    }
}
