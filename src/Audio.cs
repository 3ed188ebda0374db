/*
 * Awake adds one AudioSource for one-shot sounds and a looping one for music, and Start applies
 * the saved music mute before playing. playSound rereads the sound mute on each call and caches
 * each clip by name after its first load.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds by name and its music, each through its own AudioSource, unless muted;
/// clips load from Resources/Sounds and the mutes are kept in PlayerPrefs.
/// </summary>
public class Audio : MonoBehaviour
{
    public static Audio instance;

    const string MuteMusicKey = "mutemusic";
    const string MuteSoundKey = "mutesound";

    AudioSource source;
    AudioSource music;
    readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    void Awake()
    {
        instance = this;
        source = gameObject.AddComponent<AudioSource>();
        music = gameObject.AddComponent<AudioSource>();
        music.clip = Resources.Load<AudioClip>("Sounds/Music");
        music.loop = true;
    }

    void Start()
    {
        // Muting instead of stopping keeps the music running silently, so SetMuted can unmute it
        // later without calling Play again.
        music.mute = IsMuted(true);
        music.Play();
    }

    public static bool IsMuted(bool isMusic)
    {
        return PlayerPrefs.GetInt(isMusic ? MuteMusicKey : MuteSoundKey) == 1;
    }

    public static void SetMuted(bool isMusic, bool muted)
    {
        PlayerPrefs.SetInt(isMusic ? MuteMusicKey : MuteSoundKey, muted ? 1 : 0);
        // Only music needs a live change here, because playSound reads the sound flag on every
        // call.
        if (instance != null && isMusic)
        {
            instance.music.mute = muted;
        }
    }

    public void playSound(string name, float volume = 1f)
    {
        if (IsMuted(false))
        {
            return;
        }
        if (!clips.TryGetValue(name, out AudioClip clip))
        {
            clip = Resources.Load<AudioClip>("Sounds/" + name);
            clips[name] = clip;
        }
        source.PlayOneShot(clip, volume);
    }
}
