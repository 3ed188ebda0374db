/*
 * Builds, through SceneBuilder, the named object trees of the shop screens. Under the canvas it
 * makes a coin shop whose scroll list holds six bundle rows, six item rows and a showMore entry,
 * then the subscription, special offer, fill-hearts and lose-heart panels and the coin counter. At
 * the scene root it makes the flying coin with its sprite. Name lookups such as Transform.Find and
 * Engine.Click match these names exactly, spaces and case included, so renaming a child breaks
 * them.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The coin shop, the hearts panels, the special offer and the coin displays, as the map and game scenes hold them.
/// </summary>
public static class ShopPanels
{
    public static void Build(Transform canvas)
    {
        IAPPanel shop = SceneBuilder.Panel<IAPPanel>("IAPPanel", canvas, "Button - Exit", "Button-subscription");
        shop.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 1600);
        SceneBuilder.Text("Text-currentCoins", shop.transform);
        SceneBuilder.UI("Subscription", shop.transform);
        ScrollRect scroll = SceneBuilder.UI("Scroll View", shop.transform).AddComponent<ScrollRect>();
        // ScrollViewContentAdjust sums the heights of this content's active direct children, so
        // the rows and showMore are made directly under it.
        scroll.content = SceneBuilder.UI("Content", scroll.transform).GetComponent<RectTransform>();
        for (int i = 1; i <= 6; i++)
        {
            Transform bundle = Row("Bundle" + i, scroll.content);
            SceneBuilder.Text("Text - Price", bundle);
            SceneBuilder.Text("Text - coins", bundle);
            SceneBuilder.Text("Text-boost_amount", bundle);
        }
        for (int i = 1; i <= 6; i++)
        {
            Transform item = Row("Item" + i, scroll.content);
            SceneBuilder.Text("Text - Price", SceneBuilder.UI("Image - Price", item).transform);
            SceneBuilder.Text("Text - coins", SceneBuilder.UI("Image-black", item).transform);
        }
        SceneBuilder.Button("Button - showMore", SceneBuilder.UI("showMore", scroll.content).transform);

        SceneBuilder.Panel<SubscriptionHandler>("SubscriptionPanel", canvas, "Button - Exit");
        SceneBuilder.Panel<SpecialOfferPanel>("SpecialOfferPanel", canvas, "Button - Exit", "Button - Buy");
        FillHeartsPanel fillHearts = SceneBuilder.Panel<FillHeartsPanel>("FillHeartsPanel", canvas, "Button - Exit", "Button - Buy");
        SceneBuilder.Text("Text - price", fillHearts.transform);
        LoseHeartPanel loseHeart = SceneBuilder.Panel<LoseHeartPanel>("LoseHeartPanel", canvas, "Button - Exit", "Button - Act");
        SceneBuilder.Text("Text - Button", loseHeart.transform.Find("Button - Act"));

        GameCurrency currency = SceneBuilder.Create<GameCurrency>("GameCurrency", canvas);
        currency.Display = SceneBuilder.UI("Display", currency.transform, false);
        currency.AmountText = SceneBuilder.Text("Text - amount", currency.Display.transform);

        SpinnigCoinsAnim coins = SceneBuilder.Create<SpinnigCoinsAnim>("SpinnigCoinsAnim");
        coins.Coin = SceneBuilder.Create("Coin", coins.transform, false);
        coins.Coin.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("UI/coin");
    }

    /// <summary>
    /// Every row is 1000 by 200, so the twelve rows give 2400 of content height. Each row holds a
    /// 'Button - ItemBack', so a click on one must name its path end, such as Item2/Button -
    /// ItemBack.
    /// </summary>
    static Transform Row(string name, Transform content)
    {
        GameObject row = SceneBuilder.UI(name, content);
        row.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, 200);
        SceneBuilder.Button("Button - ItemBack", row.transform);
        return row.transform;
    }
}
