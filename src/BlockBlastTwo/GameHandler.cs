/*
 * Runs one level of a tap-to-match block game. On Start, Create reads the static LevelJson into
 * moves, target score, color count, board tile data and objectives, then builds the bars, board,
 * objectives and boosts. A tap flood-fills a same-color group, or a group of adjacent boosts. If
 * the group qualifies, StartLogic queues a chain of TasksManager tasks, each gated on a
 * CounterByReferance counter that the previous stage holds: destroy and hit, fall and refill, then
 * the OnFallDownFinish callbacks, which may ask for another pass. When no further pass is asked
 * for, OnMoveFinish checks for a win, for running out of moves, or for a board with no group
 * (which triggers a shuffle), and then re-enables taps and schedules a hint. After a win, leftover
 * moves become missiles and remaining boosts are fired before OnGameWin saves stars, score and
 * event progress to PlayerPrefs.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BlockBlastTwo
{
    /// <summary>
    /// The MonoBehaviour that owns the level's move flow; other components reach it through the
    /// static instance that Awake assigns.
    /// </summary>
    public class GameHandler : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so it points at the handler that woke most recently; CanEase reads
        /// BotActive through it rather than through this.
        /// </summary>
        public static GameHandler instance;
        /// <summary>
        /// Must already hold a parsed level when Start runs, because Create calls ReadLevelJson
        /// with "null", which reuses this object; the keys read from it are Mease, Hmode, rules,
        /// board and objs.
        /// </summary>
        public static JSONClass LevelJson;
        /// <summary>
        /// Each unit removes three moves in handleRulesJson, e.g. a level with 30 moves and
        /// RepeatCount 2 gets MaxMoves 24 on medium hardness.
        /// </summary>
        public static int RepeatCount;
        /// <summary>
        /// Part of the PlayerPrefs keys for best stars and score, and compared against the stored
        /// loss level and the stored max completed level; it also selects the tutorial steps and
        /// the level range in which CanEase applies.
        /// </summary>
        public static int LevelNumber;
        /// <summary>
        /// Used only as the argument to the analytics level-start call in Create.
        /// </summary>
        public static int FileLevel;
        /// <summary>
        /// Read once by CreateStartBoosts, which creates boost types 1 through Count and then sets
        /// this to null so a later level starts without them.
        /// </summary>
        public static StartGameBoostData BoostData;
        /// <summary>
        /// Filled by ReadLevelJson from the objs node and passed to LevelObjectives.Init in Create.
        /// </summary>
        private List<ObjectiveData> objectives;

        /// <summary>
        /// Set the first time OnMoveFinish sees a win; after that, OnScoreMade doubles every score
        /// and later wins skip the message and go straight to GameEndBoosts.
        /// </summary>
        private bool BeforeBoostsCall;
        /// <summary>
        /// Matched by index with the three thresholds from GetStarsScore in OnScoreMade.
        /// </summary>
        public Transform[] StarsUI;
        public Text MovesText;
        /// <summary>
        /// Restored by UpdateMovesUI whenever more than five moves are left; at five or fewer the
        /// text turns red.
        /// </summary>
        public Color MovesTextColorStart;
        public TopPanel TopBar;

        /// <summary>
        /// Set by handleRulesJson from the rules node, then reduced by RepeatCount and, in hill and
        /// tree events, by the 0.7 factor.
        /// </summary>
        public int MaxMoves;
        public int MovesUsed;
        /// <summary>
        /// Snapshot of MovesUsed at the first win, reported as the moves used in gameOverData,
        /// because GameEndBoosts later raises MovesUsed while converting leftover moves into
        /// missiles.
        /// </summary>
        public int MovesUsedBeforeEndMissles;
        public int TargetScore;
        public int ScoreMade;
        /// <summary>
        /// Gate for taps: StartLogic and boost use clear it, and only the tail of OnMoveFinish sets
        /// it again, after a hint group has been found.
        /// </summary>
        public bool CanClick;

        public event Action OnMoveStart;
        public event Action OnMoveFinishEvent;
        public event Action OnCanClick;
        public event Action OnCreateGameFinish;
        /// <summary>
        /// The first argument is true for a win. The second is false only for the first win report
        /// in OnMoveFinish, before the end-game boosts run; it is true from OnGameWin, OnGameLose
        /// and the out-of-moves branch.
        /// </summary>
        public event Action<bool, bool> OnGameOver;

        /// <summary>
        /// Listeners run by OnPlayobjectDestroyed from priority 8 down to 0; any priority outside
        /// that range is never called.
        /// </summary>
        public List<PlayobjectDestroyedEvent> OnPlayobjectDestroyedEvents = new List<PlayobjectDestroyedEvent>();

        /// <summary>
        /// Scales two timings: MoveObjectToTile starts at four times this per tile, and
        /// GameEndBoosts waits ten times this before converting moves.
        /// </summary>
        [HideInInspector] public float MoveDownSpeed = 0.08f;

        /// <summary>
        /// When true, visual work is skipped (UI, effects, hints, sign refresh), and the
        /// out-of-moves branch of OnMoveFinish returns before showing any panel.
        /// </summary>
        public bool OnlyLogic;
        /// <summary>
        /// Create resets this to false. While it is true, panels, hints, the tutorial, PlayerPrefs
        /// stats and the end-game projectile effects are skipped.
        /// </summary>
        public bool BotActive;

        /// <summary>
        /// Callbacks run one after another once falling ends. Each gets a counter, the ignore flag
        /// and the shared repeat list, and returning true makes StartLogic run another pass over
        /// that list. The keys are used only to store the callbacks.
        /// </summary>
        [HideInInspector] public Dictionary<object, Func<CounterByReferance, bool ,List<Tile>, bool>> OnFallDownFinish = new Dictionary<object, Func<CounterByReferance, bool, List<Tile>, bool>>();

        /// <summary>
        /// Set from the Mease level value; when true, CanEase allows easing as soon as its
        /// move-spacing check passes.
        /// </summary>
        public bool EnableEaseAtLevel;


        public int HardnessLevel; // -1 for hard | 0 for medium | 1 for easy


        /// <summary>
        /// Reset in Awake and incremented at the start of every StartLogic pass, repeat passes
        /// included.
        /// </summary>
        public static int LogicCount;
        /// <summary>
        /// Suppresses EventCollectItems progress in OnPlayobjectDestroyed. Each player tap that
        /// starts a move clears it; a detected win or boosts created by a color-destroy combo set
        /// it.
        /// </summary>
        private bool dontSendItemCollectEvent;
        /// <summary>
        /// Colors run from 1 to this value. handleRulesJson overwrites the default from the level's
        /// colors value.
        /// </summary>
        public int MaxColor = 4;
        /// <summary>
        /// Kept without duplicates by OnTileFree; StartMovment picks each column's starting tile
        /// from this list.
        /// </summary>
        [HideInInspector] public List<Tile> FreeTiles = new List<Tile>();

        /// <summary>
        /// Collects flags during the level (purchases, booster use, bought moves) and the final
        /// results that OnGameWin hands to the game-over panel.
        /// </summary>
        public GameOverData gameOverData;

        /// <summary>
        /// Passed to NoMovesPanel as its index and incremented after each showing, so the panel can
        /// vary on repeat offers.
        /// </summary>
        private int noMoreMovesCount;
        [SerializeField] private GameObject BottomCubesExplosionEffect;
        /// <summary>
        /// Starts at -1, so on the first CanEase call the gap MovesUsed + 1 is compared against the
        /// random spacing of 2 to 4.
        /// </summary>
        private int lastEaseMoveMissleCreation = -1;
        private int lastEaseMoveManipulateObjects = -1;
        /// <summary>
        /// Bumped by every ShowHint coroutine; an older coroutine sees the mismatch and stops, so
        /// only the newest hint animates.
        /// </summary>
        private int hintCountIndex;

        /// <summary>
        /// Advanced before each use in CreateAddScoreText, so the first score text takes
        /// TextColor[1].
        /// </summary>
        private int mLastColorIndex;

        [SerializeField] private GameObject tutorialFinger;
        [SerializeField] private GameObject level1tutorial;

        /// <summary>
        /// Cycled by GetNewLayerId through 3 to 111.
        /// </summary>
        private int layerId;
        /// <summary>
        /// -2 marks a value not yet read from PlayerPrefs; once read, CanEase keeps it for the life
        /// of the handler, so writes made later in the same level are not seen.
        /// </summary>
        private int cachedMaxLevel = -2;
        private int cachedlastLoseLevel = -2;
        private int cachedlastLoseCount = -2;

        /// <summary>
        /// Maps each boost that has a boost neighbor to its pooled glow effect; NearBoostEffects
        /// fills it after a move and DisableNearBoostEffects empties it when a move starts.
        /// </summary>
        private Dictionary<PlayObjectBaseLogic, GameObject> nearBoostsEffect = new Dictionary<PlayObjectBaseLogic, GameObject>();

        public GameObject TapToSkipEndGameBoostButton;

        /// <summary>
        /// Runs before Start, so the CreateStartBoosts subscription exists when Create raises
        /// OnCreateGameFinish. Resetting timeScale to 1 clears any speed-up left by
        /// TapToSkipEndGameBoostOnClick.
        /// </summary>
        private void Awake()
        {
            gameOverData = new GameOverData();
            Time.timeScale = 1;
            LogicCount = 0;
            instance = this;
            OnCreateGameFinish += CreateStartBoosts;
            if (AdmobAdsImp.instance != null)
            {
                AdmobAdsImp.instance.ShowBanner();
            }
        }

        /// <summary>
        /// Subscribes to purchases while enabled; OnDisable removes the same handler, so a disabled
        /// handler is not called.
        /// </summary>
        private void OnEnable()
        {
            if(IAPMobile.instance != null)
            {
                IAPMobile.instance.IAP_BOUGHT_ID_EVENT += OnIapBought;
            }
        }

        private void OnDisable()
        {
            if (IAPMobile.instance != null)
            {
                IAPMobile.instance.IAP_BOUGHT_ID_EVENT -= OnIapBought;
            }
        }

        /// <summary>
        /// Any purchase id marks boughtCoins; the id itself is not checked.
        /// </summary>
        private void OnIapBought(string id)
        {
            gameOverData.boughtCoins = true;
        }

        /// <summary>
        /// Create must come first. OnMoveFinish then runs the end-of-move checks once on the fresh
        /// board, which enables taps and schedules a hint, or shuffles if no group exists.
        /// </summary>
        private void Start()
        {
            Create();
            OnMoveFinish();
            RefreshCubesSignes();
            ColorDestroyEffect.CacheLightningEffect();
            if (!BotActive && !TutorialInGamePanel.instance.showed)
            {
                UIStartObjectivesPanel.instance.Show(null);
            }
        }

        /// <summary>
        /// Order matters: ReadLevelJson fills Board.instance.TileDatas and objectives before
        /// Board.instance.Create and LevelObjectives.Init use them. OnCreateGameFinish fires after
        /// the board and boosts exist, so CreateStartBoosts has tiles to use.
        /// </summary>
        private void Create()
        {
            // A life is taken at level start, before any move is made.
            if (Common.IsHeartsActive())
            {
                LivesManager.TakeLive();
            }
            RandomManager.Init(0, 10000, 0);
            BotActive = false;
            SetUpBars();
            // The "null" literal tells ReadLevelJson to reuse the static LevelJson rather than
            // parse new text.
            ReadLevelJson("null");
            UpdateMovesUI();

            Board.instance.Create();
            LevelObjectives.instance.Init(objectives);
            BoostsHandler.instance.Create();
            RefreshCubesSignes();


            if (OnCreateGameFinish != null)
            {
                OnCreateGameFinish();
            }

            CacheEffects();
            if (AnalyticsHandler.instance != null)
            {
                AnalyticsHandler.instance.OnLevelStarted(FileLevel);
            }

        }

        /// <summary>
        /// Boost types are chosen by loop index, so Count 3 creates types 1, 2 and 3. Each goes on
        /// a different randomly chosen colored tile, because a used tile is removed from the list.
        /// </summary>
        private void CreateStartBoosts()
        {
            List<Tile> tiles = Board.instance.GetTilesAllColors(true);
            // Ends early when BoostData is null or the colored tiles run out, so Count may exceed
            // what the board can hold without error.
            for (int i = 1; BoostData != null && i <= BoostData.Count && tiles.Count > 0; i++)
            {
                Tile tile = tiles[RandomManager.GetRandom(0, tiles.Count)];
                tiles.Remove(tile);
                BoostsHandler.CreateBoost(tile, (BoostsHandler.BoostType)i, new CounterByReferance());
            }
            BoostData = null;
        }

        /// <summary>
        /// All 30 pooled explosion particles are held active until the first loop ends, so each Get
        /// call is made while the earlier ones are still active. Deactivating them afterward leaves
        /// 30 instances ready before the first move needs them.
        /// </summary>
        private void CacheEffects()
        {
            List<GameObject> list = new List<GameObject>();
            for(int i = 0; i < 30; i++)
            {
                GameObject pooledEffect = ReferanceHandler.Get(ReferanceHandler.instance.ItemExplodePartical);
                pooledEffect.transform.position = transform.position;
                pooledEffect.SetActive(true);
                list.Add(pooledEffect);

            }

            for(int i = 0; i < list.Count; i++)
            {
                list[i].SetActive(false);
            }
        }

        /// <summary>
        /// Each bar is parented to the canvas and its local scale reset to one. The top bar is
        /// placed at half the canvas height and the bottom bar at minus half, so a 1920-high canvas
        /// puts them at y 960 and -960.
        /// </summary>
        private void SetUpBars()
        {
            RectTransform canvasTransform = GameObject.Find("Canvas").GetComponent<RectTransform>();
            GameObject topBarHolder = Instantiate(UICreator.GetTopBar());
            topBarHolder.transform.SetParent(canvasTransform);
            topBarHolder.transform.localScale = Vector3.one;
            topBarHolder.transform.localPosition = new Vector3(0.0f, canvasTransform.sizeDelta.y * 0.5f, 0.0f);

            GameObject bottomBarHolder = Instantiate(UICreator.GetBottomBar());
            bottomBarHolder.transform.SetParent(canvasTransform);
            bottomBarHolder.transform.localScale = Vector3.one;
            bottomBarHolder.transform.localPosition = new Vector3(0.0f, -canvasTransform.sizeDelta.y * 0.5f, 0.0f);

            // Activate runs after placement, so the panels start from their final position.
            topBarHolder.AddComponent<TopPanel>().Activate();
            bottomBarHolder.AddComponent<BottomPanel>().Activate();
        }

        public PlayObject GetPlayObjectToCreate(bool disableObjectiveCreation, PlayObject.PlayObjectType type = PlayObject.PlayObjectType.Normal)
        {
            if ((int)type == 0)
            {
                type = PlayObject.PlayObjectType.Normal;
            }
            return null;
        }

        /// <summary>
        /// Gathers the distinct colors of normal cubes on the board and returns one at random;
        /// cubes of other types are ignored.
        /// </summary>
        public PlayObjectBaseLogic.PlayObjectColor GetRandomColorExsiting()
        {
            List<PlayObjectBaseLogic.PlayObjectColor> exsitingColors = new List<PlayObjectBaseLogic.PlayObjectColor>();

            for (int x = 0; x < Board.instance.BoardTiles.Count; x++)
            {
                for (int y = 0; y < Board.instance.BoardTiles[x].Count; y++)
                {
                    if (Board.instance.BoardTiles[x][y].GetMainObject() != null)
                    {
                        if (Board.instance.BoardTiles[x][y].GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE)
                        {
                            PlayObjectBaseLogic.PlayObjectColor color = Board.instance.BoardTiles[x][y].GetMainObject().SubType;
                            if (!exsitingColors.Contains(color))
                            {
                                exsitingColors.Add(color);
                            }
                            // This break only leaves the inner loop; the check after it leaves the
                            // outer one, so scanning stops once MaxColor distinct colors are seen.
                            if (exsitingColors.Count >= MaxColor)
                            {
                                break;
                            }
                        }

                    }
                }
                if (exsitingColors.Count >= MaxColor)
                {
                    break;
                }
            }
            // With no normal cubes on the board, falls back to a color in 1..MaxColor from
            // UnityEngine.Random, whose integer Range excludes its upper bound.
            if (exsitingColors.Count == 0)
            {
                exsitingColors.Add((PlayObjectBaseLogic.PlayObjectColor)(UnityEngine.Random.Range(0, MaxColor) + 1));
            }
            return exsitingColors[RandomManager.GetRandom(0, exsitingColors.Count)];
        }

        /// <summary>
        /// An object the objectives ask for takes priority. Otherwise a normal cube is made, with
        /// its color offset by one from GetRandom(0, MaxColor), because color values start at 1
        /// here.
        /// </summary>
        public PlayObjectBaseLogic SpawnNewPlayObject(Tile tile)
        {
            MainAndSub main = LevelObjectives.instance.GetObjectiveObjectToCreate();
            if (main == null)
            {
                main = new MainAndSub();
                main.Main = PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE;
                main.Sub = (PlayObjectBaseLogic.PlayObjectColor)(RandomManager.GetRandom(0, MaxColor) + 1);
            }
            // Non-cube objects are created with overrideGlobalColor set; normal cubes are not.
            bool overrideGlobalColor = main.Main != PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE ;
            return Board.instance.CommonCreateNewPlayObject(tile, main.Main, main.Sub, false, overrideGlobalColor, 0, false);
        }

        public void OnTouchDownTile(Tile tile)
        {

        }

        /// <summary>
        /// Handles a tap: when a boost from BoostsHandler is armed, the tap spends it; otherwise
        /// the tapped tile's group is found and played if it qualifies.
        /// </summary>
        public void OnTouchUpTile(Tile tile)
        {

            // Taps are ignored while a move is running, when no tile was hit, or while a menu
            // panel is open.
            if (!CanClick || tile == null || MenuPanel.CurrentlyIn != null)
            {
                BlockBlast2Bot.Log("OnTouchUpTile a");
                return;
            }
            // The armed boost consumes the tap and blocks further taps; the normal group logic
            // below does not run.
            if (CanClick && BoostsHandler.instance.BoostActive != BoostsHandler.BoostType.NON)
            {
                CanClick = false;
                gameOverData.useBooster = true;
                BoostsHandler.instance.UseBoost(tile);
                BlockBlast2Bot.Log("OnTouchUpTile b");
                return;
            }


            // Tiles without a touchable object give no feedback at all, not even the cannot-click
            // reaction.
            if (tile.GetTouchableObject(true) == null)
            {
                BlockBlast2Bot.Log("OnTouchUpTile c");
                return;
            }

            List<Tile> connectedTiles = GetConnectedTiles(tile);
            if (connectedTiles.Count == 0)
            {
                BlockBlast2Bot.Log("OnTouchUpTile d");
                return;
            }
            // Jailed tiles are part of the group but do not count toward the minimum, e.g. a red
            // cube with one jailed red neighbor has a count of 1 and cannot be played.
            int connectedTailsCount = connectedTiles.Count;
            for (int i = 0; i < connectedTiles.Count; i++)
            {
                if (connectedTiles[i].IsJail())
                {
                    connectedTailsCount--;
                }
            }
            // connectedTiles[0] is always the tapped tile, because SearchRecrusive compares the
            // root with itself first and so always accepts it. A single boost can therefore be
            // played alone.
            bool clickedOnBoost = connectedTiles.Count >= 1 && connectedTiles[0].GetTouchableObject(false).GetIsBoost();
            // A plain group needs at least two tiles that are not jailed.
            bool realCube = connectedTiles.Count >= 2 && connectedTailsCount >= 2;
            if (clickedOnBoost || realCube)
            {
                dontSendItemCollectEvent = false;
                StartLogic(connectedTiles);
            }
            else
            {
                Debug.Log("CANT CLICK");
                tile.OnCantClick(new CounterByReferance());
            }
        }

        /// <summary>
        /// Maps a group size to the legacy special type: 5 and 6 give MISSLE_HORIZONTAL, 7 and 8
        /// give Bomb, 9 or more give COLOR_DESTROY. For example, 8 tiles give Bomb. With ignore
        /// set, or below 5, the result is Non.
        /// </summary>
        private PlayObject.PlayObjectType GetCreateSpecialType(int tilesCount, bool ignore)
        {
            PlayObject.PlayObjectType type = PlayObject.PlayObjectType.Non;

            if (ignore)
            {
                return type;
            }

            // The three checks run in increasing order, so the largest threshold met wins.
            type = (tilesCount >= 5) ? (PlayObject.PlayObjectType.MISSLE_HORIZONTAL) : type;
            type = (tilesCount >= 7) ? (PlayObject.PlayObjectType.Bomb) : type;
            type = (tilesCount >= 9) ? (PlayObject.PlayObjectType.COLOR_DESTROY) : type;
            return type;
        }

        /// <summary>
        /// Returns the group around the tile, or an empty list if the tile has nothing touchable.
        /// </summary>
        public List<Tile> GetConnectedTiles(Tile tile)
        {
            List<Tile> connectedTiles = new List<Tile>();

            PlayObjectBaseLogic playObject = tile.GetTouchableObject(false);
            if (playObject == null)
            {
                return connectedTiles;
            }
            
            // Incrementing the static Tile.SearchIndex makes every mark left by earlier searches
            // stale, so tiles need no reset between searches.
            SearchRecrusive(playObject, tile, connectedTiles, ++Tile.SearchIndex);
            return connectedTiles;
        }

        /// <summary>
        /// Depth-first flood fill over Neighbors, comparing every candidate with the root object.
        /// Two boosts always connect regardless of color; otherwise both objects must be non-boosts
        /// with the same SubType. A boost root therefore gathers adjacent boosts, and a cube root
        /// gathers same-color cubes.
        /// </summary>
        private void SearchRecrusive(PlayObjectBaseLogic playObjectRoot, Tile tileToSearch, List<Tile> connectedTiles, int searchIndex)
        {
            // A tile is visited once per search even if it was rejected, which is consistent
            // because the root never changes during a search.
            if (tileToSearch.lastSearchIndex == Tile.SearchIndex)
            {
                return;
            }
            tileToSearch.lastSearchIndex = Tile.SearchIndex;
            bool isHitable = false;
            PlayObjectBaseLogic playObjectTileToSearch = tileToSearch.GetTouchableObject(false);
            if (playObjectTileToSearch != null)
            {
                bool isEitherBoost = playObjectRoot.GetIsBoost() || playObjectTileToSearch.GetIsBoost();
                bool bothBoosts = playObjectRoot.GetIsBoost() && playObjectTileToSearch.GetIsBoost();
                bool sameColor = playObjectRoot.SubType == playObjectTileToSearch.SubType;

                // Tiles with no touchable object are never hittable and stop the spread.
                isHitable = bothBoosts || (sameColor && !isEitherBoost);
            }
            if (isHitable)
            {
                connectedTiles.Add(tileToSearch);
                // A jailed tile joins the group but does not pass the search on to its neighbors.
                if (tileToSearch.IsJail())
                {
                    return;
                }
                for(int i = 0; i < tileToSearch.Neighbors.Count; i++)
                {
                    SearchRecrusive(playObjectRoot, tileToSearch.Neighbors[i], connectedTiles, searchIndex);
                }
            }
        }

        /// <summary>
        /// Runs one pass of a move as a chain of tasks. Each stage's counter is raised before the
        /// task that releases it, and the next task is gated on that counter. The stages are
        /// destroy, fall and refill, the OnFallDownFinish callbacks, then either another pass or
        /// OnMoveFinish. Repeat passes and end-game passes set ignoreCreationAndMove, so they use
        /// no move, skip the tutorial hook and create no boosts.
        /// </summary>
        public void StartLogic(List<Tile> tilesSelected, bool ignoreCreationAndMove = false)
        {
            // Taps stay blocked from here until OnMoveFinish finds a hint group, including across
            // repeat passes.
            LogicCount++;
            CanClick = false;
            // Only real moves count, e.g. MaxMoves 20 with MovesUsed 19 goes to 19 used plus one,
            // which the win check and UpdateMovesUI then see.
            if (!ignoreCreationAndMove)
            {
                MovesUsed++;
            }
            UpdateMovesUI();
            if(OnMoveStart != null)
            {
                OnMoveStart();
            }

            if(!ignoreCreationAndMove)
            {
                OnMoveStartTutorial();
            }

            // Near-boost glows are turned off at the start of each pass; NearBoostEffects rebuilds
            // them in OnMoveFinish.
            if (!OnlyLogic)
            {
                TasksManager.CreateTask(true).AddAction(() =>
                {
                    StartCoroutine(DisableNearBoostEffects());
                });
            }

            // The destroy stage's counter starts at one; StartDestroy raises it again itself and
            // only releases that hold in its last task, so movement waits for every hit to finish.
            CounterByReferance destroyCounter = new CounterByReferance();
            destroyCounter.counter++;

            // Runs the destroy stage; the decrement right after StartDestroy returns drops only
            // the initial hold taken above.
            TasksManager.CreateTask(false).AddAction(() =>
            {
                StartDestroy(tilesSelected, destroyCounter, 0, new List<Tile>(), ignoreCreationAndMove);
                destroyCounter.counter--;
            });

            // Same hold pattern for movement: the callback stage waits until StartMovment and
            // every OnMoveDownFinish it started have released this counter.
            CounterByReferance movementCounter = new CounterByReferance();
            movementCounter.counter++;

            // Falling starts only after the destroy counter has fully drained.
            TasksManager.CreateTask(false, destroyCounter).AddAction(() =>
            {
                StartMovment(movementCounter);
                movementCounter.counter--;
            });

            // Captured by the callback closures below and read by the final task, so a single true
            // result from any callback triggers another pass.
            bool requireRepeatOfLogicFlow = false;

            List<Tile> repeatHitTiles = new List<Tile>();
            CounterByReferance fallFinishCounter = new CounterByReferance();
            fallFinishCounter.counter++;

            // Builds the callback chain only once movement is done, so the callbacks see the
            // settled board.
            TasksManager.CreateTask(false, movementCounter).AddAction(() =>
            {
                
                CounterByReferance currentParentCounter = null;

                // A snapshot of the callback values, so callbacks that add or remove entries while
                // running do not disturb this loop; the order follows the dictionary's enumeration
                // order.
                List<Func<CounterByReferance, bool, List<Tile>, bool>> actions = new List<Func<CounterByReferance, bool, List<Tile>, bool>>(OnFallDownFinish.Values);
                
                // With no callbacks, the final-stage counter is released at once and the move ends
                // right after falling.
                if(actions.Count == 0)
                {
                    fallFinishCounter.counter--;
                }

                for (int i = 0; i < actions.Count; i++)
                {
                    // Copies for the closure, because the loop variable changes before the
                    // deferred task runs.
                    int index = i;
                    int count = actions.Count;
                    Func<CounterByReferance, bool, List<Tile>, bool> action = actions[i];
                    bool shouldRepeat = false;
                    Task task = TasksManager.CreateTask(false, currentParentCounter);

                    CounterByReferance loopCounter = new CounterByReferance();
                    loopCounter.counter++;

                    // Each callback's task is gated on the previous callback's loopCounter, so the
                    // callbacks run strictly one after another.
                    task.AddAction(() =>
                    {
                        // The last callback receives fallFinishCounter itself, after dropping the
                        // initial hold, so the final stage waits on anything that callback holds
                        // on it.
                        bool isLast = (index == count - 1);
                        if(isLast)
                        {
                            fallFinishCounter.counter--;
                        }
                        // Earlier callbacks get their own loopCounter, which the next callback's
                        // task waits on.
                        CounterByReferance chosenCounter = (isLast) ? fallFinishCounter : loopCounter;
                        shouldRepeat = action(chosenCounter, ignoreCreationAndMove, repeatHitTiles);

                        if (shouldRepeat)
                        {
                            requireRepeatOfLogicFlow = true;
                        }
                        loopCounter.counter--;
                    });
                    // The next iteration's task is gated on this callback's counter.
                    currentParentCounter = loopCounter;
                }
            });

            // Runs after the last callback releases fallFinishCounter. It either starts a repeat
            // pass over the shared repeatHitTiles, or ends the move.
            TasksManager.CreateTask(false, fallFinishCounter).AddAction(() =>
            {
                if (requireRepeatOfLogicFlow)
                {
                    StartLogic(repeatHitTiles, true);
                }
                else
                {
                    OnMoveFinish();
                }
                if(!OnlyLogic)
                {
                    RefreshCubesSignes();
                }
            });
        }

        /// <summary>
        /// Runs after every completed move, at Start, after a shuffle and after bought moves. It
        /// reports state, decides win or out of moves, and otherwise makes sure a playable group
        /// exists before taps come back.
        /// </summary>
        public void OnMoveFinish()
        {
            if(!OnlyLogic)
            {
                // Rebuilds the glow on boosts that touch each other, for the board as it now
                // stands.
                NearBoostEffects();
            }

            if(OnMoveFinishEvent != null)
            {
                OnMoveFinishEvent();
            }

            bool isGameOver = false;
            // The win check comes before the move check, so a win on the last move counts as a
            // win.
            if (LevelObjectives.instance.DidWin())
            {
                if(OnGameOver != null)
                {
                    OnGameOver(true, false);
                }
                isGameOver = true;
                dontSendItemCollectEvent = true;
                // Only the first win shows the message and takes the move snapshot; each later
                // end-game pass ends here again and goes straight on to GameEndBoosts.
                if (!BeforeBoostsCall)
                {
                    BeforeBoostsCall = true;
                    // Taken before GameEndBoosts starts raising MovesUsed, so gameOverData reports
                    // the moves used by the player.
                    MovesUsedBeforeEndMissles = MovesUsed;
                    if (!BotActive)
                    {
                        BottomCubesExplosionEffect.SetActive(true);
                        // The end-game boosts begin only when the message's callback runs; the
                        // skip button is lifted to the top edge of the bottom panel.
                        BeforeBoostsMessage.instnace.Show(() =>
                        {
                            if(TapToSkipEndGameBoostButton != null)
                            {
                                TapToSkipEndGameBoostButton.SetActive(true);
                                TapToSkipEndGameBoostButton.transform.position = new Vector3(TapToSkipEndGameBoostButton.transform.position.x, BottomPanel.instance.GetWorldTopY(), TapToSkipEndGameBoostButton.transform.position.z);
                            }
                            GameEndBoosts();
                        });
                    }
                    else
                    {
                        GameEndBoosts();
                    }
                }
                else
                {
                    // Later end-game passes continue with GameEndBoosts until it finds no boosts
                    // and no moves left, and only then calls OnGameWin.
                    GameEndBoosts();
                }
            }
            else if(MovesUsed >= MaxMoves)
            {
                // Being out of moves is reported with the second argument true. For OnlyLogic the
                // method returns here; otherwise the no-moves panel is shown and its index
                // advanced.
                if(OnGameOver != null)
                {
                    OnGameOver(false, true);
                }
                isGameOver = true;
                if(OnlyLogic)
                {
                    return;
                }
                OnNoMoreMoves();
                noMoreMovesCount++;
            }
            // A game-over path never re-enables taps.
            if (isGameOver)
            {
                BlockBlast2Bot.Log("gameover 1");
                return;
            }
            // A null hint means no playable group remains. Shuffle then tries to fix the board
            // and, if it succeeds, calls OnMoveFinish again from a task; if it fails, it loses the
            // game. Taps stay off until then.
            List<Tile> hintTiles = GetHint();
            if (hintTiles == null)
            {
                Shuffle();
            }
            if (hintTiles == null)
            {
                isGameOver = true;
            }
            if (isGameOver)
            {
                BlockBlast2Bot.Log("gameover 2");
                return;
            }

            // A fresh GetHint call is passed in, so the animated group can differ from the one
            // just checked, as each call picks at random.
            if(!BotActive)
            {
                StartCoroutine(ShowHint(GetHint()));
            }
            // Only this path re-enables taps, after every end condition has been ruled out.
            CanClick = true;
            if (OnCanClick != null)
            {
                OnCanClick();
            }
            OnMoveFinishTutorial();
        }

        /// <summary>
        /// Counts a restart as a loss, but only once at least seven moves have been used; earlier
        /// restarts leave the stored values alone.
        /// </summary>
        public void OnRestart()
        {
            // With fewer than seven moves used, "looslvl" and "looscou" are left as they are.
            if (MovesUsed < 7)
            {
                return;
            }
            int lastLooseLevel = PlayerPrefs.GetInt("looslvl" + Common.GetCurrentGameModePrefix());
            int lastLooseCount = PlayerPrefs.GetInt("looscou" + Common.GetCurrentGameModePrefix());
            // The loss count grows while the same level keeps being lost, e.g. a stored (12, 2)
            // becomes (12, 3) on level 12, while a loss on level 13 stores (13, 1).
            if(LevelNumber == lastLooseLevel)
            {
                lastLooseCount++;
            }
            else
            {
                lastLooseCount = 1;
            }
            PlayerPrefs.SetInt("looslvl" + Common.GetCurrentGameModePrefix(), LevelNumber);
            PlayerPrefs.SetInt("looscou" + Common.GetCurrentGameModePrefix(), lastLooseCount);
        }

        /// <summary>
        /// Records the win for a player game and shows the game-over panel; OnGameOver(true, true)
        /// is raised in every case, bot games included.
        /// </summary>
        public void OnGameWin()
        {

            if (!BotActive)
            {
                int maxCompletedLevel = PlayerPrefs.GetInt("mlc" + Common.GetCurrentGameModePrefix());
                bool newLevel = maxCompletedLevel < LevelNumber;
                // A reward is given only on the first completion of a level that is a multiple of
                // 3 in normal mode, e.g. level 9 completed for the first time.
                bool reward = (LevelNumber % 3 == 0) && newLevel && Common.GAME_MODE == Common.EGAME_MODE.NORMAL;
                if (newLevel)
                {
                    PlayerPrefs.SetInt("mlc" + Common.GetCurrentGameModePrefix(), LevelNumber);
                }
                AnalyticsHandler.instance.TrySendDay1Level10Event();

                // Best stars and best score are kept per level and per mode prefix.
                int lastStars = PlayerPrefs.GetInt("lsta" + Common.GetCurrentGameModePrefix() + LevelNumber);
                int lastScore = PlayerPrefs.GetInt("lsco" + Common.GetCurrentGameModePrefix() + LevelNumber);

           
                int deltaStars = 0;
                // Only an improvement is stored, and deltaStars holds the gain, e.g. a stored 1
                // star and a new 3 stars give a delta of 2 and store 3; a worse result gives 0.
                if (lastStars < GetStarsCount())
                {
                    deltaStars = GetStarsCount() - lastStars;
                    PlayerPrefs.SetInt("lsta" + Common.GetCurrentGameModePrefix() + LevelNumber, GetStarsCount());
                }
                if (Common.GAME_MODE == Common.EGAME_MODE.HILL_EVENT)
                {
                    EventHillManager.LastWinStarsDelta = deltaStars;
                }
                if (Common.GAME_MODE == Common.EGAME_MODE.NORMAL)
                {
                    EventChestStars.LastWinStarsDelta = deltaStars;
                    EventChestStars.LastWinLevel = LevelNumber;
                    // Star league deltas are sent only for gains on levels above 5.
                    if (deltaStars > 0 && LevelNumber > 5)
                    {
                        EventStarLeague.SendStarDelta(deltaStars);
                        EventStarLeagueMapButton.STAR_DELTA = deltaStars;
                    }
                }
                if (lastScore < ScoreMade)
                {
                    PlayerPrefs.SetInt("lsco" + Common.GetCurrentGameModePrefix() + LevelNumber, ScoreMade);
                }
                gameOverData.win = true;
                gameOverData.reward = reward;
                gameOverData.score = ScoreMade;
                // The snapshot from the first win is reported, not MovesUsed, which the end-game
                // missiles have inflated.
                gameOverData.movesUsed = MovesUsedBeforeEndMissles;

                int lastLooseLevel = PlayerPrefs.GetInt("looslvl" + Common.GetCurrentGameModePrefix());
                int lastLooseCount = PlayerPrefs.GetInt("looscou" + Common.GetCurrentGameModePrefix());
                // Tries are counted only when the stored loss was on this level; otherwise they
                // are 0.
                lastLooseCount = LevelNumber == lastLooseLevel ? lastLooseCount : 0;
                
                gameOverData.trysToWin = lastLooseCount;

                GameOverPanel.instnace.SetUp(gameOverData);

                if (newLevel)
                {
                    EventStartLevelWithBoost.AddProgress(LevelNumber);
                    EventCompleteLevels.AddProgress(LevelNumber);
                }
                EventCollectStars.AddProgress(deltaStars);
                EventChestStars.AddProgress(deltaStars);
            }

            // Raised after the panel setup, for bots as well.
            if (OnGameOver != null)
            {
                OnGameOver(true, true);
            }
        }

        /// <summary>
        /// Shows the out-of-moves panel with the current offer index and plays its sound; OnlyLogic
        /// and bot games skip both.
        /// </summary>
        private void OnNoMoreMoves()
        {
            if (OnlyLogic == false && BotActive == false)
            {
                NoMovesPanel.instnace.ShowWithIndex(noMoreMovesCount, LevelNumber);
                Audio.instance.playSound("OutOfMoves", 0.15f);
            }
        }

        /// <summary>
        /// Counts the loss the same way OnRestart does, but with no minimum number of moves.
        /// </summary>
        public void OnGameLose()
        {
            // Only player games update the stored loss level and count.
            if (!BotActive)
            {

                int lastLooseLevel = PlayerPrefs.GetInt("looslvl" + Common.GetCurrentGameModePrefix());
                int lastLooseCount = PlayerPrefs.GetInt("looscou" + Common.GetCurrentGameModePrefix());
                if (LevelNumber == lastLooseLevel)
                {
                    lastLooseCount++;
                }
                else
                {
                    lastLooseCount = 1;
                }
                PlayerPrefs.SetInt("looslvl" + Common.GetCurrentGameModePrefix(), LevelNumber);
                PlayerPrefs.SetInt("looscou" + Common.GetCurrentGameModePrefix(), lastLooseCount);
            }

            if (OnGameOver != null)
            {
                OnGameOver(false, true);
            }
            if(OnlyLogic == false && BotActive == false)
            {
                GameOverPanel.instnace.SetUp(false, false ,ScoreMade, MovesUsed);    
            }


            // These four event progress resets run for every loss, bots and OnlyLogic included.
            EventCompleteLevels.ResetProgress();
            EventCollectStars.ResetProgress();
            EventCollectItems.ResetProgress();
            EventStartLevelWithBoost.ResetProgress();
        }

        /// <summary>
        /// Gives moves back by lowering MovesUsed, e.g. MaxMoves 25, MovesUsed 25 and amount 5
        /// leave 5 moves. OnMoveFinish then reruns its checks, so taps and hints return.
        /// </summary>
        public void OnMoreMoves(int amount)
        {
            gameOverData.boughtMoves = true;
            // MovesUsed may drop below zero if amount exceeds it; GetMovesLeft would then be
            // larger than MaxMoves.
            MovesUsed -= amount;
            UpdateMovesUI();
            OnMoveFinish();
        }

        /// <summary>
        /// Runs the destroy stage of a pass as its own chain of tasks. The stages are: classify a
        /// boost combo, play its effect and rewrite its area; merge all tiles to hit; plan boost
        /// creation for large plain groups; build and play the hit tree; create the planned boost.
        /// The caller's counter is held from the first line to the last task, so the caller waits
        /// for all of it.
        /// </summary>
        private void StartDestroy(List<Tile> tiles, CounterByReferance counter, float startDelay, List<Tile> ignoreTiles, bool ignoreCreation = false)
        {
            // Released only in the final task, after the planned boost exists.
            counter.counter++;


            List<Tile> tilesToHit = new List<Tile>();
            // tiles[0] is taken as the tapped tile: OnTouchUpTile's group lists it first, and
            // GameEndBoosts passes a single tile.
            Tile tileClicked = tiles.Count > 0 ? tiles[0] : null;
            // Decided once, from the object on the tile at call time, before any swap below moves
            // objects around.
            bool clicked_on_boost = tileClicked != null && tileClicked.GetMainObject() != null && tileClicked.GetMainObject().GetIsBoost();
            bool enlargeAndFade = false;
            Action actBoostEffect = null;
            bool forceBoost = false;

            // Gates the merge stage; the combo stage raises it again when it queues its follow-up
            // task, so merging waits for that task too.
            CounterByReferance destroyStartCounter = new CounterByReferance();
            destroyStartCounter.counter++;



            // The combo stage: runs first and chooses tilesToHit.
            TasksManager.CreateTask(false).AddAction(() =>
            {
                // When a boost is tapped, jailed tiles are dropped from the list, because they
                // take no part in a combo.
                for (int i = tiles.Count - 1; i >= 0; i--)
                {
                    if (clicked_on_boost)
                    {
                        if (tiles[i].IsJail())
                        {
                            tiles.RemoveAt(i);
                        }
                    }
                }

                // A plain group is hit as it is; a single boost leaves tilesToHit empty and relies
                // on the merge stage to add the tapped tile.
                if (!clicked_on_boost)
                {
                    tilesToHit = tiles;
                }
                else if (tiles.Count > 1)
                {

                    // Combos are skipped on repeat and end-game passes, so chained boosts fire one
                    // by one instead.
                    if (!ignoreCreation)
                    {
                        int missleCount = 0;
                        int bombCount = 0;
                        int colorDestroyCount = 0;
                        Tile colorDestroTile = null;
                        for (int i = 0; i < tiles.Count; i++)
                        {
                            if (tiles[i].IsJail())
                            {
                                continue;
                            }
                            PlayObjectBaseLogic playObject = tiles[i].GetMainObject();
                            missleCount += (playObject.MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL || playObject.MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL) ? 1 : 0;
                            bombCount += (playObject.MainType == PlayObjectBaseLogic.PlayObjectType.BOMB) ? 1 : 0;
                            colorDestroyCount += (playObject.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY) ? 1 : 0;
                            if (playObject.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY)
                            {
                                colorDestroTile = tiles[i];
                            }
                        }

                        // Combo kinds by counts over non-jailed boosts. The else-if order below
                        // decides overlaps, e.g. two bombs and one missile match both
                        // threeByThreeBomb and hitRowColumnBomb, and the bomb area wins.
                        bool hitRowColumn = missleCount > 1 && bombCount == 0 && colorDestroyCount == 0;
                        bool hitRowColumnBomb = missleCount > 0 && bombCount > 0 && colorDestroyCount == 0;
                        bool threeByThreeBomb = bombCount > 1 && colorDestroyCount == 0;
                        bool rowColumnBoostWithColordestroy = missleCount > 0 && bombCount == 0 && colorDestroyCount == 1;
                        bool rowColumnBoostBombWithColordestroy = bombCount > 0 && colorDestroyCount == 1;
                        bool colorDestroyBoosts = colorDestroyCount > 1;

                        PlayObjectBaseLogic.PlayObjectType colorDestroyCreateBoostType = PlayObjectBaseLogic.PlayObjectType.NON;

                        // Any combo forces boost behavior when the hit tree is built.
                        forceBoost = hitRowColumn || hitRowColumnBomb || threeByThreeBomb || rowColumnBoostWithColordestroy || rowColumnBoostBombWithColordestroy || colorDestroyBoosts;

                        // Two or more color destroys hit every board tile.
                        if (colorDestroyBoosts)
                        {
                            enlargeAndFade = true;
                            tilesToHit = Board.instance.GetAllTiles();
                            // The tapped object and a color destroy swap tiles, so the tapped tile
                            // holds a color destroy.
                            if (tileClicked.GetMainObject().MainType != PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY)
                            {
                                PlayObjectBaseLogic swapPo = tileClicked.GetMainObject();
                                PlayObjectBaseLogic mainToSwap = colorDestroTile.GetMainObject();
                                mainToSwap.SetTile(tileClicked);
                                swapPo.SetTile(colorDestroTile);
                            }
                            // Timed task that plays the combo sound 0.8 time units in.
                            TasksManager.CreateTimedTask(true, 0.8f).AddAction(() =>
                            {
                                Audio.instance.playSound("BlockBlast2-2ColorDestroy", 0.05f);
                            });
                        }
                        else if (rowColumnBoostBombWithColordestroy)
                        {
                            enlargeAndFade = true;
                            colorDestroyCreateBoostType = PlayObjectBaseLogic.PlayObjectType.BOMB;
                            // A bomb or missile combined with one color destroy selects all tiles
                            // of the color destroy's color; stage C later turns each into a bomb
                            // or a missile.
                            tilesToHit = Board.instance.GetTilesOfColor(colorDestroTile.GetMainObject().SubType, true);
                            if (tileClicked.GetMainObject().MainType != PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY)
                            {
                                PlayObjectBaseLogic swapPo = tileClicked.GetMainObject();
                                PlayObjectBaseLogic mainToSwap = colorDestroTile.GetMainObject();
                                mainToSwap.SetTile(tileClicked);
                                swapPo.SetTile(colorDestroTile);
                            }
                        }
                        else if (rowColumnBoostWithColordestroy)
                        {
                            enlargeAndFade = true;
                            colorDestroyCreateBoostType = PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL;
                            tilesToHit = Board.instance.GetTilesOfColor(colorDestroTile.GetMainObject().SubType, true);
                            if (tileClicked.GetMainObject().MainType != PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY)
                            {
                                PlayObjectBaseLogic swapPo = tileClicked.GetMainObject();
                                PlayObjectBaseLogic mainToSwap = colorDestroTile.GetMainObject();
                                mainToSwap.SetTile(tileClicked);
                                swapPo.SetTile(colorDestroTile);
                            }
                        }
                        else if (threeByThreeBomb)
                        {
                            enlargeAndFade = true;
                            // Two bombs hit the area GetAroundTiles returns around the tapped tile
                            // with size 3; the effect closure plays the big explosion there.
                            tilesToHit = Board.instance.GetAroundTiles(tiles[0], 3);
                            actBoostEffect = () =>
                            {
                                Audio.instance.playSound("BlockBlast-Bomb", 0.05f);
                                Instantiate(ReferanceHandler.instance.expBig, tileClicked.transform.position, ReferanceHandler.instance.expBig.transform.rotation).SetActive(true);
                                ShockWaveCamera.instance.RunEffect(tileClicked.transform.position, 1.3f);
                            };
                        }
                        else if (hitRowColumnBomb)
                        {
                            enlargeAndFade = true;
                            // Missile plus bomb combine GetRowX and GetRowY through the tapped
                            // tile with a width argument of 1; the effect spawns three rockets on
                            // each axis, one world tile apart.
                            tilesToHit = CombineTiles(tilesToHit, Board.instance.GetRowX(tiles[0].GetX(), 1));
                            tilesToHit = CombineTiles(tilesToHit, Board.instance.GetRowY(tiles[0].GetY(), 1));
                            actBoostEffect = () =>
                            {
                                Vector3 pos = tiles[0].transform.position;
                                ShockWaveCamera.instance.RunEffect(pos, 1.3f);
                                float len = Board.instance.GetWorldTileSize();

                                // posA and posB are offsets of one world tile left and right, and
                                // down and up, from the tapped tile.
                                Vector3[] posA = { pos + new Vector3(-len, 0,0), pos, pos + new Vector3(len, 0,0) };
                                Vector3[] posB = { pos + new Vector3(0, -len, 0), pos, pos + new Vector3(0, len, 0) };
                                Instantiate(ReferanceHandler.instance.HorizontalRocketEffect, posB[0], ReferanceHandler.instance.HorizontalRocketEffect.transform.rotation).SetActive(true);
                                Instantiate(ReferanceHandler.instance.HorizontalRocketEffect, posB[1], ReferanceHandler.instance.HorizontalRocketEffect.transform.rotation).SetActive(true);
                                Instantiate(ReferanceHandler.instance.HorizontalRocketEffect, posB[2], ReferanceHandler.instance.HorizontalRocketEffect.transform.rotation).SetActive(true);
                                Instantiate(ReferanceHandler.instance.VerticalRocketEffect, posA[0], ReferanceHandler.instance.VerticalRocketEffect.transform.rotation).SetActive(true);
                                Instantiate(ReferanceHandler.instance.VerticalRocketEffect, posA[1], ReferanceHandler.instance.VerticalRocketEffect.transform.rotation).SetActive(true);
                                Instantiate(ReferanceHandler.instance.VerticalRocketEffect, posA[2], ReferanceHandler.instance.VerticalRocketEffect.transform.rotation).SetActive(true);

                                Audio.instance.playSound("BlockBlast-Rocket", 0.05f);

                            };
                        }
                        else if (hitRowColumn)
                        {
                            enlargeAndFade = true;
                            // Two missiles combine GetRowX and GetRowY through the tapped tile
                            // with a width argument of 0.
                            tilesToHit = CombineTiles(tilesToHit, Board.instance.GetRowX(tiles[0].GetX(), 0));
                            tilesToHit = CombineTiles(tilesToHit, Board.instance.GetRowY(tiles[0].GetY(), 0));
                            actBoostEffect = () =>
                            {
                                Vector3 pos = tiles[0].transform.position;
                                ShockWaveCamera.instance.RunEffect(pos, 1);
                                Instantiate(ReferanceHandler.instance.HorizontalRocketEffect, pos, ReferanceHandler.instance.HorizontalRocketEffect.transform.rotation).SetActive(true);
                                Instantiate(ReferanceHandler.instance.VerticalRocketEffect, pos, ReferanceHandler.instance.VerticalRocketEffect.transform.rotation).SetActive(true);
                                Audio.instance.playSound("BlockBlast-Rocket", 0.05f);
                            };
                        }

                        // Because of the swaps above, a combo with exactly one color destroy has
                        // it on the tapped tile, so it is skipped here and stays alive to be
                        // referenced as flagForColorDestroy.
                        bool colorDestroyIsPointOfClick = tileClicked.GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY && colorDestroyCount == 1;

                        for (int i = 0; i < tiles.Count; i++)
                        {
                            if (tiles[i].IsJail())
                            {
                                continue;
                            }

                            PlayObjectBaseLogic playObject = tiles[i].GetMainObject();
                            // Every other participating boost is removed before the area is hit.
                            if (tiles[i] == tileClicked && colorDestroyIsPointOfClick)
                            {
                                continue;
                            }
                            playObject.DestroySelfDisableEffect(false, false);
                        }


                        // Holds stage C until the combine effect finishes, or drops at once for
                        // OnlyLogic or when no effect applies.
                        CounterByReferance destroyStartBCounter = new CounterByReferance();
                        destroyStartBCounter.counter++;

                        // Each participating boost plays its part of the combine effect; the
                        // tapped one is marked as such.
                        TasksManager.CreateTask(false).AddAction(() =>
                        {
                            if (enlargeAndFade && !OnlyLogic)
                            {
                                BoostCombineEffect.instance.SetTileClicked(tileClicked);
                                for (int i = 0; i < tiles.Count; i++)
                                {
                                    if (tiles[i].IsJail())
                                    {
                                        continue;
                                    }
                                    PlayObjectBaseLogic playObject = tiles[i].GetMainObject();

                                    playObject.OnBoostCombineEffect(tiles[i] == tileClicked);
                                }
                                BoostCombineEffect.instance.StartEffect(destroyStartBCounter, colorDestroyCount);
                                Audio.instance.playSound("BlockBlast2-EndGameProjectile", 0.05f );
                            }
                            destroyStartBCounter.counter--;
                        });

                        // Raised before the initial hold is released at the end of this task, so
                        // the merge stage also waits for stage C.
                        destroyStartCounter.counter++;
                        CounterByReferance destroyStartCCounter = new CounterByReferance();
                        destroyStartCCounter.counter++;
                        // Stage C waits for the combine effect.
                        Task taskC = TasksManager.CreateTask(false, destroyStartBCounter);
                        taskC.AddAction(() =>
                        {
                            // Objects in the hit area are marked so their break effect is not
                            // shown.
                            for(int i = 0; i < tilesToHit.Count; i++)
                            {
                                PlayObjectBaseLogic tilePO = tilesToHit[i].GetMainObject();
                                if(tilePO != null)
                                {
                                    tilePO.disableBreakEffect = true;
                                }
                            }
                            // Color destroy with a bomb or missile replaces every tile of that
                            // color with a new boost. Missiles get a random direction per tile;
                            // bombs are always bombs.
                            if (colorDestroyCreateBoostType != PlayObjectBaseLogic.PlayObjectType.NON)
                            {

                                for (int i = 0; i < tilesToHit.Count; i++)
                                {

                                    PlayObjectBaseLogic.PlayObjectType boostType = PlayObjectBaseLogic.PlayObjectType.BOMB;
                                    if (colorDestroyCreateBoostType == PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL)
                                    {
                                        // A fresh random draw for each tile, so missile directions
                                        // are mixed.
                                        bool up = RandomManager.GetRandom(0, 2) == 1;
                                        boostType = (up) ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
                                    }

                                    PlayObjectBaseLogic recreatedPO = tilesToHit[i].GetMainObject();
                                    recreatedPO.DestroySelfDisableEffect(true, false);

                                    PlayObjectBaseLogic newBoostCreated = Board.instance.CommonCreateNewPlayObject(tilesToHit[i],boostType, PlayObjectBaseLogic.PlayObjectColor.NON, false, true, 0, false);
                                    newBoostCreated.OnShowCreationEffect(counter);
                                    // Each new boost stores the color destroy object on the tapped
                                    // tile; the item-collect event is then suppressed for this
                                    // level.
                                    newBoostCreated.flagForColorDestroy = tileClicked.GetMainObject();
                                    dontSendItemCollectEvent = true;

                                    newBoostCreated.disableBreakEffect = true;
                                }

                                // From here only the tapped tile is hit directly; the new boosts
                                // are not added to the list.
                                tilesToHit = new List<Tile> { tileClicked };

                            }
                            destroyStartCCounter.counter--;
                            destroyStartCounter.counter--;

                        });
                    }
                }
                // Releases the initial hold; stage C, if queued, still holds this counter until it
                // finishes.
                destroyStartCounter.counter--;

                
            });

            // Filled by the planning stage and called only in the last task, so the new boost is
            // not hit by this move's own hits.
            Action CreateBoostFunc = null;
            List<Tile> myTilesToHit = new List<Tile>();

            CounterByReferance destroyStartDCounter = new CounterByReferance();
            destroyStartDCounter.counter++;

            // Merge stage: the tapped tile first, then the combo area, then the original tiles,
            // with duplicates removed, in that order.
            TasksManager.CreateTask(false, destroyStartCounter).AddAction(() =>
            {

                if (actBoostEffect != null && !OnlyLogic)
                {
                    actBoostEffect();
                }
                // The tapped tile goes first so it becomes the root of the hit tree.
                if (!myTilesToHit.Contains(tileClicked) && tileClicked != null)
                {
                    myTilesToHit.Add(tileClicked);
                }
                for (int i = 0; i < tilesToHit.Count; i++)
                {
                    if (!myTilesToHit.Contains(tilesToHit[i]))
                    {
                        myTilesToHit.Add(tilesToHit[i]);
                    }
                }
                // The original tiles are added last, so a combo keeps its participating boosts in
                // the hit list as well.
                for (int i = 0; i < tiles.Count; i++)
                {
                    if (!myTilesToHit.Contains(tiles[i]))
                    {
                        myTilesToHit.Add(tiles[i]);
                    }
                }
                destroyStartDCounter.counter--;
            });

            // Gates the hit stage; the planning task below raises it again when it queues boost
            // creation.
            CounterByReferance destroyStartECounter = new CounterByReferance();

            destroyStartECounter.counter++;
            // Planning stage: decides whether a plain group creates a boost.
            TasksManager.CreateTask(false, destroyStartDCounter).AddAction(() =>
            {
                // Jailed tiles do not count toward the creation thresholds.
                int nonJailTiles = myTilesToHit.Count;
                for (int i = 0; i < myTilesToHit.Count; i++)
                {
                    if (myTilesToHit[i].IsJail())
                    {
                        nonJailTiles--;
                    }
                }

                // Only plain groups of five or more create a boost, and never on repeat or
                // end-game passes, e.g. 6 non-jailed tiles plan a missile.
                if (!clicked_on_boost && nonJailTiles >= 5 && !ignoreCreation)
                {

                    CounterByReferance destroyStartFCounter = new CounterByReferance();
                    destroyStartFCounter.counter++;

                    // Every non-jailed tile in the group moves to the tapped tile before the boost
                    // is chosen.
                    TasksManager.CreateTask(false).AddAction(() =>
                    {

                        for (int i = 0; i < myTilesToHit.Count; i++)
                        {
                            if (myTilesToHit[i].IsJail())
                            {
                                continue;
                            }
                            // Each gathering animation holds the F counter; choosing the boost
                            // waits until all of them are done.
                            myTilesToHit[i].OnMoveToCenter(tileClicked.GetPosition(), destroyStartFCounter);
                        }
                        destroyStartFCounter.counter--;
                    });

                    CounterByReferance destroyStartGCounter = new CounterByReferance();
                    destroyStartGCounter.counter++;

                    // Raised here and released by the task that plans creation, so hitting waits
                    // for gathering to finish.
                    destroyStartECounter.counter++;
                    TasksManager.CreateTask(false, destroyStartFCounter).AddAction(() =>
                    {
                        // Thresholds from the top: 9 or more give a color destroy, 7 or 8 a bomb,
                        // 5 or 6 a missile. For example, 7 gives a bomb with no color.
                        PlayObjectBaseLogic.PlayObjectType type = PlayObjectBaseLogic.PlayObjectType.NON;
                        PlayObjectBaseLogic.PlayObjectColor color = PlayObjectBaseLogic.PlayObjectColor.NON;
                        if (nonJailTiles >= 9)
                        {

                            type = PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY;
                            // The color destroy takes the tapped cube's color, read now while that
                            // cube still exists.
                            color = tileClicked.GetMainObject().SubType;
                                
                        }
                        else if(nonJailTiles >= 7)
                        {
                            type = PlayObjectBaseLogic.PlayObjectType.BOMB;
                            color = PlayObjectBaseLogic.PlayObjectColor.NON;
                        }
                        else if (nonJailTiles >= 5)
                        {
                            type = GetMissleEaseMechanisim(tileClicked);
                            color = PlayObjectBaseLogic.PlayObjectColor.NON;
                        }

                        // Deferred creation on the tapped tile; OnShowCreationEffect uses the
                        // caller's counter, so the pass waits for that effect too.
                        CreateBoostFunc = () =>
                        {
                            PlayObjectBaseLogic newBoostCreated = Board.instance.CommonCreateNewPlayObject(tileClicked, type, color, false, true, 0, false);
                            newBoostCreated.OnShowCreationEffect(counter);
                        };
                        destroyStartGCounter.counter--;

                        destroyStartECounter.counter--;

                    });

                }
                // Releases the initial hold; with boost creation queued, the planning task still
                // holds the counter.
                destroyStartECounter.counter--;
            });

            CounterByReferance destroyStartHCounter = new CounterByReferance();

            destroyStartHCounter.counter++;

            // Hit stage: builds the hit tree from the merged list and plays it.
            TasksManager.CreateTask(false, destroyStartECounter).AddAction(() =>
            {
                HitTreeData rootTile = new HitTreeData();

                // The tapped tile comes first in myTilesToHit, so the tree starts from it.
                HitTreeData.CreateWithList(rootTile, myTilesToHit, forceBoost);
                List<Tile> hittedTiles = new List<Tile>();
                // Tapped boosts get distance-based delays from the tapped tile; plain groups keep
                // the delays from the tree.
                SetHitTilesData(rootTile, counter, hittedTiles,clicked_on_boost,tileClicked);
                // When the root has exactly two direct children, one a color destroy and the other
                // a bomb or missile, every object in the hit tiles is set to skip its break
                // effect.
                if (rootTile.childrens.Count == 2)
                {
                    bool hasColorDestroy = false;
                    bool hasMissleOrBomb = false;
                    for (int i = 0; i < rootTile.childrens.Count; i++)
                    {
                        if (rootTile.childrens[i] != null 
                            && rootTile.childrens[i].hitData != null 
                            && rootTile.childrens[i].hitData.playObject != null)
                        {
                            if (rootTile.childrens[i].hitData.playObject.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY)
                            {
                                hasColorDestroy = true;
                            }
                            if (rootTile.childrens[i].hitData.playObject.MainType == PlayObjectBaseLogic.PlayObjectType.BOMB)
                            {
                                hasMissleOrBomb = true;
                            }
                            if (rootTile.childrens[i].hitData.playObject.MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL)
                            {
                                hasMissleOrBomb = true;
                            }
                            if (rootTile.childrens[i].hitData.playObject.MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL)
                            {
                                hasMissleOrBomb = true;
                            }
                        }

                    }
                    // Covers all hit tiles, not only the two direct children.
                    if (hasMissleOrBomb && hasColorDestroy)
                    {
                        for (int ht = 0; ht < hittedTiles.Count; ht++)
                        {
                            
                            for (int hto = 0; hto < hittedTiles[ht].ObjectsInTile.Count; hto++)
                            {
                                PlayObjectBaseLogic po = hittedTiles[ht].ObjectsInTile[hto];
                                if(po != null)
                                {
                                    po.disableBreakEffect = true;
                                }
                            }
                        }
                    }
                }

                // Every hit tile plays its queued hit and holds the H counter until it finishes,
                // so the last task waits for all of them.
                for (int i = 0; i < hittedTiles.Count; i++)
                {
                    hittedTiles[i].ActHitTilesData(destroyStartHCounter);
                }
                destroyStartHCounter.counter--;
            });

            CounterByReferance destroyStartICounter = new CounterByReferance();
            destroyStartICounter.counter++;
            // Last stage: creates the planned boost, then releases the hold taken on the caller's
            // counter at the start.
            TasksManager.CreateTask(false, destroyStartHCounter).AddAction(() =>
            {
                if (CreateBoostFunc != null)
                {
                    CreateBoostFunc();
                }
                destroyStartICounter.counter--;
                counter.counter--;

            });
        }
       
        /// <summary>
        /// Walks the hit tree depth-first and gives each node's tile its hit data and delay. A tile
        /// joins hittedTiles once, and its children are visited only when SetDirectHitData returns
        /// true.
        /// </summary>
        private void SetHitTilesData(HitTreeData root, CounterByReferance counter, List<Tile> hittedTiles, bool overrideDelay, Tile tileClicked)
        {
            for (int i = 0; i < root.childrens.Count; i++)
            {
                HitData hitData = root.childrens[i].hitData;
                Tile tile = hitData.tile;
                float delay = root.childrens[i].GetDelay();
                // With a tapped boost, top-level delays become distance times DelayPerTile, e.g. a
                // tile 3 columns and 4 rows away gets 5 × DelayPerTile. Deeper levels keep the
                // tree's own delays, because recursion passes false.
                if(overrideDelay)
                {
                    delay = Vector2.Distance(new Vector2(tile.GetX(), tile.GetY()), new Vector2(tileClicked.GetX(), tileClicked.GetY())) * HitTreeData.DelayPerTile;
                }
                // The result decides whether this node's children are visited.
                bool addToTilesList = tile.SetDirectHitData(root.childrens[i], delay);
                if (addToTilesList)
                {
                    if (!hittedTiles.Contains(tile))
                    {
                        hittedTiles.Add(tile);
                    }
                    SetHitTilesData(root.childrens[i], counter, hittedTiles,false,null);
                }
            }
        }

        /// <summary>
        /// Called when an object is destroyed. Listeners run first, from priority 8 down to 0 and,
        /// within a priority, from the last added to the first. Then boost destruction counts
        /// toward the collect-items event.
        /// </summary>
        public void OnPlayobjectDestroyed(PlayObjectBaseLogic playobject)
        {
            // Priorities above 8 or below 0 are never matched.
            for (int i = 8; i >= 0; i--)
            {
                for (int j = OnPlayobjectDestroyedEvents.Count - 1; j >= 0; j--)
                {
                    if (OnPlayobjectDestroyedEvents[j].getPriotiy() == i)
                    {
                        OnPlayobjectDestroyedEvents[j].action(playobject);
                        // A listener can mark the object as consumed, which stops later listeners
                        // and the collect event.
                        if(playobject.fillConsumed)
                        {
                            return;
                        }
                    }
                }
            }

            // Collectable kinds: either missile is 0, bomb is 1, color destroy is 2; any other
            // type is -1 and is not counted.
            int collectableType = -1;
            switch (playobject.MainType)
            {
                case PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL:
                case PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL:
                    collectableType = 0;
                    break;

                case PlayObjectBaseLogic.PlayObjectType.BOMB:
                    collectableType = 1;
                    break;

                case PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY:
                    collectableType = 2;
                    break;

            }
            // Read from PlayerPrefs on every destroy. Progress counts only on a level above the
            // stored max completed level and while collect events are not suppressed.
            int maxCompletedLevel = PlayerPrefs.GetInt("mlc" + Common.GetCurrentGameModePrefix());
            bool newLevel = maxCompletedLevel < LevelNumber;
            if (collectableType != -1 && !dontSendItemCollectEvent && newLevel)
            {
                EventCollectItems.AddProgress(collectableType);
            }
        }

        /// <summary>
        /// Applies gravity and refill in repeated sweeps until a sweep moves or spawns nothing.
        /// Every object that moved records each tile it reached, and OnMoveDownFinish then animates
        /// it along that path and holds the counter until done.
        /// </summary>
        private void StartMovment(CounterByReferance counter)
        {
            Dictionary<int, Tile> bottomTilesByColumn = new Dictionary<int, Tile>();

            List<Tile> bellowTiles = new List<Tile>();

            Dictionary<int, int> genKeys = new Dictionary<int, int>();

            List<PlayObjectBaseLogic> movedObjects = new List<PlayObjectBaseLogic>();

            Dictionary<PlayObjectBaseLogic, List<Vector2Int>> playObjectWithKeys = new Dictionary<PlayObjectBaseLogic, List<Vector2Int>>();

            List<PlayObjectBaseLogic> newNormalCubesList = new List<PlayObjectBaseLogic>();

            bool repatForMove = false;
            // Each sweep moves every column by at most one step per tile, so sweeps repeat until
            // the board settles.
            do
            {
                repatForMove = false;
                bottomTilesByColumn.Clear();
                bellowTiles.Clear();

                // One starting tile per column: the first FreeTiles entry for that column,
                // replaced by any free entry with a smaller Y.
                for (int i = 0; i < FreeTiles.Count; i++)
                {
                    if (!bottomTilesByColumn.ContainsKey(FreeTiles[i].GetX()))
                    {
                        bottomTilesByColumn.Add(FreeTiles[i].GetX(), FreeTiles[i]);
                    }
                    // The first entry for a column is kept even if it is not free; only free tiles
                    // with a smaller Y replace it.
                    if(bottomTilesByColumn[FreeTiles[i].GetX()].GetY() > FreeTiles[i].GetY() && FreeTiles[i].IsFree())
                    {
                        bottomTilesByColumn[FreeTiles[i].GetX()] = FreeTiles[i];
                    }
                }

                foreach (Tile bottomTile in bottomTilesByColumn.Values)
                {
                    bellowTiles.Add(bottomTile);
                }

                // For each chosen column, scans Y upward from the start tile to the end of the
                // column.
                for(int i = 0; i < bellowTiles.Count; i++)
                {
                    int x = bellowTiles[i].GetX();
                    Tile buttomCubeTile3D = null;
                    Tile buttomCubeTile = null;
                    // At each Y, the tile at y - 1 is the destination, and its TileAbove (or the
                    // tile itself when there is none) is the source.
                    for (int y = bellowTiles[i].GetY(); y < Board.instance.BoardTiles[x].Count; y++)
                    {
                        PlayObjectBaseLogic playObjectBelowMe = null;

                        // A missing destination tile skips this Y.
                        buttomCubeTile = Board.GetTile(x, y - 1, false);
                        if(buttomCubeTile == null)
                        {
                            continue;
                        }
                        // A missing TileAbove falls back to the destination tile itself, which
                        // makes spawning into a free creation spot possible.
                        buttomCubeTile3D = (buttomCubeTile.TileAbove == null) ? buttomCubeTile : buttomCubeTile.TileAbove;
                        if (buttomCubeTile3D == null)
                        {
                            continue;
                        }
                        // A free creation spot gets a new object. The destination then becomes
                        // that spot, which is no longer free, so the new object moves down in a
                        // later sweep.
                        if (buttomCubeTile3D.IsCreationSpot && buttomCubeTile3D.IsFree())
                        {
                            buttomCubeTile = buttomCubeTile3D;

                            if (!buttomCubeTile.IsExist())
                            {
                                continue;
                            }

                            // The spawn follows the objectives' request or falls back to a random
                            // normal cube.
                            playObjectBelowMe = SpawnNewPlayObject(buttomCubeTile3D);
                            newNormalCubesList.Add(playObjectBelowMe);
                            // Spawns per column, starting at 2 for the first, e.g. three spawns in
                            // column 4 leave genKeys[4] at 4; OnMoveDownFinish receives it as
                            // genKey.
                            if (!genKeys.ContainsKey(buttomCubeTile.GetX()))
                            {
                                genKeys.Add(buttomCubeTile.GetX(), 1);
                            }
                            genKeys[buttomCubeTile.GetX()]++;

                            if (!playObjectWithKeys.ContainsKey(playObjectBelowMe))
                            {
                                playObjectWithKeys.Add(playObjectBelowMe, new List<Vector2Int>());
                            }
                            // The creation spot is the first position on the new object's path.
                            playObjectWithKeys[playObjectBelowMe].Add(new Vector2Int(buttomCubeTile.GetX(), buttomCubeTile.GetY()));

                            if (!movedObjects.Contains(playObjectBelowMe))
                            {
                                movedObjects.Add(playObjectBelowMe);
                            }
                            repatForMove = true;
                        }

                        // A destination that does not exist, or is not free, takes nothing.
                        if (!buttomCubeTile.IsExist())
                        {
                            continue;
                        }
                        if(!buttomCubeTile.IsFree())
                        {
                            continue;
                        }
                        // A free source that is not a creation spot has nothing to drop.
                        if (buttomCubeTile3D.IsFree() && !buttomCubeTile3D.IsCreationSpot)
                        {
                            continue;
                        }
                        if (playObjectBelowMe == null)
                        {
                            // The source's falling object, if any, becomes the one to move.
                            playObjectBelowMe = buttomCubeTile3D.GetFallDownObject();
                            if (playObjectBelowMe != null)
                            {
                                if (!playObjectWithKeys.ContainsKey(playObjectBelowMe))
                                {
                                    playObjectWithKeys.Add(playObjectBelowMe, new List<Vector2Int>());
                                }
                                playObjectWithKeys[playObjectBelowMe].Add(new Vector2Int(buttomCubeTile3D.GetX(), buttomCubeTile3D.GetY()));
                            }
                        }

                        if (playObjectBelowMe == null)
                        {
                            continue;
                        }
                        if(!movedObjects.Contains(playObjectBelowMe))
                        {
                            movedObjects.Add(playObjectBelowMe);
                        }
                        // Moves the object down one tile and records the destination, then asks
                        // for another sweep.
                        playObjectBelowMe.SetTile(buttomCubeTile);
                        if (!playObjectWithKeys.ContainsKey(playObjectBelowMe))
                        {
                            playObjectWithKeys.Add(playObjectBelowMe, new List<Vector2Int>());
                        }
                        playObjectWithKeys[playObjectBelowMe].Add(new Vector2Int(buttomCubeTile.GetX(), buttomCubeTile.GetY()));

                        repatForMove = true;

                    }
                }

           

            } while (bellowTiles.Count > 0 && repatForMove);


            // Only new normal cubes are passed on for recoloring and given fresh UI; other spawned
            // objects are not.
            List<PlayObjectBaseLogic> newNormalCubesOnly = new List<PlayObjectBaseLogic>();
            for(int i = 0; i < newNormalCubesList.Count; i++)
            {
                if(newNormalCubesList[i].MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE)
                {
                    newNormalCubesOnly.Add(newNormalCubesList[i]);
                }
            }
            // May recolor the new cubes before their UI exists, so the UI is built with their
            // final SubType.
            ManipulatefallingObjects(newNormalCubesOnly);

            // New cube views start at their final tile; OnMoveDownFinish animates them along the
            // recorded path.
            if (!OnlyLogic)
            {
                for(int i = 0; i < newNormalCubesOnly.Count; i++)
                {
                    PlayObjectBaseLogic poNew = newNormalCubesOnly[i];
                    PlayObjectBaseUI ui = poNew.CreatePlayObjectUI();
                    ui.OnCreate(poNew);
                    ui.Init();
                    ui.Position(GraphicHelper.GetPositionInBoardLocal(poNew.CurrentTile.GetX(), poNew.CurrentTile.GetY()));
                }
            }

            // Hands every moved object its recorded path, its column's spawn count and whether it
            // is new, so the movement counter waits for all of them.
            for (int i = 0; i < movedObjects.Count; i++)
            {
                bool newObject = newNormalCubesList.Contains(movedObjects[i]);
                List<Vector2Int> tilesToMove = playObjectWithKeys[movedObjects[i]];
                int genKey = 0;
                // Columns without spawns pass genKey 0.
                if(genKeys.ContainsKey(movedObjects[i].CurrentTile.GetX()))
                {
                    genKey = genKeys[movedObjects[i].CurrentTile.GetX()];
                }
                movedObjects[i].OnMoveDownFinish(tilesToMove, genKey, newObject, counter);
            }

            if (!OnlyLogic)
            {
                RefreshCubesSignes();
            }
        }

        /// <summary>
        /// Slides a view from its current position to its logical tile, accelerating as it goes,
        /// and holds the counter while moving.
        /// </summary>
        private IEnumerator MoveObjectToTile(PlayObjectBaseUI playObject, int delayIndex, CounterByReferance counter)
        {
            // Raised before the first yield, so a waiting task cannot pass before the slide
            // starts.
            counter.counter++;
            float startTime = Time.time;
            float normalize = 0;
            Vector3 fromPos = playObject.transform.localPosition;
            Vector3 toPos = GraphicHelper.GetPositionInBoardLocal(playObject.objectLogic.CurrentTile.GetX(), playObject.objectLogic.CurrentTile.GetY());
            float distance = Vector3.Distance(fromPos, toPos);

            float tilesDistance = Vector3.Distance(fromPos, toPos) / Board.instance.GetTileSize();

            // Time per tile starts at four times MoveDownSpeed, e.g. 0.32 with the default 0.08.
            float startSpeed = MoveDownSpeed * 4;
            while (normalize < 1 && distance > 0.01f)
            {
                // The time allowed shrinks every frame, so progress speeds up; e.g. two tiles at
                // 0.32 per tile allow 0.64 on the first frame, and less after that.
                normalize = (Time.time - startTime) / (startSpeed * tilesDistance);
                // Each frame cuts the per-tile time by 8 percent.
                startSpeed *= 0.92f;
                normalize = (normalize > 1) ? 1 : normalize;
                playObject.transform.localPosition = Vector3.Lerp(fromPos, toPos, normalize);
                yield return null;
            }
            counter.counter--;
        }

        /// <summary>
        /// Updates the sign on every colored tile to the size of its group, counted without jailed
        /// tiles; each tile gets its own flood fill.
        /// </summary>
        public void RefreshCubesSignes()
        {
            List<Tile> lookTiles = Board.instance.GetTilesAllColors(true);

            for (int i = 0; i < lookTiles.Count; i++)
            {
                List<Tile> tiles = GetConnectedTiles(lookTiles[i]);
                int connectedTailsCount = tiles.Count;
                for (int j = 0; j < tiles.Count; j++)
                {
                    if (tiles[j].IsJail())
                    {
                        connectedTailsCount--;
                    }
                }

                // The count passed on excludes jailed tiles, e.g. a group of 4 with one jailed
                // tile gives 3.
                lookTiles[i].ChangeCubeSign(connectedTailsCount);

            }

        }

        /// <summary>
        /// Loads level settings. With "null" it uses the static LevelJson; any other string is
        /// parsed and replaces LevelJson first.
        /// </summary>
        public void ReadLevelJson(string leveljson = "null")
        {
            // int.Parse and the node lookups below throw on missing or non-numeric values; nothing
            // here catches that.
            if (leveljson != "null")
            {
                LevelJson = JSONNode.Parse(leveljson).AsObject;
            }

            // Only the value 1 turns easing on.
            EnableEaseAtLevel = (int.Parse(LevelJson["Mease"].Value) == 1);
            // Hmode e, m and h set HardnessLevel; any other value leaves it unchanged. This must
            // run before handleRulesJson, which reads HardnessLevel.
            if (LevelJson["Hmode"].Value == "e")
            {
                HardnessLevel = 1;
            }
            if (LevelJson["Hmode"].Value == "m")
            {
                HardnessLevel = 0;
            }
            if (LevelJson["Hmode"].Value == "h")
            {
                HardnessLevel = -1;
            }

            // Rules, board and objectives are read in that order; the board goes straight into
            // Board.instance.TileDatas.
            handleRulesJson(LevelJson["rules"].AsObject);
            Board.instance.TileDatas = ConvertJsonToTileData(LevelJson["board"].AsObject);
            objectives = GetObjectivesDataFromLevelJson(LevelJson["objs"].AsObject);
        }

        /// <summary>
        /// Derives move and score limits. Moves shift by three per hardness step, so easy gains
        /// three and hard loses three. The score target scales by moves over 50.
        /// </summary>
        private void handleRulesJson(JSONClass json)
        {
            float basicBoardTilesCount = 50;
            // For example, 30 moves on easy give 33 and on hard give 27.
            float levelMoves = (int.Parse(json["moves"].Value) + HardnessLevel * 3);
            int levelScore = (int.Parse(json["score"].Value));
            float multiply = levelMoves / basicBoardTilesCount;
            // For example, score 1000 with 30 moves on medium gives 1000 × 30 / 50 = 600; on easy,
            // 33 moves give 660. The cast truncates.
            int scoreForAll3Stars = (int)(levelScore * multiply);
            MaxColor = int.Parse(json["colors"].Value);
            // The target score uses moves before the RepeatCount cut, so repeats reduce moves but
            // not the target.
            MaxMoves = (int)levelMoves - (3 * RepeatCount);
            if(Common.GAME_MODE == Common.EGAME_MODE.HILL_EVENT || Common.GAME_MODE == Common.EGAME_MODE.TREE_EVENT)
            {
                // Hill and tree events keep 70 percent, truncated, e.g. 30 becomes 21.
                MaxMoves = (int)(MaxMoves * 0.7f);  
            }
            MovesUsed = 0;
            TargetScore = scoreForAll3Stars;
        }

        /// <summary>
        /// Reads objectives from the children of the objs node, by index and in order.
        /// </summary>
        public static List<ObjectiveData> GetObjectivesDataFromLevelJson(JSONClass json)
        {
            List<ObjectiveData> objs = new List<ObjectiveData>();
            for (int i = 0; i < json.Count; i++)
            {
                ObjectiveData objectiveData = new ObjectiveData();

                // Each entry needs numeric type and count values; int.Parse throws otherwise.
                objectiveData.type = int.Parse(json[i]["type"]);

                objectiveData.count = int.Parse(json[i]["count"]);
                objs.Add(objectiveData);
            }
            return objs;
        }

        /// <summary>
        /// Converts by numeric value, so both enums must share numbers for each type.
        /// </summary>
        public static PlayObjectBaseLogic.PlayObjectType ConvertMainType(PlayObject.PlayObjectType oldType)
        {
            return (PlayObjectBaseLogic.PlayObjectType)oldType;
        }

        public static PlayObjectBaseLogic.PlayObjectType ConvertMainType(int oldType)
        {
            return (PlayObjectBaseLogic.PlayObjectType)oldType;
        }

        /// <summary>
        /// Color values above 5 are clamped to 5, e.g. 7 becomes 5; lower values keep their number.
        /// </summary>
        public static PlayObjectBaseLogic.PlayObjectColor ConvertSubType(PlayObject.PlayObjectColor oldType)
        {
            // The clamp is applied to the int before the cast.
            return (PlayObjectBaseLogic.PlayObjectColor)(((int)oldType > 5) ? 5 : (int)oldType);
        }

        /// <summary>
        /// Builds tile data from the board node; a tile exists when either its M or its S value is
        /// positive, so 0 and 0 marks an empty spot.
        /// </summary>
        public static List<TileData> ConvertJsonToTileData(JSONClass json)
        {
            List<TileData> tileDatas = new List<TileData>();
            for (int i = 0; i < json.Count; i++)
            {
                TileData tileData = new TileData();
                tileData.X = int.Parse(json[i]["X"]);
                tileData.Y = int.Parse(json[i]["Y"]);
                int main = int.Parse(json[i]["M"]);
                int sub = int.Parse(json[i]["S"]);
                // Negative values also count as absent unless the other value is positive.
                tileData.Exist = (main > 0 || sub > 0);
                tileData.MainPlayObject = main;
                tileData.FrontPlayObject = sub;

                tileDatas.Add(tileData);
            }
            return tileDatas;
        }

        /// <summary>
        /// Pulses the hint group twice every three seconds after an initial seven, until a newer
        /// hint starts, taps are blocked, or the first hint tile is emptied.
        /// </summary>
        private IEnumerator ShowHint(List<Tile> hintTiles)
        {
            // Each call takes a new token; an older coroutine exits when the shared index no
            // longer matches.
            int myIndex = ++hintCountIndex;

            // A stored "hntdis" value of 1 turns hints off, checked at the start and before each
            // pulse.
            if (PlayerPrefs.GetInt("hntdis") == 1)
            {
                yield break;
            }
            // The first pulse appears no sooner than seven seconds after the move ends.
            yield return new WaitForSeconds(7);
            // The conditions are checked again after each wait, because the board may change while
            // this coroutine sleeps.
            while (hintCountIndex == myIndex && CanClick && hintTiles[0].GetMainObject() != null)
            {
                yield return new WaitForSeconds(3);
                if(PlayerPrefs.GetInt("hntdis") == 1)
                {
                    yield break;
                }
                if (hintCountIndex != myIndex || !CanClick || hintTiles[0].GetMainObject() == null)
                {
                    yield break;
                }
                // Marks the group as hinted before scaling.
                for (int i = 0; i < hintTiles.Count; i++)
                {
                    if (hintTiles[i].GetMainObject() != null)
                    {
                        hintTiles[i].GetMainObject().GetUI().OnShowAsHint(true);
                    }
                }
                float startTime = Time.time;
                float normalize = 0;
                // All tiles scale relative to the first tile's scale, which is restored at the
                // end.
                Vector3 startScale = hintTiles[0].GetMainObject().GetUI().transform.localScale;
                // One pulse lasts 0.3 time units: up to 110 percent by the halfway point, then
                // back.
                while (normalize < 1 && hintCountIndex == myIndex && CanClick)
                {
                    normalize = (Time.time - startTime) / 0.3f;
                    normalize = (normalize > 1) ? 1 : normalize;
                    if (normalize < 0.5f)
                    {
                        for (int i = 0; i < hintTiles.Count; i++)
                        {
                            Transform t = (hintTiles[i].GetMainObject().GetUI()).transform;
                            // At normalize 0.25 the scale is halfway to 110 percent, i.e. 105
                            // percent.
                            t.localScale = Vector3.Lerp(startScale, startScale * 1.1f, normalize * 2);
                        }

                    }
                    else
                    {
                        for (int i = 0; i < hintTiles.Count; i++)
                        {
                            Transform t = (hintTiles[i].GetMainObject().GetUI()).transform;
                            t.localScale = Vector3.Lerp(startScale * 1.1f, startScale, (normalize - 0.5f) * 2);
                        }
                    }
                    yield return null;
                }
                // A second pulse of the same shape.
                startTime = Time.time;
                normalize = 0;
                while (normalize < 1 && hintCountIndex == myIndex && CanClick)
                {
                    normalize = (Time.time - startTime) / 0.3f;
                    normalize = (normalize > 1) ? 1 : normalize;
                    if (normalize < 0.5f)
                    {
                        for (int i = 0; i < hintTiles.Count; i++)
                        {
                            Transform t = (hintTiles[i].GetMainObject().GetUI()).transform;
                            t.localScale = Vector3.Lerp(startScale, startScale * 1.1f, normalize * 2);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < hintTiles.Count; i++)
                        {
                            Transform t = (hintTiles[i].GetMainObject().GetUI()).transform;
                            t.localScale = Vector3.Lerp(startScale * 1.1f, startScale, (normalize - 0.5f) * 2);
                        }
                    }
                    yield return null;
                }
                // Restores scale and clears the hint mark on any tile that still holds an object.
                for (int i = 0; i < hintTiles.Count; i++)
                {
                    if (hintTiles[i].GetMainObject() != null)
                    {
                        hintTiles[i].GetMainObject().GetUI().transform.localScale = startScale;
                        hintTiles[i].GetMainObject().GetUI().OnShowAsHint(false);
                    }
                }
            }
            yield return null;
        }

        /// <summary>
        /// Rearranges usable objects by random swaps until a playable group exists, for at most 50
        /// attempts. On success it moves the views and calls OnMoveFinish; otherwise the game is
        /// lost.
        /// </summary>
        private void Shuffle()
        {
            List<Tile> allUsabelTiles = new List<Tile>();

            for (int x = 0; x < Board.Size; x++)
            {
                for (int y = 0; y < Board.Size; y++)
                {
                    Tile tile = Board.instance.BoardTiles[x][y];
                    if (tile.CanUseForShuffle())
                    {
                        allUsabelTiles.Add(tile);
                    }
                }
            }

            // Shuffling is tried only when there are more usable tiles than colors; otherwise the
            // level is lost at once.
            if (allUsabelTiles.Count > MaxColor)
            {
                // The body runs at most 50 times: at the 51st check tries reaches -1 and the loop
                // breaks.
                int tries = 50;

                do
                {
                    tries--;
                    if (tries < 0)
                    {
                        break;
                    }
                    // Swaps each position with a random one, so every usable object may move each
                    // attempt.
                    for (int i = allUsabelTiles.Count - 1; i >= 0; i--)
                    {
                        Tile randomTile = allUsabelTiles[RandomManager.GetRandom(0, allUsabelTiles.Count)];
                        Tile currTile = allUsabelTiles[i];
                        PlayObjectBaseLogic poRandom = randomTile.GetMainObject();
                        PlayObjectBaseLogic poCurrent = currTile.GetMainObject();

                        poRandom.SetTile(currTile);
                        poCurrent.SetTile(randomTile);
                    }
                } while (GetHint() == null);

                // A final check after the loop, since the loop may have ended on its tries limit.
                if (GetHint() != null)
                {
                    CounterByReferance counter = new CounterByReferance();
                    // During play, views slide to their new tiles; the counter holds OnMoveFinish
                    // until every slide ends.
                    if (!BotActive && MovesUsed != 0)
                    {
                        counter.counter++;
                        TasksManager.CreateTask(true).AddAction(() =>
                        {
                            for (int i = allUsabelTiles.Count - 1; i >= 0; i--)
                            {
                                PlayObjectBaseUI ui = allUsabelTiles[i].GetMainObject().GetUI();
                                ui.MoveDownIndexCounter++;
                                StartCoroutine(MoveObjectToTile(ui, 0, counter));
                            }
                            counter.counter--;
                            RefreshCubesSignes();
                        });
                    }
                    else if(!OnlyLogic && MovesUsed == 0)
                    {
                        // At level start the views jump straight to their tiles instead of
                        // sliding.
                        counter.counter++;
                        TasksManager.CreateTask(true).AddAction(() =>
                        {
                            for (int i = allUsabelTiles.Count - 1; i >= 0; i--)
                            {
                                PlayObjectBaseUI ui = allUsabelTiles[i].GetMainObject().GetUI();
                                ui.MoveDownIndexCounter++;
                                ui.transform.localPosition = GraphicHelper.GetPositionInBoardLocal(ui.objectLogic.CurrentTile.GetX(), ui.objectLogic.CurrentTile.GetY());
                            }
                            counter.counter--;
                        });
                    }

                    // Runs once the view updates are done; for bot games mid-level nothing holds
                    // the counter, so it follows at once.
                    TasksManager.CreateTask(true, counter).AddAction(() =>
                    {
                        OnMoveFinish();
                    });
                }
                else
                {
                    // No playable group after 50 attempts ends the level as a loss.
                    OnGameLose();
                }
            }
            else
            {
                // Too few usable tiles to shuffle also ends the level as a loss.
                OnGameLose();
            }
        }

        /// <summary>
        /// Returns a random playable group, or null if none exists; the pick uses System.Random, so
        /// it draws nothing from RandomManager.
        /// </summary>
        private List<Tile> GetHint()
        {
            List<List<Tile>> hints = GetAllHints();
            List<Tile> hintTiles = null;
            if (hints.Count > 0)
            {
                // A new System.Random per call.
                hintTiles = hints[new System.Random().Next(0, hints.Count)];
            }
            return hintTiles;
        }

        /// <summary>
        /// Lists every playable option. Each touchable boost is listed alone, then each group with
        /// at least two non-jailed tiles is listed once, e.g. two adjacent boosts give [A], [B] and
        /// [A, B].
        /// </summary>
        public List<List<Tile>> GetAllHints()
        {
            List<Tile> testedTiles = new List<Tile>();
            List<List<Tile>> hints = new List<List<Tile>>();

            // Boosts can be played alone, so each one is a hint by itself.
            List<Tile> allBoosts = Board.instance.GetTilesAllBoosts();
            
            for (int i = 0; i < allBoosts.Count; i++)
            {
                if (allBoosts[i].GetTouchableObject(true) != null)
                {
                    hints.Add(new List<Tile> { allBoosts[i] });
                }
            }

            for (int x = 0; x < Board.Size; x++)
            {
                for (int y = 0; y < Board.Size; y++)
                {
                    Tile tile = Board.instance.BoardTiles[x][y];
                    if (!tile.IsExist())
                    {
                        continue;
                    }
                    // Each existing tile gets a flood fill, but a group already listed is skipped
                    // through testedTiles.
                    List<Tile> tiles = GetConnectedTiles(tile);
                    int connectedTailsCount = 0;
                    for (int i = 0; i < tiles.Count; i++)
                    {
                        if (!tiles[i].IsJail())
                        {
                            connectedTailsCount++;
                        }
                    }

                    // Groups need a touchable first tile and two or more non-jailed tiles.
                    if (tiles == null || tiles.Count == 0 || tiles[0].GetTouchableObject(true) == null || connectedTailsCount < 2 || (!tiles[0].GetTouchableObject(true).GetIsBoost() && tiles.Count == 1))
                    {
                        continue;
                    }
                    // tiles[0] is the start tile, which is in testedTiles if its group was already
                    // listed.
                    if (testedTiles.Contains(tiles[0]))
                    {
                        continue;
                    }
                    for (int i = 0; i < tiles.Count; i++)
                    {
                        testedTiles.Add(tiles[i]);
                    }
                    hints.Add(tiles);
                }
            }
            return hints;
        }

        /// <summary>
        /// Negative if MovesUsed passes MaxMoves.
        /// </summary>
        private int GetMovesLeft()
        {
            return MaxMoves - MovesUsed;
        }

        /// <summary>
        /// Shows the moves left, turning the text red at five or fewer; OnlyLogic games skip it.
        /// </summary>
        public void UpdateMovesUI()
        {
            if(OnlyLogic)
            {
                return;
            }

            // Applied in a task, so the text is updated after any work already queued.
            TasksManager.CreateTask(true).AddAction(() =>
            {
                MovesText.text = GetMovesLeft().ToString();
                // For example, with MaxMoves 20 the text turns red once MovesUsed reaches 15.
                MovesText.color = (GetMovesLeft() <= 5) ? Color.red : MovesTextColorStart;
            });
        }

        /// <summary>
        /// Adds score, doubled after the first win, floats a score text, fills the bar and animates
        /// any star threshold crossed.
        /// </summary>
        public void OnScoreMade(Vector3 worldPosition, int scoreAmount, bool ignoreEffect)
        {
            // During the end-game boosts every score counts twice, e.g. 40 becomes 80.
            if(BeforeBoostsCall)
            {
                scoreAmount *= 2;
            }
            if(!ignoreEffect && !OnlyLogic)
            { 
                CreateAddScoreText(worldPosition, scoreAmount);
            }
            int lastScore = ScoreMade;
            ScoreMade += scoreAmount;
            if(!OnlyLogic)
            {
                // The bar is full at 1.5 times TargetScore, e.g. 900 for a target of 600, which is
                // above the third star at 720.
                TopBar.SetScoreBarFill(ScoreMade / (TargetScore * 1.5f));
                // Thresholds are recalculated on each call from TargetScore.
                int[] stars = GetStarsScore();

                for(int i = 0; i < StarsUI.Length; i++)
                {
                    // A star animates only in the same call where the score reaches its threshold.
                    if(stars[i] > lastScore && ScoreMade >= stars[i])
                    {
                        StartCoroutine(AnimateStars(StarsUI[i]));
                    }
                }
            }


        }

        /// <summary>
        /// Counts the thresholds reached, 0 to 3, e.g. target 600 and score 500 reach 180 and 420,
        /// giving 2 stars.
        /// </summary>
        public int GetStarsCount()
        {
            int starsCount = 0;
            int[] stars = GetStarsScore();
            for (int i = 0; i < stars.Length; i++)
            {
                if (stars[i] <= ScoreMade)
                {
                    starsCount++;
                }
            }
            return starsCount;
        }

        /// <summary>
        /// Scales a star to double over the first half of 0.8 seconds and back over the second
        /// half.
        /// </summary>
        private IEnumerator AnimateStars(Transform tran)
        {
            float jumpTime = 0.8f;
            Vector3 startScale = tran.localScale;
            Vector3 targetScale = startScale * 2;
            float startTime = Time.time;
            float normalizeTime = 0;
            // Vector3.Lerp clamps its factor, so a final frame past 1 still lands on the starting
            // scale.
            while (normalizeTime < 1)
            {
                normalizeTime = (Time.time - startTime) / jumpTime;
                if (normalizeTime < 0.5f)
                {
                    tran.localScale = Vector3.Lerp(startScale, targetScale, normalizeTime * 2);
                }
                else
                {
                    tran.localScale = Vector3.Lerp(targetScale, startScale, (normalizeTime - 0.5f) * 2);
                }
                yield return null;
            }
        }

        public int[] GetStarsScore()
        {
            return new int[]{
                (int)(TargetScore * 0.3f),
                (int)(TargetScore * 0.7f),
                (int)(TargetScore * 1.2f)
            };
        }

        /// <summary>
        /// Shows a pooled score text at the given position, colored from TextColor in rotation.
        /// </summary>
        public void CreateAddScoreText(Vector3 position, int amount)
        {
            float size = 0.1f;
            GameObject scoreTextObject = ReferanceHandler.Get(ReferanceHandler.instance.ScoreText);
            scoreTextObject.SetActive(true);
            // Pushed one unit along the world forward axis before it is placed.
            position = position + Vector3.forward;
            scoreTextObject.transform.position = position;
            scoreTextObject.transform.localScale = Vector3.one * size;

            TextMesh tm = scoreTextObject.GetComponent<TextMesh>();
            tm.GetComponent<Renderer>().sortingOrder = 100;

            // Wraps to 0 at the array length, e.g. with three colors the order runs 1, 2, 0, 1.
            mLastColorIndex++;
            mLastColorIndex = (mLastColorIndex == (ReferanceHandler.instance.TextColor.Length)) ? 0 : mLastColorIndex;
            tm.color = ReferanceHandler.instance.TextColor[mLastColorIndex];
            tm.text = "+" + amount;
            StartCoroutine(CreateAddScoreTextC(tm));
        }

        /// <summary>
        /// Grows the text to double size over 0.8 seconds, fades it during the second half, then
        /// deactivates it so the pool can reuse it.
        /// </summary>
        private IEnumerator CreateAddScoreTextC(TextMesh text)
        {
            float jumpTime = 0.8f;
            Vector3 startScale = text.transform.localScale;
            Vector3 targetScale = startScale * 2;
            float startTime = Time.time;
            float normalizeTime = 0;
            Color startColor = text.color;
            Color endColor = startColor;
            endColor.a = 0;
            while (normalizeTime < 1)
            {
                normalizeTime = (Time.time - startTime) / jumpTime;
                text.transform.localScale = Vector3.Lerp(startScale, targetScale, normalizeTime);
                if (normalizeTime > 0.5f)
                {
                    // At normalizeTime 0.75 the alpha is halfway down.
                    text.color = Color.Lerp(startColor, endColor, (normalizeTime - 0.5f) * 2);
                }
                yield return null;
            }
            // Deactivated rather than destroyed, since it came from the pool.
            text.gameObject.SetActive(false);
           
        }

        /// <summary>
        /// Decides whether an easing step may act now. It needs a spacing of 2 to 4 moves since
        /// this mechanism last passed the spacing check, and one of three level conditions. Each
        /// mechanism passes its own last-move field by reference.
        /// </summary>
        private bool CanEase(ref int lastEaseMove)
        {
            if(instance.BotActive)
            {
                return false;
            }
            // PlayerPrefs values are read once and cached.
            if(cachedMaxLevel == -2)
            {
                cachedMaxLevel = PlayerPrefs.GetInt("mlc" + Common.GetCurrentGameModePrefix());
            }
            // True only on the level right after the highest completed one.
            bool newLevel = LevelNumber == (cachedMaxLevel + 1);
            if (cachedlastLoseLevel == -2)
            {
                cachedlastLoseLevel = PlayerPrefs.GetInt("looslvl" + Common.GetCurrentGameModePrefix());
            }
            if(cachedlastLoseCount == -2)
            {
                cachedlastLoseCount = PlayerPrefs.GetInt("looscou" + Common.GetCurrentGameModePrefix());
            }
            // Needs the stored loss to be on this level with at least four losses.
            bool lastLoseRightLevel = LevelNumber == cachedlastLoseLevel && cachedlastLoseCount >= 4;
            // UnityEngine.Random's integer Range excludes 5, so the gap required is 2, 3 or 4
            // moves, drawn anew on each call.
            if (MovesUsed - lastEaseMove < UnityEngine.Random.Range(2, 5))
            {
                return false;
            }
            // Recorded whenever spacing passes, even if the conditions below then fail, so the
            // spacing restarts either way.
            lastEaseMove = MovesUsed;
            // For example, level 8 with MovesUsed 5 and the last ease at -1: the gap of 6 passes,
            // 5 is recorded, and levels 5 to 15 with 3 or more moves give true.
            return (newLevel && lastLoseRightLevel) || EnableEaseAtLevel || (LevelNumber <= 15 && LevelNumber >= 5 && MovesUsed >= 3);
     

        }

        /// <summary>
        /// Picks a missile direction for a 5 or 6 group. Without easing it is a plain random
        /// choice. With easing it compares objective progress on GetRowY and GetRowX through the
        /// tapped tile, and the first matching rule below decides.
        /// </summary>
        PlayObjectBaseLogic.PlayObjectType GetMissleEaseMechanisim(Tile tileClicked)
        {
            // Incremented on every call, eased or not.
            PlayObjectBaseLogic.FakeHitCount++;

            PlayObjectBaseLogic.PlayObjectType type = PlayObjectBaseLogic.PlayObjectType.NON;
            
            // The `== 1` tests compare RandomManager's result with 1; from GetRandom's use as a
            // list index, GetRandom(0, n) gives one of n values.
            if (!CanEase(ref lastEaseMoveMissleCreation))
            {
                return (RandomManager.GetRandom(0, 2) == 1) ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            }

            // Objective-progress counts for the two lines through the tapped tile.
            List<Tile> tilesRowY = Board.instance.GetRowY(tileClicked.GetY(), 0);
            int tilesRowYCompleteCount = 0;
            List<Tile> tilesRowX = Board.instance.GetRowX(tileClicked.GetX(), 0);
            int tilesRowXCompleteCount = 0;
            bool hasToy = false;
            for (int i = 0; i < tilesRowY.Count; i++)
            {
                Tile t = tilesRowY[i];
                tilesRowYCompleteCount += t.GetIsProgressObjectiveCompletion();
            }
            for (int i = 0; i < tilesRowX.Count; i++)
            {
                Tile t = tilesRowX[i];
                tilesRowXCompleteCount += t.GetIsProgressObjectiveCompletion();
                // Only GetRowX tiles are checked for a toy.
                if(!hasToy)
                {
                    for (int k = 0; k < t.ObjectsInTile.Count; k++)
                    {
                        if (t.ObjectsInTile[k].MainType == PlayObjectBaseLogic.PlayObjectType.TOY)
                        {
                            hasToy = true;
                            break;
                        }
                    }
                }
            }

            // Each rule below applies only while no type has been chosen yet.
            bool skipx = type != PlayObjectBaseLogic.PlayObjectType.NON;
            if(hasToy && !skipx)
            {
                type = (RandomManager.GetRandom(0, 4) == 1) ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            }


            skipx = type != PlayObjectBaseLogic.PlayObjectType.NON;
            // Equal progress on both lines gives a random direction.
            if (tilesRowYCompleteCount == tilesRowXCompleteCount && !skipx)
            {
                type = (RandomManager.GetRandom(0, 2) == 1) ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            }

            skipx = type != PlayObjectBaseLogic.PlayObjectType.NON;
            // Progress only on the GetRowY line gives horizontal unless GetRandom(0, 4) returns 1.
            if (tilesRowYCompleteCount > tilesRowXCompleteCount && tilesRowXCompleteCount == 0 && !skipx)
            {
                type = (RandomManager.GetRandom(0, 4) != 1) ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            }

            skipx = type != PlayObjectBaseLogic.PlayObjectType.NON;
            // Progress only on the GetRowX line gives vertical unless GetRandom(0, 4) returns 1.
            if (tilesRowXCompleteCount > tilesRowYCompleteCount && tilesRowYCompleteCount == 0 && !skipx)
            {
                type = (RandomManager.GetRandom(0, 4) == 1) ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            }

            skipx = type != PlayObjectBaseLogic.PlayObjectType.NON;
            // More progress on GetRowY, with both lines non-zero, gives horizontal unless
            // GetRandom(0, 3) returns 1.
            if (tilesRowYCompleteCount > tilesRowXCompleteCount && !skipx)
            {
                type = (RandomManager.GetRandom(0, 3) != 1) ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            }

            skipx = type != PlayObjectBaseLogic.PlayObjectType.NON;
            // More progress on GetRowX gives vertical unless GetRandom(0, 3) returns 1; one of the
            // rules always applies, so NON is not returned.
            if (tilesRowXCompleteCount > tilesRowYCompleteCount && !skipx)
            {
                type = (RandomManager.GetRandom(0, 3) == 1) ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            }
            return type;
        }


        /// <summary>
        /// May recolor all newly spawned normal cubes to a single color that makes a group of five
        /// or more. Colors with a toy in range come first, and open objective colors are often
        /// preferred.
        /// </summary>
        void ManipulatefallingObjects(List<PlayObjectBaseLogic> newNormalCubesList)
        {
            // Board.instance.ManipulateFallingTiles runs first on every refill.
            bool anyTileWithToyOrBoost = Board.instance.ManipulateFallingTiles(newNormalCubesList);


            // Stops if that call reported a toy or boost, if more than four cubes spawned, or if
            // CanEase refuses. CanEase is called only when the first two checks pass, so a skipped
            // call leaves its spacing unused.
            if (anyTileWithToyOrBoost || newNormalCubesList.Count > 4 || !CanEase(ref lastEaseMoveManipulateObjects))
            {
                return;
            }


            Dictionary<PlayObjectBaseLogic, PlayObjectBaseLogic.PlayObjectColor> nativeTypes = new Dictionary<PlayObjectBaseLogic, PlayObjectBaseLogic.PlayObjectColor>();
            List<PlayObjectBaseLogic.PlayObjectColor> matchColors = new List<PlayObjectBaseLogic.PlayObjectColor>();
            List<PlayObjectBaseLogic.PlayObjectColor> matchColorsWithToy = new List<PlayObjectBaseLogic.PlayObjectColor>();
            List<PlayObjectBaseLogic.PlayObjectColor> objectiveColors = new List<PlayObjectBaseLogic.PlayObjectColor>();


            // Colors of normal-cube objectives not yet complete.
            for(int i = 0; i < LevelObjectives.instance.AnalizedObjectives.Count; i++)
            {
                ObjectiveCalculater objCalc = LevelObjectives.instance.AnalizedObjectives[i];
                if (objCalc.IsCompleted() == false && objCalc.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE)
                {
                    objectiveColors.Add(objCalc.SubType);
                }
            }

            // Original colors, restored if no color works.
            for (int i = 0; i < newNormalCubesList.Count; i++)
            {
                nativeTypes.Add(newNormalCubesList[i], newNormalCubesList[i].SubType);
            }

            // Tries each color on all new cubes at once, 1 through MaxColor.
            for (int j = 1; j <= MaxColor; j++)
            {
                PlayObjectBaseLogic.PlayObjectColor currentColor = (PlayObjectBaseLogic.PlayObjectColor)j;
                for (int i = 0; i < newNormalCubesList.Count; i++)
                {
                    newNormalCubesList[i].SubType = currentColor;
                }

                // A color is added once for each new cube whose group reaches five, so colors
                // matched by several cubes are more likely to be drawn.
                for (int i = 0; i < newNormalCubesList.Count; i++)
                {
                    List<Tile> tiles = GetConnectedTiles(newNormalCubesList[i].CurrentTile);

                    List<Tile> realTiles = new List<Tile>();
                    for (int t = 0; t < tiles.Count; t++)
                    {
                        if (!tiles[t].IsJail())
                        {
                            realTiles.Add(tiles[t]);
                        }
                    }

                    // Jailed tiles do not count toward the five.
                    if (realTiles.Count >= 5)
                    {
                        bool toyInRow = false;

                        // Only groups of 5 or 6, the missile sizes, check for a toy on the GetRowY
                        // line of any group tile.
                        if (realTiles.Count == 5 || realTiles.Count == 6)
                        {
                            for (int t = 0; t < realTiles.Count && !toyInRow; t++)
                            {
                                List<Tile> allInRowTiles = Board.instance.GetRowY(realTiles[t].GetY(), 0);
                                for (int _a = 0; _a < allInRowTiles.Count && !toyInRow; _a++)
                                {
                                    for (int _b = 0; _b < allInRowTiles[_a].ObjectsInTile.Count && !toyInRow; _b++)
                                    {
                                        if (allInRowTiles[_a].ObjectsInTile[_b].MainType == PlayObjectBaseLogic.PlayObjectType.TOY)
                                        {
                                            matchColorsWithToy.Add(currentColor);
                                            toyInRow = true;
                                        }
                                    }
                                }
                            }

                        }

                        // A color in the toy list is also added here.
                        matchColors.Add(currentColor);
                    }
                }
            }

            // The toy list wins whenever it has any entries.
            if (matchColorsWithToy.Count > 0)
            {
                int color = UnityEngine.Random.Range(0, matchColorsWithToy.Count);
                // Range(0, 3) gives 0, 1 or 2, so two times in three the pick is narrowed to
                // objective colors when any match.
                bool haveRandomness = UnityEngine.Random.Range(0, 3) != 1;
                if (haveRandomness == true)
                {

                    // An index is added once for each match against an objective color, so
                    // duplicates weight the draw.
                    List<int> indexs = new List<int>();
                    for (int i = 0; i < matchColorsWithToy.Count; i++)
                    {
                        for (int j = 0; j < objectiveColors.Count; j++)
                        {
                            if (matchColorsWithToy[i] == objectiveColors[j])
                            {
                                indexs.Add(i);
                            }
                        }
                    }
                    if (indexs.Count > 0)
                    {
                        color = indexs[UnityEngine.Random.Range(0, indexs.Count)];
                    }
                }

                // All new cubes take the chosen color.
                for (int j = 0; j < newNormalCubesList.Count; j++)
                {
                    newNormalCubesList[j].SubType = matchColorsWithToy[color];
                }
            }
            else if (matchColors.Count > 0)
            {
                // The same selection over colors without a toy; here the narrowed pick uses
                // RandomManager.
                int color = UnityEngine.Random.Range(0, matchColors.Count);
                bool haveRandomness = UnityEngine.Random.Range(0, 3) != 1;
                if (haveRandomness == true)
                {
                    List<int> indexs = new List<int>();
                    for (int i = 0; i < matchColors.Count; i++)
                    {
                        for (int j = 0; j < objectiveColors.Count; j++)
                        {
                            if (matchColors[i] == objectiveColors[j])
                            {
                                indexs.Add(i);
                            }
                        }
                    }
                    if (indexs.Count > 0)
                    {
                        color = indexs[RandomManager.GetRandom(0, indexs.Count)];
                    }
                }

                for (int j = 0; j < newNormalCubesList.Count; j++)
                {
                    newNormalCubesList[j].SubType = matchColors[color];
                }
            }
            else
            {
                // The loop left every cube on the last color tried, so the original colors are put
                // back.
                foreach (PlayObjectBaseLogic key in nativeTypes.Keys)
                {
                    key.SubType = nativeTypes[key];
                }
            }
            
        }

  

        /// <summary>
        /// Shows the tutorial guides after a move; bots and disabled tutorials skip it.
        /// </summary>
        private void OnMoveFinishTutorial()
        {

            if (BotActive || !Common.CanShowTutorial())
            {
                return;
            }

            // The level 1 guide shows only before the first move and sits on tile (4, 0).
            level1tutorial.SetActive(LevelNumber == 1 && MovesUsed == 0);
            if(LevelNumber == 1 && MovesUsed == 0)
            {
                level1tutorial.transform.position = Board.GetTile(4, 0, false).GetPosition();
            }
            // On levels 1 to 4 the finger points at the board center before the first move.
            if (LevelNumber == 1 || LevelNumber == 2 || LevelNumber == 3 || LevelNumber == 4)
            {
                if (MovesUsed == 0)
                {
                    tutorialFinger.SetActive(true);
                    tutorialFinger.transform.position = Board.instance.BoardParent.transform.position;
                }
            }
            // After the first move on level 2, the finger points at a missile; with several, the
            // last found wins, and with none it stays at Vector3.zero.
            if (LevelNumber == 2 && MovesUsed == 1)
            {
                tutorialFinger.SetActive(true);
                Vector3 positionTut = Vector3.zero;
                List<Tile> allBoosts = Board.instance.GetTilesAllBoosts();
                foreach (Tile t in allBoosts)
                {
                    if (t.GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL || t.GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL)
                    {
                        positionTut = t.GetPosition();
                    }
                }
                // The same idea for bombs on level 3 and color destroys on level 4 follows below.
                tutorialFinger.transform.position = positionTut;
            }
            if (LevelNumber == 3 && MovesUsed == 1)
            {
                tutorialFinger.SetActive(true);
                Vector3 positionTut = Vector3.zero;
                List<Tile> allBoosts = Board.instance.GetTilesAllBoosts();
                foreach (Tile t in allBoosts)
                {
                    if (t.GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.BOMB)
                    {
                        positionTut = t.GetPosition();
                    }
                }
                tutorialFinger.transform.position = positionTut;
            }
            if (LevelNumber == 4 && MovesUsed == 1)
            {
                tutorialFinger.SetActive(true);
                Vector3 positionTut = Vector3.zero;
                List<Tile> allBoosts = Board.instance.GetTilesAllBoosts();
                foreach (Tile t in allBoosts)
                {
                    if (t.GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY)
                    {
                        positionTut = t.GetPosition();
                    }
                }
                tutorialFinger.transform.position = positionTut;
            }
        }

        /// <summary>
        /// Hides the finger when a move starts, for player games.
        /// </summary>
        private void OnMoveStartTutorial()
        {
            if (BotActive == false)
            {
                tutorialFinger.SetActive(false);
            }
        }

        /// <summary>
        /// Stops every near-boost glow and empties the map at once, so NearBoostEffects can
        /// reassign glows at the end of this move. A second later it deactivates only the glows
        /// that were not reclaimed.
        /// </summary>
        IEnumerator DisableNearBoostEffects()
        {
            List<PlayObjectBaseLogic> removeList = new List<PlayObjectBaseLogic>();
            List<GameObject> removeListObjects = new List<GameObject>();
            // Stopping the particles lets the current emission fade during the one-second wait.
            foreach (PlayObjectBaseLogic po in nearBoostsEffect.Keys)
            {
                nearBoostsEffect[po].GetComponent<ParticleSystem>().Stop(true);
                removeList.Add(po);
            }
            // Keys are removed in a second loop, because the map cannot change while it is being
            // enumerated.
            for(int i = 0; i < removeList.Count; i++)
            {
                removeListObjects.Add(nearBoostsEffect[removeList[i]]);
                nearBoostsEffect.Remove(removeList[i]);
                
            }
            // Waits one second of scaled time, so a raised timeScale shortens it.
            yield return new WaitForSeconds(1);
            for (int i = 0; i < removeListObjects.Count; i++)
            {
                // A glow already reused for another boost is left active.
                if (nearBoostsEffect.ContainsValue(removeListObjects[i]) == false)
                {
                    removeListObjects[i].SetActive(false);
                }
            }
           
        }

        /// <summary>
        /// Gives every non-jailed boost that has a non-jailed boost neighbor a pooled glow, and
        /// keeps existing glows on their boost's current tile.
        /// </summary>
        private void NearBoostEffects()
        {
            for (int x = 0; x < Board.instance.BoardTiles.Count; x++)
            {
                for (int y = 0; y < Board.instance.BoardTiles[x].Count; y++)
                {
                    Tile tile = Board.instance.BoardTiles[x][y];
                    if(tile.IsJail())
                    {
                        continue;
                    }


                    PlayObjectBaseLogic po = tile.GetMainObject();
                    // Only pairs of boosts get glows; a lone boost gets none.
                    if (po != null && po.GetIsBoost() == true)
                    {
                        for (int k = 0; k < tile.Neighbors.Count; k++)
                        {
                            if (tile.Neighbors[k].IsJail())
                            {
                                continue;
                            }
                            PlayObjectBaseLogic powaiting = tile.Neighbors[k].GetMainObject();
                            if (powaiting != null && powaiting.GetIsBoost() == true)
                            {

                                // Both members of the pair get their own glow, created once and
                                // repositioned on each call.
                                if (!nearBoostsEffect.ContainsKey(po))
                                {
                                    nearBoostsEffect.Add(po, ReferanceHandler.Get(ReferanceHandler.instance.BoostsNearEffect));
                                    nearBoostsEffect[po].SetActive(true);
                                }
                                nearBoostsEffect[po].transform.position = po.CurrentTile.transform.position;

                                if (!nearBoostsEffect.ContainsKey(powaiting))
                                {
                                    nearBoostsEffect.Add(powaiting, ReferanceHandler.Get(ReferanceHandler.instance.BoostsNearEffect));
                                    nearBoostsEffect[powaiting].SetActive(true);
                                }
                                nearBoostsEffect[powaiting].transform.position = powaiting.CurrentTile.transform.position;


                            }
                        }
                    }

                }
            }
             
        }

        /// <summary>
        /// Plays the end of a won level. Each call fires one remaining boost, or turns leftover
        /// moves into missiles, or, when neither is left, finishes with OnGameWin. The passes
        /// started here end in OnMoveFinish, whose win branch calls this method again.
        /// </summary>
        private void GameEndBoosts()
        {
            List<Tile> allBoosts = Board.instance.GetTilesAllBoosts();
            // A random remaining boost fires as a non-move pass.
            if (allBoosts.Count > 0)
            {
                List<Tile> tile = new List<Tile>();
                tile.Add(allBoosts[RandomManager.GetRandom(0, allBoosts.Count)]);

                StartLogic(tile, true);
            }
            else if (MovesUsed < MaxMoves)
            {
                // A short pause of ten times MoveDownSpeed, e.g. 0.8 with the default, before
                // conversion starts.
                CounterByReferance boostACounter = new CounterByReferance();
                boostACounter.counter++;

                TasksManager.CreateTask(false).AddAction(() =>
                {
                    TasksManager.CreateTimedTask(false, MoveDownSpeed * 10).AddAction(() => {
                        boostACounter.counter--;
                    });
                });

                // Fixed before any conversion; MovesUsed then grows by one per missile.
                int currentMoves = MaxMoves - MovesUsed;

                List<Tile> allColors = Board.instance.GetTilesAllColors(true);
                List<Tile> allChanged = new List<Tile>();
                Tile MissleTile = null;

                CounterByReferance boostBCounter = new CounterByReferance();
                boostBCounter.counter++;

                TasksManager.CreateTask(false, boostACounter).AddAction(() =>
                {

                    // One missile per leftover move, limited by the colored tiles left, e.g. 4
                    // moves and 2 colored tiles create 2 missiles.
                    for (int i = 0; i < currentMoves; i++)
                    {
                        if(allColors.Count == 0)
                        {
                            break;
                        }
                        int rnd = RandomManager.GetRandom(0, allColors.Count);
                        Tile randomTile = allColors[rnd];
                        allColors.RemoveAt(rnd);
                        PlayObjectBaseLogic mainPlayObject = randomTile.GetMainObject();
                        CounterByReferance iCounter = new CounterByReferance();
                        iCounter.counter++;
                        // Staggers the missiles by 0.15 each, so four arrive after 0.15, 0.3, 0.45
                        // and 0.6.
                        TasksManager.CreateTimedTask(false, (i + 1) * 0.15f).AddAction(() =>
                        {
                            iCounter.counter--;
                        });
                        CounterByReferance effectCounter = new CounterByReferance();

                        // Player games fly a projectile from the moves text to the tile; its
                        // arrival releases effectCounter, and the move count drops as it launches.
                        if (!BotActive)
                        {
                            if(mainPlayObject != null)
                            {
                                effectCounter.counter++;
                                TasksManager.CreateTask(false, iCounter).AddAction(() =>
                                {
                                    Audio.instance.playSound("BlockBlast2-EndGameProjectile", 0.05f);
                                    GameObject projectileFX = ReferanceHandler.Get(ReferanceHandler.instance.EndGameBoostCreationEffect);
                                    projectileFX.transform.position = MovesText.transform.position;
                                    projectileFX.SetActive(true);

                                    GameObject trailFX = ReferanceHandler.Get(ReferanceHandler.instance.EndGameBoostTrailEffect);
                                    trailFX.transform.position = MovesText.transform.position;
                                    CurveLerp cl = trailFX.GetComponent<CurveLerp>();
                                    cl.bendMultiplyP = 0.5f;
                                    cl.bendMultiplyN = -1;
                                    cl.duration = 0.9f;
                                    cl.Show(randomTile.GetPosition(), false, () =>
                                    {
                                        effectCounter.counter--;
                                    });
                                    trailFX.SetActive(true);
                                    TrailRenderer renderTrail = trailFX.GetComponent<TrailRenderer>();
                                    renderTrail.Clear();

                                    // Counted at launch for player games and at creation for bots.
                                    MovesUsed++;
                                    UpdateMovesUI();
                                });
                            }

                            
                        }

                        // Raised per tile before its task, so the final StartLogic waits for every
                        // creation.
                        boostBCounter.counter++;
                        TasksManager.CreateTask(false, effectCounter).AddAction(() =>
                        {
                            if (mainPlayObject != null)
                            {
                                mainPlayObject.DestroySelfDisableEffect(true, false);
               
                                // Each missile gets a random direction.
                                PlayObjectBaseLogic.PlayObjectType creationType = (RandomManager.GetRandom(0, 2) == 1) ? PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL;

                                mainPlayObject = Board.instance.CommonCreateNewPlayObject(randomTile, creationType, PlayObjectBaseLogic.PlayObjectColor.NON, false, true, 0, false);
                                mainPlayObject.OnShowCreationEffect(boostBCounter);
                                if(BotActive)
                                {
                                    MovesUsed++;
                                    UpdateMovesUI();
                                }
                                allChanged.Add(randomTile);
                                MissleTile = randomTile;
                            }
                            boostBCounter.counter--;
                        });

                    }
                    // Releases the initial hold once every tile's tasks are queued.
                    boostBCounter.counter--;
                });

                // Fires from the last missile tile created, if any; the other missiles fire
                // through later calls, since the board still has boosts.
                TasksManager.CreateTask(false, boostBCounter).AddAction(() =>
                {
                    if (MissleTile != null)
                    {
                        allChanged = new List<Tile> { MissleTile };
                    }
                    StartLogic(allChanged, true);
                });
            }
            else{

                // Nothing is left to play: the skip button is hidden, normal speed is restored,
                // and the win is recorded.
                TapToSkipEndGameBoostButton.SetActive(false);
                Time.timeScale = 1;
                OnGameWin();
            }

        }

        /// <summary>
        /// Keeps FreeTiles as a list without duplicates that tracks each tile's free state.
        /// </summary>
        public void OnTileFree(Tile tile, bool free)
        {
            if (free)
            {
                if (!FreeTiles.Contains(tile))
                {
                    FreeTiles.Add(tile);
                }

            }
            else
            {
                if (FreeTiles.Contains(tile))
                {
                    FreeTiles.Remove(tile);
                }
            }
        }

        /// <summary>
        /// Appends to lista every entry of listb not already present, changing lista in place and
        /// returning it, e.g. [A, B] with [B, C, C] gives [A, B, C].
        /// </summary>
        public static List<Tile> CombineTiles(List<Tile> lista, List<Tile> listb)
        {
            List<Tile> tilesToAdd = new List<Tile>();

            for (int i = 0; i < listb.Count; i++)
            {
                if (!lista.Contains(listb[i]) && !tilesToAdd.Contains(listb[i]))
                {
                    tilesToAdd.Add(listb[i]);
                }
            }

            for (int i = 0; i < tilesToAdd.Count; i++)
            {
                lista.Add(tilesToAdd[i]);
            }
            return lista;
        }

        /// <summary>
        /// Loads the level builder scene by name.
        /// </summary>
        public void BackToEditor()
        {
            SceneManager.LoadScene("BloackBlastLevelBuilder");
        }

        /// <summary>
        /// Lifts a clone of the prefab from half a tile above the tile to two tiles above over
        /// 0.15, settles it at one and a half tiles over 0.05, holds it 0.3, then destroys it; the
        /// counter is held throughout.
        /// </summary>
        public IEnumerator RaiseEffect(GameObject prefab, Vector3 tilePosition, CounterByReferance counter)
        {
            counter.counter++;
            GameObject clone = Instantiate(prefab);
            clone.transform.localScale = prefab.transform.lossyScale;
            clone.SetActive(true);
            // Heights are in world tile sizes, measured from the tile position.
            Vector3 startPosition = tilePosition + new Vector3(0, Board.instance.GetWorldTileSize() * 0.5f, 0);
            Vector3 midPosition = startPosition + new Vector3(0, Board.instance.GetWorldTileSize() * 1.5f, 0);
            Vector3 endPosition = startPosition + new Vector3(0, Board.instance.GetWorldTileSize() * 1f, 0);
            float durationA = 0.15f;
            float durationB = 0.05f;
            float startTime = Time.time;
            float normalize = 0;
            // The rise phase clamps normalize to 1, so the clone lands exactly on the middle
            // position.
            while (normalize < 1)
            {
                normalize = (Time.time - startTime) / durationA;
                normalize = (normalize > 1) ? 1 : normalize;
                clone.transform.position = Vector3.Lerp(startPosition, midPosition, normalize);
                yield return null;
            }
            startTime = Time.time;
            normalize = 0;

            while (normalize < 1)
            {
                normalize = (Time.time - startTime) / durationB;
                normalize = (normalize > 1) ? 1 : normalize;
                clone.transform.position = Vector3.Lerp(midPosition, endPosition, normalize);
                yield return null;
            }
            yield return new WaitForSeconds(0.3f);

            Destroy(clone);
            counter.counter--;

        }

        /// <summary>
        /// Hands out ids cycling from 3 to 111: the first call gives 3, and after 111 the next id
        /// is 3 again.
        /// </summary>
        public int GetNewLayerId()
        {
            layerId++;
            if (layerId < 3)
            {
                layerId = 3;
            }
            // Reaching 112 wraps back to 3.
            if (layerId > 111)
            {
                layerId = 3;
            }
            return layerId;
        }

        /// <summary>
        /// Hides the skip button and runs the end-game at five times speed; GameEndBoosts sets it
        /// back to 1 when the level is done.
        /// </summary>
        public void TapToSkipEndGameBoostOnClick()
        {
            TapToSkipEndGameBoostButton.SetActive(false);
            Time.timeScale = 5;
        }

        void Update()
        {

        }

        /// <summary>
        /// Passes the pause click to PauseGamePanel.instance.OnClickMenu.
        /// </summary>
        public void OnClickPause()
        {
            PauseGamePanel.instance.OnClickMenu();
        }

    }

}
