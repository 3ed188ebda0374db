/*
 * Base for per-game config components: the last one to wake becomes the static instance, and its
 * four virtual hooks do nothing.
 */
using UnityEngine;

public class BaseGameConfig : MonoBehaviour {
    public static BaseGameConfig instance;

    void Awake()
    {
        instance = this;
    }

    public virtual void SetUpConfig()
    {

    }

    public virtual void ReplaceAssetsConfig()
    {
    }

    public virtual void SaveConfig()
    {
    }

    public virtual void LoadConfig()
    {
    }
}
