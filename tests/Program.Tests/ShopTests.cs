/*
 * These tests drive the coin shop and the purchase flows from the map. They cover which item and
 * bundle rows are visible, that an unpaid purchase changes nothing, the starter bundle's rewards,
 * and buying a heart refill with coins or through a paid pack. Billing.AppStore.AnswerPaidForTest
 * decides whether a purchase comes back paid, and the coins are read from PlayerPrefs "cur".
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>
    /// Looks through inactive children as well, so hidden rows can be checked.
    /// </summary>
    static GameObject Row(string name) => IAPPanel.instance.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
    /// <summary>
    /// Only active rows named Item… or Bundle… are returned, in hierarchy order.
    /// </summary>
    static string[] ActiveRows() => IAPPanel.instance.GetComponentsInChildren<Transform>(false)
        .Where(t => t.name.StartsWith("Item") || t.name.StartsWith("Bundle")).Select(t => t.name).ToArray();

    static void OpenShop()
    {
        Engine.Click("Button - Coins");
        Engine.RunSeconds(1);
    }

    [Fact]
    public void ShopOpensWithTheShortListAndShowMoreExpandsIt()
    {
        PlayerPrefs.SetInt("cur", 77);
        LoadMap();
        OpenShop();

        Assert.Equal("77", Row("Text-currentCoins").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(new[] { "Bundle1", "Bundle2", "Item1", "Item2" }, ActiveRows());
        Assert.False(Row("Subscription").activeSelf);

        // Show More reveals all 12 rows and then hides its own button.
        Engine.Click("Button - showMore");
        Assert.Equal(12, ActiveRows().Length);
        Assert.False(Row("showMore").activeSelf);
    }

    [Fact]
    public void AnUnpaidPurchaseChangesNothing()
    {
        LoadMap();
        OpenShop();

        // No paid answer was set, so neither purchase gives coins, boosters or no-ads, and the
        // shop stays open.
        Engine.Click("Item2/Button - ItemBack");
        Engine.Click("Bundle2/Button - ItemBack");
        Engine.RunSeconds(2);

        Assert.Equal(0, PlayerPrefs.GetInt("cur"));
        Assert.Equal(0, PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostKey(1)));
        Assert.False(AdsManager.BoughtNoAds());
        Assert.Same(IAPPanel.instance, MenuPanel.CurrentlyIn);
    }

    [Fact]
    public void StarterBundleAddsCoinsAndBoostersAndRetiresTheOffer()
    {
        LoadMap();
        Billing.AppStore.AnswerPaidForTest(true);
        Engine.Click("Button - SpecialOffer");
        Engine.RunSeconds(1);
        Assert.Same(SpecialOfferPanel.instance, MenuPanel.CurrentlyIn);

        Engine.Click("SpecialOfferPanel/Button - Buy");
        Engine.RunSeconds(1);

        // The starter bundle gives 50 coins and one of each booster 1 to 3 under both keys. It
        // also marks "bbndl1", removes its offer button and turns off ads.
        Assert.Equal(50, PlayerPrefs.GetInt("cur"));
        Assert.Equal("50", Engine.FindActive("Text - Coins").GetComponent<UnityEngine.UI.Text>().text);
        for (int n = 1; n <= 3; n++)
        {
            Assert.Equal(1, PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostKey(n)));
            Assert.Equal(1, PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostPKey(n)));
        }
        Assert.Equal(1, PlayerPrefs.GetInt("bbndl1"));
        Assert.Null(Engine.FindActive("Button - SpecialOffer"));
        Assert.False(SpecialOfferPanel.instance.gameObject.activeSelf);
        Assert.True(AdsManager.BoughtNoAds());

        // After the starter bundle the short list trades Bundle1 and Item1 for Bundle3 and Item3.
        OpenShop();
        Assert.Equal(new[] { "Bundle2", "Bundle3", "Item2", "Item3" }, ActiveRows());
    }

    [Fact]
    public void WithNoHeartsLeftCoinsBuyARefill()
    {
        for (int i = 0; i < LivesManager.MaxLives; i++) LivesManager.TakeLive();
        PlayerPrefs.SetInt("cur", 100);
        LoadMap();
        int played = 0;
        // The callback counts how often the play action runs after a refill.
        LoseHeartPanel.instance.ShowWitchAction(() => played++, "Play", null, true);
        Engine.RunSeconds(1);

        Engine.Click("Button - Act");
        Engine.RunSeconds(1);
        Assert.Same(FillHeartsPanel.instance, MenuPanel.CurrentlyIn);
        Assert.Equal("Only 40", FillHeartsPanel.instance.PriceText.text);

        Engine.Click("FillHeartsPanel/Button - Buy");
        Engine.RunSeconds(1);

        // 100 coins less the price of 40 leaves 60. The hearts are full, and the play action runs
        // once.
        Assert.Equal(60, PlayerPrefs.GetInt("cur"));
        Assert.Equal(LivesManager.MaxLives, LivesManager.GetLivesLeft());
        Assert.Equal(1, played);
        Assert.Equal("60", Engine.FindActive("Text - Coins").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void TooFewCoinsOpenTheShopAndAPaidPackComesBackToTheRefill()
    {
        for (int i = 0; i < LivesManager.MaxLives; i++) LivesManager.TakeLive();
        LoadMap();
        LoseHeartPanel.instance.ShowWitchAction(() => { }, "Play", null, true);
        Engine.RunSeconds(1);
        Engine.Click("Button - Act");
        Engine.RunSeconds(1);

        // With no coins, Buy opens the shop instead and no heart is given.
        Engine.Click("FillHeartsPanel/Button - Buy");
        Engine.RunSeconds(1);
        Assert.Same(IAPPanel.instance, MenuPanel.CurrentlyIn);
        Assert.Equal(0, LivesManager.GetLivesLeft());

        Billing.AppStore.AnswerPaidForTest(true);
        Engine.Click("Item1/Button - ItemBack");
        Engine.RunSeconds(2);

        // The paid Item1 gives 40 coins, then the shop closes and the refill panel comes back.
        Assert.Equal(40, PlayerPrefs.GetInt("cur"));
        Assert.False(IAPPanel.instance.gameObject.activeSelf);
        Assert.Same(FillHeartsPanel.instance, MenuPanel.CurrentlyIn);
    }
}
