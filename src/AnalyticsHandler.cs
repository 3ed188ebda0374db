/*
 * Holds the game's one reporting and server component, reached through a static instance set in
 * Awake. It stamps the install time once, keeps a generated device id in PlayerPrefs, and logs
 * level events, with the day-one level-ten event gated so it is written at most once. Server posts
 * go through SendPostRequest, which runs a coroutine that sends a form and calls back with the
 * response text or calls the error callback. The server base address is read from the settings
 * text asset when the class is first used, and the host reads it there as well.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The game's reporting and server link: logs the level events, gates the shop, and posts to the
/// game server named in Resources/settings.
/// </summary>
public class AnalyticsHandler : MonoBehaviour
{
    public static AnalyticsHandler instance;

    /// <summary>
    /// Read once from the "settings" text asset in Resources; the league endpoint path is appended
    /// to it, so it is expected to end in a slash.
    /// </summary>
    public static string DatabaseURL = SimpleJSON.JSONNode.Parse(Resources.Load<TextAsset>("settings").text)["DatabaseURL"].Value;

    const string AndroidIdKey = "andid";
    const string Day1Level10Key = "d1l10";

    public bool IAPActive = true;

    void Awake()
    {
        instance = this;
        // The install time is written only on the first run, so later launches keep the original
        // value.
        if (!PlayerPrefs.HasKey(Keys.InstallTime)) PlayerPrefs.SetInt(Keys.InstallTime, GetTimeStamp());
    }

    public bool IsIAPActive()
    {
        return IAPActive;
    }

    public void OnLevelStarted(int level)
    {
        Debug.Log("Analytics: level started " + level);
    }

    public void TrySendDay1Level10Event()
    {
        // Logs only while the highest completed level is exactly 10, the event has not been sent
        // before, and less than 86400 seconds have passed since install; the key set next makes it
        // fire once.
        if (PlayerPrefs.GetInt(Keys.MaxLevelCompleded) != 10 || PlayerPrefs.HasKey(Day1Level10Key) || GetTimeStamp() - PlayerPrefs.GetInt(Keys.InstallTime) >= 86400) return;
        PlayerPrefs.SetInt(Day1Level10Key, 1);
        Debug.Log("Analytics: day 1 level 10");
    }

    /// <summary>
    /// This device's id, made once and kept in PlayerPrefs.
    /// </summary>
    public string GetAndroidId()
    {
        string id = PlayerPrefs.GetString(AndroidIdKey);
        // An empty string means no id is stored yet, so a new GUID without dashes is made and
        // saved.
        if (id.Length == 0)
        {
            id = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(AndroidIdKey, id);
        }
        return id;
    }

    public static int GetTimeStamp()
    {
        return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    public void SendEventStarLeagueDelta(string playerName, string leagueId, string delta, Action<string> onSuccess, Action onError)
    {
        WWWForm form = new WWWForm();
        form.AddField("aid", GetAndroidId());
        form.AddField("name", playerName);
        form.AddField("league", leagueId);
        form.AddField("delta", delta);
        // The fields carry this device's id, so every post from one install is reported under the
        // same id.
        SendPostRequest(DatabaseURL + "api/StarLeague/starleague.php", onSuccess, onError, form);
    }

    public void SendPostRequest(string url, Action<string> onSuccess, Action onError, WWWForm form)
    {
        StartCoroutine(PostC(url, onSuccess, onError, form));
    }

    IEnumerator PostC(string url, Action<string> onSuccess, Action onError, WWWForm form)
    {
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            // The coroutine resumes when the request finishes; any result other than Success, such
            // as a connection or protocol error, is logged and goes to onError.
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                if (onSuccess != null)
                {
                    onSuccess(request.downloadHandler.text);
                }
            }
            else
            {
                Debug.Log("Server request failed: " + url + " " + request.error);
                if (onError != null)
                {
                    onError();
                }
            }
        }
    }
}
