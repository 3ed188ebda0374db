using System;
using UnityEngine;

/// <summary>
/// In-app purchases: asks the app store and hands a paid purchase to the buyer and to the listeners.
/// </summary>
public class IAPMobile : MonoBehaviour
{
    public static IAPMobile instance;

    public event Action<string> IAP_BOUGHT_ID_EVENT;

    void Awake()
    {
        instance = this;
    }

    public void Buy(string productId, Action onBought)
    {
        Billing.AppStore.Purchase(productId, (id, paid) =>
        {
            if (!paid)
            {
                return;
            }
            if (onBought != null)
            {
                onBought();
            }
            if (IAP_BOUGHT_ID_EVENT != null)
            {
                IAP_BOUGHT_ID_EVENT(id);
            }
        });
    }
}
