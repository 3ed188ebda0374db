using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One level slot of an event: shows the level and the stars won in that slot, and starts the
/// level when tapped.
/// </summary>
public class EventLevelButton : MonoBehaviour
{
    public Image Background;
    public Text LevelText;
    public Text StarsText;
    public Button Button;

    public void SetLevel(int slot, int levelId, Sprite background, string title, Func<int, int> getStars, Action onClick)
    {
        Background.sprite = background ?? ReferanceHandler.instance.EventLevelButtonActive;
        LevelText.text = title ?? levelId.ToString();
        StarsText.text = getStars(slot).ToString();
        Button.onClick.RemoveAllListeners();
        Button.onClick.AddListener(() =>
        {
            if (onClick != null)
            {
                onClick();
            }
            else
            {
                LevelsSelector.StartLevel(slot, levelId);
            }
        });
    }
}
