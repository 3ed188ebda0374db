/*
 * Hooks up the button's click in Awake, so Refresh and the star animation rely on Awake having run
 * first. Stars are read from PlayerPrefs under the star key plus the current game mode prefix plus
 * the level number, so each mode keeps its own record.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A level on the map: its number and the stars won on it; an open level starts when tapped.
/// </summary>
public class LevelButton : MonoBehaviour
{
    public int LevelNumber;
    public Text Label;
    public GameObject[] Stars;

    Button button;

    void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    public int GetStars()
    {
        return PlayerPrefs.GetInt(Keys.LevelStars + Common.GetCurrentGameModePrefix() + LevelNumber);
    }

    public void Refresh(bool open)
    {
        Label.text = LevelNumber.ToString();
        for (int i = 0; i < Stars.Length; i++)
        {
            // With 3 star objects and 2 stars saved, the first two show and the third is hidden.
            Stars[i].SetActive(i < GetStars());
        }
        SetDisableEnableButton(open);
    }

    public void SetDisableEnableButton(bool enabled)
    {
        button.interactable = enabled;
        GetComponent<Image>().sprite = SceneArt(enabled ? "level_open" : "level_locked");
    }

    static Sprite SceneArt(string name)
    {
        return Resources.Load<Sprite>("Art/" + name);
    }

    /// <summary>
    /// Grows the won stars in one after another.
    /// </summary>
    public IEnumerator AnimateStarsCountC()
    {
        // Each star scales from 0 to full over 0.2 seconds before the next one starts; stars
        // beyond the saved count are not touched.
        for (int i = 0; i < Stars.Length && i < GetStars(); i++)
        {
            Stars[i].SetActive(true);
            float start = Time.time;
            float t = 0;
            while (t < 1)
            {
                t = Mathf.Clamp01((Time.time - start) / 0.2f);
                Stars[i].transform.localScale = Vector3.one * t;
                yield return null;
            }
        }
    }

    void OnClick()
    {
        // Taps are ignored while a menu panel is open.
        if (MenuPanel.CurrentlyIn != null)
        {
            return;
        }
        Audio.instance.playSound("Click", 0.05f);
        LevelsSelector.StartLevel(LevelNumber);
    }
}
