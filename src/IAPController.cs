/*
 * Scene-wide entry point that forwards a purchase id and its completion callback to
 * IAPMobile.instance.
 */
using UnityEngine;
using System;

public class IAPController : MonoBehaviour
{
    static public IAPController instance;

	void Awake()
	{
        instance = this;
	}

	public void BuyIAP(string id, Action action)
	{
        IAPMobile.instance.Buy(id, action);	
	}
}
