using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The result of a level: on a win the stars, the score, fireworks and a loot box of coins when
/// earned; on a loss the score and moves. From here the player goes back to the map or plays the
/// level again.
/// </summary>
public class GameOverPanel : MenuPanel, IManageStart
{
    public const int LootBoxCoins = 25;
    public static GameOverPanel instnace;

    Text title;
    Text score;
    Text moves;
    GameObject reward;
    GameObject fireworks;
    readonly GameObject[] stars = new GameObject[3];

    public int Priority()
    {
        return 0;
    }

    public void ManageStart()
    {
        instnace = this;
        title = transform.Find("Text - Title").GetComponent<Text>();
        score = transform.Find("Text - Score").GetComponent<Text>();
        moves = transform.Find("Text - Moves").GetComponent<Text>();
        reward = transform.Find("Reward").gameObject;
        fireworks = transform.Find("Fireworks").gameObject;
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i] = transform.Find("Star" + (i + 1)).gameObject;
        }
        transform.Find("Button - Map").GetComponent<Button>().onClick.AddListener(OnClickMap);
        transform.Find("Button - Retry").GetComponent<Button>().onClick.AddListener(OnClickRetry);
    }

    /// <summary>
    /// A win of the match-three game.
    /// </summary>
    public void SetUp(MatchThreeTwo.GameOverData data)
    {
        SetUp(data.win, data.reward, data.score, data.movesUsed, data.trysToWin);
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(i < MatchThreeTwo.GameHandler.instance.GetStarsCount());
        }
    }

    public void SetUp(bool win, bool reward, int score, int moves, int trys = 0)
    {
        title.text = win ? "Level complete!" : "Level failed";
        this.score.text = score.ToString();
        this.moves.text = moves.ToString();
        foreach (GameObject star in stars)
        {
            star.SetActive(false);
        }
        this.reward.SetActive(reward);
        if (reward)
        {
            PlayerPrefs.SetInt(Keys.Currency, PlayerPrefs.GetInt(Keys.Currency) + LootBoxCoins);
        }
        fireworks.SetActive(win);
        Show();
    }

    void OnClickMap()
    {
        Audio.instance.playSound("Click");
        SceneManager.LoadScene(OverRideEvents.instance.GetMapSceneName());
    }

    /// <summary>
    /// Plays the same level again.
    /// </summary>
    void OnClickRetry()
    {
        Audio.instance.playSound("Click");
        LevelsSelector.StartLevel(MatchThreeTwo.GameHandler.LevelNumber, MatchThreeTwo.GameHandler.FileLevel, this);
    }

    public void SetUp(BlockBlastTwo.GameOverData data)
    {
        SetUp(data.win, data.reward, data.score, data.movesUsed, data.trysToWin);
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(i < BlockBlastTwo.GameHandler.instance.GetStarsCount());
        }
    }
}
