/*
 * Runs a coin shop panel. On first start it finds named child objects, fills their texts from the
 * parallel static price and amount tables, wires their buttons and then deactivates itself. Show
 * stretches the panel to the camera's viewport height, rebuilds the set of offers folded behind a
 * "show more" button and reads the coin count from PlayerPrefs. Purchase clicks give IAPMobile.Buy
 * a completion action, which adds coins (and boosters, for bundles) to PlayerPrefs, plays a coin
 * animation toward the coin text and may swap this panel for ShowAfterClose. Buying bundle 1
 * stores a flag that changes which offers SetHideList shows or folds away.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class IAPPanel : MenuPanel, IManageStart
{
    public static IAPPanel instance;

    public const int baseCoinsAmount = 20;

    /// <summary>
    /// These three arrays are parallel: entry i-1 holds the price label, the coins granted and the
    /// store key for child "Item" + i, so all three must keep six entries in the same order. For
    /// example, Item2 shows "4.99", grants 125 coins and buys "125c".
    /// </summary>
    public static string[] iapPrices = { "1.99", "4.99", "9.99", "19.99", "39.99", "79.99" };
    public static int[] iapAmounts = { 40, 125, 250, 500, 1000, 2000 };
    public static string[] iapkeys = { "40c", "125c", "250c", "500c", "1000c", "2000c" };

    /// <summary>
    /// Same parallel layout for the "Bundle" + i children. The booster count is shown as "X" + n
    /// and added to six boost keys. For example, Bundle3 shows "12.99", 250 coins and "X3", and
    /// buys "3b".
    /// </summary>
    public static string[] bundlePrices = { "1.99", "6.99", "12.99", "24.99", "49.99", "99.99" };
    public static int[] bundleCoinsAmounts = { 50, 125, 250, 500, 1000, 2000 };
    public static int[] bundleBoostersAmounts = { 1, 1, 3, 7, 15, 35 };
    public static string[] bundlekeys = { "1b", "2b", "3b", "4b", "5b", "6b" };

    /// <summary>
    /// Set by OnClickSpecialOfferShow and deactivated once bundle 1 is bought.
    /// </summary>
    GameObject SpecialOffer;
    /// <summary>
    /// Lets Start and ManageStart both call Startt while setup runs only once.
    /// </summary>
    bool started;

    void Start()
    {
        Startt();
    }

    public int Priority()
    {
        return 0;
    }

    public new string ToString()
    {
        return gameObject.name;
    }

    public void ManageStart()
    {
        Startt();
    }

    /// <summary>
    /// SetReferance runs before OnCreate, and OnCreate sets the static instance. The panel is then
    /// deactivated, so it stays hidden until Show is called.
    /// </summary>
    void Startt()
    {
        if (started)
            return;

        started = true;

        SetReferance();

        OnCreate();

        gameObject.SetActive(false);
    }

    ScrollViewContentAdjust svca;

    Text CurrentCoinsText;

    GameObject moreOffers;

    /// <summary>
    /// Set true by the show-more click and reset to false on every Show. SetHideList reads it to
    /// decide whether Item1 is visible.
    /// </summary>
    bool expanded;

    bool referance;

    /// <summary>
    /// Walks every descendant, inactive ones included (the true argument), and matches each by
    /// exact name. The referance flag limits this to one run, so only one ScrollViewContentAdjust
    /// is added.
    /// </summary>
    void SetReferance()
    {
        if (referance)
            return;

        referance = true;

        svca = gameObject.AddComponent<ScrollViewContentAdjust>();

        Transform[] children = GetComponentsInChildren<Transform>(true);

        foreach (Transform child in children)
        {
            for (int i = 1; i <= 6; i++)
            {
                if (child.name.Equals("Item" + i))
                {
                    // Copies i because every closure would otherwise share the loop variable,
                    // which ends at 7. Every click would then index entry 6 and go out of range.
                    int index = i;

                    child.Find("Image - Price").Find("Text - Price").GetComponent<Text>().text = iapPrices[i - 1];

                    child.Find("Image-black").Find("Text - coins").GetComponent<Text>().text = iapAmounts[i - 1].ToString();

                    // Clearing first leaves exactly one handler on the button.
                    child.Find("Button - ItemBack").GetComponent<Button>().onClick.RemoveAllListeners();

                    child.Find("Button - ItemBack").GetComponent<Button>().onClick.AddListener(delegate { OnClickItem(index); });
                }

                if (child.name.Equals("Bundle" + i))
                {
                    int index = i;

                    // Bundle texts may sit at any depth, but the button must be a direct child
                    // named "Button - ItemBack".
                    Transform[] subchildren = child.GetComponentsInChildren<Transform>(true);

                    foreach (Transform subchild in subchildren)
                    {
                        if (subchild.name.Equals("Text - Price"))
                        {
                            subchild.GetComponent<Text>().text = bundlePrices[i - 1];
                        }
                        if (subchild.name.Equals("Text - coins"))
                        {
                            subchild.GetComponent<Text>().text = bundleCoinsAmounts[i - 1].ToString();
                        }
                        if (subchild.name.Equals("Text-boost_amount"))
                        {
                            subchild.GetComponent<Text>().text = "X" + bundleBoostersAmounts[i - 1];
                        }

                        // This runs on each pass over the subchildren. Because it clears before
                        // adding, exactly one OnClickBundle handler remains after the loop.
                        child.Find("Button - ItemBack").GetComponent<Button>().onClick.RemoveAllListeners();

                        child.Find("Button - ItemBack").GetComponent<Button>().onClick.AddListener(delegate { OnClickBundle(index); });

                    }
                }
            }

            if (child.name.Equals("Button - Exit"))
            {
                child.GetComponent<Button>().onClick.RemoveAllListeners();
            }

            if (child.name.Equals("Button - Exit"))
            {
                child.GetComponent<Button>().onClick.AddListener(delegate { OnClickClosePanel(); });
            }

            if (child.name.Equals("Text-currentCoins"))
            {
                CurrentCoinsText = child.GetComponent<Text>();
            }

            if (child.name.Equals("Button - showMore"))
            {
                child.GetComponent<Button>().onClick.RemoveAllListeners();
            }

            if (child.name.Equals("Button - showMore"))
            {
                child.GetComponent<Button>().onClick.AddListener(delegate { OnClickShowHideList(); });
            }

            if (child.name.Equals("showMore"))
            {
                moreOffers = child.gameObject;
            }

            if (child.name.Equals("Button-subscription"))
            {
                child.GetComponent<Button>().onClick.RemoveAllListeners();
            }

            if (child.name.Equals("Button-subscription"))
            {
                child.GetComponent<Button>().onClick.AddListener(delegate { SubscriptionHandler.instance.Show(); });
            }
        }
    }

    /// <summary>
    /// Recomputes which offers are shown and refreshes the scroll layout. Coins are animated only
    /// when the panel is active and coinsGained is positive, with RefreshCoins handed to the
    /// animation; otherwise the text is updated at once.
    /// </summary>
    public void OnSubscriptionChange(int coinsGained)
    {
        SetHideList();
        svca.Refresh();

        if (gameObject.activeSelf && coinsGained > 0)
        {
            SpinnigCoinsAnim.instance.Show(coinsGained, Vector3.zero, CurrentCoinsText.transform.position, RefreshCoins);
        }
        else
        {
            RefreshCoins();
        }
    }

    /// <summary>
    /// Offers folded behind the show-more button. SetHideList clears and rebuilds this list on each
    /// call.
    /// </summary>
    List<GameObject> hideItems = new List<GameObject>();

    /// <summary>
    /// The "bbndl1" flag selects one of two layouts. Without it, Bundle1 and Item1 are shown and
    /// Bundle3 and Item3 are folded. With it, Bundle1 is hidden, Bundle3 and Item3 are shown, and
    /// Item1 is folded. Bundles 4–6 and Items 4–6 are folded either way, and the "Subscription"
    /// child is always deactivated. Folding itself happens later, in HideHideList.
    /// </summary>
    void SetHideList()
    {
        bool newExpaned = true;

        bool bundelExist = PlayerPrefs.GetInt("bbndl" + 1) == 1;

        Transform[] children = GetComponentsInChildren<Transform>(true);

        hideItems.Clear();


        SubscriptionState ss = SubscriptionState.Load("subscription1");
        bool isSubscribe = ss.GetIsActive();

        foreach (Transform child in children)
        {
            if (child.name.Equals("Subscription"))
            {
                child.gameObject.SetActive(false);
            }

            if (child.name.Equals("Bundle1"))
            {
                child.gameObject.SetActive(!bundelExist);
            }

            if (child.name.Equals("Bundle3") && !bundelExist)
            {
                hideItems.Add(child.gameObject);
            }

            if (child.name.Equals("Bundle3") && bundelExist)
            {
                child.gameObject.SetActive(true);
            }

            if (child.name.Equals("Bundle4"))
            {
                hideItems.Add(child.gameObject);
            }

            if (child.name.Equals("Bundle5"))
            {
                hideItems.Add(child.gameObject);
            }

            if (child.name.Equals("Bundle6"))
            {
                hideItems.Add(child.gameObject);
            }

            if (child.name.Equals("Item1") && bundelExist)
            {
                hideItems.Add(child.gameObject);
            }

            if (child.name.Equals("Item1"))
            {
                // Because newExpaned is always true, this compares against expanded directly. For
                // example, with the bundle bought and expanded false, Item1 goes inactive; after
                // the show-more click, a later SetHideList leaves it active.
                child.gameObject.SetActive(!bundelExist || expanded == newExpaned);
            }

            if (child.name.Equals("Item3") && !bundelExist)
            {
                hideItems.Add(child.gameObject);
            }

            if (child.name.Equals("Item3") && bundelExist)
            {
                child.gameObject.SetActive(true);
            }

            if (child.name.Equals("Item4"))
            {
                hideItems.Add(child.gameObject);
            }

            if (child.name.Equals("Item5"))
            {
                hideItems.Add(child.gameObject);
            }

            if (child.name.Equals("Item6"))
            {
                hideItems.Add(child.gameObject);
            }
        }
    }

    void HideHideList()
    {
        for (int i = 0; i < hideItems.Count; i++)
        {
            hideItems[i].SetActive(false);
        }
    }

    /// <summary>
    /// Activates every folded offer and hides the show-more row. It then refreshes the scroll
    /// layout so the content size includes the newly active items.
    /// </summary>
    void OnClickShowHideList()
    {
        expanded = true;

        Audio.instance.playSound("Click", 0.05f);

        for (int i = 0; i < hideItems.Count; i++)
        {
            hideItems[i].SetActive(true);
        }

        moreOffers.SetActive(false);

        svca.Refresh();
    }

    /// <summary>
    /// Order matters here. expanded is reset before SetHideList so Item1 is judged as folded. The
    /// list is then hidden, and the layout refresh runs after base.Show so it measures active
    /// children.
    /// </summary>
    public override void Show()
    {
        StickToTopAndExpand();

        expanded = false;

        moreOffers.SetActive(true);

        SetHideList();

        HideHideList();

        base.Show();

        svca.Refresh();

        RefreshCoins();
    }

    /// <summary>
    /// Moves the panel to world x = 0 and scales its height by the ratio of viewport world height
    /// to the panel's current world height. For example, a panel 8 units tall in a viewport 10
    /// units tall has sizeDelta.y multiplied by 1.25.
    /// </summary>
    void StickToTopAndExpand()
    {
        RectTransform myRect = GetComponent<RectTransform>();

        Vector3[] corners = new Vector3[4];

        myRect.GetWorldCorners(corners);

        Vector2 worldSize = new Vector2((corners[2].x - corners[0].x), (corners[2].y - corners[0].y));

        // Viewport corners (0,0) and (1,1) are mapped through Camera.main to get the visible world
        // extents.
        Vector3 viewPortBL = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0));

        Vector3 viewPortUR = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 0));

        Vector2 viewPortSize = new Vector2((viewPortUR.x - viewPortBL.x), (viewPortUR.y - viewPortBL.y));


        //Updating pos - to left
        Vector3 newPos = transform.position;

        newPos.x = 0;

        transform.position = newPos;

        //Updating size
        Vector2 size = myRect.sizeDelta;

        size.y *= viewPortSize.y / worldSize.y;

        myRect.sizeDelta = size;
    }

    /// <summary>
    /// PlayerPrefs.GetInt returns 0 when "cur" has never been written.
    /// </summary>
    public void RefreshCoins()
    {
        CurrentCoinsText.text = PlayerPrefs.GetInt("cur").ToString();
    }

    public override void OnCreate()
    {
        instance = this;

        base.OnCreate();
    }

    /// <summary>
    /// index is 1-based. All purchase effects live in act, which runs only through IAPMobile.Buy;
    /// with no IAPMobile instance, the click just plays a sound. For example, index 3 adds 250 to
    /// "cur" and buys "250c".
    /// </summary>
    public void OnClickItem(int index)
    {
        Audio.instance.playSound("Click", 0.05f);

        Action act = delegate
        {
            int cur = PlayerPrefs.GetInt("cur");

            cur += iapAmounts[index - 1];

            PlayerPrefs.SetInt("cur", cur);

            ServerEventsAnalytics.SendEvent(ServerEventsAnalytics.EVENT_ID.IAP_PACK, iapAmounts[index - 1]);

            // Passed to the coin animation as a second callback. It swaps this panel for
            // ShowAfterClose only when one is set.
            Action act2 = delegate
             {
                 if (ShowAfterClose != null)
                 {
                     Hide();

                     ShowAfterClose.Show();
                 }
             };

            SpinnigCoinsAnim.instance.Show(iapAmounts[index - 1], Vector3.zero, CurrentCoinsText.transform.position, RefreshCoins, act2);

            if (Common.instance != null)
            {
                Common.instance.RefreshCurrency(iapAmounts[index - 1], false);
            }

            // Every completed coin purchase also switches off ads.
            AdsManager.SetNoAds();

        };

        if (IAPMobile.instance != null)
        {
            IAPMobile.instance.Buy(iapkeys[index - 1].ToString(), act);
        }
    }

    /// <summary>
    /// Like OnClickItem, except the booster keys are also incremented. The coin animation, and with
    /// it act2, runs only while this panel is active. act2 additionally requires this panel to
    /// still be CurrentlyIn.
    /// </summary>
    public void OnClickBundle(int index)
    {
        Audio.instance.playSound("Click", 0.05f);

        Action act = delegate
        {
            int cur = PlayerPrefs.GetInt("cur");

            cur += bundleCoinsAmounts[index - 1];

            PlayerPrefs.SetInt("cur", cur);

            ServerEventsAnalytics.SendEvent(ServerEventsAnalytics.EVENT_ID.IAP_PACK, bundleCoinsAmounts[index - 1]);

            // For example, index 4 adds 500 coins and 7 to each of the three GetBoostKey and three
            // GetBoostPKey counters.
            int boosterCount = bundleBoostersAmounts[index - 1];

            PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostKey(1), (PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostKey(1)) + boosterCount));
            PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostKey(2), (PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostKey(2)) + boosterCount));
            PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostKey(3), (PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostKey(3)) + boosterCount));

            PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostPKey(1), (PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostPKey(1)) + boosterCount));
            PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostPKey(2), (PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostPKey(2)) + boosterCount));
            PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostPKey(3), (PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostPKey(3)) + boosterCount));

            // Bundle 1 is the only bundle that records a flag. The flag re-lays out the shop,
            // hides the special offer object, sets "specof", closes SpecialOfferPanel if it is
            // open and reruns MapUIPositioner.Start.
            if (index == 1)
            {
                PlayerPrefs.SetInt("bbndl" + index, 1);

                SetHideList();

                svca.Refresh();

                if (SpecialOffer != null)
                {
                    SpecialOffer.SetActive(false);
                }

                PlayerPrefs.SetInt("specof", 1);

                if (SpecialOfferPanel.instance.gameObject.activeSelf)
                {
                    SpecialOfferPanel.instance.OnClickClosePanel();
                }

                if (MapUIPositioner.instance != null)
                {
                    MapUIPositioner.instance.Start();
                }
            }


            Action act2 = delegate
            {
                if (ShowAfterClose != null && MenuPanel.CurrentlyIn == this)
                {
                    Hide();

                    ShowAfterClose.Show();
                }
            };

            // When bought while the panel is hidden, such as from the special offer panel, no
            // animation plays, so act2 never runs.
            if (gameObject.activeSelf)
            {
                SpinnigCoinsAnim.instance.Show(bundleCoinsAmounts[index - 1], Vector3.zero, CurrentCoinsText.transform.position, RefreshCoins, act2);
            }

            if (Common.instance != null)
            {
                Common.instance.RefreshCurrency(bundleCoinsAmounts[index - 1], false);
            }

            AdsManager.SetNoAds();

        };

        IAPMobile.instance.Buy(bundlekeys[index - 1].ToString(), act);
    }

    /// <summary>
    /// The index argument is ignored; this always buys bundle 1.
    /// </summary>
    public void OnClickSpecialOffer(int index)
    {
        Audio.instance.playSound("Click", 0.05f);

        OnClickBundle(1);
    }

    /// <summary>
    /// Stores the offer object for later hiding, but opens SpecialOfferPanel only when no MenuPanel
    /// is currently open.
    /// </summary>
    public void OnClickSpecialOfferShow(GameObject specialOffer)
    {
        SpecialOffer = specialOffer;

        if (MenuPanel.CurrentlyIn == null)
        {
            Audio.instance.playSound("Click", 0.05f);

            SpecialOfferPanel.instance.Show();
        }
    }

    /// <summary>
    /// Returns true when no AnalyticsHandler exists; otherwise it defers to IsIAPActive.
    /// </summary>
    public static bool CanShow()
    {
        return AnalyticsHandler.instance == null ? true : AnalyticsHandler.instance.IsIAPActive();
    }
}
