using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One level slot of an event: shows the level and the stars won on it, and starts it when tapped.
/// </summary>
public class EventLevelButton : MonoBehaviour
{
    public Image Background;
    public Text LevelText;
    public Text StarsText;
    public Button Button;

    public int Slot { get; private set; }
    public int LevelId { get; private set; }

    public void SetLevel(int slot, int levelId, Sprite background, string title, Func<int, int> getStars, Action onClick)
    {
        Slot = slot;
        LevelId = levelId;
        Background.sprite = background ?? ReferanceHandler.instance.EventLevelButtonActive;
        LevelText.text = title ?? levelId.ToString();
        StarsText.text = getStars(levelId).ToString();
        Button.onClick.RemoveAllListeners();
        if (onClick != null)
        {
            Button.onClick.AddListener(() => onClick());
        }
    }
}
