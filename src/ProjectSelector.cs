using UnityEngine;

/// <summary>
/// The per-build settings: which game this build runs, its ids and its ad unit ids.
/// </summary>
public class ProjectSelector : MonoBehaviour
{
    public enum GameType
    {
        MatchThreeTwo,
        BlockBlastTwo,
        BubbleShooter
    }

    public static ProjectSelector instance;

    public GameType CurrentGameType;
    public int ProjectId;
    public string PackageIdAndroid = "";
    public string AdmobAppID = "";
    public string AdmobBanner = "";
    public string AdmobInterstital = "";
    public string AdmobReward = "";
    public bool ForceDisableApplovin;

    void Awake()
    {
        instance = this;
    }
}
