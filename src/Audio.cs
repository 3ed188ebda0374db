using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds by name through one AudioSource; clips load from Resources/Sounds.
/// </summary>
public class Audio : MonoBehaviour
{
    public static Audio instance;

    AudioSource source;
    readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    void Awake()
    {
        instance = this;
        source = GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();
    }

    public void playSound(string name, float volume = 1f)
    {
        if (!clips.TryGetValue(name, out AudioClip clip))
        {
            clip = Resources.Load<AudioClip>("Sounds/" + name);
            clips[name] = clip;
        }
        source.PlayOneShot(clip, volume);
    }
}
