/*
 * Plays a tutorial on a loop: all items are reset, then phases 0, 1, 2 and onward run in turn,
 * each calling Act on its items and moving a finger sprite. The next phase waits until every
 * counted move in the current one has finished. A per-phase counter passed to the items and to
 * MoveSpin tracks the pending moves. After the last phase the finger leaves and Runn starts itself
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BlockBlastTwo;
using System;
using UnityEngine.UI;

public class TutorialAnimManager : MonoBehaviour
{
	Transform finger;
	/// <summary>
	/// Grid step length, measured between tiles "0,0" and "0,1" on the first run and read by every
	/// item to time its moves.
	/// </summary>
	public static float OneDistance;
    List<TutorialAnimItem> datas = new List<TutorialAnimItem>();

    public float bendMultiplyP = 1;
    public float bendMultiplyN = 1;
    public float duration = 0.3f;
    void Start()
    {
        // Includes inactive items, since tutorial tiles may start hidden.
        this.datas.AddRange(GetComponentsInChildren<TutorialAnimItem>(true));
        finger = this.transform.parent.Find("Finger");
		finger.gameObject.SetActive (false);
    }
    public void RunAnim()
    {
        StartCoroutine(Runn(true));
    }
    IEnumerator Runn(bool first)
    {
        if (first)
        {
			finger =this.transform.parent.Find("Finger");
			finger.gameObject.SetActive (true);
			finger.SetAsLastSibling ();
			OneDistance = Vector3.Distance(this.transform.Find ("0,0").position,this.transform.Find ("0,1").position);
		}

        int phase = 0;
        // Items are removed from a copy as they act, so the full list is still there for the next
        // loop.
        List<TutorialAnimItem> datasCopy = new List<TutorialAnimItem>(this.datas);

        // Caps the phase loop; an item whose PhaseID is never matched would otherwise keep phases
        // counting up forever.
        int saftey = 10000;

        finger.position = new Vector3(-1.4f,-1.4f,0);

		for (int i = datasCopy.Count-1; i >= 0; i--)
		{
			datasCopy [i].Reset ();
		}

		bool fingerExit = false;
		bool fingerExitOnce = false;
        while (datasCopy.Count > 0)
        {
            CounterByReferance counterE = new CounterByReferance();
            saftey--;
            if (saftey == 0)
            {
                Debug.LogError("Runn 10000");
                yield break;
            }
            TutorialAnimItem fingerRef = null;
            // Walking backwards stops RemoveAt from skipping items; when several items in a phase
            // have FingerMove, the one with the lowest index becomes the finger's target.
            for (int i = datasCopy.Count - 1; i >= 0; i--)
            {
                if(datasCopy[i].PhaseID == phase)
                {
                    if(datasCopy[i].FingerMove == true)
                    {
                        fingerRef = datasCopy[i];
                    }
                    datasCopy[i].Act(finger,counterE, ref fingerExit);
                    datasCopy.RemoveAt(i);

                    if(fingerExit == true)
	                {
                        // The exit spin starts at most once per run and is not counted, so later
                        // phases go on while the finger leaves.
                        if(fingerExitOnce == false)
                        {
                            fingerExitOnce = true;
                            Vector3 f = new Vector3(1.4f, -1.4f, 0);
                            StartCoroutine(MoveSpin(f, () => {}));
                        }
	                }
                }
            }

            if(fingerRef != null)
            {
                // Counted like item moves, so the phase ends only once the finger has also
                // arrived.
                counterE.counter++;
                StartCoroutine(MoveSpin(fingerRef.transform.position, () =>
                {
                    counterE.counter--;
                }));
            }


            while (counterE.IsFinish() == false)
            {
				yield return null;
            }

            phase++;
        }



        // If no item asked for the exit, the finger is sent to the corner and the loop waits for
        // it; otherwise a one-second pause takes its place.
        if (fingerExit == false)
        {
            Vector3 fendPos = new Vector3(1.4f, -1.4f, 0);

            CounterByReferance counter = new CounterByReferance();
             counter.counter++;
            StartCoroutine(MoveSpin(fendPos, () =>
            {
                counter.counter--;
            }));

            while (counter.IsFinish() == false)
            {
                yield return null;
            }
        }
        else
        {
            yield return new WaitForSeconds(  1 );
        }

        // Restarts without the first-run setup, so OneDistance and the finger's sibling order are
        // kept.
        StartCoroutine(Runn(false));
    }

    IEnumerator MoveSpin(Vector3 targetPosition, Action onFinish)
    {
        Vector3 startScaleV = Vector3.one * 1;
        Vector3 midScaleV = Vector3.one * 1.2f;
        Vector3 endScaleV= Vector3.one * 1;

        Vector3 startPosition = finger.position;
        Vector3 endPosition = targetPosition;


        // The arc height is random for each move, between 2.5 × bendMultiplyN and 4.5 ×
        // bendMultiplyP.
        float randomBend = UnityEngine.Random.Range(2.5f * bendMultiplyN, 4.5f * bendMultiplyP);

        Vector3 bendinggg = new Vector3(0, randomBend, randomBend);


        float startTime = Time.time;
        float normalize = 0;

        while (normalize < 1)
        {
            normalize = (Time.time - startTime) / duration;
            normalize = normalize > 1 ? 1 : normalize;


            Vector3 currentPos;
            currentPos = Vector3.Lerp(startPosition, endPosition, normalize);
            // The sine of normalize times pi is zero at both ends and one at the middle, so the
            // finger starts and ends on the straight line and is lifted most at the halfway point;
            // the x bend is zero.
            currentPos.x += bendinggg.x * Mathf.Sin(Mathf.Clamp01(normalize) * Mathf.PI);
            currentPos.y += bendinggg.y * Mathf.Sin(Mathf.Clamp01(normalize) * Mathf.PI);
            currentPos.z += bendinggg.z * Mathf.Sin(Mathf.Clamp01(normalize) * Mathf.PI);
            finger.position = currentPos;


            // The scale grows to 1.2 at the midpoint and shrinks back to 1 by the end.
            if (normalize < 0.5f)
            {
                finger.localScale = Vector3.Lerp(startScaleV, midScaleV, normalize * 2);
            }
            if (normalize > 0.5f)
            {
                finger.localScale = Vector3.Lerp(midScaleV, startScaleV, (normalize - 0.5f) * 2);
            }
            yield return null;
        }


        // Called once the finger reaches its target, which lets callers decrement their counters.
        onFinish();
    }




}
