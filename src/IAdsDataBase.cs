using UnityEngine;

/// <summary>
/// An ad network in the scene: it hands AdsManager its rewarded video and interstitial for a priority.
/// </summary>
public abstract class IAdsDataBase : MonoBehaviour
{
    public abstract AdsData GetVideoData(int priority);
    public abstract AdsData GetInterstitalData(int priority);
}
