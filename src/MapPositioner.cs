using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Lays the level buttons along the map's winding path, opens them up to the next level to play,
/// and stands the avatar there, flying it on when a new level was just won.
/// </summary>
public class MapPositioner : MonoBehaviour
{
    public static MapPositioner instance;

    public float Spacing = 1.6f;
    public float Swing = 1.5f;

    List<LevelButton> buttons;

    void Awake()
    {
        instance = this;
        buttons = GetComponentsInChildren<LevelButton>(true).OrderBy(b => b.LevelNumber).ToList();
        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].transform.localPosition = GetLevelButtonPosition(i);
        }
    }

    void Start()
    {
        int maxLevel = PlayerPrefs.GetInt(Keys.MaxLevelCompleded + Common.GetCurrentGameModePrefix());
        bool newLevelWon = LevelsMapData.MaxLevelWhenLeft >= 0 && maxLevel == LevelsMapData.MaxLevelWhenLeft + 1 && GetLevelButton(maxLevel + 1) != null;
        LevelsMapData.MaxLevelWhenLeft = -1;
        foreach (LevelButton button in buttons)
        {
            button.Refresh(button.LevelNumber <= maxLevel + (newLevelWon ? 0 : 1));
        }
        if (newLevelWon)
        {
            LevelAvatar.instance.SetPosition(maxLevel);
            MapDrag.instance.CanDrag = false;
            LevelAvatar.instance.Move(null);
        }
        else
        {
            LevelAvatar.instance.SetPosition(Mathf.Min(maxLevel + 1, buttons.Count));
        }
    }

    /// <summary>
    /// Where the button of the level at index (0 is level 1) stands on the map.
    /// </summary>
    public Vector3 GetLevelButtonPosition(int index)
    {
        return new Vector3(Swing * Mathf.Sin(index * 1.2f), -3f + index * Spacing, 0);
    }

    /// <summary>
    /// The button of level n (1 is the first), or null past the last level.
    /// </summary>
    public LevelButton GetLevelButton(int n)
    {
        return n >= 1 && n <= buttons.Count ? buttons[n - 1] : null;
    }

    public float GetTopY()
    {
        return GetLevelButtonPosition(buttons.Count - 1).y;
    }
}
