/*
 * Runs a daily top-score event panel backed by a web endpoint. Sync posts an empty form and passes
 * the ^-split reply to NewDataHandle. NewDataHandle builds a TopScoreWebData, stores it statically
 * and raises a static event that enabled panels use to redraw. RefreshUI resets progress when the
 * day changes, then fills five holders with top scores, ownership and level buttons. It lights the
 * reward chest when the id from GetAndroidId is among yesterday's winners and today's reward was
 * not yet claimed.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EventTopScoreWebPanel : MonoBehaviour, IManageStart
{
    public Button TopScoreEventButton;

    public Text TopScoreEventText;

    [SerializeField]
    private GameObject outOfSyncPanel;

    [SerializeField]
    private Text Counter;

    [SerializeField]
    private GameObject finger,  darkChest, animChest;

    [SerializeField]
    private Button prizeButton;

    private const string eventPref = "tscoreWEB";
    private static TopScoreWebData lastDataRecieved;

    public void ManageStart()
    {
        prizeButton.onClick.AddListener(OnClickCollectReward);
    }

    public int Priority()
    {
        return 1;
    }

    private static event Action OnNewDataReceivedEvent;

    public static void Sync(string score = "a", string level ="a")
    {
        string url = AnalyticsHandler.DatabaseURL + "api/TopScore/topscore4.php";

            // Failures are ignored, so the last received data stays in place.
            AnalyticsHandler.instance.SendPostRequest(url,  (rawdata) =>
        {
            NewDataHandle(rawdata.Split(new char[1] { '^' }));
        }, () =>
            {

            },
            new WWWForm()
            );

    }

   public static void NewDataHandle(string[] values)
    {
        TopScoreWebData data = new TopScoreWebData();

        // The second ^ piece must be a JSON array keyed by IDX. IDX 0 carries the day id in SCORE,
        // 1 to 5 carry the top scores with holder ids, and 6 and up carry the ids of yesterday's
        // winners.
        JSONArray jsonArray = JSONNode.Parse(values[1]).AsArray;

        for (int i = 0; i < jsonArray.Count; i++)
        {
            int idx = Int32.Parse(jsonArray[i].AsObject["IDX"].Value);
            int score = Int32.Parse(jsonArray[i].AsObject["SCORE"].Value);
            string aID = jsonArray[i].AsObject["AID"].Value;


            if (idx == 0)
            {
                data.dayID = score;

                // Level numbers come from the shared random list, starting at dayID * 5 with gap
                // 1, so each day takes the next five. Example: day 3 reads positions 15 to 19,
                // wrapped to the list size.
                data.levelIds = RandomLevelsNumbers.GetLevelsNumbers(5, data.dayID * 5, 1).ToArray();
            }
            else
            if (idx > 0 && idx < 6)
            {
                // The arrays are created on first use, so a reply without such entries leaves them
                // null.
                if (data.topScores == null)
                {
                    data.topScores = new int[5];
                }
                if (data.ids == null)
                {
                    data.ids = new string[5];
                }
                data.topScores[idx - 1] = score;
                data.ids[idx - 1] = aID;

            }
            else
            {
                if (data.yesterdayIDS == null)
                {
                    data.yesterdayIDS = new string[5];
                }

                // Throws when IDX is 11 or more.
                data.yesterdayIDS[idx - 6] = aID;
            }
        }

        OnNewDataReceived(data);
    }

    private static void OnNewDataReceived(TopScoreWebData data)
    {
        // Stored statically so that panels enabled later can still read the data.
        lastDataRecieved = data;
        OnNewDataReceivedEvent?.Invoke();
    }

    void OnEnable()
    {
        // Subscribes only while enabled, so hidden panels do not redraw; OnDisable removes the
        // handler.
        OnNewDataReceivedEvent += OnNewDataReceived;

    }
    void OnDisable()
    {
        OnNewDataReceivedEvent -= OnNewDataReceived;
    }
    // Start is called before the first frame update
    void Start()
    {
        Sync();
        RefreshUI();
    }

    void OnNewDataReceived()
    {
        RefreshUI();
    }

    void RefreshUI()
    {
        // Until the first reply arrives, only the out-of-sync panel shows.
        if (lastDataRecieved == null)
        {
            outOfSyncPanel.SetActive(true);
            return;
        }

        outOfSyncPanel.SetActive(false);

        // The default is the received day, so the first run does not reset; a changed day clears
        // progress before the new day is saved.
        int savedLastDay = PlayerPrefs.GetInt(eventPref + "LASTD", lastDataRecieved.dayID);
        if(savedLastDay != lastDataRecieved.dayID)
        {
            ResetProgress();
        }

        PlayerPrefs.SetInt(eventPref + "LASTD", lastDataRecieved.dayID);

        DateTime refernce = new DateTime(1970, 1, 1);
        // dayID is read as a count of days from the Unix epoch and shown as dd/MM/yyyy.
        DateTime dayDate = new DateTime(refernce.Ticks + new TimeSpan(lastDataRecieved.dayID,
            0, 0, 0).Ticks);


        Counter.text = dayDate.ToString("dd/MM/yyyy"); 

        bool won = false;
        // Any match in yesterday's list makes the reward available.
        for (int i = 0; lastDataRecieved.yesterdayIDS != null && i < lastDataRecieved.yesterdayIDS.Length; i++)
        {
            if (AnalyticsHandler.instance.GetAndroidId().Equals(lastDataRecieved.yesterdayIDS[i]))
            {
                won = true;
            }
        }



        // The holders are children named Holder1 to Holder5, each with TopScore-Text and Mine-Text
        // children. The loop reads topScores and ids, which are null if no IDX 1 to 5 arrived.
        for (int i = 1; i <= 5; i++)
        {
            string name = "Holder" + i;



            (transform.Find(name).Find("TopScore-Text")).GetComponent<Text>().text = "Top Score:\n"  + lastDataRecieved.topScores[i - 1];
            (transform.Find(name).Find("Mine-Text")).GetComponent<Text>().text = lastDataRecieved.ids[i - 1].Equals(AnalyticsHandler.instance.GetAndroidId()) ? "Mine" : "Not\nMine";
            (transform.Find(name).Find("Mine-Text")).GetComponent<Text>().color = lastDataRecieved.ids[i - 1].Equals(AnalyticsHandler.instance.GetAndroidId()) ? Color.green : Color.red;
        }

        SetReward(won);

        SetLevelButtons();
    }

    void SetReward(bool didWinYesterday)
    {
        int lastClaimed = PlayerPrefs.GetInt(eventPref + "LST");
        // Claims are tracked by the day id saved at collection, allowing one claim per received
        // day.
        bool claimedToday = lastClaimed == lastDataRecieved.dayID;

        if (claimedToday || !didWinYesterday)
        {
            darkChest.SetActive(true);
            finger.SetActive(false);
            animChest.SetActive(false);
            prizeButton.interactable = false;
        }
        else
        {
            darkChest.SetActive(false);
            finger.SetActive(true);
            animChest.SetActive(true);
            prizeButton.interactable = true;

        }

    }

    void OnClickCollectReward()
    {
        // Random.Range with ints gives 0 to 2, so one of the first three entries is picked from
        // each prize list.
        int bInd = UnityEngine.Random.Range(0, 3);
        int pbInd = UnityEngine.Random.Range(0, 3);
        int cInd = UnityEngine.Random.Range(0, 3);

        List<SinglePrize> pz = new List<SinglePrize>();
        pz.Add(PrizeManager.GetNonPlayObjectsBoosts()[bInd]);
        pz.Add(PrizeManager.GetPlayObjectsBoosts()[pbInd]);
        pz.Add(PrizeManager.GetCoins()[cInd]);

        PrizePanel prizePanel = PrizePanel.instance;
        for (int i = 0; i < pz.Count; i++)
        {
            
            // Each prize is granted here, before the panel is shown; the panel only displays them.
            pz[i].giveOneAction(1);
           
            prizePanel.Images[i].sprite = pz[i].BoostSprite;
            prizePanel.Texts[i].text = pz[i].Name;
        }
        prizePanel.gameObject.SetActive(true);

        // Old listeners are removed so that repeated claims do not stack close handlers.
        prizePanel.gameObject.GetComponentInChildren<Button>(true).onClick.RemoveAllListeners();
        prizePanel.gameObject.GetComponentInChildren<Button>(true).onClick.AddListener(
        () =>
        {
            prizePanel.gameObject.SetActive(false);
            Audio.instance.playSound("Click", 0.05f);
        }
        );

        // Saving the day id and then calling SetReward(false) locks the chest until a new day
        // brings a win.
        PlayerPrefs.SetInt(eventPref + "LST", lastDataRecieved.dayID);

        SetReward(false);
    }

    void ResetProgress()
    {
        // Deletes the mlc key and the lsta and lsco keys of levels 1 to 5, all under the current
        // game-mode prefix.
        PlayerPrefs.DeleteKey("mlc" + Common.GetCurrentGameModePrefix());
        PlayerPrefs.DeleteKey("mlc" + Common.GetCurrentGameModePrefix());
        for (int i = 1; i <= 5; i++)
        {
            PlayerPrefs.DeleteKey("lsta" + Common.GetCurrentGameModePrefix()+ i);
            PlayerPrefs.DeleteKey("lsco" + Common.GetCurrentGameModePrefix() + i);
        }
    }

    void SetLevelButtons()
    {
        int[] levelsIDs = lastDataRecieved.levelIds;
        for (int i = 0; i < 5; i++)
        {
            string name = "Holder" + (i + 1);
            // Holder i gets slot i and the i-th level number, with GetStarsCount passed as the
            // star lookup.
            transform.Find(name).GetComponent<EventLevelButton>().SetLevel(i + 1, levelsIDs[i], null, null, GetStarsCount, null);
        }
    }

    int GetStarsCount(int levelId)
    {
        // Reads stars under the top-score event's own prefix, whatever the current mode.
        return PlayerPrefs.GetInt("lsta" + Common.GetSpecificGameModePrefix(Common.EGAME_MODE.TOP_SCORE_WEB_EVENT) + (levelId));
    }

    public void OnClickOpenPanel()
    {
        
        // The mode stays TOP_SCORE_WEB_EVENT while the panel is open; closing sets it back to
        // NORMAL.
        Common.GAME_MODE = Common.EGAME_MODE.TOP_SCORE_WEB_EVENT;
        Audio.instance.playSound("Click", 0.05f);
        gameObject.SetActive(true);

    }

    public void OnClickClosePanel()
    {

        
        Common.GAME_MODE = Common.EGAME_MODE.NORMAL;
        Audio.instance.playSound("Click", 0.05f);
        gameObject.SetActive(false);

    }
}

/// <summary>
/// A parsed reply: the day id, five level numbers, per-slot top scores with holder ids, and the ids
/// of yesterday's winners. The array fields stay null when the reply had no entries for them.
/// </summary>
public class TopScoreWebData
{
    public int dayID;
    public int[] levelIds;
    public int[] topScores;
    public string[] ids;
    public string[] yesterdayIDS;
}
