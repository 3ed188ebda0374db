/*
 * Runs one match-three level: it reads the level JSON, builds the board and the two UI bars, turns
 * touches into swaps, drives the destroy, fall and refill cascade, and decides win, loss, shuffle
 * and hints. Input follows one path: touch handlers fill SelectedTiles, and two neighbouring tiles
 * trigger OnPlayerMove. OnPlayerMove animates the swap, detects shape matches and calls
 * StartLogic. StartLogic runs DestroyAndMoveRecursive, which calls StartDestroy, then
 * StartMovmentNew, which calls DestroyAndMoveRecursive again until ChangedTiles stays empty; the
 * OnFallDownFinish callbacks follow, then OnMoveFinish. Steps are chained by handing each
 * TasksManager task the CounterByReferance that the previous step raises and lowers. Shared state
 * includes the static instance, LevelJson, LevelNumber and BoostData, plus ChangedTiles, FreeTiles
 * and CanClick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MatchThreeTwo {

    /// <summary>
    /// Awake overwrites the static instance, so the handler awakened last is the one that other
    /// code reaches through GameHandler.instance.
    /// </summary>
    public class GameHandler : MonoBehaviour {

        /// <summary>
        /// Base time per tile for MoveObjectToTile, which doubles it to 0.16 s per tile before
        /// accelerating. GameEndBoosts also waits MoveDownSpeed * 10, which is 0.8 s.
        /// </summary>
        [HideInInspector]
        public float MoveDownSpeed = 0.08f;

        /// <summary>
        /// Set in Awake. CanEase and other code in this class read it as the running handler.
        /// </summary>
        public static GameHandler instance;
        /// <summary>
        /// Static level data read by ReadLevelJson. It must already hold a parsed level when Create
        /// runs, unless ReadLevelJson is given a JSON string.
        /// </summary>
        public static SimpleJSON.JSONClass LevelJson;

        /// <summary>
        /// Raised by StartLogic for every logic pass, including cascade repeats and end-of-game
        /// passes.
        /// </summary>
        public event System.Action OnMoveStart;
        public event System.Action OnMoveFinishEvent;
        /// <summary>
        /// Raised from OnMoveFinish once input is re-enabled after a settled move.
        /// </summary>
        public event System.Action OnCanClick;
        /// <summary>
        /// Raised once by Create after the board and boosts handler are set up. Awake subscribes
        /// CreateStartBoosts, so the starting boosts are placed at this point.
        /// </summary>
        public event System.Action OnCreateGameFinish;
        /// <summary>
        /// Raised by StartMovmentNew after every fall animation, just before OnPhaseFinish and the
        /// next DestroyAndMoveRecursive pass.
        /// </summary>
        public event System.Action OnFallDownFinishRecursive;
        public event System.Action OnPhaseFinish;
        public event System.Action OnPlayerMoveEvent;
        /// <summary>
        /// The first flag is true for a win. OnMoveFinish raises (true, false) when objectives are
        /// first met. OnGameWin raises (true, true), and losses raise (false, true).
        /// </summary>
        public event System.Action<bool, bool> OnGameOver;
        /// <summary>
        /// Each unit removes two moves from MaxMoves in handleRulesJson.
        /// </summary>
        public static int RepeatCount;

        /// <summary>
        /// Filled by ReadLevelJson and handed to LevelObjectives.Init during Create.
        /// </summary>
        private List<ObjectiveData> objectives;

        /// <summary>
        /// Used in the PlayerPrefs keys for stars, score and tries, and in the difficulty rules of
        /// ManipulatefallingObjects.
        /// </summary>
        public static int LevelNumber;
        /// <summary>
        /// Only sent to AnalyticsHandler when the level starts.
        /// </summary>
        public static int FileLevel;
        /// <summary>
        /// Read once by CreateStartBoosts, which then sets it to null so the next level starts
        /// without boosts.
        /// </summary>
        public static StartGameBoostData BoostData;

        /// <summary>
        /// Callbacks run one after another once a cascade has settled. Each callback receives a
        /// counter that it may raise while it works, the ignore-creation flag, and a list it may
        /// add tiles to. Returning true makes StartLogic run another pass, using those tiles as
        /// starters.
        /// </summary>
        [HideInInspector]
        public Dictionary<object, System.Func<CounterByReferance, bool, List<Tile>, bool>> OnFallDownFinish = new Dictionary<object, System.Func<CounterByReferance, bool, List<Tile>, bool>>();

        /// <summary>
        /// Kept up to date by OnTileFree. StartMovmentNew scans it to find the lowest free tile in
        /// each column.
        /// </summary>
        [HideInInspector]
        public List<Tile> FreeTiles = new List<Tile>();

        /// <summary>
        /// Indexed in step with GetStarsScore, which returns three thresholds, so OnScoreMade can
        /// only handle up to three entries.
        /// </summary>
        public Transform[] StarsUI;

        public Text MovesText;

        public TopPanel TopBar;

        /// <summary>
        /// Colours run from 1 to MaxColor. handleRulesJson overwrites the value from the level
        /// rules, and OnMoveFinish raises it to 6 once the level is won.
        /// </summary>
        public int MaxColor = 4;

        /// <summary>
        /// Moves left is MaxMoves minus MovesUsed. OnMoreMoves adds moves by lowering MovesUsed
        /// rather than raising MaxMoves.
        /// </summary>
        public int MaxMoves;
        public int MovesUsed;
        /// <summary>
        /// Set on the first win. From then on OnScoreMade doubles every score, and later wins skip
        /// BeforeBoostsMessage.
        /// </summary>
        private bool BeforeBoostsCall;

        /// <summary>
        /// Snapshot of MovesUsed taken at the first win, because GameEndBoosts keeps raising
        /// MovesUsed while it spends the remaining moves. OnGameWin reports this value.
        /// </summary>
        public int MovesUsedBeforeEndMissles;
        public int TargetScore;
        public int ScoreMade;
        /// <summary>
        /// Input gate. It is cleared when a move or boost starts and set again at the end of
        /// OnMoveFinish, after a failed swap, or after a shuffle.
        /// </summary>
        public bool CanClick;
        /// <summary>
        /// When true, UI text, effects and the game-over panel are skipped while the board logic
        /// still runs.
        /// </summary>
        public bool OnlyLogic;
        /// <summary>
        /// Create forces this false. When true, hints, panels, tutorials and PlayerPrefs updates
        /// are skipped.
        /// </summary>
        public bool BotActive;
        public bool EnableEaseAtLevel;

        /// <summary>
        /// Set to 1, 0 or -1 from the level's Hmode value. handleRulesJson adds three moves per
        /// unit.
        /// </summary>
        public int HardnessLevel;
        /// <summary>
        /// Counts StartLogic calls and every DestroyAndMoveRecursive pass that had changed tiles.
        /// Awake resets it to 0.
        /// </summary>
        public static int LogicCount;

        /// <summary>
        /// While true, destroyed boosts do not add EventCollectItems progress. It is set on a win
        /// and when colour-special combos turn tiles into boosts.
        /// </summary>
        private bool dontSendItemCollectEvent;

        public GameOverData gameOverData;

        public Color MovesTextColorStart;

        /// <summary>
        /// Number of times the player ran out of moves. It selects the NoMovesPanel entry and
        /// lowers the ease spacing in ManipulatefallingObjects.
        /// </summary>
        private int noMoreMovesCount;

        /// <summary>
        /// OnPlayobjectDestroyed calls these from priority 8 down to 0.
        /// </summary>
        public List<PlayobjectDestroyedEvent> OnPlayobjectDestroyedEvents = new List<PlayobjectDestroyedEvent>();
        /// <summary>
        /// Caches the TextMesh of each pooled score text object, so GetComponent runs once per
        /// object.
        /// </summary>
        private Dictionary<object, TextMesh> scoresTextMeshes = new Dictionary<object, TextMesh>();

        /// <summary>
        /// A press is spent when the two counters are equal. OnPlayerMove copies touchDownCounter
        /// into lastTouchDownCounter, so dragging on after a swap selects nothing until a new touch
        /// down raises touchDownCounter.
        /// </summary>
        int touchDownCounter;
        int lastTouchDownCounter;

        /// <summary>
        /// Created by StartLogic with one unit. DestroyAndMoveRecursive releases that unit only
        /// when a pass finds no changed tiles, so the task that runs the fall-down callbacks waits
        /// for the whole cascade.
        /// </summary>
        CounterByReferance DestroyAndMoveRecursiveFinishCounter;
        /// <summary>
        /// The hint coroutine keeps animating only while this still refers to its own hint.
        /// StopHint sets it to null, which ends any running hint animation.
        /// </summary>
        Hint activeHint;
        /// <summary>
        /// Generation number for the list-based ShowHint. A newer call makes older loops stop.
        /// </summary>
        int hintCountIndex;

        [SerializeField]
        GameObject ShuffleMessage;

        [SerializeField]
        GameObject tutorialFinger;

        /// <summary>
        /// The value -2 marks a cache that has not been read yet. ManipulatefallingObjects loads
        /// each of these once per level, from OverRideEvents and PlayerPrefs.
        /// </summary>
        private int cachedHardLevel = -2;
        private int cachedMaxLevel = -2;
        private int cachedlastLoseLevel = -2;
        private int cachedlastLoseCount = -2;

        public GameObject EndGameItemsParticels;

        
        /// <summary>
        /// Resets Time.timeScale, which TapToSkipEndGameBoostOnClick can raise to 5. It subscribes
        /// CreateStartBoosts before Start calls Create, so the boosts are placed inside Create.
        /// </summary>
        private void Awake() {
            gameOverData = new GameOverData();
            Time.timeScale = 1;
            LogicCount = 0;
            instance = this;
            OnCreateGameFinish += CreateStartBoosts;
            if (AdmobAdsImp.instance != null) {
                AdmobAdsImp.instance.ShowBanner();
            }
        }

        /// <summary>
        /// Subscribes to purchase events only while enabled, and OnDisable removes the same
        /// handler.
        /// </summary>
        private void OnEnable() {
            if (IAPMobile.instance != null) {
                IAPMobile.instance.IAP_BOUGHT_ID_EVENT += OnIapBought;
            }
        }
        private void OnDisable() {
            if (IAPMobile.instance != null) {
                IAPMobile.instance.IAP_BOUGHT_ID_EVENT -= OnIapBought;
            }
        }

        /// <summary>
        /// Any purchase id marks coins as bought for the game-over data.
        /// </summary>
        private void OnIapBought(string id) {
            gameOverData.boughtCoins= true;
        }

        /// <summary>
        /// OnMoveFinish runs right after Create, so the first board gets the same hint, shuffle and
        /// input checks as any finished move.
        /// </summary>
        private void Start() {
            Create();
            OnMoveFinish();
            ColorDestroyEffect.CacheLightningEffect();
            if (!BotActive && !TutorialInGamePanel.instance.showed) {
                UIStartObjectivesPanel.instance.Show(null);
            }
        }

        /// <summary>
        /// Order matters here. ReadLevelJson must run before Board.Create because it sets
        /// Board.instance.TileDatas, and before LevelObjectives.Init because it fills objectives.
        /// OnCreateGameFinish runs after the board exists, so start boosts land on real tiles.
        /// ShuffleOnStart then clears any ready-made three-in-a-row.
        /// </summary>
        private void Create() {
            if (Common.IsHeartsActive()) {
                LivesManager.TakeLive();
            }

            //set up randomizer
            RandomManager.Init(0, 10000, 0);
            BotActive = false;

            SetUpBars();
            ReadLevelJson();
            UpdateMovesUI();
            Board.instance.Create();
            LevelObjectives.instance.Init(objectives);
            BoostsHandler.instance.ManagedStart();
            if (OnCreateGameFinish != null) {
                OnCreateGameFinish();
            }
            CacheEffects();

            if (AnalyticsHandler.instance != null) {
                AnalyticsHandler.instance.OnLevelStarted(GameHandler.FileLevel);
            }

            ShuffleOnStart();
            //start hint
            StartHint();


        }

        /// <summary>
        /// Places BoostData.Count boosts, using boost types 1, 2 and so on up to Count in order,
        /// each on a different random coloured tile. For example, Count 2 puts type 1 on one tile
        /// and type 2 on another. The loop stops early when no tiles are left.
        /// </summary>
        private void CreateStartBoosts() {
            List<Tile> tiles = Board.instance.GetTilesAllColors(true);
            for (int i = 1; BoostData != null && i <= BoostData.Count && tiles.Count > 0; i++) {
                Tile tile = tiles[RandomManager.GetRandom(0, tiles.Count)];
                tiles.Remove(tile);
                BoostsHandler.CreateBoost(tile, (BoostsHandler.BoostType)i, new CounterByReferance());
            }
            BoostData = null;
        }

        /// <summary>
        /// Reshuffles without animation if any usable tile already sits in a three-in-a-row, or if
        /// GetHint finds no move. The scan stops at the first match because Shuffle rechecks the
        /// whole board.
        /// </summary>
        private void ShuffleOnStart() {
            
            for(int i=0;i<Board.Size;i++) {
                for(int j = 0; j<Board.Size; j++) {
                    Tile tile = Board.instance.BoardTiles[i][j];
                    if(tile.CanUseForShuffle()) {
                        List<Tile> list = tile.IsMatchThree();
                        if (list != null) {
                            Shuffle(false);
                            return;
                          
                        }
                    }
                }
            }

            if(GetHint(true) == null) {
                Shuffle(false);
            }
        }

        /// <summary>
        /// All 30 effects are switched on in one loop and off in a second, so all of them exist and
        /// are active at the same moment.
        /// </summary>
        private void CacheEffects() {
            //to prevent micro lags at the start of the game
            List<GameObject> effects = new List<GameObject>();
            for (int i = 0; i < 30; i++) {
                GameObject g = ReferanceHandler.Get(ReferanceHandler.instance.ItemExplodePartical);
                g.transform.position = transform.position;
                g.SetActive(true);
                effects.Add(g);
            }
            for (int i = 0; i < effects.Count; i++) {
                effects[i].SetActive(false);
            }
        }

        /// <summary>
        /// Requires a scene object named "Canvas". The top bar is centred half the canvas height
        /// above its middle and the bottom bar half below, and each gets its panel component added
        /// and activated.
        /// </summary>
        private void SetUpBars() {
            RectTransform parent = GameObject.Find("Canvas").GetComponent<RectTransform>();
            GameObject topBar = GameObject.Instantiate<GameObject>(UICreator.GetTopBar());
            topBar.transform.SetParent(parent);
            topBar.transform.localScale = Vector3.one;
            topBar.transform.localPosition = new Vector3(0, parent.sizeDelta.y * 0.5f, 0);

            GameObject bottomBar = GameObject.Instantiate<GameObject>(UICreator.GetBottomBar());
            bottomBar.transform.SetParent(parent);
            bottomBar.transform.localScale = Vector3.one;
            bottomBar.transform.localPosition = new Vector3(0, -parent.sizeDelta.y * 0.5f, 0);

            TopPanel tp = topBar.AddComponent<TopPanel>();
            tp.Activate();
            BottomPanel bp = bottomBar.AddComponent<BottomPanel>();
            bp.Activate();
            
        }

        /// <summary>
        /// Adding one shifts the draw so colour 0 is never produced. With MaxColor 4, the result is
        /// one of colours 1 to 4.
        /// </summary>
        public PlayObjectBaseLogic.PlayObjectColor GetRandomColor() {

            return (PlayObjectBaseLogic.PlayObjectColor)(RandomManager.GetRandom(0, MaxColor) + 1);
        }

        /// <summary>
        /// Collects the distinct colours of NORMAL_CUBE objects on the board, stopping once
        /// MaxColor different colours are found. With no plain cubes, it falls back to a random
        /// colour in range. The result is a random entry of that list.
        /// </summary>
        public PlayObjectBaseLogic.PlayObjectColor GetRandomColorExsiting() {
            List<PlayObjectBaseLogic.PlayObjectColor> colors = new List<PlayObjectBaseLogic.PlayObjectColor>();

            for (int i = 0; i < Board.instance.BoardTiles.Count; i++) {
                for (int j = 0; j < Board.instance.BoardTiles[i].Count; j++) {
                    if (Board.instance.BoardTiles[i][j].GetMainObject() != null) {

                        if (Board.instance.BoardTiles[i][j].GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE) {
                            PlayObjectBaseLogic.PlayObjectColor color = Board.instance.BoardTiles[i][j].GetMainObject().SubType;
                            if (!colors.Contains(color)) {
                                colors.Add(color);
                            }
                            if (colors.Count >= MaxColor) {
                                break;
                            }
                        }
                    }
                }
                if (colors.Count >= MaxColor) {
                    break;
                }
            }
            if (colors.Count == 0) {
                colors.Add((PlayObjectBaseLogic.PlayObjectColor)(RandomManager.GetRandom(0, MaxColor) + 1));
            }
            return colors[RandomManager.GetRandom(0, colors.Count)];

        }

        /// <summary>
        /// An objective may ask for a specific object to spawn. Otherwise the new object is a plain
        /// cube of random colour. Only objects other than plain cubes, boxes and toys are created
        /// with the ease flag.
        /// </summary>
        public PlayObjectBaseLogic SpawnNewPlayObject(Tile tile) {
            MainAndSub m = LevelObjectives.instance.GetObjectiveObjectToCreate();
            if (m == null) {
                m = new MainAndSub();
                m.Main = PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE;
                m.Sub = (PlayObjectBaseLogic.PlayObjectColor)(RandomManager.GetRandom(0, MaxColor) + 1);
            }

            bool shouldEase = m.Main != PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE && m.Main!=PlayObjectBaseLogic.PlayObjectType.BOX && m.Main!=PlayObjectBaseLogic.PlayObjectType.TOY;

            return Board.instance.CommonCreateNewPlayObject(tile,m.Main, m.Sub, false, shouldEase, 0, false);
        }

        public void OnTouchDownTileOld(Tile tile) {
        }

        /// <summary>
        /// Tap handler: a tap uses an armed boost, or checks the connected group. A lone boost, or
        /// a group of at least two tiles not counting jailed ones, passes. Anything else plays the
        /// can't-click reaction.
        /// </summary>
        public void OnTouchUpTileOld(Tile tile) {
            if (!CanClick || tile == null || MenuPanel.CurrentlyIn != null) {
                MatchThree2Bot.Log("OnTouchUpTile a");
                return;
            }
            if (CanClick && BoostsHandler.instance.BoostActive != BoostsHandler.BoostType.Non) {
                CanClick = false;
                BoostsHandler.instance.UseBoost(tile);
                MatchThree2Bot.Log("OnTouchUpTile b");
                return;
            }

            if (tile.GetTouchableObject(true) == null) {
                MatchThree2Bot.Log("OnTouchUpTile c");
                return;
            }
            List<Tile> connectedTiles = GetConnectedTiles(tile);
            if (connectedTiles.Count == 0) {
                MatchThree2Bot.Log("OnTouchUpTile d");
                return;
            }
            // Jailed tiles are in the group but do not count towards its size.
            int countTiles = connectedTiles.Count;
            for (int i = 0; i < connectedTiles.Count; i++) {
                if (connectedTiles[i].IsJail()) {
                    countTiles--;
                }
            }

            bool isStackBooster = connectedTiles.Count >= 1 && connectedTiles[0].GetTouchableObject(false).GetIsBoost();
            bool isConnectedBooster = connectedTiles.Count >= 2 && !(countTiles < 2);


            if (isStackBooster || isConnectedBooster) {
                dontSendItemCollectEvent = false;
            } else {
                Debug.Log("CANT CLICK");
                tile.OnCantClick(new CounterByReferance());
            }
        }
        
        /// <summary>
        /// The last threshold reached wins: 5 to 6 tiles give Bomb, 7 to 8 give HorizontalRocket,
        /// and 9 or more give ColorTouch. For example, 8 tiles return HorizontalRocket. With ignore
        /// set, or with fewer than 5 tiles, it returns Non.
        /// </summary>
        private PlayObject.PlayObjectType GetCreateSpecialType(int tilesCount, bool ignore) {
            PlayObject.PlayObjectType t = PlayObject.PlayObjectType.Non;
            if (ignore) {
                return t;
            }
            t = (tilesCount >= 5) ? PlayObject.PlayObjectType.Bomb : t;
            t = (tilesCount >= 7) ? PlayObject.PlayObjectType.HorizontalRocket : t;
            t = (tilesCount >= 9) ? PlayObject.PlayObjectType.ColorTouch : t;
            return t;
        }

        /// <summary>
        /// Flood fill from the tile's touchable object. Raising Tile.SearchIndex gives every tile a
        /// fresh visit mark without clearing the marks left by earlier searches. A tile with no
        /// touchable object yields an empty list.
        /// </summary>
        public List<Tile> GetConnectedTiles(Tile tile) {
            List<Tile> connectedTiles = new List<Tile>();
            PlayObjectBaseLogic root = tile.GetTouchableObject(false);
            if (root == null) {
                return connectedTiles;
            }
            SearchRecrusive(root, tile, connectedTiles, ++Tile.SearchIndex);
            return connectedTiles;
        }

        /// <summary>
        /// Visit marks are compared with the static Tile.SearchIndex, so each tile is entered at
        /// most once per search. Two boosts always connect, two non-boosts connect when their
        /// colours match, and a boost never connects to a non-boost. A matching jailed tile is
        /// added, but the search does not spread past it.
        /// </summary>
        void SearchRecrusive(PlayObjectBaseLogic playObjectRoot, Tile tileToSearch, List<Tile> connectedTiles, int searchIndex) {
            if (tileToSearch.RecursiveSearchCounter == Tile.SearchIndex) {
                return;
            }
            tileToSearch.RecursiveSearchCounter = Tile.SearchIndex;
            bool match = false;
            PlayObjectBaseLogic otherObject = tileToSearch.GetTouchableObject(false);
            if (otherObject != null) {

                bool isSwitchesMatch = playObjectRoot.GetIsBoost() || otherObject.GetIsBoost();
                bool isBoosts = playObjectRoot.GetIsBoost() && otherObject.GetIsBoost();
                bool isSameColor = (playObjectRoot.SubType == otherObject.SubType);
                match = isBoosts || (isSameColor && !isSwitchesMatch) ;
            }

            
            if (match) {
                connectedTiles.Add(tileToSearch);
                if (tileToSearch.IsJail()) {
                    return;
                }
                for (int i = 0; i < tileToSearch.Neighbors.Count; i++) {
                    SearchRecrusive(playObjectRoot, tileToSearch.Neighbors[i], connectedTiles, searchIndex);
                }
            }
        }

        /// <summary>
        /// Ignored while a menu panel is open. Raising the counter starts a new press, so the first
        /// tile of this press can be selected.
        /// </summary>
        public void OnTouchDownTile(Tile tile) {
            if(MenuPanel.CurrentlyIn != null) {
                return;
            }
            touchDownCounter++;
            OnTouchMoveTile(tile);
        }

        /// <summary>
        /// A null, untouchable or already spent press clears the whole selection instead of adding
        /// to it. Nothing happens while input is blocked or a boost is armed.
        /// </summary>
        public void OnTouchMoveTile(Tile tile) {

            if (MenuPanel.CurrentlyIn != null) {
                return;
            }
            MatchThree2Bot.Log("OnTouchMoveTile a called + CanClick " + CanClick);
            if (CanClick && BoostsHandler.instance.BoostActive == BoostsHandler.BoostType.Non) {

                if (tile == null || tile.GetTouchableObject(true) == null) {
                    tile = null;
                }
                if (touchDownCounter == lastTouchDownCounter) {
                    tile = null;
                    //selected tiles are null
                }
                OnSelectedTilesChanged(tile, false);
            }
        }


        /// <summary>
        /// With a boost armed, releasing on a tile fires the boost there and blocks input.
        /// Otherwise, releasing drops any half-made selection.
        /// </summary>
        public void OnTouchUpTile(Tile tile) {
            if (tile == null || MenuPanel.CurrentlyIn != null) {
                return;
            }

            
            if (CanClick && BoostsHandler.instance.BoostActive != BoostsHandler.BoostType.Non) {
                CanClick = false;
                BoostsHandler.instance.UseBoost(tile);
                return;
            }

            if (touchDownCounter == lastTouchDownCounter || tile.GetTouchableObject(true) == null) {
                tile = null;
                //selected tiles are null
            }

            if (CanClick) {
                OnSelectedTilesChanged(null, true);
            }
        }

        /// <summary>
        /// Becomes null when the selection is cleared. OnSelectedTilesChanged creates a new list
        /// when the next tile arrives.
        /// </summary>
        public List<Tile> SelectedTiles = new List<Tile>();
        /// <summary>
        /// Starts at -5, so the distance check in OnMoveFinish already allows a cheer at move 1,
        /// because 1 - (-5) = 6 &gt; 5.
        /// </summary>
        private int lastShowenMove = -5;

        /// <summary>
        /// Filled through OnTileChanged. DestroyAndMoveRecursive copies and clears it on every
        /// pass, and each pass works only from these tiles.
        /// </summary>
        public List<Tile> ChangedTiles = new List<Tile>();


        /// <summary>
        /// A null tile clears the selection and unselects its tiles. Otherwise the tile is added
        /// once. At exactly two tiles, neighbours make a move and non-neighbours reset the
        /// selection, so the list never grows past two.
        /// </summary>
        private void OnSelectedTilesChanged(Tile tile, bool mouseUp) {
            MatchThree2Bot.Log("OnSelectedTilesChanged called " + tile + " is null ? "+ (tile == null));
            if (tile == null) {

                if (SelectedTiles != null) {
                    for (int i = 0; i < SelectedTiles.Count; i++) {
                        SelectedTiles[i].OnUnSelect();
                    }
                }
                SelectedTiles = null;
                return;
            }

            if(SelectedTiles == null) {
                SelectedTiles = new List<Tile>();
            }

            if (!SelectedTiles.Contains(tile)) {
                SelectedTiles.Add(tile);
            }

            if (SelectedTiles.Count == 2) {
                if (SelectedTiles[0].Neighbors.Contains(SelectedTiles[1])) {
                    OnPlayerMove();
                } else {
                    OnSelectedTilesChanged(null, false);
                    MatchThree2Bot.Log("error b");
                }
            } else {
                MatchThree2Bot.Log("error c");
            }
        }

        /// <summary>
        /// Blocks input and stops the hint. It copies the selection before clearing it, swaps the
        /// two objects, and decides whether the swap makes a match. It then animates the swap, and
        /// the swap back when there is no match. Finally it either starts StartLogic or restores
        /// input.
        /// </summary>
        void OnPlayerMove() {
            if (OnPlayerMoveEvent != null) {
                OnPlayerMoveEvent();
            }
            MatchThree2Bot.Log("OnPlayerMove");
            CanClick = false;
            StopHint();
            //hidinng selection

            List<Tile> selectedCopyTiles = new List<Tile>();
            for (int i = 0; i < SelectedTiles.Count; i++) {
                selectedCopyTiles.Add(SelectedTiles[i]);
            }

            OnSelectedTilesChanged(null, false);

            //reset mouse up to default
            lastTouchDownCounter = touchDownCounter;
            //getting most top object in the tile
            Tile tileClicked = selectedCopyTiles[0];
            Tile tileTwo = selectedCopyTiles.Count == 2 ? selectedCopyTiles[1] : null;

            PlayObjectBaseLogic objectClicked = null;
            PlayObjectBaseLogic objectTwo = null;

            objectClicked = selectedCopyTiles[0].GetMainObject();
            if (selectedCopyTiles.Count == 2) {
                objectTwo = selectedCopyTiles[1].GetMainObject();
            }

            //examine if we can make switch logic flow
            bool shouldDirectSwitch = objectClicked != null && objectTwo != null && tileTwo.GetTouchableObject(true) != null;

            bool shouldDestroy = false;
            List<MatchResult> shapesMatches = new List<MatchResult>();

            if (shouldDirectSwitch) {

                //update color if it include color destroy or color switch
                System.Func<PlayObjectBaseLogic, bool> IsSpecialBoost = (obj) => {
                    if (obj != null &&
                    (obj.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY ||
                    obj.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH)) {
                        return true;
                    }
                    return false;
                };


                // colorHitter becomes the ordinary piece, the clicked one unless that is special.
                // colorReceiver becomes the special piece, the second one unless only the clicked
                // one is special. Example: a clicked COLOR_DESTROY swapped with a red cube gives
                // hitter = red cube and receiver = the COLOR_DESTROY.
                PlayObjectBaseLogic colorHitter = tileClicked.GetMainObject();
                if (IsSpecialBoost(colorHitter)) {
                    colorHitter = tileTwo.GetMainObject();
                }

                PlayObjectBaseLogic colorReceiver = tileTwo.GetMainObject();
                if (!IsSpecialBoost(colorReceiver)) {
                    colorReceiver = tileClicked.GetMainObject();
                }

                // When both pieces have the same colour, the special piece is given a different
                // existing colour instead, if the board has one within 20 tries.
                if (colorHitter != null && colorHitter.CanBeUsedForShapesMatch() && colorReceiver != null && IsSpecialBoost(colorReceiver)) {
                    if (colorReceiver.SubType == colorHitter.SubType) {
                        PlayObjectBaseLogic.PlayObjectColor c = GetRandomColorExsiting();
                        // Redraws at most 20 more times, so the result can still match the
                        // receiver's colour on a one-colour board.
                        int magikFuse = 20;
                        while (c == colorReceiver.SubType && magikFuse-- > 0) {
                            c = GetRandomColorExsiting();
                        }
                        colorReceiver.HitSubType = c;
                    } else {
                        colorReceiver.HitSubType = colorHitter.SubType;
                    }
                }


                // Cleared before the swap, so later passes work only from tiles recorded from here
                // on.
                ChangedTiles.Clear();


                //switch the objects
                objectClicked.SetTile(tileTwo);
                objectTwo.SetTile(tileClicked);

                // Two boosts swapped together always count as a match: one result whose starter is
                // the clicked tile and whose members are both tiles.
                if(tileClicked.GetMainObject().GetIsBoost() && tileTwo.GetMainObject().GetIsBoost()) {
                    //boost with boost
                    MatchResult m = new MatchResult();
                    m.starter = tileClicked;
                    m.members = new List<Tile> { tileClicked, tileTwo };
                    shapesMatches.Add(m);
                } else {
                    // A colour destroy swapped with anything that is not a boost also always
                    // matches. It is flagged as hit by the player and takes the other piece's
                    // colour.
                    if (colorReceiver != null && colorReceiver.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY) {
                        //color destory and board switch 

                        colorReceiver.hitByPlayerMove = true;
                        colorReceiver.HitSubType = colorHitter.SubType;
                        MatchResult m = new MatchResult();
                        m.starter = tileClicked;
                        m.members = new List<Tile> { tileClicked, tileTwo };
                        shapesMatches.Add(m);
                    }
                }
            }

            //simulate player move to detect shapes match
            if (shapesMatches.Count == 0) {
                for (int i = 0; i < selectedCopyTiles.Count; i++) {
                    Tile tileChecked = selectedCopyTiles[i];//check imidiete match for this tile

                    List<Tile> tiles = new List<Tile>() { tileChecked };
                    List<Tile> allConcationTiles = new List<Tile>();
                    MatchLogic.FindNearTilesByColor(selectedCopyTiles[i], selectedCopyTiles[i], allConcationTiles, ++MatchLogic.RecursiveSearchCounter, false);
                    shapesMatches.AddRange(MatchLogic.GetShapesMatchResults(tiles, allConcationTiles, false));
                }
            }
            shouldDestroy = shapesMatches.Count > 0;



            // Two units held until the animations run. With a direct swap, each of the two swap
            // animations' callbacks releases one.
            CounterByReferance matchCounter = new CounterByReferance();

          
            //a fake counter increase to prevent all inner continue statments to finish too fast befor becoming asynch
            matchCounter.counter++;
            matchCounter.counter++;
            

            if (shouldDirectSwitch) {
                // Holds the swap-back task until both forward animations have finished.
                CounterByReferance moveStartCounter = new CounterByReferance();

                moveStartCounter.counter++;
                moveStartCounter.counter++;
                //moving to target position
                TasksManager.CreateTask(true, null).AddAction(() => {
                    //fake raise for better visual
                    objectClicked.GetUI().OnSwitch(true);
                    StartCoroutine(MoveObjectToTile(objectClicked.GetUI(), 0, new CounterByReferance(), () => {
                        objectClicked.GetUI().OnSwitch(false);
                        moveStartCounter.counter--;
                        matchCounter.counter--;
                    }));
                    StartCoroutine(MoveObjectToTile(objectTwo.GetUI(), 0, new CounterByReferance(), () => {
                        moveStartCounter.counter--;
                        matchCounter.counter--;
                    }));
                });


                // With no match, two more units are added, one for each return animation. The
                // objects are moved back to their original tiles, so the board logic is unchanged.
                if (!shouldDestroy) {
                    //move back because no boost match are existing
                    matchCounter.counter++;
                    matchCounter.counter++;
                    TasksManager.CreateTask(true, moveStartCounter).AddAction(() => {
                        objectClicked.GetUI().OnSwitch(true);
                        // move objects switch back
                        objectClicked.SetTile(tileClicked);
                        objectTwo.SetTile(tileTwo);

                        StartCoroutine(MoveObjectToTile(objectClicked.GetUI(), 0, new CounterByReferance(), () => {
                            objectClicked.GetUI().OnSwitch(false);
                            matchCounter.counter--;
                        }));
                        StartCoroutine(MoveObjectToTile(objectTwo.GetUI(), 0, new CounterByReferance(), () => {
                            matchCounter.counter--;
                        }));
                    });

                }

            }

            // Runs after every swap animation. A match starts the logic flow; otherwise input and
            // the hint come back without a move being counted.
            TasksManager.CreateTask(true, matchCounter).AddAction(() => {


                if (shouldDestroy) {
                    StartLogic(shapesMatches);
                } else {
                    MatchThree2Bot.Log("OnPlayerMove error");
                    StartHint();
                    CanClick = true;
                }
            });
        }

        /// <summary>
        /// One pass of the cascade. With changed tiles, it builds match results from them and
        /// starts destroying; after 0.1 s it starts StartMovmentNew, which calls this method again
        /// with ignore set. With no changed tiles, it releases the StartLogic finish counter, and
        /// that ends the cascade.
        /// </summary>
        private void DestroyAndMoveRecursive(bool ignoreCreationAndMove) {

            if (ChangedTiles.Count > 0) {
                LogicCount++;

                //get all shapesMatches in changed tiles find the lowst spot to lower the tile
                List<MatchResult> matchesResults = new List<MatchResult>();

                //get all matchs according to changed tiles
                CounterByReferance connectingCounter = new CounterByReferance();


                // Copies are taken and ChangedTiles is cleared, so tiles changed while this pass
                // destroys and drops objects go into the next pass.
                List<Tile> allChangedTiles = new List<Tile>(ChangedTiles);
                List<Tile> impactedBoardSwitchs = new List<Tile>(ChangedTiles);

                ChangedTiles.Clear();

                // Exactly two changed tiles both holding boosts, outside a cascade, become one
                // result: starter is the second tile, member is the first. StartDestroy reads this
                // shape as a boost combo.
                bool isFreeClickeBoostExchangeBoosts = !ignoreCreationAndMove && allChangedTiles.Count == 2 && allChangedTiles[0].GetMainObject().GetIsBoost() && allChangedTiles[1].GetMainObject().GetIsBoost();
                if (isFreeClickeBoostExchangeBoosts) {
                    MatchResult m = new MatchResult();
                    m.starter = allChangedTiles[1];
                    m.members = new List<Tile> { allChangedTiles[0] };
                    matchesResults.Add(m);
                } else {
                    // A tile is dropped at once if it has no object, or if its object can neither
                    // form shapes nor is a one-tile switch boost. A tile is also dropped when its
                    // group comes back empty.
                    while (allChangedTiles.Count > 0) {
                        Tile t = allChangedTiles[0];
                        PlayObjectBaseLogic p = t.GetMainObject();

                        if (p == null || (!p.CanBeUsedForShapesMatch() && !p.GetIsOneTileSwitchBoost())) {
                            allChangedTiles.RemoveAt(0);
                            continue;
                        }

                        List<Tile> allConcationTiles = new List<Tile>();
                        MatchLogic.FindNearTilesByColor(t, t, allConcationTiles, ++MatchLogic.RecursiveSearchCounter, ignoreCreationAndMove);

                        if (allConcationTiles.Count == 0 ) {
                            allChangedTiles.RemoveAt(0);
                            if (p.MainType != PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY) {
                                continue;
                            }
                            //we made match with colors destory on boat colors destroy - no shapes matches
                            if (p.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY && p.hitByPlayerMove) {
                                MatchResult m = new MatchResult();
                                m.starter = p.CurrentTile;
                                m.members = new List<Tile>();
                                matchesResults.Add(m);
                            }
                        }

                        //remove from allchanged tiles only if we have some matches, othrwise we will reach infinite loop
                        for (int i = 0; i < allConcationTiles.Count; i++) {
                            if (allChangedTiles.Contains(allConcationTiles[i])) {
                                allChangedTiles.Remove(allConcationTiles[i]);
                            }

                        }

                        List<Tile> copyAllConcationTiles = new List<Tile>(allConcationTiles);
                        // COLOR_SWITCH tiles stay as possible starters only if they were among
                        // this pass's changed tiles. The full group is still passed to MatchLogic.
                        for (int i = copyAllConcationTiles.Count - 1; i >= 0; i--) {
                            if (copyAllConcationTiles[i].GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH && !impactedBoardSwitchs.Contains(copyAllConcationTiles[i])) {
                                copyAllConcationTiles.RemoveAt(i);
                            }
                        }

                        List<MatchResult> tmpList = MatchLogic.GetShapesMatchResults(copyAllConcationTiles, allConcationTiles, ignoreCreationAndMove);
                        // Adds up matches for the cheer check in OnMoveFinish.
                        matchesMade += tmpList.Count;
                        matchesResults.AddRange(tmpList);

                    }
                }


                // With no shape matches, objects on changed tiles flagged as hit by the player or
                // forced to hit become starter-only results, together with any forced object
                // elsewhere on the board. The result list can be empty, and StartDestroy then hits
                // nothing.
                if (matchesResults.Count == 0) {
                    List<PlayObjectBaseLogic> forceObjs = new List<PlayObjectBaseLogic>();
                    for (int i = impactedBoardSwitchs.Count - 1; i >= 0; i--) {
                        if (impactedBoardSwitchs[i].GetMainObject() != null && (impactedBoardSwitchs[i].GetMainObject().hitByPlayerMove || impactedBoardSwitchs[i].GetMainObject().forceHitOnFinishMatch)) {
                            forceObjs.Add(impactedBoardSwitchs[i].GetMainObject());
                        }
                    }

                    for (int i = 0; i < Board.Size; i++) {
                        for (int j = 0; j < Board.Size; j++) {
                            PlayObjectBaseLogic obj = Board.GetTile(i, j, false).GetMainObject();
                            if (obj != null && obj.forceHitOnFinishMatch) {
                                if (!forceObjs.Contains(obj)) {
                                    forceObjs.Add(obj);
                                }
                            }
                        }
                    }

                    List<MatchResult> collect = new List<MatchResult>();
                    for (int i = 0; i < forceObjs.Count; i++) {
                        MatchResult m = new MatchResult();
                        m.starter = forceObjs[i].CurrentTile;
                        m.members = new List<Tile>();
                        collect.Add(m);
                    }
                    matchesResults = collect;
                }

                


                // The unit is released only after StartDestroy has been called. StartDestroy
                // raises the same counter itself, so the delay below waits for all destruction
                // work.
                CounterByReferance destroyCounter = new CounterByReferance();
                destroyCounter.counter++;

                TasksManager.CreateTask(false, null).AddAction(() => {
                    StartDestroy(matchesResults, destroyCounter, 0, ignoreCreationAndMove);
                    destroyCounter.counter--;
                });


                //creating a little delay between all kunds
                CounterByReferance delayCounter = new CounterByReferance();
                delayCounter.counter++;
                TasksManager.CreateTimedTask(false, 0.1f, destroyCounter).AddAction(() => {
                    delayCounter.counter--;
                });

                CounterByReferance movementCounter = new CounterByReferance();
                movementCounter.counter++;
                TasksManager.CreateTask(false, delayCounter).AddAction(() => {
                    StartCoroutine(StartMovmentNew(movementCounter));
                    movementCounter.counter--;
                });

            } else {
                DestroyAndMoveRecursiveFinishCounter.counter--;
            }
        }

        /// <summary>
        /// ignoreCreationAndMove is true for cascade repeats and end-of-game passes: no move is
        /// counted and the tutorial finger stays as it is. The shapesMatches argument is not read;
        /// results come from ChangedTiles in DestroyAndMoveRecursive.
        /// </summary>
        public void StartLogic(List<MatchResult> shapesMatches, bool ignoreCreationAndMove = false) {
            MatchThree2Bot.Log("StartLogic");
            StopHint();
            LogicCount++;
            CanClick = false;

            if (!ignoreCreationAndMove) {
                MovesUsed++;
            }
            UpdateMovesUI();

            if (OnMoveStart != null) {
                OnMoveStart();
            }
            if (!ignoreCreationAndMove) {
                OnMoveStartTutorial();
            }



            if (!OnlyLogic) {
                TasksManager.CreateTask(true, null).AddAction(() => {
                    StartCoroutine(DisableNearBoostEffects());
                });
            }


            // A new finish counter for each StartLogic call. It holds one unit until a cascade
            // pass finds nothing to change.
            DestroyAndMoveRecursiveFinishCounter = new CounterByReferance();
            DestroyAndMoveRecursiveFinishCounter.counter++;
            DestroyAndMoveRecursive(ignoreCreationAndMove);


            bool requireRepeatOfLogicFlow = false;
            List<Tile> repeatHitTiles = new List<Tile>();


            // Holds one unit that is released either when there are no callbacks or just before
            // the last callback runs.
            CounterByReferance fallFinishCounter = new CounterByReferance();
            fallFinishCounter.counter++;

            
            // After the cascade, the OnFallDownFinish callbacks run in a chain: each task waits
            // for the previous callback's loopCounter. The last callback receives
            // fallFinishCounter, so the final step waits for whatever work it adds. Example with
            // two callbacks: the first runs with its own loopCounter, and the second waits for
            // that counter and then runs with fallFinishCounter.
            TasksManager.CreateTask(false, DestroyAndMoveRecursiveFinishCounter).AddAction(() => {

                CounterByReferance nextCounter = null;

                // The values are copied, so callbacks may add or remove entries without breaking
                // this loop.
                List<Func<CounterByReferance, bool, List<Tile>, bool>> funcList = new List<Func<CounterByReferance, bool, List<Tile>, bool>>(OnFallDownFinish.Values);


                if (funcList.Count == 0) {
                    fallFinishCounter.counter--;
                }


                for (int i = 0; i < funcList.Count; i++) {
                    // Copies for the closure, so each task sees its own index, count and callback
                    // instead of the loop variable.
                    int listI = i;
                    int listCount = funcList.Count;
                    Func<CounterByReferance, bool, List<Tile>, bool> listItem = funcList[i];
                    bool shouldRepeat = false;
                    CounterByReferance loopCounter = new CounterByReferance();
                    loopCounter.counter++;
                    
                    TasksManager.CreateTask(false, nextCounter).AddAction(() => {

                        bool isLastOne = listI == (listCount - 1);
                        if (isLastOne) {
                            fallFinishCounter.counter--;
                        }


                        shouldRepeat = listItem(isLastOne ? fallFinishCounter : loopCounter, ignoreCreationAndMove, repeatHitTiles);
                        if (shouldRepeat) {
                            requireRepeatOfLogicFlow = true;
                        }
                        // Releases the unit added when loopCounter was created. Any units the
                        // callback added keep the next callback waiting.
                        loopCounter.counter--;
                    });

                    nextCounter = loopCounter;
                }


            });

            // If any callback asked for a repeat, each tile it returned becomes a starter-only
            // result and is also added to ChangedTiles, so the repeated pass starts from those
            // tiles without counting a move. Otherwise the move is finished.
            TasksManager.CreateTask(false, fallFinishCounter).AddAction(() => {
                //repeat
                if (requireRepeatOfLogicFlow) {
                    List<MatchResult> repeatList = new List<MatchResult>();
                    for (int i = 0; i < repeatHitTiles.Count; i++) {
                        MatchResult m = new MatchResult();
                        m.starter = repeatHitTiles[i];
                        m.members = new List<Tile>();
                        repeatList.Add(m);
                        if (!ChangedTiles.Contains(repeatHitTiles[i])) {
                            ChangedTiles.Add(repeatHitTiles[i]);
                        }
                    }

                    StartLogic(repeatList, true);
                } else {
                    OnMoveFinish();
                }
            });

        }

        /// <summary>
        /// Resets the refill count used by ManipulatefallingObjects. It then checks the win, then
        /// the loss, then whether a move exists. Two adjacent boosts count as an available move and
        /// prevent a shuffle.
        /// </summary>
        public void OnMoveFinish() {
            objectsFallDownTimes = 0;
            bool hintResult = NearBoostEffects();


            if (OnMoveFinishEvent != null) {
                OnMoveFinishEvent();
            }

            bool gameIsOver = false;

            // The win branch runs again after each end-of-game pass, because those passes end here
            // too. The first win shows the message, or starts at once for the bot, and later calls
            // go straight to GameEndBoosts until it records the win.
            if (LevelObjectives.instance.DidWin()) {
                //win
                if (OnGameOver != null) {
                    OnGameOver(true, false);
                }
                gameIsOver = true;
                dontSendItemCollectEvent = true;

                // From here on, refills and random colours draw from six colours.
                MaxColor = 6;

                if (!BeforeBoostsCall) { 
                    BeforeBoostsCall = true;
                    MovesUsedBeforeEndMissles = MovesUsed;
                    if (!BotActive) {
                        BeforeBoostsMessage.instnace.Show(()=> {
                            TapToSkipEndGameBoostButton.SetActive(true);
                            GameEndBoosts();
                        });
                        EndGameItemsParticels.SetActive(true);

                    } else {
                        GameEndBoosts();
                    }
                } else {
                    GameEndBoosts();
                }

            } else if (MovesUsed >= MaxMoves) {
                //lose
                if (OnGameOver != null) {
                    OnGameOver(false, true);
                }
                gameIsOver = true;
                if (OnlyLogic) {
                    return;
                }

                OnNoMoreMoves();
                noMoreMovesCount++;
            }


            if (gameIsOver) {
                MatchThree2Bot.Log("gameover 1");
                return;
            } else {
                // With no hint and no adjacent boosts, the board is shuffled; Shuffle itself
                // reports a loss if it fails. A second empty hint check ends the move without
                // re-enabling input.
                Hint h = GetHint(true);
                if (h == null) {
                    if (!hintResult) {
                        Shuffle(true);
                    }
                }

                h = GetHint(true);
                if (h == null) {
                    if (!hintResult) {
                        gameIsOver = true;
                    }
                }
                if (gameIsOver) {
                    Debug.LogError("GAME OVER SHUFFLE WONT HELP");
                    MatchThree2Bot.Log("gameover 2");
                    return;
                }

                CanClick = true;
                if (OnCanClick != null) {
                    OnCanClick();
                }
                OnMoveFinishTutorial();
                StartHint();

                // The cheer needs at least 4 matches and one objective step in this move, more
                // than 5 moves since the last cheer, and more than 4 moves left. Example:
                // MovesUsed 10, last shown at -5, MaxMoves 20 gives 15 > 5 and 10 > 4, so the
                // cheer shows; the texts cycle through indexes 0, 1 and 2.
                if (matchesMade >= 4 && objectiveAdvanced >= 1 && Mathf.Abs(MovesUsed - lastShowenMove) > 5 && MaxMoves - MovesUsed > 4) {
                    cheerText.transform.position = new Vector3(0, Board.GetTile(4,6,false).GetPosition().y, 0);
                    cheerText.Show(cheerTextIndex % 3);
                    cheerTextIndex++;
                    lastShowenMove = MovesUsed;
                }
                matchesMade = 0;
                objectiveAdvanced = 0;


            }

        }

        public CheerText cheerText;
        /// <summary>
        /// Static, so the cheer text rotation carries over between levels.
        /// </summary>
        private static int cheerTextIndex = 0;
        public int matchesMade = 0;
        public int objectiveAdvanced = 0;
        

        /// <summary>
        /// Skipped entirely for the bot except for the OnGameOver event. A level above the stored
        /// maximum counts as a reward, and every third such level in normal mode also gets a loot
        /// box: for example, level 9 with stored maximum 8 gets both.
        /// </summary>
        public void OnGameWin() {
            if (!BotActive) {
                int maxLevel = PlayerPrefs.GetInt("mlc" + Common.GetCurrentGameModePrefix());
                bool reward = maxLevel < LevelNumber;
                bool lootBoxReward = LevelNumber % 3 == 0 && reward && Common.GAME_MODE == Common.EGAME_MODE.NORMAL;
                if (reward) {
                    PlayerPrefs.SetInt("mlc" + Common.GetCurrentGameModePrefix(), LevelNumber);
                }

                AnalyticsHandler.instance.TrySendDay1Level10Event();
                //registering stars
                int prevStars = PlayerPrefs.GetInt("lsta" + Common.GetCurrentGameModePrefix() + LevelNumber);
                int prevScore = PlayerPrefs.GetInt("lsco" + Common.GetCurrentGameModePrefix() + LevelNumber);
                int prevStarsDelta = 0;
                // Only a rise in stars is saved. The rise is what star events receive, so
                // replaying for the same stars adds 0.
                if (prevStars < GetStarsCount()) {
                    prevStarsDelta = (GetStarsCount() - prevStars);
                    PlayerPrefs.SetInt("lsta" + Common.GetCurrentGameModePrefix() + LevelNumber, GetStarsCount());
                }
                
                if(Common.GAME_MODE == Common.EGAME_MODE.HILL_EVENT) {
                    EventHillManager.LastWinStarsDelta = prevStarsDelta;
                }

                if(Common.GAME_MODE == Common.EGAME_MODE.NORMAL) {
                    EventChestStars.LastWinStarsDelta = prevStarsDelta;
                    EventChestStars.LastWinLevel = LevelNumber;
                    if (prevStarsDelta > 0) {
                        if(LevelNumber > 5) {
                            EventStarLeague.SendStarDelta(prevStarsDelta);
                            EventStarLeagueMapButton.STAR_DELTA = prevStarsDelta;
                        }
                    }
                }



                if (prevScore < ScoreMade) {
                    PlayerPrefs.SetInt("lsco" + Common.GetCurrentGameModePrefix() + LevelNumber, ScoreMade);
                }

                gameOverData.win = true;
                gameOverData.reward = lootBoxReward;
                gameOverData.score = ScoreMade;
                gameOverData.movesUsed = MovesUsedBeforeEndMissles;

                // Tries to win are the stored loss count if the last loss was on this level, and 0
                // otherwise. Winning that level resets the stored count to 0.
                int prevTrysLevel = PlayerPrefs.GetInt("looslvl" + Common.GetCurrentGameModePrefix());
                int prevTrys = PlayerPrefs.GetInt("looscou" + Common.GetCurrentGameModePrefix());

                
                prevTrys = LevelNumber != prevTrysLevel ? 0 : prevTrys;
                if (LevelNumber == prevTrysLevel) {
                    PlayerPrefs.SetInt("looscou" + Common.GetCurrentGameModePrefix(), 0);
                }


                gameOverData.trysToWin = prevTrys;

                GameOverPanel.instnace.SetUp(gameOverData);

                if (reward) {
                    EventStartLevelWithBoost.AddProgress(LevelNumber);
                    EventCompleteLevels.AddProgress(LevelNumber);
                }

                EventCollectStars.AddProgress(prevStarsDelta);
                EventChestStars.AddProgress(prevStarsDelta);
            }

            if (OnGameOver != null) {
                OnGameOver(true, true);
            }
        }

        /// <summary>
        /// The panel receives how many times moves already ran out, before this one is counted.
        /// </summary>
        void OnNoMoreMoves() {
            NoMovesPanel.instnace.ShowWithIndex(noMoreMovesCount, LevelNumber);
            Audio.instance.playSound("OutOfMoves", 0.15f);
         
        }

        /// <summary>
        /// Adds a try for this level: if the stored loss level matches, the count goes up by one,
        /// otherwise it restarts at 1. For example, a second loss on level 12 after one earlier
        /// loss stores 2. Progress for the level-streak events is then reset.
        /// </summary>
        public void OnGameLose() {


            if (!BotActive) {
                int prevTrysLevel = PlayerPrefs.GetInt("looslvl" + Common.GetCurrentGameModePrefix());
                int prevTrys = PlayerPrefs.GetInt("looscou" + Common.GetCurrentGameModePrefix());
                prevTrys = LevelNumber == prevTrysLevel ? prevTrys + 1 : 1;
                PlayerPrefs.SetInt("looslvl" + Common.GetCurrentGameModePrefix(), LevelNumber);
                PlayerPrefs.SetInt("looscou" + Common.GetCurrentGameModePrefix(), prevTrys);
            }

            if (OnGameOver != null) {
                OnGameOver(false, true);
            }
            if (!OnlyLogic && !BotActive) {
                GameOverPanel.instnace.SetUp(false, false, ScoreMade, MovesUsed, 0);
            }
            EventCompleteLevels.ResetProgress();
            EventCollectStars.ResetProgress();
            EventCollectItems.ResetProgress();
            EventStartLevelWithBoost.ResetProgress();
        }

        /// <summary>
        /// A restart adds a try the same way a loss does, but only once at least 7 moves have been
        /// used.
        /// </summary>
        public void OnRestart() {

            if(MovesUsed < 7) {
                //not count people who get really close to win but playing again
                return;
            }

            int prevTrysLevel = PlayerPrefs.GetInt("looslvl" + Common.GetCurrentGameModePrefix());
            int prevTrys = PlayerPrefs.GetInt("looscou" + Common.GetCurrentGameModePrefix());
            prevTrys = LevelNumber == prevTrysLevel ? prevTrys + 1 : 1;
            PlayerPrefs.SetInt("looslvl" + Common.GetCurrentGameModePrefix(), LevelNumber);
            PlayerPrefs.SetInt("looscou" + Common.GetCurrentGameModePrefix(), prevTrys);

        }

        /// <summary>
        /// Gives back moves by lowering MovesUsed, clears the cheer counters, and runs OnMoveFinish
        /// again so input and hints resume.
        /// </summary>
        public void OnMoreMoves(int amount) {
            matchesMade = 0;
            objectiveAdvanced = 0;
            gameOverData.boughtMoves = true;
            MovesUsed -= amount;
            UpdateMovesUI();
            OnMoveFinish();
        }



        /// <summary>
        /// Holds counter for its whole run and releases it in the final task. It marks the matched
        /// objects, works out which tiles to hit, and for boost combos plays the combine effect and
        /// turns targets into new boosts. It then creates any special objects from shape results
        /// and sends a hit tree through the tiles. Each stage waits on the previous stage's
        /// counter.
        /// </summary>
        void StartDestroy(List<MatchResult> shapesMatches, CounterByReferance counter, float startDelay, bool ignoreCreation=false) {

            counter.counter++;

            List<Tile> tilesToHit = new List<Tile>();
            Tile tileClicked = shapesMatches.Count > 0 ? shapesMatches[0].starter : null;
            // True only outside cascades for a single result with exactly one member, the shape
            // built for two swapped boosts.
            bool clicked_on_boost = !ignoreCreation && shapesMatches.Count == 1 && shapesMatches[0].members.Count == 1;//indicates if we clicked on boost without switch

            bool enlargeAndFade = false;
            Action actBoostEffect = null;


            bool forceBoost = false;
            List<Tile> allShapesTiles = new List<Tile>();
            // Gathers every member and starter once. Bombs inside a colour destroy's result are
            // flagged as hit by the player so they fire too.
            for (int i = shapesMatches.Count - 1; i >= 0; i--) {
                allShapesTiles.AddRange(shapesMatches[i].members);
                if (!allShapesTiles.Contains(shapesMatches[i].starter)) {
                    allShapesTiles.Add(shapesMatches[i].starter);
                }
                if (shapesMatches[i].starter.GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY) {
                    for (int j = 0; j < shapesMatches[i].members.Count; j++) {
                        if (shapesMatches[i].members[j].GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.BOMB) {
                            shapesMatches[i].members[j].GetMainObject().hitByPlayerMove = true;
                        }
                    }
                }
            }

            //call all changed objects for hitByPlayerMove event
            for (int i = allShapesTiles.Count - 1; i >= 0 && !ignoreCreation; i--) {
                if (allShapesTiles[i].IsJail()) {
                    continue;
                }
                PlayObjectBaseLogic o = allShapesTiles[i].GetMainObject();
                o.hitByPlayerMove = true;
            }



            // The unit added here is released at the end of the first task. Combo work adds and
            // releases its own unit, so the effect step waits for boost creation.
            CounterByReferance destroyStartCounter = new CounterByReferance();
            //fake increse so that in case all code interior finish really fast we still wating for the end of all operations that was locked by the actual obejects
            destroyStartCounter.counter++;

            //request from each tile an hit object
            TasksManager.CreateTask(false, null).AddAction(() => {

                // Ordinary matches hit exactly the matched tiles. Boost pairs go through the combo
                // table below.
                if (!clicked_on_boost) {
                    //didnt clicked on boost alone - take all records of shape misma

                    tilesToHit = allShapesTiles;
                } else {
                    //action of boost alone

                    int missles = 0;
                    int bombs = 0;
                    int colorDestroy = 0;
                    int ColorSwitch = 0;

                    Tile colorDestroyRefTile = null;
                    Tile colorSwitchRefTile = null;

                    Tile colorObjectRefTile = null;
                    Tile missleRefTile = null;


                    Tile bombRefTile = null;


                    // Counts the boost kinds in the pair and remembers which tile holds each kind.
                    // A colour destroy takes the colour of the other tile in the pair, and the
                    // bomb reference is kept only when the bomb is on the clicked tile.
                    for (int i = 0; i < allShapesTiles.Count; i++) {
                        if (allShapesTiles[i].IsJail()) {
                            continue;
                        }
                        PlayObjectBaseLogic p = allShapesTiles[i].GetMainObject();
                        missles += (p.MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL || p.MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL) ? 1 : 0;
                        bombs += p.MainType == PlayObjectBaseLogic.PlayObjectType.BOMB ? 1 : 0;
                        colorDestroy += p.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY ? 1 : 0;
                        ColorSwitch += p.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH ? 1 : 0;

                        if (p.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY) {
                            colorDestroyRefTile = allShapesTiles[i];
                            colorDestroyRefTile.GetMainObject().HitSubType = i == 0 ? allShapesTiles[1].GetMainObject().SubType : allShapesTiles[0].GetMainObject().SubType;
                        } else if (p.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH) {
                            colorSwitchRefTile = allShapesTiles[i];
                        } else {
                            colorObjectRefTile = allShapesTiles[i];
                            if (p.MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL || p.MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL) {
                                missleRefTile = allShapesTiles[i];
                            }
                        }


                        if (p.MainType == PlayObjectBaseLogic.PlayObjectType.BOMB && allShapesTiles[i] == tileClicked) {
                            bombRefTile = allShapesTiles[i];
                        }

                    }

                    // Combo table: two missiles, missile plus bomb, two bombs, a missile with one
                    // colour destroy or switch, a bomb with one colour destroy or switch, two
                    // colour specials, or colour destroy with colour switch. Example: bomb plus
                    // missile gives missleWithBomb only. Two bombs keep bombRefTile so the clicked
                    // bomb is not destroyed early.
                    bool bothMissles = missles > 1 && bombs == 0 && colorDestroy == 0;
                    bool missleWithBomb = missles > 0 && bombs > 0 && colorDestroy == 0;
                    bool bothBombs = bombs > 1 && colorDestroy == 0;
                    bool oneColorDestroy = missles > 0 && bombs == 0 && colorDestroy == 1;
                    bool bombWithColorDestroy = bombs > 0 && colorDestroy == 1;
                    bool bothColorDestroy = colorDestroy > 1;

                    bool oneColorSwitch = missles > 0 && bombs == 0 && ColorSwitch == 1;
                    bool bombWithColorSwitch = bombs > 0 && ColorSwitch == 1;
                    bool bothColorSwitch = ColorSwitch > 1;

                    bool colorDestroyWithColorSwitch = colorDestroy > 0 && ColorSwitch > 0;


                    if (!bothBombs) {
                        bombRefTile = null;
                    }



                    // Passed on to HitTreeData.CreateWithList for the missile, bomb and colour
                    // destroy combos.
                    forceBoost = bothMissles || missleWithBomb || bothBombs || oneColorDestroy || bombWithColorDestroy || bothColorDestroy;
                    PlayObjectBaseLogic.PlayObjectType colorDestroyCreateBoostType = PlayObjectBaseLogic.PlayObjectType.NON;



                    // Any two colour specials clear every tile on the board.
                    if (bothColorDestroy || bothColorSwitch || colorDestroyWithColorSwitch) {
                        //destory all
                        enlargeAndFade = true;
                        tilesToHit = Board.instance.GetAllTiles();

                        TasksManager.CreateTimedTask(true, 0.8f, null).AddAction(() => {
                            Audio.instance.playSound("BlockBlast2-2ColorDestroy", 0.05f);
                        });

                    } else if (bombWithColorSwitch) {
                        //destory all object from same color as color bomb
                        enlargeAndFade = true;
                        colorDestroyCreateBoostType = PlayObjectBaseLogic.PlayObjectType.BOMB;
                        PlayObjectBaseLogic.PlayObjectColor c = colorObjectRefTile.GetMainObject().SubType;

                        if (tileClicked.GetMainObject().MainType != PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH) {
                            c = tileClicked.GetMainObject().SubType;
                            PlayObjectBaseLogic objectChangePos = tileClicked.GetMainObject();
                            PlayObjectBaseLogic objectClickedPos = colorSwitchRefTile.GetMainObject();
                            objectClickedPos.SetTile(tileClicked);
                            objectChangePos.SetTile(colorSwitchRefTile);
                            colorObjectRefTile = colorSwitchRefTile;
                        }

                        tilesToHit = Board.instance.GetTilesOfColor(tileClicked.GetMainObject().HitSubType, null);
                        if (!tilesToHit.Contains(colorObjectRefTile)) {
                            tilesToHit.Add(colorObjectRefTile);
                        }

                    } else if (oneColorSwitch) {
                        //destory all object from same color as color bomb
                        enlargeAndFade = true;
                        colorDestroyCreateBoostType = PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL;
                        PlayObjectBaseLogic.PlayObjectColor c = colorObjectRefTile.GetMainObject().SubType;

                        if (tileClicked.GetMainObject().MainType != PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH) {
                            c = tileClicked.GetMainObject().SubType;
                            PlayObjectBaseLogic objectChangePos = tileClicked.GetMainObject();
                            PlayObjectBaseLogic objectClickedPos = colorSwitchRefTile.GetMainObject();
                            objectClickedPos.SetTile(tileClicked);
                            objectChangePos.SetTile(colorSwitchRefTile);
                            colorObjectRefTile = colorSwitchRefTile;
                        }


                        tilesToHit = Board.instance.GetTilesOfColor(tileClicked.GetMainObject().HitSubType, null);
                        if (!tilesToHit.Contains(colorObjectRefTile)) {
                            tilesToHit.Add(colorObjectRefTile);
                        }
                    } else if (bombWithColorDestroy) {
                        //destory all object from same color as color bomb
                        enlargeAndFade = true;
                        colorDestroyCreateBoostType = PlayObjectBaseLogic.PlayObjectType.BOMB;
                        PlayObjectBaseLogic.PlayObjectColor c = colorObjectRefTile.GetMainObject().SubType;

                        if (tileClicked.GetMainObject().MainType != PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY) {
                            c = tileClicked.GetMainObject().SubType;
                            PlayObjectBaseLogic objectChangePos = tileClicked.GetMainObject();
                            PlayObjectBaseLogic objectClickedPos = colorDestroyRefTile.GetMainObject();
                            objectClickedPos.SetTile(tileClicked);
                            objectChangePos.SetTile(colorDestroyRefTile);
                        }

                        tilesToHit = Board.instance.GetTilesOfColor(c, null);
                    } else if (oneColorDestroy) {
                        //destory all object from same color as color bomb
                        enlargeAndFade = true;
                        colorDestroyCreateBoostType = PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL;
                        PlayObjectBaseLogic.PlayObjectColor c = colorObjectRefTile.GetMainObject().SubType;

                        if (tileClicked.GetMainObject().MainType != PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY) {
                            c = tileClicked.GetMainObject().SubType;
                            PlayObjectBaseLogic objectChangePos = tileClicked.GetMainObject();
                            PlayObjectBaseLogic objectClickedPos = colorDestroyRefTile.GetMainObject();
                            objectClickedPos.SetTile(tileClicked);
                            objectChangePos.SetTile(colorDestroyRefTile);
                        }

                        

                        tilesToHit = Board.instance.GetTilesOfColor(c, null);
                    } else if (bothBombs) {
                        //5*5 blast
                        enlargeAndFade = true;
                        tilesToHit = Board.instance.GetAroundTiles(tileClicked, 2);
                        actBoostEffect = () => {
                            ShockWaveCamera.instance.RunEffect(tileClicked.transform.position, 2);
                            Audio.instance.playSound("BlockBlast-Bomb", 0.05f);
                            GameObject g = GameObject.Instantiate<GameObject>(ReferanceHandler.instance.TwoBombsEffect, tileClicked.transform.position, ReferanceHandler.instance.TwoBombsEffect.transform.rotation);
                            g.SetActive(true);
                        };
                    } else if (missleWithBomb) {
                        enlargeAndFade = true;
                        //cross blast of three rows and three columns around the tile
                        tilesToHit = CombineTiles(tilesToHit, Board.instance.GetRowX(tileClicked.GetX(), 1));
                        tilesToHit = CombineTiles(tilesToHit, Board.instance.GetRowY(tileClicked.GetY(), 1));

                        actBoostEffect = () => {
                            Vector3 pos = tileClicked.GetPosition();

                            ShockWaveCamera.instance.RunEffect(pos, 1.3f);

                            float worldSize = Board.instance.GetWorldTileSize();
                            Sprite ms = (missleRefTile.GetMainObject().GetUI() as MissleUI).MainSprite.sprite;

                            Vector3[] posesX = new Vector3[] {
                                pos +new Vector3(-worldSize,0,0),
                                pos ,
                                pos +new Vector3(worldSize,0,0),
                            };
                            Vector3[] posesY = new Vector3[] {
                                pos +new Vector3(0, -worldSize, 0),
                                pos ,
                                pos +new Vector3(0,worldSize,0),
                            };
                            Action<GameObject, Sprite> getChildSprites = (obj, spr) => {
                                SpriteRenderer[] ar = obj.GetComponentsInChildren<SpriteRenderer>();
                                for (int i = 0; i < ar.Length; i++) {
                                    ar[i].sprite = spr;
                                }
                            };



                            for (int i = 0; i < posesX.Length; i++) {
                                GameObject g = ReferanceHandler.Get(ReferanceHandler.instance.RocketEffect);
                                Color startColor = Color.yellow;
                                Color endColor = Color.white;
                                g.GetComponent<StripesEffect>().RunEffect(posesX[i], true, new CounterByReferance(), startColor, endColor);
                            }
                            for (int i = 0; i < posesY.Length; i++) {
                                GameObject g = ReferanceHandler.Get(ReferanceHandler.instance.RocketEffect);
                                Color startColor = Color.yellow;
                                Color endColor = Color.white;
                                g.GetComponent<StripesEffect>().RunEffect(posesY[i], false, new CounterByReferance(), startColor, endColor);
                            }


                            Audio.instance.playSound("Match3_stripes", 0.25f);
                        };
                    } else if (bothMissles) {
                        //cross blast from y==Tile->Row + X==column
                        enlargeAndFade = true;
                        tilesToHit = CombineTiles(tilesToHit, Board.instance.GetRowX(tileClicked.GetX(), 0));
                        tilesToHit = CombineTiles(tilesToHit, Board.instance.GetRowY(tileClicked.GetY(), 0));

                        actBoostEffect = () => {

                            Vector3 pos = tileClicked.GetPosition();

                            ShockWaveCamera.instance.RunEffect(pos, 1);
                            Sprite ms = (missleRefTile.GetMainObject().GetUI() as MissleUI).MainSprite.sprite;

                            Action<GameObject, Sprite> getChildSprites = (obj, spr) => {
                                SpriteRenderer[] ar = obj.GetComponentsInChildren<SpriteRenderer>();
                                for (int i = 0; i < ar.Length; i++) {
                                    ar[i].sprite = spr;
                                }
                            };


                            GameObject g = ReferanceHandler.Get(ReferanceHandler.instance.RocketEffect);
                            Color startColor = Color.yellow;
                            Color endColor = Color.white;
                            g.GetComponent<StripesEffect>().RunEffect(pos, false, new CounterByReferance(), startColor, endColor);

                            g = ReferanceHandler.Get(ReferanceHandler.instance.RocketEffect);
                            g.GetComponent<StripesEffect>().RunEffect(pos, true, new CounterByReferance(), startColor, endColor);

                            Audio.instance.playSound("Match3_stripes", 0.25f);

                        };

                    }


                    // A single colour special on the clicked tile is kept alive; with a colour
                    // switch the destroy loop below is skipped entirely.
                    bool isOneColorDestroy = tileClicked.GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY && colorDestroy == 1 && !colorDestroyWithColorSwitch;
                    bool isOneColorSwitch = tileClicked.GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH && ColorSwitch == 1 && !colorDestroyWithColorSwitch;


                    // Destroys the pair's objects, except jailed tiles, the clicked bomb in a
                    // two-bomb combo, and a single colour destroy that is kept.
                    for (int i = 0; i < allShapesTiles.Count && !isOneColorSwitch; i++) {
                        if (allShapesTiles[i].IsJail()) {
                            continue;
                        }
                        if (allShapesTiles[i] == bombRefTile) {//this object is transform in the craet new objec
                            continue;
                        }
                        PlayObjectBaseLogic p = allShapesTiles[i].GetMainObject();

                        if (isOneColorDestroy && allShapesTiles[i].GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY && !colorDestroyWithColorSwitch) {
                            //dont destroy self color destroy if its one color destroy board - it will transform to boom or rocket
                            continue;
                        }

                        if (isOneColorSwitch && allShapesTiles[i].GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH && !colorDestroyWithColorSwitch) {
                            continue;
                        }
                        p.DestroySelfDisableEffect(false, false);

                    }





                    // The combine effect plays on both pair objects only for combos that set
                    // enlargeAndFade and only when visuals are on. Its counter delays boost
                    // creation until the effect releases it.
                    CounterByReferance destroyStartBCounter = new CounterByReferance();
                    destroyStartBCounter.counter++;
                    TasksManager.CreateTask(false, null).AddAction(() => {
                        if (enlargeAndFade && !OnlyLogic) {
                            BoostCombineEffect.instance.SetTileClicked(tileClicked);
                            shapesMatches[0].starter.GetMainObject().OnBoostCombineEffect(shapesMatches[0].starter == tileClicked);
                            shapesMatches[0].members[0].GetMainObject().OnBoostCombineEffect(shapesMatches[0].members[0] == tileClicked);
                            BoostCombineEffect.instance.StartEffect(destroyStartBCounter, colorDestroy + ColorSwitch);
                            Audio.instance.playSound("BlockBlast2-EndGameProjectile", 0.05f);
                        }
                        destroyStartBCounter.counter--;
                    });

                    destroyStartCounter.counter++;

                    CounterByReferance destroyStartCCounter = new CounterByReferance();
                    destroyStartCCounter.counter++;

                    //new boosts created
                    TasksManager.CreateTask(false, destroyStartBCounter).AddAction(() => {

                        // Targets are flagged to skip their break effect, so the combo visuals
                        // replace them.
                        for (int i = 0; i < tilesToHit.Count; i++) {
                            PlayObjectBaseLogic p = tilesToHit[i].GetMainObject();
                            if (p != null) {
                                p.disableBreakEffect = true;
                            }
                        }



                        //normal boosts destory shapesMatches and create boosts
                        if (colorDestroyCreateBoostType != PlayObjectBaseLogic.PlayObjectType.NON) {

                            for (int i = 0; i < tilesToHit.Count; i++) {
                                PlayObjectBaseLogic.PlayObjectType colorDestoryType = PlayObjectBaseLogic.PlayObjectType.BOMB;
                                if (colorDestroyCreateBoostType == PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL) {
                                    bool isHorizontalMissle = RandomManager.GetRandom(0, 2) == 1;
                                    colorDestoryType = isHorizontalMissle ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
                                }
                                PlayObjectBaseLogic targetObject = tilesToHit[i].GetMainObject();
                                targetObject.DestroySelfDisableEffect(true, true);
                                PlayObjectBaseLogic newBoost = Board.instance.CommonCreateNewPlayObject(tilesToHit[i], colorDestoryType, targetObject.SubType, false, true, 0, false);
                                newBoost.OnShowCreationEffect(counter);
                                newBoost.hitByPlayerMove = true;
                                if (isOneColorDestroy) {
                                    newBoost.flagForColorDestroy = tileClicked.GetMainObject();
                                }
                                if (isOneColorSwitch && tilesToHit[i] != colorObjectRefTile) {
                                    newBoost.DestroySelfDisableEffect(false, true);
                                }
                                dontSendItemCollectEvent = true;
                                
                            }
                            tilesToHit = new List<Tile> { tileClicked };
                        }

                        destroyStartCCounter.counter--;
                        destroyStartCounter.counter--;
                    });
                }
                destroyStartCounter.counter--;
            });


            Action CreateBoostFunc = null;
            // The lambdas capture the variable tilesToHit, not the list it held at this point, so
            // the later task reads the list assigned by the combo step.
            List<Tile> myTilesToHit = tilesToHit;

            CounterByReferance destroyStartDCounter = new CounterByReferance();
            destroyStartDCounter.counter++;
            TasksManager.CreateTask(false, destroyStartCounter).AddAction(() => {
                //destory shapesMatches and start movment
                if (actBoostEffect != null && !OnlyLogic) {
                    actBoostEffect();
                }
                destroyStartDCounter.counter--;
            });


            CounterByReferance destroyStartECounter = new CounterByReferance();
            destroyStartECounter.counter++;
            TasksManager.CreateTask(false, destroyStartDCounter).AddAction(() => {
                myTilesToHit = tilesToHit;

                int targetCount = myTilesToHit.Count;
                for (int i = 0; i < myTilesToHit.Count; i++) {
                    if (myTilesToHit[i].IsJail()) {
                        targetCount--;
                    }
                }


                // Results that turn a shape into a special object slide their non-jailed tiles to
                // the starter first. Results with a boost among their members are left alone.
                bool changingOnlyStarter = false;
                for (int i = 0; i < shapesMatches.Count; i++) {
                    if (shapesMatches[i].actionType == MatchResult.EActionType.ChangeOnlyStarter) {
                        changingOnlyStarter = true;
                        break;
                    }
                }

                if (changingOnlyStarter) {
                    CounterByReferance destroyStartFCounter = new CounterByReferance();
                    destroyStartFCounter.counter++;
                    TasksManager.CreateTask(false, null).AddAction(() => {

                        for (int i = 0; i < shapesMatches.Count; i++) {
                            MatchResult mr = shapesMatches[i];
                            if (mr.actionType == MatchResult.EActionType.ChangeOnlyStarter) {
                                //convert all object to match to the main tile to create object
                                List<Tile> members_without_boost = new List<Tile>(mr.members);
                                bool have_boost = false;
                                for (int j = 0; j < members_without_boost.Count && !have_boost; j++) {
                                    if (members_without_boost[j].GetMainObject().GetIsBoost()) {
                                        have_boost = true;
                                        break;
                                    }
                                }
                                if (have_boost) {
                                    continue;
                                }
                                

                                if (!members_without_boost.Contains(mr.starter)) {
                                    members_without_boost.Add(mr.starter);
                                }

                                for (int j = 0; j < members_without_boost.Count; j++) {
                                    if (members_without_boost[j].IsJail()) {
                                        continue;
                                    }
                                    members_without_boost[j].OnMoveToCenter(mr.starter.GetPosition(), destroyStartFCounter,ignoreCreation);
                                }

                            }
                        }
                        destroyStartFCounter.counter--;
                    });

                    // The extra unit is released only after CreateBoostFunc has been assigned, so
                    // the task that calls it cannot run too early.
                    destroyStartECounter.counter++;

                    CounterByReferance destroyStartGCounter = new CounterByReferance();
                    destroyStartGCounter.counter++;
                    TasksManager.CreateTask(false, destroyStartFCounter).AddAction(() => {

                        // The new object replaces the starter. If the starter holds a boost, up to
                        // 100 random members are tried instead. The old object is destroyed, with
                        // the second flag false only for CUBE_CHANGE_COLOR, and the new object
                        // takes its type and colour from the result.
                        CreateBoostFunc = () => {
                            for (int i = 0; i < shapesMatches.Count; i++) {
                                MatchResult mr = shapesMatches[i];
                                if (mr.actionType == MatchResult.EActionType.ChangeOnlyStarter) {
                                    //convert all object to match to the main tile to create object
                                    Tile starter = mr.starter;
                                    for (int j = 0; j < 100 && starter.GetMainObject().GetIsBoost(); j++) {
                                        starter = mr.members[RandomManager.GetRandom(0, mr.members.Count)];
                                    }
                                    starter.GetMainObject().DestroySelfDisableEffect(true, starter.GetMainObject().MainType != PlayObjectBaseLogic.PlayObjectType.CUBE_CHANGE_COLOR);
                                    PlayObjectBaseLogic newObject = Board.instance.CommonCreateNewPlayObject(starter, mr.changeMain, mr.changeSub, false, true, 0, false);
                                    newObject.OnShowCreationEffect(counter);
                                    newObject.SetLogicHitCountOnTile(starter);
                                }
                            }
                        };


                        destroyStartGCounter.counter--;

                        destroyStartECounter.counter--;
                    });
                }
                destroyStartECounter.counter--;
            });


            CounterByReferance destroyStartICounter = new CounterByReferance();
            destroyStartICounter.counter++;
            TasksManager.CreateTask(false, destroyStartECounter).AddAction(() => {

                if (CreateBoostFunc != null) {
                    CreateBoostFunc();
                }
                destroyStartICounter.counter--;
            });


            CounterByReferance destroyStartHCounter = new CounterByReferance();
            destroyStartHCounter.counter++;
            TasksManager.CreateTask(false, destroyStartICounter).AddAction(() => {

                // The hit tree turns the tile list into timed hits; SetHitTilesData fills
                // hittedTiles, and each tile then acts on its own hit data.
                HitTreeData rootTree = new HitTreeData();
                HitTreeData.CreateWithList(rootTree, myTilesToHit, forceBoost);


                List<Tile> hittedTiles = new List<Tile>();
                SetHitTilesData(rootTree, counter, hittedTiles, clicked_on_boost, tileClicked);


                for (int i = 0; i < hittedTiles.Count; i++) {
                    hittedTiles[i].ActHitTilesData(destroyStartHCounter, ignoreCreation);
                }
                destroyStartHCounter.counter--;
            });

            TasksManager.CreateTask(false, destroyStartHCounter).AddAction(() => {
                counter.counter--;
            });
        }

        //used to set a directed movment of to calcualte the right time the hit should take place
        //when a number of directions is coming to the same tile the raeches the hit tiles faster in the first time
        void SetHitTilesData(HitTreeData root, CounterByReferance counter, List<Tile> hittedTiles, bool overrideDelay, Tile tileClicked) {
            
            // When overrideDelay is set for a boost clicked alone, only the first level uses
            // straight-line distance in tiles times DelayPerTile. For example, a tile 3 across and
            // 4 up from the click waits 5 * DelayPerTile. Deeper levels use the tree's delays, and
            // the search descends only where SetDirectHitData reports new data.
            for (int i = 0; i < root.childrens.Count; i++) {
                HitData d = root.childrens[i].hitData;
                Tile tile = d.tile;
                float delay = root.childrens[i].GetDelay();
                if (overrideDelay) {
                    delay = Vector3.Distance(new Vector3(tile.GetX(), tile.GetY()), new Vector3(tileClicked.GetX(), tileClicked.GetY())) * HitTreeData.DelayPerTile;
                }

                bool isNew = tile.SetDirectHitData(root.childrens[i], delay);
                if (isNew) {
                    if (!hittedTiles.Contains(tile)) {
                        hittedTiles.Add(tile);
                    }
                    SetHitTilesData(root.childrens[i], counter, hittedTiles, false, null);
                }
            }
        }

        /// <summary>
        /// Counts refills since the last OnMoveFinish. From the fourth refill on, new cubes are
        /// recoloured so that they form no matches.
        /// </summary>
        int objectsFallDownTimes =0;

        /// <summary>
        /// Listeners run from priority 8 down to 0, and within a priority the one added last runs
        /// first. Handling stops as soon as one sets fillConsumed. Missiles, bombs and colour
        /// destroys then add collect-items progress under categories 0, 1 and 2. This happens only
        /// on levels above the stored maximum, and not while suppressed.
        /// </summary>
        public void OnPlayobjectDestroyed(PlayObjectBaseLogic playobject) {

            for (int i = 8; i >= 0; i--) {
                for (int j = OnPlayobjectDestroyedEvents.Count - 1; j >= 0; j--) {
                    if (OnPlayobjectDestroyedEvents[j].getPriotiy() == i) {

                        OnPlayobjectDestroyedEvents[j].action(playobject);
                        if (playobject.fillConsumed) {
                            return;
                        }
                    }
                }
            }


            int categry = -1;
            switch (playobject.MainType) {
                case PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL:
                case PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL:
                    categry = 0;
                    break;
                case PlayObjectBaseLogic.PlayObjectType.BOMB:
                    categry = 1;
                    break;
                case PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY:
                    categry = 2;
                    break;
            }

            int prev = PlayerPrefs.GetInt("mlc" + Common.GetCurrentGameModePrefix());
            bool reward = prev < LevelNumber;


            if (categry != -1 && !dontSendItemCollectEvent && reward) {
                EventCollectItems.AddProgress(categry);
            }

        }

        /// <summary>
        /// The duration is startSpeed times the tile distance, but startSpeed shrinks by 8% every
        /// frame, so the move speeds up: 0.16 s per tile at first, about 0.07 s after ten frames. A
        /// distance under 0.01 ends at once. The callback runs before the counter is released.
        /// </summary>
        public IEnumerator MoveObjectToTile(PlayObjectBaseUI playObject, int delayIndex, CounterByReferance counter, Action OnFinish = null) {
            counter.counter++;
            float startTime = Time.time;
            float normalize = 0;
            Vector3 fromPos = playObject.transform.localPosition;
            Vector3 toPos = GraphicHelper.GetPositionInBoardLocal(playObject.objectLogic.CurrentTile.GetX(), playObject.objectLogic.CurrentTile.GetY());
            float distance = Vector3.Distance(fromPos, toPos);
            float tilesDistance = Vector3.Distance(fromPos, toPos) / (Board.instance.GetTileSize());

            float startSpeed = MoveDownSpeed*2;

            while (normalize < 1 && distance > 0.01f) {

                normalize = (Time.time - startTime) / (startSpeed * tilesDistance);
                startSpeed *= 0.92f;
                normalize = normalize > 1 ? 1 : normalize;
                playObject.transform.localPosition = Vector3.Lerp(fromPos, toPos, normalize);
                if (normalize < 1) {
                    yield return null;
                }
            }
            if (OnFinish != null) {
                OnFinish();
            }
            counter.counter--;
        }

        /// <summary>
        /// Duplicates are ignored, so a tile is processed once per pass.
        /// </summary>
        public void OnTileChanged(Tile tile) {
            if (!ChangedTiles.Contains(tile)) {
                ChangedTiles.Add(tile);
            }
        }

        /// <summary>
        /// Moves objects down in phases. In each phase it finds the lowest free tile per column,
        /// pulls objects down, takes objects diagonally from the sides, and queues spawns on
        /// creation spots. Each phase adds one step to every moving object's list, and objects that
        /// did not move get hide steps, so all lists stay in step. After animating, it raises the
        /// fall events and starts the next cascade pass.
        /// </summary>
        private IEnumerator StartMovmentNew(CounterByReferance counter) {
            counter.counter++;
            CounterByReferance movementCounter = new CounterByReferance();

            Dictionary<int, Tile> lowestTilesByX = new Dictionary<int, Tile>();
            List<Tile> lowestTiles = new List<Tile>();
            List<PlayObjectBaseLogic> playObjectsToMoveDown = new List<PlayObjectBaseLogic>();


            Dictionary<PlayObjectBaseLogic, List<PlayObjectMovePhase>> moveActions = new Dictionary<PlayObjectBaseLogic, List<PlayObjectMovePhase>>();
            int movesCounter = 0;


            bool anythingMoved = false;
            bool tookFromSides = false;
            List<PlayObjectBaseLogic> newPlayObjectsForManipulate = new List<PlayObjectBaseLogic>();
            do {

                anythingMoved = false;
                playObjectsToMoveDown.Clear();

                List<Tile> creationTiles = new List<Tile>();
                do {

                    List<Tile> canTookFromSides = new List<Tile>();
                    lowestTilesByX.Clear();
                    lowestTiles.Clear();

                    tookFromSides = false;

                    // Keeps, per column, the free tile with the smallest Y. The first tile seen
                    // for a column is kept even when it is not free.
                    for (int i = 0; i < FreeTiles.Count; i++) {

                        if (!lowestTilesByX.ContainsKey(FreeTiles[i].GetX())) {
                            lowestTilesByX.Add(FreeTiles[i].GetX(), FreeTiles[i]);
                        }
                        if (lowestTilesByX[FreeTiles[i].GetX()].GetY() > FreeTiles[i].GetY() && FreeTiles[i].IsFree()) {
                            lowestTilesByX[FreeTiles[i].GetX()] = FreeTiles[i];
                        }
                    }

                    {
                        Dictionary<int, Tile>.ValueCollection vc = lowestTilesByX.Values;
                        foreach (Tile t in vc) {
                            lowestTiles.Add(t);
                        }
                    }

                    for (int i = 0; i < lowestTiles.Count; i++) {
                        int x = lowestTiles[i].GetX();
                        Tile creationTile = null;
                        Tile neighbourTile = null;

                        // Scans upward from the lowest free tile; each tile checked receives the
                        // object from the tile above it.
                        for (int j = lowestTiles[i].GetY(); j < Board.instance.BoardTiles[x].Count; j++) {
                            PlayObjectBaseLogic playobject = null;


                            neighbourTile = Board.GetTile(x, j - 1, false);
                            bool wasJailTile = false;

                            if (neighbourTile == null) {
                                continue;
                            }

                            // The object source is the tile above the neighbour when one exists. A
                            // free creation spot there is queued for spawning and becomes the
                            // destination.
                            creationTile = neighbourTile.TileAbove == null ? neighbourTile : neighbourTile.TileAbove;
                            if (creationTile.IsCreationSpot) {
                                if (creationTile.IsFree()) {
                                    //creation tile is set to be the origion tile to take fall down object from
                                    neighbourTile = creationTile;
                                    if (!neighbourTile.IsExist()) {
                                        continue;
                                    }
                                    if (!creationTiles.Contains(neighbourTile)) {
                                        creationTiles.Add(neighbourTile);
                                    }
                                } else {
                                    //sometimes there are blocks over blocks
                                    //need to do back loop in order to get the top block become the lowest and then creation tile again
                                    wasJailTile = true;
                                }
                            }

                            if (!neighbourTile.IsExist()) {
                                continue;
                            }

                            if (!neighbourTile.IsFree()) {
                                //iterate up
                                continue;
                            }



                            playobject = playobject == null ? creationTile.GetFallDownObject() : playobject;
                            if (playobject == null) {
                                if (!canTookFromSides.Contains(neighbourTile)) {
                                    canTookFromSides.Add(neighbourTile);
                                }
                            } else {
                                if (playobject != null && !playObjectsToMoveDown.Contains(playobject)) {
                                    playObjectsToMoveDown.Add(playobject);
                                } else {
                                    continue;
                                }
                                playobject.SetTile(neighbourTile);
                                
                                // A blocked creation spot above makes the same row be scanned
                                // again, so stacked blocks are resolved from the top down.
                                if (wasJailTile) {
                                    j--;
                                }
                                anythingMoved = true;
                            }

                            //iterate up the board

                        }
                    }


                    // Bubble sort with the higher Y first, so upper gaps take from the sides
                    // before lower ones.
                    if (canTookFromSides.Count > 1) {
                        bool isSorted = false;
                        do {
                            isSorted = false;
                            for (int ii = canTookFromSides.Count - 2; ii >= 0; ii--) {
                                Tile a = canTookFromSides[ii + 1];
                                Tile b = canTookFromSides[ii];
                                if (a.GetY() > b.GetY()) {
                                    canTookFromSides[ii + 1] = b;
                                    canTookFromSides[ii] = a;
                                    isSorted = true;
                                }
                            }
                        } while (isSorted);
                    }

                    for (int i = 0; i < canTookFromSides.Count; i++) {
                        Tile t = canTookFromSides[i];

                        PlayObjectBaseLogic po = null;
                        bool jailBetween = false;
                        bool otherObjectBetween = false;
                        bool creationInBetween = t.AboveHaveFromSides();
                        bool creationInTile = t.IsCreationSpot;
                        Tile track = t;

                        // Walks up towards the creation spot. A gap that will be filled from
                        // above, or that has an object above it, is skipped, so side pulls only
                        // fill gaps that nothing can reach from above.
                        while (!track.IsCreationSpot && creationInBetween) {
                            track = track.TileAbove;
                            otherObjectBetween = track.GetFallDownObject() != null;
                            jailBetween = track.IsBlocked();
                            creationInTile = track.IsExist() && track.IsFree() && track.IsCreationSpot;
                            if (otherObjectBetween || jailBetween
                                || creationInTile) {
                                break;
                            }
                        }

                        if (otherObjectBetween || creationInTile) {
                            continue;
                        }

                        Tile tileA = Board.GetTile(t.GetX() - 1, t.GetY() + 1, true);
                        Tile tileB = Board.GetTile(t.GetX() + 1, t.GetY() + 1, true);
                        PlayObjectBaseLogic sideLeft = tileA != null ? tileA.GetFallDownObjectForSides() : null;
                        PlayObjectBaseLogic sideRight = tileB != null ? tileB.GetFallDownObjectForSides() : null;

                        List<PlayObjectBaseLogic> sideALightList = new List<PlayObjectBaseLogic>();
                        sideALightList.Add(sideLeft);
                        sideALightList.Add(sideRight);


                        // Chooses randomly between the left and right diagonal sources, trying the
                        // other side if the first has nothing.
                        while (sideALightList.Count > 0 && po == null) {

                            int index = RandomManager.GetRandom(0, sideALightList.Count);
                            po = sideALightList[index];
                            sideALightList.RemoveAt(index);
                        }

                        if (po == null) {
                            continue;
                        }

                        if (!playObjectsToMoveDown.Contains(po)) {
                            playObjectsToMoveDown.Add(po);
                        } else {
                            continue;
                        }
                        po.SetTile(t);
                        tookFromSides = true;

                    }



                } while (tookFromSides);






                {
                    // Spawns one object per queued creation spot. New plain cubes are kept for
                    // ManipulatefallingObjects.
                    for (int i = 0; i < creationTiles.Count; i++) {
                        Tile t = creationTiles[i];

                        PlayObjectBaseLogic po = SpawnNewPlayObject(t);
                        if (po.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE) {
                            newPlayObjectsForManipulate.Add(po);
                        }

                        if (!playObjectsToMoveDown.Contains(po)) {
                            playObjectsToMoveDown.Add(po);
                        } else {
                            continue;
                        }
                        po.SetTile(t);
                        anythingMoved = true;
                    }




                    // An object first seen in a later phase gets one hide step for every earlier
                    // phase. Objects not moved in this phase are padded with hide steps below, so
                    // all lists have movesCounter entries.
                    for (int i = 0; i < playObjectsToMoveDown.Count; i++) {

                        if (!moveActions.ContainsKey(playObjectsToMoveDown[i])) {
                            moveActions.Add(playObjectsToMoveDown[i], new List<PlayObjectMovePhase>());
                            for (int j = 0; j < movesCounter; j++) {
                                PlayObjectMovePhase ph = new PlayObjectMovePhase();
                                ph.type = PlayObjectMovePhase.ActionType.hide;
                                moveActions[playObjectsToMoveDown[i]].Add(ph);
                            }
                        }
                        PlayObjectMovePhase p = new PlayObjectMovePhase();
                        p.type = PlayObjectMovePhase.ActionType.move;
                        p.pos = playObjectsToMoveDown[i].CurrentTile.GetLocalPositionForPlayObject();
                        moveActions[playObjectsToMoveDown[i]].Add(p);
                    }
                    movesCounter++;

                    List<PlayObjectBaseLogic> keyTmp = new List<PlayObjectBaseLogic>(moveActions.Keys);
                    for (int i = 0; i < keyTmp.Count; i++) {
                        PlayObjectBaseLogic key = keyTmp[i];
                        List<PlayObjectMovePhase> val = moveActions[key];

                        while (val.Count < movesCounter) {
                            PlayObjectMovePhase p = new PlayObjectMovePhase();
                            p.type = PlayObjectMovePhase.ActionType.hide;
                            val.Add(p);
                        }
                    }

                }

            } while (lowestTiles.Count > 0 && (anythingMoved || tookFromSides));


            objectsFallDownTimes++;
            ManipulatefallingObjects(newPlayObjectsForManipulate, objectsFallDownTimes >= 4);

            List<PlayObjectBaseLogic> movePlayObjects = new List<PlayObjectBaseLogic>(moveActions.Keys);

            // Counts spawns per column, to stack new objects above the board; only columns 0 to 8
            // have entries.
            Dictionary<int, int> raiseX = new Dictionary<int, int>() {
                {0,0 },{1,0 },{2,0 },{3,0 },{4,0 },{5,0 },{6,0 },{7,0 },{8,0 },
            };

            for (int i = 0; i < movePlayObjects.Count; i++) {
                StartCoroutine(MoveObjectToTiles(movePlayObjects[i], moveActions[movePlayObjects[i]], movementCounter, raiseX));
            }

            while (!movementCounter.IsFinish()) {
                yield return null;
            }

            counter.counter--;

            if (OnFallDownFinishRecursive != null) {
                OnFallDownFinishRecursive();
            }
            if (OnPhaseFinish != null) {
                OnPhaseFinish();
            }

            DestroyAndMoveRecursive(true);
        }

        /// <summary>
        /// Plays one object's phase list. Each move step lasts 0.07 s per tile of distance, for
        /// example 0.21 s for three tiles. A hide step waits 0.07 s without moving. The fall-end
        /// events fire after a move that is the last step or is followed by a hide step.
        /// </summary>
        IEnumerator MoveObjectToTiles(PlayObjectBaseLogic playObject, List<PlayObjectMovePhase> actions, CounterByReferance counter,Dictionary<int,int> raiseX) {
            counter.counter++;

            //in creation tiles put instead the animation of the tile to this tile
            {
                bool firstMove = false;
                PlayObjectBaseUI ui = playObject.GetUI();
                // An object without UI is newly spawned: its UI is created hidden and placed above
                // its first target, and it appears when its first move step starts.
                if (ui == null) {
                    ui = playObject.CreatePlayObjectUI();
                    ui.OnCreate(playObject);
                    ui.Init();
                    ui.gameObject.SetActive(false);

                    for (int i = 0; i < actions.Count; i++) {
                        if (actions[i].type == PlayObjectMovePhase.ActionType.move) {
                            // Each new spawn in a column starts half a tile higher than the
                            // previous one: 1.5 tiles above its target for the first, 2 for the
                            // second, and so on.
                            ui.transform.localPosition = actions[i].pos+(Vector3.up*Board.instance.GetTileSize()*((1f)+((++raiseX[ui.objectLogic.CurrentTile.GetX()])*0.5f)));
                            break;
                        }
                    }
                }

                for (int i = 0; i < actions.Count; i++) {
                    bool canMultiplyDistance = true;
                    if (!firstMove && actions[i].type == PlayObjectMovePhase.ActionType.move) {
                        firstMove = true;
                        if (ui.gameObject.activeSelf == false) {
                            ui.gameObject.SetActive(true);
                        }
                    }
                    if (actions[i].type == PlayObjectMovePhase.ActionType.hide) {
                        firstMove = false;
                        canMultiplyDistance = false;
                    }
                    float duration = 0.07f;
                    float startTime = Time.time;
                    float normalize = 0;
                    Vector3 fromPos = ui.transform.localPosition;
                    Vector3 toPos = actions[i].pos;
                    toPos.z = fromPos.z;

                    float multiplyDistance = canMultiplyDistance ? Vector3.Distance(fromPos, toPos) / (Board.instance.GetTileSize()) : 1;




                    while (normalize < 1) {
                        normalize = (Time.time - startTime) / (duration * multiplyDistance);

                        normalize = normalize > 1 ? 1 : normalize;
                        if (actions[i].type != PlayObjectMovePhase.ActionType.hide) {
                            ui.transform.localPosition = Vector3.Lerp(fromPos, toPos, normalize);
                        }
                        if (normalize < 1) {
                            yield return new WaitForFixedUpdate();
                        }
                    }

                    bool playEndMovmentEvent = (actions.Count - 1 == i && actions[i].type == PlayObjectMovePhase.ActionType.move)
                        || (actions.Count - 1 > i && actions[i + 1].type == PlayObjectMovePhase.ActionType.hide && actions[i].type == PlayObjectMovePhase.ActionType.move);
                    if (playEndMovmentEvent) {
                        playObject.OnMoveDownFinish();
                        ui.StartCoroutine(ui.OnFinishFallDown());
                    }
                }
            }

            counter.counter--;
        }

        /// <summary>
        /// The default "null" keeps the static LevelJson. Hmode must be read before
        /// handleRulesJson, which uses HardnessLevel. Any Hmode other than e, m or h leaves
        /// HardnessLevel unchanged.
        /// </summary>
        public void ReadLevelJson(string leveljson = "null") {

            if(leveljson != "null") {
                LevelJson = SimpleJSON.JSONNode.Parse(leveljson).AsObject;
            }

            //this is general settings from db
            EnableEaseAtLevel = int.Parse(LevelJson["Mease"].Value) == 1;

            if (LevelJson["Hmode"].Value == "e") {
                HardnessLevel = 1;
            }

            if (LevelJson["Hmode"].Value == "m") {
                HardnessLevel = 0;
            }
            if (LevelJson["Hmode"].Value == "h") {
                HardnessLevel = -1;
            }


            //this is specific for the data in this level
            handleRulesJson(LevelJson["rules"].AsObject);
            Board.instance.TileDatas = ConvertJsonToTileData(LevelJson["board"].AsObject);
            objectives = GetObjectivesDataFromLevelJson(LevelJson["objs"].AsObject);
        }

        /// <summary>
        /// Example: moves 20, hardness -1, score 1000, RepeatCount 1. Moves become 17; the target
        /// score is 1000 * 17 / 50 = 340; MaxMoves is 17 - 2 = 15; hill or tree events cut that to
        /// 15 * 0.7 = 10.5, truncated to 10.
        /// </summary>
        private void handleRulesJson(SimpleJSON.JSONClass json) {

            float promidity = 50;

            float moves = int.Parse(json["moves"].Value) + (HardnessLevel * 3);
            int score = int.Parse(json["score"].Value);


            float promidityFactor = moves / promidity;
            int promidityScore = (int)(score * promidityFactor);

            MaxColor = int.Parse(json["colors"].Value);
            MaxMoves = (int)moves - (2*RepeatCount);


            if(Common.GAME_MODE == Common.EGAME_MODE.HILL_EVENT || Common.GAME_MODE == Common.EGAME_MODE.TREE_EVENT) {
                MaxMoves = (int)(MaxMoves * 0.7f);
            }
            MovesUsed = 0;
            TargetScore = promidityScore;

        }

        /// <summary>
        /// One objective per JSON entry, with its type and count parsed as integers; a missing or
        /// non-numeric value throws.
        /// </summary>
        public static List<ObjectiveData> GetObjectivesDataFromLevelJson(SimpleJSON.JSONClass json) {
            List<ObjectiveData> rt = new List<ObjectiveData>();
            for (int i = 0; i < json.Count; i++) {
                ObjectiveData od = new ObjectiveData();
                od.type = int.Parse((string)json[i]["type"]);
                od.count = int.Parse((string)json[i]["count"]);
                rt.Add(od);
            }
            return rt;

        }

        public static PlayObjectBaseLogic.PlayObjectType ConvertMainType(PlayObject.PlayObjectType oldType) {
            return (PlayObjectBaseLogic.PlayObjectType)oldType;
        }
        /// <summary>
        /// Values above 10000 are mapped to type 1 before the cast.
        /// </summary>
        public static PlayObjectBaseLogic.PlayObjectType ConvertMainType(int oldType) {
            if (oldType > 10000) {
                oldType = 1;
            }
            return (PlayObjectBaseLogic.PlayObjectType)oldType;
        }

        /// <summary>
        /// Colours above 5 are clamped to 5.
        /// </summary>
        public static PlayObjectBaseLogic.PlayObjectColor ConvertSubType(PlayObject.PlayObjectColor oldType) {
            return (PlayObjectBaseLogic.PlayObjectColor)((int)oldType > 5 ? 5 : (int)oldType);
        }

        /// <summary>
        /// The B field is optional and defaults to 0. A tile exists when its M or S value is
        /// positive.
        /// </summary>
        public static List<TileData> ConvertJsonToTileData(SimpleJSON.JSONClass json) {
            List<TileData> rt = new List<TileData>();
            for (int i = 0; i < json.Count; i++) {
                TileData td = new TileData();
                td.X = int.Parse((string)json[i]["X"]);
                td.Y = int.Parse((string)json[i]["Y"]);
                int main = int.Parse((string)json[i]["M"]);
                int sub = int.Parse((string)json[i]["S"]);
                int back = string.IsNullOrEmpty(json[i]["B"].Value) ? 0 : int.Parse((string)json[i]["B"]);
                td.Exist = (main > 0 || sub > 0) ? true : false;

                td.MainPlayObject = main;
                td.FrontPlayObject = sub;
                td.BackPlayObject = back;
                rt.Add(td);
            }
            return rt;

        }

        /// <summary>
        /// Picks a random hint among the best-scored ones. The bot gets no animation, but
        /// activeHint is still set.
        /// </summary>
        void StartHint() {
            activeHint = GetHint(true);
            if (!BotActive) {
                StartCoroutine(ShowHint(activeHint));
            }
        }
        void StopHint() {
            activeHint = null;
        }
        /// <summary>
        /// Disabled by a PlayerPrefs flag. After 5 s, it stops if activeHint changed or the hint's
        /// tile lost its object. Otherwise the hinted object darts 30% of the way toward the centre
        /// tile, wobbles between 30% and 20% and returns, about 0.7 s in all, then restarts the
        /// hint loop if still current.
        /// </summary>
        IEnumerator ShowHint(Hint hint) {
            if (PlayerPrefs.GetInt("hntdis") == 1) {
                yield break;
            }
            Hint current = hint;
            yield return new WaitForSeconds(5);
            if (activeHint != hint || hint == null || hint.move == null || hint.move.GetMainObject() == null) {
                yield break;
            }
            
            PlayObjectBaseUI playObject = hint.move.GetMainObject().GetUI();
            playObject.OnSwitch(true);
            Vector3 startPos = playObject.transform.position;
            Vector3 direction = hint.center.transform.position - startPos;
            direction.z = 0;

            Vector3 targetPosA = startPos + (direction * 0.3f);
            Vector3 targetPosB = startPos + (direction * 0.2f);

            float durationA = 0.15f;
            float durationB = 0.1f;

            float startTime = Time.time;
            float normalize = 0;
            while (normalize < 1 && activeHint == hint && playObject != null) {
                normalize = (Time.time - startTime) / durationA;
                playObject.transform.position = Vector3.Lerp(startPos, targetPosA, normalize);
                yield return null;
            }
            startTime = Time.time;
            normalize = 0;
            while (normalize < 1 && activeHint == hint && playObject != null) {
                normalize = (Time.time - startTime) / durationB;
                playObject.transform.position = Vector3.Lerp(targetPosA, targetPosB, normalize);
                yield return null;
            }
            startTime = Time.time;
            normalize = 0;
            while (normalize < 1 && activeHint == hint && playObject != null) {
                normalize = (Time.time - startTime) / durationB;
                playObject.transform.position = Vector3.Lerp(targetPosB, targetPosA, normalize);
                yield return null;
            }


            startTime = Time.time;
            normalize = 0;
            while (normalize < 1 && activeHint == hint && playObject != null) {
                normalize = (Time.time - startTime) / durationB;
                playObject.transform.position = Vector3.Lerp(targetPosA, targetPosB, normalize);
                yield return null;
            }
            startTime = Time.time;
            normalize = 0;
            while (normalize < 1 && activeHint == hint && playObject != null) {
                normalize = (Time.time - startTime) / durationB;
                playObject.transform.position = Vector3.Lerp(targetPosB, targetPosA, normalize);
                yield return null;
            }
            startTime = Time.time;
            normalize = 0;
            while (normalize < 1 && activeHint == hint && playObject != null) {
                normalize = (Time.time - startTime) / durationA;
                playObject.transform.position = Vector3.Lerp(targetPosA, startPos, normalize);
                yield return null;
            }

            if (playObject != null) {
                playObject.transform.position = startPos;
                playObject.OnSwitch(false);
            }

            if (activeHint == hint) {
                StartHint();
            }

        }

        /// <summary>
        /// Waits 7 s, then every 3 s pulses the tiles twice to 1.1 times their scale, 0.3 s per
        /// pulse. It stops when a newer call raises hintCountIndex, input is blocked, or the first
        /// tile loses its object.
        /// </summary>
        IEnumerator ShowHint(List<Tile> hintTiles) {
            if (PlayerPrefs.GetInt("hntdis") == 1) {
                yield break;
            }

            int myIndex = ++hintCountIndex;
            yield return new WaitForSeconds(7);
            while (hintCountIndex == myIndex && CanClick && hintTiles[0].GetMainObject() != null) {
                yield return new WaitForSeconds(3);
                if (hintCountIndex != myIndex || !CanClick || hintTiles[0].GetMainObject() == null) {
                    yield break;
                }
                float startTime = Time.time;
                float normalize = 0;

                Vector3 startScale = hintTiles[0].GetMainObject().GetUI().transform.localScale;

                while (normalize < 1 && hintCountIndex == myIndex && CanClick) {
                    normalize = (Time.time - startTime) / 0.3f;
                    normalize = normalize > 1 ? 1 : normalize;
                    if (normalize < 0.5f) {
                        for (int i = 0; i < hintTiles.Count; i++) {
                            Transform transf = hintTiles[i].GetMainObject().GetUI().transform;
                            transf.localScale = Vector3.Lerp(startScale, startScale * 1.1f, normalize * 2);
                        }
                    } else {
                        for (int i = 0; i < hintTiles.Count; i++) {
                            Transform transf = hintTiles[i].GetMainObject().GetUI().transform;
                            transf.localScale = Vector3.Lerp(startScale * 1.1f, startScale, (normalize - 0.5f) * 2);
                        }
                    }
                    yield return null;
                }
                startTime = Time.time;
                normalize = 0;
                while (normalize < 1 && hintCountIndex == myIndex && CanClick) {
                    normalize = (Time.time - startTime) / 0.3f;
                    normalize = normalize > 1 ? 1 : normalize;
                    if (normalize < 0.5f) {
                        for (int i = 0; i < hintTiles.Count; i++) {
                            Transform transf = hintTiles[i].GetMainObject().GetUI().transform;
                            transf.localScale = Vector3.Lerp(startScale, startScale * 1.1f, normalize * 2);
                        }
                    } else {
                        for (int i = 0; i < hintTiles.Count; i++) {
                            Transform transf = hintTiles[i].GetMainObject().GetUI().transform;
                            transf.localScale = Vector3.Lerp(startScale * 1.1f, startScale, (normalize - 0.5f) * 2);
                        }
                    }
                    yield return null;
                }
                for (int i = 0; i < hintTiles.Count; i++) {
                    if (hintTiles[i].GetMainObject() != null) {
                        hintTiles[i].GetMainObject().GetUI().transform.localScale = startScale;
                    }
                }
            }

        }

        //while shuffle is true at least it swapping one until its becomes true
        void Shuffle(bool visual) {
            // One fuse of 500 is shared by the outer retries and the recolouring loop. When it
            // runs out, the loop ends with whatever hint it last found.
            int magikFuse = 500;

            List<Tile> allUsabelTiles = new List<Tile>();
            List<Tile> matchThreeTiles = new List<Tile>();
            List<ShuffleReferance> tmp_ShuffleReferances = new List<ShuffleReferance>();
            Hint hint = null;

            while (true) {
                magikFuse--;
                if (magikFuse < 0) {
                    Debug.LogError(" start break ");
                    break;
                }
                allUsabelTiles.Clear();
                matchThreeTiles.Clear();


                for (int i = 0; i < Board.Size; i++) {
                    for (int j = 0; j < Board.Size; j++) {
                        Tile t = Board.instance.BoardTiles[i][j];

                        if (t.CanUseForShuffle()) {
                            allUsabelTiles.Add(t);
                            List<Tile> currentMatchThree = t.IsMatchThree();
                            if (currentMatchThree != null) {
                                for (int k = 0; k < currentMatchThree.Count; k++) {
                                    if (!matchThreeTiles.Contains(currentMatchThree[k])) {
                                        matchThreeTiles.Add(currentMatchThree[k]);
                                    }
                                }
                            }


                        }

                    }
                }

                // First, every tile in a three-in-a-row gets a random existing colour, until no
                // such run is left.
                while (matchThreeTiles.Count > 0) {
                    magikFuse--;
                    if (magikFuse < 0) {
                        Debug.LogError(" (matchThreeTiles.Count > 0) break " + (matchThreeTiles.Count > 0));
                        break;
                    }
                    //randomize all colors for match three tiles
                    for (int i = 0; i < matchThreeTiles.Count; i++) {
                        Tile t = matchThreeTiles[i];
                        PlayObjectBaseLogic p = t.GetMainObject();

                        if (p != null) {
                            PlayObjectBaseLogic.PlayObjectColor c = GetRandomColorExsiting();
                            p.SubType = c;
                        }

                    }

                    for (int i = matchThreeTiles.Count - 1; i >= 0; i--) {
                        List<Tile> currentMatchThree = matchThreeTiles[i].IsMatchThree();
                        if (currentMatchThree == null) {
                            matchThreeTiles.RemoveAt(i);
                        }
                    }
                }



                hint = GetHint(false);
                if (hint == null) {
                    tmp_ShuffleReferances.Clear();

                    List<Tile> tilesToSwap = new List<Tile>(allUsabelTiles);
                    // Pairs tiles of different colours and swaps each pair. B starts as A itself,
                    // so a partner is always drawn from the rest, with up to 99 draws. Removing B
                    // first keeps index 0 valid. For example, 10 usable tiles make 5 pairs.
                    while (tilesToSwap.Count > 1) {

                        PlayObjectBaseLogic A = tilesToSwap[0].GetMainObject();
                        int bIndex = 0;
                        PlayObjectBaseLogic B = tilesToSwap[bIndex].GetMainObject();

                        int magnikFuseSubLoop = 100;
                        while (A.SubType == B.SubType) {
                            if (--magnikFuseSubLoop == 0) {
                                break;
                            }
                            bIndex = RandomManager.GetRandom(1, tilesToSwap.Count);
                            B = tilesToSwap[bIndex].GetMainObject();
                        }

                        tmp_ShuffleReferances.Add(new ShuffleReferance() { A = A, B = B });
                        tilesToSwap.RemoveAt(bIndex);
                        tilesToSwap.RemoveAt(0);
                    }

                    for (int i = 0; i < tmp_ShuffleReferances.Count; i++) {
                        Tile ta = tmp_ShuffleReferances[i].A.CurrentTile;
                        Tile tb = tmp_ShuffleReferances[i].B.CurrentTile;
                        tmp_ShuffleReferances[i].A.SetTile(tb);
                        tmp_ShuffleReferances[i].B.SetTile(ta);

                    }
                    hint = GetHint(false);
                    bool matchThreeAfterShuffle = false;
                    for (int i = 0; i < allUsabelTiles.Count; i++) {
                        if (allUsabelTiles[i].IsMatchThree() != null) {
                            matchThreeAfterShuffle = true;
                            break;
                        }
                    }

                    // The swap is kept only if it leaves a move and no ready-made match. Otherwise
                    // every pair is swapped back and the loop tries again.
                    if (hint != null && !matchThreeAfterShuffle) {
                        break;
                    } else {
                        for (int i = 0; i < tmp_ShuffleReferances.Count; i++) {
                            Tile ta = tmp_ShuffleReferances[i].A.CurrentTile;
                            Tile tb = tmp_ShuffleReferances[i].B.CurrentTile;
                            tmp_ShuffleReferances[i].A.SetTile(tb);
                            tmp_ShuffleReferances[i].B.SetTile(ta);
                        }
                    }
                } else {
                    //if its shuffleing but there are match three in this situation then shuffle again
                    bool matchThreeAfterShuffle = false;
                    for (int i = 0; i < allUsabelTiles.Count; i++) {
                        if (allUsabelTiles[i].IsMatchThree() != null) {
                            matchThreeAfterShuffle = true;
                            break;
                        }
                    }
                    if (matchThreeAfterShuffle) {
                        continue;
                    }
                    break;
                }
            }


            // With a hint found, the UIs snap to their new tiles after the optional shuffle
            // animation, and then the board is treated as a finished move. If no hint could be
            // made, the level is lost.
            if (hint != null) {



                CounterByReferance shuffleVisualCounter = new CounterByReferance();

                if (visual && !BotActive) {
                    shuffleVisualCounter.counter++;
                    TasksManager.CreateTask(true, null).AddAction(() => {
                        StartCoroutine(ShuffleVisualEffectC(allUsabelTiles, shuffleVisualCounter));
                    });
                }

                TasksManager.CreateTask(true, shuffleVisualCounter).AddAction(() => {

                    if (!OnlyLogic) {
                        for (int i = allUsabelTiles.Count - 1; i >= 0; i--) {
                            PlayObjectBaseLogic p = allUsabelTiles[i].GetMainObject();
                            p.GetUI().transform.localPosition = p.CurrentTile.GetLocalPositionForPlayObject();
                            p.GetUI().SetGraphic();
                        }
                    }

                    OnMoveFinish();
                    StartHint();
                    CanClick = true;
                });


            } else {
                OnGameLose();
            }
        }

        private int mLastColorIndex;
        private int lastEaseMove = 0;
        private int lastEaseBoostMove;

        /// <summary>
        /// Runs 1.5 s. Each tile starts after a delay of up to half the duration, depending on its
        /// index. During the first half it wobbles a tenth of a tile up and down, and during the
        /// second half it slides to its new tile. Input and hints are held off every frame.
        /// </summary>
        IEnumerator ShuffleVisualEffectC(List<Tile> allUsabelTiles, CounterByReferance shuffleVisualCounter) {

            float duration = 1.5f;
            float startTime = Time.time;
            float normalize = 0;
            ShuffleMessage.SetActive(true);

            while (normalize < 1) {
                StopHint();
                CanClick = false;
                normalize = (Time.time - startTime) / duration;
                for (int i = allUsabelTiles.Count - 1; i >= 0; i--) {
                    PlayObjectBaseLogic p = allUsabelTiles[i].GetMainObject();
                    float startT = ((float)i / allUsabelTiles.Count) * 0.5f;
                    if (normalize > startT) {
                        float n = (normalize - startT) / (1 - startT);
                        Vector3 frm = p.GetUI().transform.localPosition;
                        Vector3 tox = p.CurrentTile.GetLocalPositionForPlayObject();
                        Vector3 to1y = frm + (Vector3.up * Board.instance.GetTileSize() * 0.1f);
                        Vector3 to2y = frm - (Vector3.up * Board.instance.GetTileSize() * 0.1f);
                        if (normalize < 0.5f) {
                            if ((n / 0.075f) % 2 < 1) {
                                p.GetUI().transform.localPosition = Vector3.Lerp(p.GetUI().transform.localPosition, to1y, n);
                            } else {
                                p.GetUI().transform.localPosition = Vector3.Lerp(p.GetUI().transform.localPosition, to2y, n);
                            }
                        } else {
                            p.GetUI().transform.localPosition = Vector3.Lerp(p.GetUI().transform.localPosition, tox, normalize * 2 - 1);
                        }
                    }

                }

                yield return null;
            }
            ShuffleMessage.SetActive(false);
            shuffleVisualCounter.counter--;
        }

        /// <summary>
        /// Debug view: colours each hint's members white, its centre cyan and its move tile yellow
        /// for 2 s, then blacks them out.
        /// </summary>
        IEnumerator DELETE() {
            yield return new WaitForSeconds(3);
            Dictionary<int, List<Hint>> hints = GetAllHints();
            foreach (int index in hints.Keys) {
                foreach (Hint h in hints[index]) {
                    foreach (Tile t in h.members) {
                        t.TileImage.color = Color.white;
                    }
                    h.center.TileImage.color = Color.cyan;
                    h.move.TileImage.color = Color.yellow;
                    yield return new WaitForSeconds(2);
                    foreach (Tile t in h.members) {
                        t.TileImage.color = Color.black;
                    }
                    h.center.TileImage.color = Color.black;
                    h.move.TileImage.color = Color.black;
                }

            }
        }

        /// <summary>
        /// Returns a hint from the highest score bucket, from 3 to 7, either random or the first.
        /// It returns null when no tile has a hint.
        /// </summary>
        Hint GetHint(bool random) {
            Dictionary<int, List<Hint>> hints = GetAllHints();
            
            int maxKey = 0;
            foreach (int index in hints.Keys) {
                if (index > maxKey) {
                    maxKey = index;
                }
            }

            if (maxKey == 0) {
                return null;
            }

            int randomIndex = random ? RandomManager.GetRandom(0, hints[maxKey].Count) : 0;
            return hints[maxKey][randomIndex];
        }

        /// <summary>
        /// Buckets each touchable tile's hint by the score GetHintForTile gives it.
        /// </summary>
        public Dictionary<int, List<Hint>> GetAllHints() {
            Dictionary<int, List<Hint>> rt = new Dictionary<int, List<Hint>>();
            List<Tile> touchableTiles = new List<Tile>();

            for (int i = 0; i < Board.Size; i++) {
                for (int j = 0; j < Board.Size; j++) {
                    Tile t = Board.instance.BoardTiles[i][j];
                    PlayObjectBaseLogic p = t.GetTouchableObject(true);
                    if (p != null) {
                        touchableTiles.Add(t);
                    }
                }
            }


            for (int i = 0; i < touchableTiles.Count; i++) {
                Tile touchedTile = touchableTiles[i];
                int tilesMatched;
                Hint h = GetHintForTile(touchedTile, out tilesMatched);
                if (h != null) {
                    if (!rt.ContainsKey(tilesMatched)) {
                        rt.Add(tilesMatched, new List<Hint>());
                    }
                    rt[tilesMatched].Add(h);
                }
            }

            return rt;
        }

        /// <summary>
        /// Looks up to two tiles away in each direction; the second tile counts only if it has the
        /// same colour as the first. The most common colour among them becomes the hint colour.
        /// Candidate moves are adjacent tiles of that colour with no same-coloured neighbour in the
        /// group, or any usable adjacent one when exactly four match. The score comes from the
        /// count, the number of colours and the alignment.
        /// </summary>
        private Hint GetHintForTile(Tile tile, out int hintIndex) {
            int x = tile.GetX();
            int y = tile.GetY();


            Vector2Int v = new Vector2Int(x, y + 1);
            PlayObjectBaseLogic topObject = Board.GetTile(v.x, v.y, true) == null ? null : Board.GetTile(v.x, v.y, true).GetObjectForHint(false);
            v = new Vector2Int(x, y + 2);
            PlayObjectBaseLogic topObject2 = topObject == null || Board.GetTile(v.x, v.y, true) == null ? null : Board.GetTile(v.x, v.y, true).GetObjectForHint(false);
            topObject2 = topObject2 != null && topObject2.SubType == topObject.SubType ? topObject2 : null;

            v = new Vector2Int(x, y - 1);
            PlayObjectBaseLogic bottomObject = Board.GetTile(v.x, v.y, true) == null ? null : Board.GetTile(v.x, v.y, true).GetObjectForHint(false);
            v = new Vector2Int(x, y - 2);
            PlayObjectBaseLogic bottomObject2 = bottomObject == null || Board.GetTile(v.x, v.y, true) == null ? null : Board.GetTile(v.x, v.y, true).GetObjectForHint(false);
            bottomObject2 = bottomObject2 != null && bottomObject2.SubType == bottomObject.SubType ? bottomObject2 : null;

            v = new Vector2Int(x - 1, y);
            PlayObjectBaseLogic leftObject = Board.GetTile(v.x, v.y, true) == null ? null : Board.GetTile(v.x, v.y, true).GetObjectForHint(false);
            v = new Vector2Int(x - 2, y);
            PlayObjectBaseLogic leftObject2 = leftObject == null || Board.GetTile(v.x, v.y, true) == null ? null : Board.GetTile(v.x, v.y, true).GetObjectForHint(false);
            leftObject2 = leftObject2 != null && leftObject2.SubType == leftObject.SubType ? leftObject2 : null;

            v = new Vector2Int(x + 1, y);
            PlayObjectBaseLogic rightObject = Board.GetTile(v.x, v.y, true) == null ? null : Board.GetTile(v.x, v.y, true).GetObjectForHint(false);
            v = new Vector2Int(x + 2, y);
            PlayObjectBaseLogic rightObject2 = rightObject == null || Board.GetTile(v.x, v.y, true) == null ? null : Board.GetTile(v.x, v.y, true).GetObjectForHint(false);
            rightObject2 = rightObject2 != null && rightObject2.SubType == rightObject.SubType ? rightObject2 : null;

            PlayObjectBaseLogic.PlayObjectColor c = PlayObjectBaseLogic.PlayObjectColor.NON;
            int counter = 0;
            Dictionary<PlayObjectBaseLogic.PlayObjectColor, int> hits = new Dictionary<PlayObjectBaseLogic.PlayObjectColor, int>();
            List<PlayObjectBaseLogic> allPlayObjectList = new List<PlayObjectBaseLogic> { topObject, topObject2, bottomObject, bottomObject2, leftObject, leftObject2, rightObject, rightObject2 };


            for (int i = allPlayObjectList.Count - 1; i >= 0; i--) {
                if (allPlayObjectList[i] == null) {
                    allPlayObjectList.RemoveAt(i);
                    continue;
                }
                if (!hits.ContainsKey(allPlayObjectList[i].SubType)) {
                    hits.Add(allPlayObjectList[i].SubType, 0);
                }
                hits[allPlayObjectList[i].SubType]++;
                if (hits[allPlayObjectList[i].SubType] > counter) {
                    c = allPlayObjectList[i].SubType;
                    counter = hits[allPlayObjectList[i].SubType];
                }
            }

            int differentColors = hits.Keys.Count;

            List<Tile> colorMatchTiles = new List<Tile>();
            List<Tile> hints = new List<Tile>();
            Dictionary<int, int> xLocations = new Dictionary<int, int>();
            Dictionary<int, int> yLocations = new Dictionary<int, int>();
            int xMax = 0;
            int yMax = 0;

            for (int i = allPlayObjectList.Count - 1; i >= 0; i--) {
                if (allPlayObjectList[i].SubType != c) {
                    allPlayObjectList.RemoveAt(i);
                    continue;
                } else {
                    if (!xLocations.ContainsKey(allPlayObjectList[i].CurrentTile.GetX())) {
                        xLocations.Add(allPlayObjectList[i].CurrentTile.GetX(), 0);
                    }
                    xLocations[allPlayObjectList[i].CurrentTile.GetX()]++;
                    if (!yLocations.ContainsKey(allPlayObjectList[i].CurrentTile.GetY())) {
                        yLocations.Add(allPlayObjectList[i].CurrentTile.GetY(), 0);
                    }
                    yLocations[allPlayObjectList[i].CurrentTile.GetY()]++;
                    if (yLocations[allPlayObjectList[i].CurrentTile.GetY()] > yMax) {
                        yMax = yLocations[allPlayObjectList[i].CurrentTile.GetY()];
                    }
                    if (xLocations[allPlayObjectList[i].CurrentTile.GetX()] > xMax) {
                        xMax = xLocations[allPlayObjectList[i].CurrentTile.GetX()];
                    }

                    colorMatchTiles.Add(allPlayObjectList[i].CurrentTile);
                }
            }

            //get objects that wont move if the hint will take place
            for (int i = colorMatchTiles.Count - 1; i >= 0; i--) {

                bool canUse = true;
                float distance = Vector2.Distance(new Vector2(colorMatchTiles[i].GetX(), colorMatchTiles[i].GetY()), new Vector2(x, y));
                if (distance <= 1 && canUse) {
                    List<Tile> shapesMatches = new List<Tile>();
                    MatchLogic.FindNearTilesByColor(colorMatchTiles[i], colorMatchTiles[i], shapesMatches, ++MatchLogic.RecursiveSearchCounter, false);
                    for (int j = shapesMatches.Count - 1; j >= 0; j--) {
                        if (!colorMatchTiles.Contains(shapesMatches[j])) {
                            shapesMatches.RemoveAt(j);
                        }
                    }
                    for (int j = shapesMatches.Count - 1; j >= 0; j--) {
                        if (!colorMatchTiles[i].Neighbors.Contains(shapesMatches[j])) {
                            shapesMatches.RemoveAt(j);
                        }
                    }
                    if(shapesMatches.Count == 0) {
                        hints.Add(colorMatchTiles[i]);
                    }
                }
            }

            if(hints.Count == 0 && colorMatchTiles.Count == 4) {
                for (int i = colorMatchTiles.Count - 1; i >= 0; i--) {

                    bool canUse = colorMatchTiles[i].CanUseForHint();
                    float distance = Vector2.Distance(new Vector2(colorMatchTiles[i].GetX(), colorMatchTiles[i].GetY()), new Vector2(x, y));
                    if (distance <= 1 && canUse) {
                        hints.Add(colorMatchTiles[i]);
                    }
                }
            }
            
            



            Tile retv = null;
            int maxSort = int.MaxValue;
            int minSort = int.MinValue;
            for (int i = 0; i < hints.Count; i++) {
                Tile targetTile = hints[i];
                int closestLocation = 0;
                int closestCounter = 0;
                for (int j = 0; j < colorMatchTiles.Count; j++) {
                    Tile matchTile = colorMatchTiles[j];
                    if (targetTile == matchTile) {
                        continue;
                    }
                    if (targetTile.GetX() == matchTile.GetX()) {
                        closestCounter++;
                    }
                    if (targetTile.GetY() == matchTile.GetY()) {
                        closestLocation++;
                    }

                }
                // minSort ends as the largest row-or-column alignment among candidates and maxSort
                // as the smallest. Five matches over at most two colours prefer the best-aligned
                // candidate, and other cases prefer the least aligned.
                if (Math.Max(closestLocation, closestCounter) >= minSort) {
                    minSort = Math.Max(closestLocation, closestCounter);
                }

                if (Math.Max(closestLocation, closestCounter) <= maxSort) {
                    maxSort = Math.Max(closestLocation, closestCounter);
                }

            }


            for (int i = 0; i < hints.Count; i++) {
                Tile targetTile = hints[i];
                int closestLocation = 0;
                int closestCounter = 0;
                for (int j = 0; j < colorMatchTiles.Count; j++) {
                    Tile matchTile = colorMatchTiles[j];
                    if (targetTile == matchTile) {
                        continue;
                    }
                    if (targetTile.GetX() == matchTile.GetX()) {
                        closestCounter++;
                    }
                    if (targetTile.GetY() == matchTile.GetY()) {
                        closestLocation++;
                    }

                }
                if (counter == 5 && differentColors <= 2) {
                    if (Math.Max(closestLocation, closestCounter) >= minSort && targetTile.CanUseForHint()) {
                        retv = targetTile;
                    }
                } else {
                    if (Math.Max(closestLocation, closestCounter) <= maxSort && targetTile.CanUseForHint()) {
                        retv = targetTile;
                    }
                }


            }


            // All eight neighbours of one colour select the tile above.
            if (counter == 8) {
                retv = topObject.CurrentTile;
            }

            if (retv == null) {
                hintIndex = -1;
                return null;
            }

            bool sameX = true;
            bool sameY = true;
            List<Tile> tmp_big_boost = new List<Tile>(colorMatchTiles);
            tmp_big_boost.Remove(retv);

            for (int i = 0; i < tmp_big_boost.Count - 1; i++) {
                if (tmp_big_boost[i].GetX() != tmp_big_boost[i + 1].GetX()) {
                    sameX = false;
                }

                if (tmp_big_boost[i].GetY() != tmp_big_boost[i + 1].GetY()) {
                    sameY = false;
                }
            }




            // Scoring example: 4 matches over 2 colours with three in one column score 4; the same
            // 4 with no line of three fall to 3; 5 matches over 2 colours lying in one line score
            // 6. Fewer than 3 matches, or more than 3 colours at 3 matches, give no hint.
            if (counter >= 7) {
                hintIndex = 7;
            } else if (
                (counter >= 6 && differentColors <= 2) ||
                (counter >= 5 && differentColors <= 2 && (sameX || sameY))) {
                hintIndex = 6;
            } else if (counter >= 5 && differentColors <= 2) {
                hintIndex = 5;
            } else if (counter >= 4 && differentColors <= 2 && (xMax >= 3 || yMax >= 3)) {
                hintIndex = 4;
            } else if (counter >= 3 && differentColors <= 3) {
                hintIndex = 3;
            } else {
                hintIndex = -1;
                return null;//doesnt fit any of the hints
            }
            return new Hint(tile, retv, colorMatchTiles);
        }





        int GetMovesLeft() {
            return MaxMoves - MovesUsed;
        }

        /// <summary>
        /// Applied in a task. The counter turns red at 5 or fewer moves left.
        /// </summary>
        public void UpdateMovesUI() {
            if (OnlyLogic) {
                return;
            }
            TasksManager.CreateTask(true, null).AddAction(() => {
                MovesText.text = GetMovesLeft().ToString();
                MovesText.color = GetMovesLeft() <= 5 ? Color.red : MovesTextColorStart;
            });
        }

        /// <summary>
        /// Scores count double after the first win. The bar fills against 1.5 times the target, so
        /// with target 1000 it is full at 1500.
        /// </summary>
        public void OnScoreMade(Vector3 worldPosition, int scoreAmount, bool ignoreEffect) {

            if (BeforeBoostsCall) {
                scoreAmount = scoreAmount * 2;
            }
            if (!ignoreEffect && !OnlyLogic) {
                CreateAddScoreText(worldPosition, scoreAmount);
            }
            int startingScore = ScoreMade;
            ScoreMade += scoreAmount;
            if (!OnlyLogic) {
                TopBar.SetScoreBarFill(ScoreMade / (TargetScore * 1.5f));
                int[] scores = GetStarsScore();
                for (int i = 0; i < StarsUI.Length; i++) {
                    // A star animates only when the score reaches its threshold on this call.
                    if (scores[i] > startingScore) {
                        if (ScoreMade >= scores[i]) {
                            StartCoroutine(AnimateStars(StarsUI[i]));
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Counts thresholds reached, from 0 to 3.
        /// </summary>
        public int GetStarsCount() {
            int count = 0;
            int[] scores = GetStarsScore();
            for (int i = 0; i < scores.Length; i++) {
                if (scores[i] <= ScoreMade) {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Grows to twice its size and back over 0.8 s.
        /// </summary>
        IEnumerator AnimateStars(Transform tran) {

            Vector3 startScale = tran.localScale;
            Vector3 targetScale = startScale * 2;
            float duration = 0.8f;
            float startTime = Time.time;
            float normalizeTime = 0;

            while (normalizeTime < 1) {
                normalizeTime = (Time.time - startTime) / duration;
                if (normalizeTime < 0.5f) {
                    tran.localScale = Vector3.Lerp(startScale, targetScale, normalizeTime * 2);
                } else {
                    tran.localScale = Vector3.Lerp(targetScale, startScale, (normalizeTime - 0.5f) * 2);
                }
                yield return null;
            }
        }

        /// <summary>
        /// Thresholds at 30%, 70% and 120% of the target, truncated: a target of 345 gives 103, 241
        /// and 414.
        /// </summary>
        public int[] GetStarsScore() {
            return new int[] { (int)(TargetScore * 0.3f), (int)(TargetScore * 0.7f), (int)(TargetScore * 1.2f) };
        }

        /// <summary>
        /// The text is placed one unit forward. The colour index is advanced before it is used and
        /// wraps to 0 at the end of TextColor, so a fresh handler starts with colour 1.
        /// </summary>
        public void CreateAddScoreText(Vector3 position, int amount) {
            float textScale = 0.1f;
            GameObject g = ReferanceHandler.Get(ReferanceHandler.instance.ScoreText);
            g.SetActive(true);
            g.transform.position = position = position + Vector3.forward;
            g.transform.localScale = Vector3.one * textScale;
            if (!scoresTextMeshes.ContainsKey(g)) {
                scoresTextMeshes.Add(g, g.GetComponent<TextMesh>());
            }

            TextMesh tm = scoresTextMeshes[g];
            tm.GetComponent<Renderer>().sortingOrder = 100;
            mLastColorIndex++;
            mLastColorIndex = mLastColorIndex == ReferanceHandler.instance.TextColor.Length ? 0 : mLastColorIndex;
            tm.text = "+" + amount;
            tm.color = ReferanceHandler.instance.TextColor[mLastColorIndex];
            StartCoroutine(CreateAddScoreTextC(tm));
        }
        /// <summary>
        /// Grows to twice its size over 0.8 s and fades out in the second half, then the object is
        /// switched off.
        /// </summary>
        IEnumerator CreateAddScoreTextC(TextMesh text) {

            Vector3 startScale = text.transform.localScale;
            Vector3 targetScale = startScale * 2;
            float duration = 0.8f;
            float startTime = Time.time;
            float normalizeTime = 0;

            Color startColor = text.color;
            Color endColor = startColor;
            endColor.a = 0;


            while (normalizeTime < 1) {

                normalizeTime = (Time.time - startTime) / duration;
                text.transform.localScale = Vector3.Lerp(startScale, targetScale, normalizeTime);
                if (normalizeTime > 0.5f) {
                    text.color = Color.Lerp(startColor, endColor, (normalizeTime - 0.5f) * 2);
                }


                yield return null;
            }
            text.gameObject.SetActive(false);
        }

        /// <summary>
        /// No easing for the bot or once the level is won.
        /// </summary>
        private bool CanEase() {
            if (instance.BotActive || LevelObjectives.instance.DidWin()) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Recolours freshly spawned plain cubes. From the fourth refill of a move, it removes
        /// matches. Otherwise, at most once per spacing of moves, it picks colours that help: first
        /// objective progress, then near-boost setups, then boost-making matches, then item
        /// collection. If none of these applies, every cube keeps its colour.
        /// </summary>
        private void ManipulatefallingObjects(List<PlayObjectBaseLogic> newNormalCubesList, bool forceNoMatch) {



            // Each cube that would match steps to the next colour, wrapping around, up to MaxColor
            // times. With MaxColor 4, colour 4 becomes 1 and colour 2 becomes 3.
            if (forceNoMatch) {
                for (int i = 0; i < newNormalCubesList.Count; i++) {
                    List<Tile> connected = GetConnectedTiles(newNormalCubesList[i].CurrentTile);
                    List<MatchResult> result = MatchLogic.GetShapesMatchResults(connected, connected, true);
                    if (result.Count > 0) {

                        for (int j = 1; j <= MaxColor; j++) {
                            int oldColor = (int)newNormalCubesList[i].SubType;
                            oldColor--;
                            int newColor = ((oldColor + 1) % MaxColor) + 1;
                            newNormalCubesList[i].SubType = (PlayObjectBaseLogic.PlayObjectColor)newColor;
                            connected = GetConnectedTiles(newNormalCubesList[i].CurrentTile);
                            result = MatchLogic.GetShapesMatchResults(connected, connected, true);
                            if (result.Count == 0) {
                                break;
                            }



                        }

                    }
                }



                return;
            }



            // Minimum moves between eases: 0 up to level 5, 2 above 5, 3 above 15, 4 or 5 for hard
            // levels. It is capped at 3 up to level 30. Example: level 40 marked hardest gives 5;
            // if it is the next level and was lost here twice, 5 - 2 = 3; one out-of-moves makes
            // 2. The result never drops below 1.
            int matchCountImportance = 0;
            if (LevelNumber > 5) {
                matchCountImportance = 2;
            }
            if (LevelNumber > 15) {
                matchCountImportance = 3;
            }

            if(cachedHardLevel == -2) {
                cachedHardLevel = OverRideEvents.instance.GetHardLevelIndex(LevelNumber);
            }
            if (cachedHardLevel == 1) {
                matchCountImportance = 4;
            }
            if (cachedHardLevel == 2) {
                matchCountImportance = 5;
            }
            if (LevelNumber <= 30) {
                matchCountImportance = Mathf.Min(matchCountImportance, 3);
            }

            
            if(cachedMaxLevel == -2) {
                cachedMaxLevel = PlayerPrefs.GetInt("mlc" + Common.GetCurrentGameModePrefix());
            }
            if(cachedlastLoseLevel == -2) {
                cachedlastLoseLevel = PlayerPrefs.GetInt("looslvl" + Common.GetCurrentGameModePrefix());
            }
            if(cachedlastLoseCount == -2) {
                cachedlastLoseCount = PlayerPrefs.GetInt("looscou" + Common.GetCurrentGameModePrefix());
            }

            bool playerWasStuckHere = LevelNumber == cachedlastLoseLevel;
            bool lowerDownIfWasStuckBefore = LevelNumber == cachedMaxLevel + 1;
            if (lowerDownIfWasStuckBefore) {
                if (playerWasStuckHere) {
                    if (matchCountImportance > 1) {
                        matchCountImportance = Mathf.Max(1, matchCountImportance - cachedlastLoseCount);
                    }
                }
            }

            matchCountImportance = Mathf.Max(1, matchCountImportance - noMoreMovesCount);

            if (MovesUsed - lastEaseMove < matchCountImportance) {
                return;
            }

            // No easing with no new cubes or more than 30 of them.
            if (newNormalCubesList.Count > 30 || newNormalCubesList.Count == 0) {
                return;
            }

            if (!CanEase()) {
                return;
            }



            Dictionary<PlayObjectBaseLogic, PlayObjectBaseLogic.PlayObjectColor> origionalColorsDic = new Dictionary<PlayObjectBaseLogic, PlayObjectBaseLogic.PlayObjectColor>();
            List<PlayObjectBaseLogic.PlayObjectColor> colorsCreatingMatch = new List<PlayObjectBaseLogic.PlayObjectColor>();

            Dictionary<PlayObjectBaseLogic.PlayObjectColor, List<List<PlayObjectBaseLogic>>> colorAndCreatingMatchesList = new Dictionary<PlayObjectBaseLogic.PlayObjectColor, List<List<PlayObjectBaseLogic>>>();

            Dictionary<int, Dictionary<PlayObjectBaseLogic.PlayObjectColor, List<List<PlayObjectBaseLogic>>>> matchCountsTorepeateEffect = new Dictionary<int, Dictionary<PlayObjectBaseLogic.PlayObjectColor, List<List<PlayObjectBaseLogic>>>>();

            Dictionary<int, Dictionary<PlayObjectBaseLogic.PlayObjectColor, List<List<PlayObjectBaseLogic>>>> objectiveAdvancesTorepeateEffect = new Dictionary<int, Dictionary<PlayObjectBaseLogic.PlayObjectColor, List<List<PlayObjectBaseLogic>>>>();

            // Restores every new cube to its spawned colour; it is used after each trial
            // colouring.
            Action backToOriginalColorFunc = () => {
                List<PlayObjectBaseLogic> repeatList = new List<PlayObjectBaseLogic>(origionalColorsDic.Keys);
                for (int i = 0; i < repeatList.Count; i++) {
                    repeatList[i].SubType = origionalColorsDic[repeatList[i]];
                }
            };



            for (int i = 0; i < newNormalCubesList.Count; i++) {
                origionalColorsDic.Add(newNormalCubesList[i], newNormalCubesList[i].SubType);
            }

            //check if ther are 2 close objects togther
            List<List<PlayObjectBaseLogic>> clusterList = new List<List<PlayObjectBaseLogic>>();
            List<PlayObjectBaseLogic> clusterListTmp = new List<PlayObjectBaseLogic>(newNormalCubesList);
            for (int i = clusterListTmp.Count - 1; i >= 0; i--) {

                PlayObjectBaseLogic first = clusterListTmp[i];
                for (int j = clusterListTmp.Count - 1; j >= 0; j--) {
                    if (i == j) {
                        continue;
                    }
                    PlayObjectBaseLogic second = clusterListTmp[j];

                    float distance = Vector2.Distance(new Vector2(first.CurrentTile.GetX(), first.CurrentTile.GetY()), new Vector2(second.CurrentTile.GetX(), second.CurrentTile.GetY()));

                    if (distance > 0f && distance < 2) {
                        clusterList.Add(new List<PlayObjectBaseLogic> { second, first });
                    }
                }
                clusterListTmp.RemoveAt(i);
            }


            //check if any of the objects create  match
            //first try color


            int EVENT_ADVANCES_COUNTER_MAX = 0;
            int ITEMS_COLLECT_COUNTER_MAX = 0;
            PlayObjectBaseLogic.PlayObjectColor NEW_COLOR_FOR_BROAD = PlayObjectBaseLogic.PlayObjectColor.NON;


            // Tries every colour on every pair and reads the resulting shape matches.
            for (int w = 1; w <= MaxColor; w++) {
                PlayObjectBaseLogic.PlayObjectColor currentTryColor = (PlayObjectBaseLogic.PlayObjectColor)w;
                for (int i = 0; i < clusterList.Count; i++) {
                    for (int j = 0; j < clusterList[i].Count; j++) {
                        clusterList[i][j].SubType = currentTryColor;
                    }

                    //find for each cluster if player will get match three triger of 4

                    List<Tile> allMatchchable = GetConnectedTiles(clusterList[i][0].CurrentTile);
                    List<MatchResult> resultList = MatchLogic.GetShapesMatchResults(allMatchchable, allMatchchable, true);

                    for (int j = 0; j < resultList.Count; j++) {

                        MatchResult mr = resultList[j];

                        //we need to check if it creates only on current cluster and we need the origion color to check if it makes match
                        //if we make match on one cluster it also will erase the second cluster

                        int newClustersFoundInResult = 0;
                        foreach (Tile tile in mr.members) {
                            PlayObjectBaseLogic playObjectLogic = tile.GetMainObject();
                            if (newNormalCubesList.Contains(playObjectLogic)) {//not only cluster
                                newClustersFoundInResult++;
                            }
                        }

                        // A result holding more than one newly spawned cube among its members only
                        // restores colours and is not scored.
                        if (newClustersFoundInResult > 1) {
                            backToOriginalColorFunc();
                            //start over - test all new colors
                        } else {
                            // Collects the match tiles and the tiles they would hit, marking each
                            // once. It then adds up objective progress and item collection,
                            // bucketed by those totals.
                            Tile.SearchIndex++;
                            List<Tile> hitedTiles = new List<Tile>();
                            hitedTiles.Add(mr.starter);
                            hitedTiles.AddRange(mr.members);
                            for (int h = 0; h < hitedTiles.Count; h++) {
                                hitedTiles[h].RecursiveSearchCounter = Tile.SearchIndex;
                            }
                            for (int h = 0; h < hitedTiles.Count; h++) {
                                Tile t = hitedTiles[h];
                                List<Tile> o = t.GetHitableTiles(t.lowestParentDelay);
                                for (int k = 0; k < o.Count; k++) {
                                    if (o[k].RecursiveSearchCounter == Tile.SearchIndex) {
                                        continue;
                                    }
                                    o[k].RecursiveSearchCounter = Tile.SearchIndex;
                                    hitedTiles.Add(o[k]);
                                }
                            }

                            PlayObjectBaseLogic.FakeHitCount++;

                            int counterCopmletionProgress = 0;
                            int counterItemsCollect = 0;

                            foreach (Tile t in hitedTiles) {
                                int[] tmpObjectiveResult = t.GetIsProgressObjectiveCompletion();
                                counterCopmletionProgress += tmpObjectiveResult[0];
                                counterItemsCollect += tmpObjectiveResult[1];
                            }

                            if (counterCopmletionProgress > 0) {
                                EVENT_ADVANCES_COUNTER_MAX = counterCopmletionProgress > EVENT_ADVANCES_COUNTER_MAX ? counterCopmletionProgress : EVENT_ADVANCES_COUNTER_MAX;
                                if (!objectiveAdvancesTorepeateEffect.ContainsKey(counterCopmletionProgress)) {
                                    objectiveAdvancesTorepeateEffect.Add(counterCopmletionProgress, new Dictionary<PlayObjectBaseLogic.PlayObjectColor, List<List<PlayObjectBaseLogic>>>());
                                }
                                if (!objectiveAdvancesTorepeateEffect[counterCopmletionProgress].ContainsKey(currentTryColor)) {
                                    objectiveAdvancesTorepeateEffect[counterCopmletionProgress].Add(currentTryColor, new List<List<PlayObjectBaseLogic>>());
                                }

                                objectiveAdvancesTorepeateEffect[counterCopmletionProgress][currentTryColor].Add(clusterList[i]);
                            }

                            if (counterItemsCollect > 0) {
                                ITEMS_COLLECT_COUNTER_MAX = counterItemsCollect > ITEMS_COLLECT_COUNTER_MAX ? counterItemsCollect : ITEMS_COLLECT_COUNTER_MAX;
                                if (!matchCountsTorepeateEffect.ContainsKey(counterItemsCollect)) {
                                    matchCountsTorepeateEffect.Add(counterItemsCollect, new Dictionary<PlayObjectBaseLogic.PlayObjectColor, List<List<PlayObjectBaseLogic>>>());
                                }

                                if (!matchCountsTorepeateEffect[counterItemsCollect].ContainsKey(currentTryColor)) {
                                    matchCountsTorepeateEffect[counterItemsCollect].Add(currentTryColor, new List<List<PlayObjectBaseLogic>>());
                                }

                                matchCountsTorepeateEffect[counterItemsCollect][currentTryColor].Add(clusterList[i]);
                            }

                            // Only matches above Three count as boost-making. A Four or more also
                            // sets the colour to force, and the first such result ends the check
                            // for this pair.
                            if (resultList[j].matchType > MatchResult.ResultType.Three ||
                                resultList[j].matchType > MatchResult.ResultType.Three
                                ) {
                                //if boost created - add also weight
                                if (resultList[j].matchType >= MatchResult.ResultType.Four) {
                                    NEW_COLOR_FOR_BROAD = currentTryColor;
                                }

                                colorsCreatingMatch.Add(currentTryColor);
                                if (!colorAndCreatingMatchesList.ContainsKey(currentTryColor)) {
                                    colorAndCreatingMatchesList.Add(currentTryColor, new List<List<PlayObjectBaseLogic>>());
                                }
                                colorAndCreatingMatchesList[currentTryColor].Add(clusterList[i]);
                                break;
                            }

                        }
                    }
                    backToOriginalColorFunc();
                }
            }

            //if there are no clusters - try to find close matches

            //find in each new normal cube th four/five hint match
            int CLOSE_TO_HINT_MAX_LENGTH = 0;

            Dictionary<int, Dictionary<PlayObjectBaseLogic.PlayObjectColor, List<PlayObjectBaseLogic>>> repeatFiveHintType = new Dictionary<int, Dictionary<PlayObjectBaseLogic.PlayObjectColor, List<PlayObjectBaseLogic>>>();


            // For each new cube and each colour that does not make a three, it records neighbours
            // whose hint would score above 3.
            for (int i = newNormalCubesList.Count - 1; i >= 0; i--) {
                PlayObjectBaseLogic currentTile = newNormalCubesList[i];
                int x = currentTile.CurrentTile.GetX();
                int y = currentTile.CurrentTile.GetY();


                List<Tile> surroundingTiles = new List<Tile>() {
                    Board.GetTile(x+1,y,true),
                    Board.GetTile(x-1,y,true),
                    Board.GetTile(x,y+1,true),
                    Board.GetTile(x,y-1,true),

                };
                for (int j = 1; j <= MaxColor; j++) {
                    PlayObjectBaseLogic.PlayObjectColor currentTryColor = (PlayObjectBaseLogic.PlayObjectColor)j;

                    PlayObjectBaseLogic.PlayObjectColor origionColor = currentTile.SubType;
                    currentTile.SubType = currentTryColor;

                    if (currentTile.CurrentTile.IsMatchThree() != null) {
                        currentTile.SubType = origionColor;
                    } else {

                        for (int k = 0; k < surroundingTiles.Count; k++) {
                            if (surroundingTiles[k] == null) {
                                continue;
                            }
                            int hintIndex;

                            Hint hint = GetHintForTile(surroundingTiles[k], out hintIndex);
                            if (hint == null || hintIndex <= 3) {
                                continue;
                            }
                            if (!repeatFiveHintType.ContainsKey(hintIndex)) {
                                repeatFiveHintType.Add(hintIndex, new Dictionary<PlayObjectBaseLogic.PlayObjectColor, List<PlayObjectBaseLogic>>());
                            }

                            if (!repeatFiveHintType[hintIndex].ContainsKey(currentTryColor)) {
                                repeatFiveHintType[hintIndex].Add(currentTryColor, new List<PlayObjectBaseLogic>());
                            }
                            repeatFiveHintType[hintIndex][currentTryColor].Add(currentTile);
                        }

                        currentTile.SubType = origionColor;
                    }
                }
            }

            foreach (int h in repeatFiveHintType.Keys) {
                CLOSE_TO_HINT_MAX_LENGTH = CLOSE_TO_HINT_MAX_LENGTH < h ? h : CLOSE_TO_HINT_MAX_LENGTH;
            }

            //end close to find logic
            if (EVENT_ADVANCES_COUNTER_MAX > 0) {


                //make all advances events so that its random amongs all pool - 
                int key = UnityEngine.Random.Range(0, objectiveAdvancesTorepeateEffect[EVENT_ADVANCES_COUNTER_MAX].Count);

                PlayObjectBaseLogic.PlayObjectColor potentialRandomPoolColor = PlayObjectBaseLogic.PlayObjectColor.NON;
                foreach (PlayObjectBaseLogic.PlayObjectColor c in objectiveAdvancesTorepeateEffect[EVENT_ADVANCES_COUNTER_MAX].Keys) {
                    if (key == 0) {
                        potentialRandomPoolColor = c;
                    }
                    key--;
                }

                int keyListInt = UnityEngine.Random.Range(0, objectiveAdvancesTorepeateEffect[EVENT_ADVANCES_COUNTER_MAX][potentialRandomPoolColor].Count);



                foreach (PlayObjectBaseLogic p in objectiveAdvancesTorepeateEffect[EVENT_ADVANCES_COUNTER_MAX][potentialRandomPoolColor][keyListInt]) {
                    p.SubType = potentialRandomPoolColor;
                }

                lastEaseMove = MovesUsed;

            } else if (CLOSE_TO_HINT_MAX_LENGTH > 0 && NEW_COLOR_FOR_BROAD == PlayObjectBaseLogic.PlayObjectColor.NON) {

                //make all advances events so that its random amongs all pool - 
                int key = UnityEngine.Random.Range(0, repeatFiveHintType[CLOSE_TO_HINT_MAX_LENGTH].Count);

                PlayObjectBaseLogic.PlayObjectColor potentialRandomPoolColor = PlayObjectBaseLogic.PlayObjectColor.NON;
                foreach (PlayObjectBaseLogic.PlayObjectColor c in repeatFiveHintType[CLOSE_TO_HINT_MAX_LENGTH].Keys) {
                    if (key == 0) {
                        potentialRandomPoolColor = c;
                    }
                    key--;
                }
                int objectIndex = UnityEngine.Random.Range(0, repeatFiveHintType[CLOSE_TO_HINT_MAX_LENGTH][potentialRandomPoolColor].Count);
                PlayObjectBaseLogic playObject = repeatFiveHintType[CLOSE_TO_HINT_MAX_LENGTH][potentialRandomPoolColor][objectIndex];
                playObject.SubType = potentialRandomPoolColor;

                lastEaseMove = MovesUsed;



            } else if (colorsCreatingMatch.Count > 0 && (MovesUsed >= lastEaseBoostMove + 2 || NEW_COLOR_FOR_BROAD != PlayObjectBaseLogic.PlayObjectColor.NON)) {
                lastEaseBoostMove = MovesUsed;
                lastEaseMove = MovesUsed;
                int randomColorIndex = RandomManager.GetRandom(0, colorsCreatingMatch.Count);
                PlayObjectBaseLogic.PlayObjectColor newColor;
                if (NEW_COLOR_FOR_BROAD == PlayObjectBaseLogic.PlayObjectColor.NON) {
                    newColor = colorsCreatingMatch[randomColorIndex];
                } else {
                    newColor = NEW_COLOR_FOR_BROAD;
                }


                int listIndex = UnityEngine.Random.Range(0, colorAndCreatingMatchesList[newColor].Count);
                for (int i = 0; i < colorAndCreatingMatchesList[newColor][listIndex].Count; i++) {
                    colorAndCreatingMatchesList[newColor][listIndex][i].SubType = newColor;
                }

                //now check if the created match has a boost
                //if not revert all colors to origin
                List<Tile> allMatchchable = GetConnectedTiles(colorAndCreatingMatchesList[newColor][listIndex][0].CurrentTile);

                List<MatchResult> resultList = MatchLogic.GetShapesMatchResults(allMatchchable, allMatchchable, true);
                List<Tile> matchTiles = new List<Tile>();
                MatchResult biggestMatch = null;
                for (int i = 0; i < resultList.Count; i++) {

                    if (biggestMatch == null) {
                        biggestMatch = resultList[i];
                    }
                    if (resultList[i].matchType > biggestMatch.matchType) {
                        biggestMatch = resultList[i];
                    }
                }
                if (biggestMatch != null) {
                    matchTiles.Add(biggestMatch.starter);
                    matchTiles.AddRange(biggestMatch.members);
                }


                for (int i = 0; i < newNormalCubesList.Count; i++) {
                    if (!matchTiles.Contains(newNormalCubesList[i].CurrentTile)) {
                        newNormalCubesList[i].SubType = origionalColorsDic[newNormalCubesList[i]];
                    }
                }

            } else if (ITEMS_COLLECT_COUNTER_MAX > 0) {
                //make all advances events so that its random amongs all pool - 
                int key = UnityEngine.Random.Range(0, matchCountsTorepeateEffect[ITEMS_COLLECT_COUNTER_MAX].Count);
                PlayObjectBaseLogic.PlayObjectColor potentialRandomPoolColor = PlayObjectBaseLogic.PlayObjectColor.NON;
                foreach (PlayObjectBaseLogic.PlayObjectColor c in matchCountsTorepeateEffect[ITEMS_COLLECT_COUNTER_MAX].Keys) {
                    if (key == 0) {
                        potentialRandomPoolColor = c;
                    }
                    key--;
                }

                int keyListInt = UnityEngine.Random.Range(0, matchCountsTorepeateEffect[ITEMS_COLLECT_COUNTER_MAX][potentialRandomPoolColor].Count);
                foreach (PlayObjectBaseLogic p in matchCountsTorepeateEffect[ITEMS_COLLECT_COUNTER_MAX][potentialRandomPoolColor][keyListInt]) {
                    p.SubType = potentialRandomPoolColor;
                }
                // Setting the mark two moves back lets the next ease come two moves sooner.
                lastEaseMove = MovesUsed - 2;

            } else {
                backToOriginalColorFunc();
            }

        }


        

        /// <summary>
        /// Shows the finger on tile (4, 3) only on level 1 before the first move. It is skipped for
        /// the bot and when tutorials are off.
        /// </summary>
        private void OnMoveFinishTutorial() {
            if (BotActive) {
                return;
            }

            if (!Common.CanShowTutorial()) {
                return;
            }

            if (TutorialInGamePanel.instance == null) {
                this.Invoke("OnMoveFinishTutorial", 0);
            }

            if (LevelNumber == 1 && MovesUsed == 0) {
                //show finger only in level 1 0n first tile hit
                tutorialFinger.SetActive(true);
                Vector3 fingerEndPosition = Board.GetTile(4, 3, false).GetPosition();
                tutorialFinger.transform.position = fingerEndPosition;
            }

        }

        private void OnMoveStartTutorial() {
            if (BotActive) {
                return;
            }
            tutorialFinger.SetActive(false);
        }

        /// <summary>
        /// One pooled particle object per boost that currently touches another boost.
        /// </summary>
        Dictionary<PlayObjectBaseLogic, GameObject> nearBoostsEffect = new Dictionary<PlayObjectBaseLogic, GameObject>();

        /// <summary>
        /// Stops all near-boost particles at once and forgets them. After 1 s it hides each one,
        /// unless NearBoostEffects has given the same object to a boost again in the meantime.
        /// </summary>
        private IEnumerator DisableNearBoostEffects() {

            List<PlayObjectBaseLogic> removeList = new List<PlayObjectBaseLogic>();
            List<GameObject> removeListObjects = new List<GameObject>();

            foreach (PlayObjectBaseLogic p in nearBoostsEffect.Keys) {
                nearBoostsEffect[p].GetComponent<ParticleSystem>().Stop(true);
                removeList.Add(p);
            }

            for (int i = 0; i < removeList.Count; i++) {
                removeListObjects.Add(nearBoostsEffect[removeList[i]]);
                nearBoostsEffect.Remove(removeList[i]);
            }

            yield return new WaitForSeconds(1);

            for (int i = 0; i < removeListObjects.Count; i++) {
                if (!nearBoostsEffect.ContainsValue(removeListObjects[i])) {
                    removeListObjects[i].SetActive(false);
                }
            }

        }

        /// <summary>
        /// Shows an effect on both boosts of any adjacent, non-jailed boost pair. It returns true
        /// when at least one pair exists, which OnMoveFinish treats as an available move.
        /// </summary>
        private bool NearBoostEffects() {
            int foundMatch = 0;
            for (int i = 0; i < Board.instance.BoardTiles.Count; i++) {
                for (int j = 0; j < Board.instance.BoardTiles[i].Count; j++) {
                    Tile t = Board.instance.BoardTiles[i][j];
                    if (t.IsJail()) {
                        continue;
                    }
                    PlayObjectBaseLogic p = t.GetMainObject();
                    if (p != null) {
                        if (p.GetIsBoost()) {
                            for (int k = 0; k < t.Neighbors.Count; k++) {
                                if (t.Neighbors[k].IsJail()) {
                                    continue;
                                }
                                PlayObjectBaseLogic n = t.Neighbors[k].GetMainObject();
                                if (n != null) {
                                    if (n.GetIsBoost()) {
                                        //found match - show near boost effect
                                        if (!nearBoostsEffect.ContainsKey(p)) {
                                            nearBoostsEffect.Add(p, ReferanceHandler.Get(ReferanceHandler.instance.BoostsNearEffect));
                                            nearBoostsEffect[p].SetActive(true);
                                        }
                                        nearBoostsEffect[p].transform.position = p.CurrentTile.transform.position;


                                        if (!nearBoostsEffect.ContainsKey(n)) {
                                            nearBoostsEffect.Add(n, ReferanceHandler.Get(ReferanceHandler.instance.BoostsNearEffect));
                                            nearBoostsEffect[n].SetActive(true);
                                        }
                                        nearBoostsEffect[n].transform.position = n.CurrentTile.transform.position;
                                        foundMatch++;
                                    }
                                }
                            }
                        }

                    }
                }
            }

            return foundMatch > 0;
        }

        /// <summary>
        /// Each call fires one random remaining boost by flagging it forced and running StartLogic
        /// with no results. The cascade ends in OnMoveFinish, whose win branch calls this again,
        /// until no boosts remain.
        /// </summary>
        private void GameEndBoosts() {
            Dictionary<Tile, PlayObjectBaseLogic.PlayObjectType> tileAndType = new Dictionary<Tile, PlayObjectBaseLogic.PlayObjectType>();

            List<Tile> touchableTiles = Board.instance.GetTilesAllBoosts();

            if (touchableTiles.Count > 0) {
                Tile touchedTile = touchableTiles[RandomManager.GetRandom(0, touchableTiles.Count)];
                ChangedTiles.Clear();
                ChangedTiles.Add(touchedTile);

                touchedTile.GetMainObject().forceHitOnFinishMatch = true;
                StartLogic(null,true);
                return;
            }

            // Spends every remaining move: each one flies an effect from the move counter to a
            // random cube, 0.15 s apart, and turns that cube into a missile. With no free cube
            // left, the win is recorded.
            List<Tile> allColors = Board.instance.GetTilesAllColors(true);
            // The first conversion waits 0.8 s, then each one follows 0.15 s after the previous
            // one.
            if (MovesUsed < MaxMoves && allColors.Count > 0) {
                CounterByReferance boostACounter = new CounterByReferance();
                boostACounter.counter++;
                TasksManager.CreateTask(false, null).AddAction(() => {
                    TasksManager.CreateTimedTask(false, MoveDownSpeed * 10, null).AddAction(() => {
                        boostACounter.counter--;
                    });
                });


                int currentMoves = MaxMoves - MovesUsed;
                List<Tile> allChanged = new List<Tile>();
                Tile MissleTile = null;
                CounterByReferance boostBCounter = new CounterByReferance();
                boostBCounter.counter++;
                TasksManager.CreateTask(false, boostACounter).AddAction(() => {
                    for (int i = 0; i < currentMoves; i++) {
                        if (allColors.Count == 0) {
                            break;
                        }
                        int randomIndex = RandomManager.GetRandom(0, allColors.Count);
                        Tile randomTile = allColors[randomIndex];
                        allColors.RemoveAt(randomIndex);
                        PlayObjectBaseLogic mainPlayObject = randomTile.GetMainObject();
                        CounterByReferance iCounter = new CounterByReferance();
                        iCounter.counter++;
                        TasksManager.CreateTimedTask(true, (i + 1) * 0.15f, null).AddAction(() => {
                            iCounter.counter--;
                        });

                        CounterByReferance effectCounter = new CounterByReferance();
                        // With visuals, the move is spent when the trail starts; the bot spends it
                        // when the missile is created.
                        if (!BotActive) {
                            if (mainPlayObject != null) {
                                effectCounter.counter++;
                                TasksManager.CreateTask(false, iCounter).AddAction(() => {
                                    Audio.instance.playSound("BlockBlast2-EndGameProjectile", 0.05f);

                                    GameObject effect = ReferanceHandler.Get(ReferanceHandler.instance.EndGameBoostCreationEffect);

                                    effect.transform.position = MovesText.transform.position;
                                    effect.SetActive(true);

                                    GameObject otherEffect = ReferanceHandler.Get(ReferanceHandler.instance.EndGameBoostTrailEffect);
                                    otherEffect.transform.position = MovesText.transform.position;
                                    CurveLerp cl = otherEffect.GetComponent<CurveLerp>();
                                    cl.bendMultiplyP = 0.5f;
                                    cl.bendMultiplyN = -1;
                                    cl.duration = 0.9f;
                                    cl.Show(randomTile.GetPosition(), false, () => {
                                        effectCounter.counter--;
                                    });
                                    otherEffect.SetActive(true);
                                    TrailRenderer trailEffect = otherEffect.GetComponent<TrailRenderer>();
                                    trailEffect.Clear();

                                    MovesUsed++;
                                    UpdateMovesUI();

                                    Sprite spriteToUse = ((randomTile.GetMainObject().GetUI() as NormalCube).MainSprite.sprite);


                                    PlayObjectBaseLogic.PlayObjectType missleType = RandomManager.GetRandom(0, 2) == 1 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL;
                                    Sprite missleSprite = missleType == PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL ? ReferanceHandler.instance.HorizontalItemSymble : ReferanceHandler.instance.VeticalItemSymble;

                                    SpriteRenderer[] lightning = otherEffect.GetComponentsInChildren<SpriteRenderer>(true);
                                    foreach (SpriteRenderer lr in lightning) {
                                        if (lr.gameObject.name.Equals("Main - Sprite")) {
                                            lr.sprite = spriteToUse;
                                        }
                                        if (lr.gameObject.name.Equals("Front - Sprite")) {
                                            lr.sprite = missleSprite;
                                        }
                                    }


                                    tileAndType.Add(randomTile, missleType);
                                });

                            }
                        } else {
                            tileAndType.Add(randomTile, RandomManager.GetRandom(0, 2) == 1 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL);
                        }


                        // Each conversion waits for its trail to land, then replaces the cube with
                        // the chosen missile of the same colour.
                        boostBCounter.counter++;
                        TasksManager.CreateTask(false, effectCounter).AddAction(() => {

                            if (mainPlayObject != null) {
                                //normal boosts destory shapesMatches and create boosts
                                mainPlayObject.DestroySelfDisableEffect(true, false);
                                mainPlayObject = Board.instance.CommonCreateNewPlayObject(randomTile, tileAndType[randomTile], mainPlayObject.SubType, false, true, 0, false);
                                mainPlayObject.OnShowCreationEffect(boostBCounter);
                                if (BotActive) {
                                    MovesUsed++;
                                    UpdateMovesUI();
                                }
                                allChanged.Add(randomTile);
                                MissleTile = randomTile;
                            }
                            boostBCounter.counter--;
                        });
                    }
                    boostBCounter.counter--;
                });


                TasksManager.CreateTask(false, boostBCounter).AddAction(() => {
                    ChangedTiles.Clear();
                    // The last missile created is fired, with its forced hit flag set.
                    ChangedTiles.Add(MissleTile);
                    MissleTile.GetMainObject().forceHitOnFinishMatch = true;
                    StartLogic(null, true);


                });
            } else {
                // No moves or cubes left, so the speed-up from the skip button is undone.
                TapToSkipEndGameBoostButton.SetActive(false);
                if (!BotActive) {
                    Time.timeScale = 1;
                }
                OnGameWin();
            }

        }

        /// <summary>
        /// Keeps FreeTiles free of duplicates: adding a listed tile or removing an unlisted one
        /// does nothing.
        /// </summary>
        public void OnTileFree(Tile tile, bool free) {
            if (free) {
                if (!FreeTiles.Contains(tile)) {
                    FreeTiles.Add(tile);
                }
            } else {
                if (FreeTiles.Contains(tile)) {
                    FreeTiles.Remove(tile);
                }
            }
        }

        /// <summary>
        /// Appends to lista in place and returns the same list; each new tile is added once.
        /// </summary>
        public static List<Tile> CombineTiles(List<Tile> lista, List<Tile> listb) {
            List<Tile> newOnes = new List<Tile>();
            for (int i = 0; i < listb.Count; i++) {
                if (!lista.Contains(listb[i]) && !newOnes.Contains(listb[i])) {
                    newOnes.Add(listb[i]);
                }
            }
            for (int i = 0; i < newOnes.Count; i++) {
                lista.Add(newOnes[i]);
            }
            return lista;
        }

        public void BackToEditor() {
            SceneManager.LoadScene("BloackBlastLevelBuilder");
        }

        /// <summary>
        /// The clone rises from half a tile to two tiles above the tile in 0.15 s, drops back to
        /// 1.5 tiles in 0.05 s, and stays 0.3 s before being destroyed.
        /// </summary>
        public IEnumerator RaiseEffect(GameObject prefab, Vector3 tilePosition, CounterByReferance counter) {
            counter.counter++;
            GameObject clone = GameObject.Instantiate(prefab);
            clone.transform.localScale = prefab.transform.lossyScale;
            clone.SetActive(true);
            Vector3 startPosition = tilePosition + new Vector3(0, Board.instance.GetWorldTileSize() * 0.5f, 0);
            Vector3 midPosition = startPosition + new Vector3(0, Board.instance.GetWorldTileSize() * 1.5f, 0);
            Vector3 endPosition = startPosition + new Vector3(0, Board.instance.GetWorldTileSize() * 1, 0);
            float durationA = 0.15f;
            float durationB = 0.05f;
            float startTime = Time.time;
            float normalize = 0;
            while (normalize < 1) {
                normalize = (Time.time - startTime) / durationA;
                normalize = normalize > 1 ? 1 : normalize;
                clone.transform.position = Vector3.Lerp(startPosition, midPosition, normalize);
                yield return null;
            }

            startTime = Time.time;
            normalize = 0;
            while (normalize < 1) {
                normalize = (Time.time - startTime) / durationB;
                normalize = normalize > 1 ? 1 : normalize;
                clone.transform.position = Vector3.Lerp(midPosition, endPosition, normalize);
                yield return null;
            }
            yield return new WaitForSeconds(0.3f);
            GameObject.Destroy(clone);
            counter.counter--;
        }

        int layerId = 0;
        public GameObject TapToSkipEndGameBoostButton;

        /// <summary>
        /// Cycles from 3 to 111: the first call returns 3, and the call after 111 returns 3 again.
        /// </summary>
        public int GetNewLayerId() {
            layerId++;
            if (layerId < 3) {
                layerId = 3;
            }
            if (layerId > 111) {
                layerId = 3;
            }
            return layerId;
        }

        /// <summary>
        /// Runs the end-of-game boosts at five times speed; GameEndBoosts resets the speed when it
        /// records the win.
        /// </summary>
        public void TapToSkipEndGameBoostOnClick() {
            TapToSkipEndGameBoostButton.SetActive(false);
            Time.timeScale = 5;
        }

        void Update() {
        }

    }
}
