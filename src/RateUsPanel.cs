using UnityEngine;

/// <summary>
/// Sends the player to the game's store page to rate it.
/// </summary>
public class RateUsPanel : MonoBehaviour
{
    public static RateUsPanel instance;

    void Awake()
    {
        instance = this;
    }

    public void RateUsOnClick()
    {
        PlayerPrefs.SetInt(Keys.UserRated, 1);
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + ProjectSelector.instance.PackageIdAndroid);
    }
}
