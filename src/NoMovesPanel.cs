/*
 * Sells extra moves for coins when a level runs out of them. ManageStart must run before
 * ShowWithIndex, because it finds the price and level texts and wires the buy and give-up buttons.
 * ShowWithIndex then fixes the price for this showing. Both buttons hide the panel and pass the
 * outcome, more moves or a lost level, to the GameHandler of whichever game ProjectSelector names.
 * A game type matching neither only hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown when the moves run out: the player buys more moves with coins, dearer each time in a
/// level, and plays on, or gives up and loses the level.
/// </summary>
public class NoMovesPanel : MenuPanel, IManageStart
{
    public static NoMovesPanel instnace;
    public int MovesToAdd = 5;
    public int Price = 50;

    int price;
    Text priceText;
    Text levelText;

    public int Priority()
    {
        return 0;
    }

    public void ManageStart()
    {
        instnace = this;
        priceText = transform.Find("Text - Price").GetComponent<Text>();
        levelText = transform.Find("Text - Level").GetComponent<Text>();
        transform.Find("Button - Buy").GetComponent<Button>().onClick.AddListener(OnClickBuy);
        transform.Find("Button - Exit").GetComponent<Button>().onClick.AddListener(OnClickGiveUp);
    }

    public void ShowWithIndex(int timesShown, int level)
    {
        // The price rises by one base step for each earlier showing. With Price 50, showings 0, 1
        // and 2 cost 50, 100 and 150.
        price = Price * (timesShown + 1);
        priceText.text = price.ToString();
        levelText.text = "Level " + level;
        Show();
    }

    /// <summary>
    /// Nothing happens without enough coins.
    /// </summary>
    void OnClickBuy()
    {
        // Coins are kept in PlayerPrefs and are written back before the moves are granted. The
        // on-screen count is refreshed only when a Common exists.
        int coins = PlayerPrefs.GetInt(Keys.Currency);
        if (IsMoving || coins < price)
        {
            return;
        }
        Audio.instance.playSound("Click");
        PlayerPrefs.SetInt(Keys.Currency, coins - price);
        if (Common.instance != null)
        {
            Common.instance.RefreshCurrency(-price, false);
        }
        Hide();
        if (ProjectSelector.instance.CurrentGameType == ProjectSelector.GameType.MatchThreeTwo)
        {
            MatchThreeTwo.GameHandler.instance.OnMoreMoves(MovesToAdd);
        }
        if (ProjectSelector.instance.CurrentGameType == ProjectSelector.GameType.BlockBlastTwo)
        {
            BlockBlastTwo.GameHandler.instance.OnMoreMoves(MovesToAdd);
        }
    }

    void OnClickGiveUp()
    {
        if (IsMoving)
        {
            return;
        }
        Audio.instance.playSound("Click");
        Hide();
        if (ProjectSelector.instance.CurrentGameType == ProjectSelector.GameType.MatchThreeTwo)
        {
            MatchThreeTwo.GameHandler.instance.OnGameLose();
        }
        if (ProjectSelector.instance.CurrentGameType == ProjectSelector.GameType.BlockBlastTwo)
        {
            BlockBlastTwo.GameHandler.instance.OnGameLose();
        }
    }
}
