/*
 * Wires the pause menu's buttons in ManageStart and stores the panel in a static field, so the
 * game's pause button can reach it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The in-game menu: go on playing, play the level again, or go back to the map.
/// </summary>
public class PauseGamePanel : MenuPanel, IManageStart
{
    public static PauseGamePanel instance;

    public int Priority()
    {
        return 0;
    }

    public void ManageStart()
    {
        instance = this;
        transform.Find("Button - Exit").GetComponent<Button>().onClick.AddListener(OnClickClosePanel);
        // The restart callback is chosen at click time: BlockBlastTwo's OnRestart when that game
        // is current, otherwise MatchThreeTwo's.
        transform.Find("Button - Retry").GetComponent<Button>().onClick.AddListener(() => LevelsSelector.StartLevel(MatchThreeTwo.GameHandler.LevelNumber, MatchThreeTwo.GameHandler.FileLevel, this,
            ProjectSelector.instance.CurrentGameType == ProjectSelector.GameType.BlockBlastTwo ? BlockBlastTwo.GameHandler.instance.OnRestart : MatchThreeTwo.GameHandler.instance.OnRestart));
        transform.Find("Button - Map").GetComponent<Button>().onClick.AddListener(() => SceneManager.LoadScene(OverRideEvents.instance.GetMapSceneName()));
    }

    public void OnClickMenu()
    {
        // The panel opens only while CurrentlyIn is null, so a press while another panel is open
        // does nothing.
        if (CurrentlyIn == null)
        {
            Audio.instance.playSound("Click");
            Show();
        }
    }
}
