using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A mute button for the music or the sounds: flips the mute kept in PlayerPrefs and shows it.
/// </summary>
public class RegisterToMute : MonoBehaviour
{
    public bool isMusic;

    void Start()
    {
        Refresh();
    }

    public void MuteOnClick()
    {
        Audio.SetMuted(isMusic, !Audio.IsMuted(isMusic));
        Refresh();
    }

    void Refresh()
    {
        Image image = GetComponent<Image>();
        if (image != null)
        {
            image.sprite = Resources.Load<Sprite>("UI/" + (isMusic ? "music" : "sound") + (Audio.IsMuted(isMusic) ? "_off" : "_on"));
        }
    }
}
