/*
 * Each frame, turns back on any listed component found disabled, starting in Start. Null entries
 * are skipped.
 */
using UnityEngine;

public class KeepEnabled : MonoBehaviour 
{
	public MonoBehaviour[] keepAlive;

	void Start () 
	{
		Update();
	}

	void Update () 
	{
		for(int i = 0; i < keepAlive.Length; i ++)
		{
			if(keepAlive[i] != null && !keepAlive[i].enabled)
			{
				keepAlive[i].enabled = true;
			}
		}
	}
}
