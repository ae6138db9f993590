/*
 * Runs one mahjong solitaire session in a Unity scene. At startup it loads the player and sets the
 * background, then opens the new-game menu, builds a fresh board or restores a saved one. Boards
 * come from serialized layouts, and a recursive backtracking search assigns tile images over the
 * tiles that IsCreatable reports at each step. Player input flows through Select into selection,
 * matching, undo, hints and easy-mode greying, while a timer drives total time, the per-move
 * countdown, the hint cooldown and the time-out losses. Shared state lives in the PlayerController
 * singleton's Layout and StartLayout and in the player info model, and Clear tears all of it down
 * before a board is rebuilt in place. A separate chain of event handlers creates a server session
 * and logs in after social initialization, and each handler unsubscribes itself on every outcome.
 */
using ES2Internal;
using GameAnalyticsSDK;
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Scene-level controller for the board; Start assigns the singleton instance and every public
/// entry point reads the PlayerController singleton's Layout.
/// </summary>
public class Mahjong : MonoBehaviourExSingleton<Mahjong> {
    /// <summary>
    /// Static flag; Start sets it when the player has the unlocked version, after which ShowBanner
    /// and HideBanner return without touching ads.
    /// </summary>
    public static bool WithoutAds;
    /// <summary>
    /// When true, Start builds a test game from the editor's temporary layout and clears
    /// FullVersion, and an emptied board returns to the editor instead of showing results.
    /// </summary>
    public static bool inEditor;
    /// <summary>
    /// Gates the server work: the social initialization subscription in Start and every
    /// CommitGameResult call on a win or loss.
    /// </summary>
    public static bool FullVersion = true;

    public GameObject MahjongTilePrefab;
    public tk2dSprite Background;
    /// <summary>
    /// Indexed by each Tile.Layer in CreateBoard, so it needs an entry for every layer index a
    /// layout uses.
    /// </summary>
    public Transform[] LayerTransforms;

    /// <summary>
    /// Holds the uniqueId of the pending delayed switch to the eco frame rate; -1 means nothing is
    /// scheduled.
    /// </summary>
    private int ecoSetter = -1;

    /// <summary>
    /// Hint cooldown that ShowHint sets; TimerOnTick lowers it by one per tick and stops at 0.
    /// </summary>
    const int StartHintTime = 20;
    /// <summary>
    /// Number of distinct tile faces. GenerateSolvableBoardImages cycles through a random
    /// permutation of them, so with 144 tiles (72 pairs) pairs 42 to 71 reuse the first 30 faces of
    /// the permutation.
    /// </summary>
    const int UniqueTileImageCount = 42;
    /// <summary>
    /// Checked before every ShowBanner call and by OnSettingsOpen; nothing in this class assigns
    /// it.
    /// </summary>
    [NonSerialized] public bool IsBannerActive = false;

    /// <summary>
    /// All four events are set to null by Clear and OnDestroy, so listeners have to subscribe again
    /// for each new board.
    /// </summary>
    public event Action OnAction;
    public event Action OnTimeChange;
    public event Action OnMatchAnimEnd;
    /// <summary>
    /// Receives the remaining hint cooldown, both from the tick countdown and when ShowHint or
    /// CreateTimer resets it.
    /// </summary>
    public event Action<int> OnHintTimeChange;

    private PlayerInfoModel playerInfo;
    /// <summary>
    /// Replaced whenever a game is created, restarted or loaded; Clear closes its view.
    /// </summary>
    private ViewControllerReference<GameInterfaceView> gameInterface;

    /// <summary>
    /// Number of hints used in the current game; it is sent to analytics on a win or loss and reset
    /// to 0 by Clear.
    /// </summary>
    public int HintsCount
    {
        get { return playerInfo.HintsCount; }
        set { playerInfo.HintsCount = value; }
    }

    public string LayoutName
    {
        get { return Singleton<PlayerController>.Instance.Layout.Name; }
    }

    public NewGameSettings.TimeControl TimeControl
    {
        get { return playerInfo.TimeControl; }
    }

    public long CurMoveTime
    {
        get { return playerInfo.CurMoveTime; }
    }

    public long TotalTime
    {
        get { return playerInfo.TotalTime; }
    }

    public bool EasyMode
    {
        get { return playerInfo.EasyMode; }
        // Switching on greys every tile that is not clickable; switching off ungreys all tiles
        // still in the layout.
        set
        {
            playerInfo.EasyMode = value;
            if (playerInfo.EasyMode)
            {
                ProcessEasyMode();
            }
            else
            {
                for (int i = 0; i < Singleton<PlayerController>.Instance.Layout.Tiles.Count; ++i)
                {
                    Singleton<PlayerController>.Instance.Layout.Tiles[i].Vision.UnSetGrey();
                }
            }
        }
    }

    public bool InMatchAnimation
    {
        get { return TileVision.IsMatchAnim; }
    }

    /// <summary>
    /// Joins the start layout's layer ID with its random seed as decimal text, so ID "7" and seed
    /// 1234 give "71234"; it serves as the trace prefix in critical error events.
    /// </summary>
    public string CurrentCode
    {
        get
        {
            LayerListModel lm = CurrentGameState.Instance.GetModel<LayerListModel>("Layers.LayerListModel");
            string layerID = lm.GetIDFromName(Singleton<PlayerController>.Instance.StartLayout.Name);
            string layoutSeed = Singleton<PlayerController>.Instance.StartLayout.RandomSeed.ToString();
            return layerID + layoutSeed;
        }
    }

    /// <summary>
    /// True while the undo stacks hold at least one matched pair.
    /// </summary>
    public bool CanUndo
    {
        get { return lastMatchedTile1.Count > 0; }
    }

    /// <summary>
    /// Null between Clear and the next CreateTimer, which is why every use checks for null first.
    /// </summary>
    private Timer timer;
    /// <summary>
    /// First tile of a pending pair, or null when nothing is selected.
    /// </summary>
    private Tile selectedTile;
    /// <summary>
    /// Parallel undo stacks: index k in both lists holds the two tiles of the k-th match, so they
    /// keep equal length. Undo pops both, and Clear destroys their visions.
    /// </summary>
    private List<Tile> lastMatchedTile1 = new List<Tile>();
    private List<Tile> lastMatchedTile2 = new List<Tile>();

    //after match anim
    public TileVision previewTile1;
    /// <summary>
    /// Both preview visions are used only by ShowPreviwMatchAnim and hidden again by
    /// OnTestMatchEnd.
    /// </summary>
    public TileVision previewTile2;

    private int tileEffectsCount;
    public const int TileEffectsCount = 2;

    /// <summary>
    /// Chooses one of three startup paths: an editor test game, the new-game menu, or a default or
    /// saved game depending on whether a Layout was kept.
    /// </summary>
    private void Start()
    {
        instance = this;

        // The current player is loaded before PlayerInfo is cached below, so the cached model is
        // the loaded one.
        InstancesManager.PlayersManager.Players.CurrentPlayer.Load();
        
        playerInfo = Singleton<PlayerController>.Instance.PlayerInfo;
        var bgModel = (CurrentGameState.Instance.GetModel("Layers.BackgroundModel") as BackgroundModel);
        // CurrentBackground indexes both AtlasNames and SpriteNames, so the two lists must stay
        // aligned.
        Background.SetSprite(tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(bgModel.AtlasNames[playerInfo.CurrentBackground]),
                               bgModel.SpriteNames[playerInfo.CurrentBackground]);

        if (playerInfo.UnlockedVersion)
        {
            WithoutAds = true;
        }
        if (inEditor)
        {
            FullVersion = false;
            CreateNewTestGame(NewGameSettings.Default);
        }
        else
        {
            if (playerInfo.InNewgameMenu)
            {
                Singleton<PlayerController>.Instance.PlayerInfo.RevengeMode = false;
                var newgameWindow = InstancesManager.WindowsManager.CreateWindow<NewGameView>(new NewGameStarter());
                newgameWindow.View.Show();
            }
            else
            {
                // A null Layout means no game is in progress; otherwise the kept Layout is rebuilt
                // by LoadSavedGame.
                if (Singleton<PlayerController>.Instance.Layout == null)
                {
                    CreateNewGame(NewGameSettings.Default);
                }
                else
                {
                    LoadSavedGame();
                }
            }
        }

        // The background is made full screen only once zoom initialization reports completion.
        CameraZoomer.Instance.OnZoomInitializationComplete += OnZoomInitializationComplete;
        // Only the full version waits for social initialization to open a server session.
        if (FullVersion)
        {
            SocialManager.OnInitialized += SocialManager_OnInitialized;
            var soc = InstancesManager.SocialManager;
        }
    }

    /// <summary>
    /// One-shot handler that unsubscribes itself first. With a stored email or an active social
    /// login it shows the activity view, pauses the timer and chains a login after the session is
    /// created; otherwise session success only restores the UI.
    /// </summary>
    void SocialManager_OnInitialized(bool obj)
    {
        SocialManager.OnInitialized -= SocialManager_OnInitialized;

        if (playerInfo.Email != string.Empty || InstancesManager.SocialManager.Logged)
        {
            InputHelper.ShowActivityView();
            if (timer != null)
            {
                timer.Pause();
            }
            GameRoom.Instance.OnCreateNewGamerSessionSuccess += LoginAfterCreateNewSession;
        }
        else
        {
            GameRoom.Instance.OnCreateNewGamerSessionSuccess += OnCreateNewGamerSessionSuccess;
        }
        // Both branches share the failure handler, which removes whichever success handler was
        // attached.
        GameRoom.Instance.OnCreateNewGamerSessionFail += OnCreateNewGamerSessionFail;
        GameRoom.Instance.CreateNewGamerSession();
        // Registers the session's quit call with the instances manager when the game quits.
        InstancesManager.OnQuit += GameRoom.Instance.QuitGameSession;
    }

    /// <summary>
    /// No-op when ads are disabled; otherwise the overlap controller shows the banner.
    /// </summary>
    private void ShowBanner()
    {
        if (WithoutAds)
        {
            return;
        }
        AdsOverlapTilesController.Instance.ShowBanner();
    }

    private void HideBanner()
    {
        if (WithoutAds)
        {
            return;
        }
        AdsOverlapTilesController.Instance.HideBanner();
    }

    /// <summary>
    /// One-shot; from here on, every zoom event is routed through OnZoom.
    /// </summary>
    void OnZoomInitializationComplete(bool obj)
    {
        CameraZoomer.Instance.OnZoomInitializationComplete -= OnZoomInitializationComplete;
        Background.MakeFullScreen();

        CameraZoomer.Instance.OnZoom += OnZoom;
    }

    /// <summary>
    /// Debounces frame rate: each zoom raises the performance rate and schedules the eco rate after
    /// a delay of 2. Continuous zooming keeps postponing that switch until zooming stops.
    /// </summary>
    void OnZoom(float current, float min, float max)
    {
        // Cancels the eco switch scheduled by the previous zoom so only the newest delay remains.
        if (ecoSetter != -1)
        {
            LeanTween.cancel(ecoSetter);
        }
        ecoSetter = -1;
        MahjongSettings.SetPerformanceFrameRate();
        ecoSetter = LeanTween.delayedCall(gameObject, MahjongSettings.SetEcoFrameRate, 2, true).uniqueId;
    }

    /// <summary>
    /// Session creation failed: detaches all session handlers, hides the activity view, resumes the
    /// timer and shows the matching error popup.
    /// </summary>
    void OnCreateNewGamerSessionFail(GameRoom.FailReason obj)
    {
        // Either success handler may be attached depending on the branch taken in
        // SocialManager_OnInitialized; removing an absent delegate from an event does nothing.
        GameRoom.Instance.OnCreateNewGamerSessionSuccess -= OnCreateNewGamerSessionSuccess;
        GameRoom.Instance.OnCreateNewGamerSessionSuccess -= LoginAfterCreateNewSession;
        GameRoom.Instance.OnCreateNewGamerSessionFail -= OnCreateNewGamerSessionFail;

        InputHelper.HideActivityView();
        if (timer != null)
        {
            timer.UnPause();
        }
        ShowError(obj);
    }

    /// <summary>
    /// Session created without a following login; only the UI and timer are restored.
    /// </summary>
    void OnCreateNewGamerSessionSuccess()
    {
        GameRoom.Instance.OnCreateNewGamerSessionSuccess -= OnCreateNewGamerSessionSuccess;
        GameRoom.Instance.OnCreateNewGamerSessionFail -= OnCreateNewGamerSessionFail;
        if (timer != null)
        {
            timer.UnPause();
        }
        InputHelper.HideActivityView();
    }

    /// <summary>
    /// Final step of either login path; detaches both login handlers and restores the UI and timer.
    /// </summary>
    void OnLoginSuccess()
    {
        GameRoom.Instance.OnLoginFail -= OnLoginFail;
        GameRoom.Instance.OnLoginSuccess -= OnLoginSuccess;
        InputHelper.HideActivityView();
        if (timer != null)
        {
            timer.UnPause();
        }
    }

    /// <summary>
    /// Same cleanup as a login success, followed by an error popup for the reason.
    /// </summary>
    void OnLoginFail(GameRoom.FailReason reason)
    {
        GameRoom.Instance.OnLoginFail -= OnLoginFail;
        GameRoom.Instance.OnLoginSuccess -= OnLoginSuccess;
        InputHelper.HideActivityView();
        if (timer != null)
        {
            timer.UnPause();
        }
        ShowError(reason);
    }

    /// <summary>
    /// Runs once the session exists; a socially logged player goes through the social login first,
    /// and everyone else logs in with the stored email and password.
    /// </summary>
    void LoginAfterCreateNewSession()
    {
        GameRoom.Instance.OnCreateNewGamerSessionSuccess -= LoginAfterCreateNewSession;
        GameRoom.Instance.OnCreateNewGamerSessionFail -= OnCreateNewGamerSessionFail;
        if (InstancesManager.SocialManager.Logged)
        {
            SocialManager.OnLoginSuccessful += SocialManager_OnLoginSuccessful;
            SocialManager.OnLoginFailed += SocialManager_OnLoginFailed;
            InstancesManager.SocialManager.Login();
        }
        else
        {
            GameRoom.Instance.OnLoginFail += OnLoginFail;
            GameRoom.Instance.OnLoginSuccess += OnLoginSuccess;
            GameRoom.Instance.Login(playerInfo.Email, playerInfo.Password);
        }
    }

    /// <summary>
    /// Any social login failure is reported as a generic Error through the shared login failure
    /// path.
    /// </summary>
    void SocialManager_OnLoginFailed(string obj)
    {
        SocialManager.OnLoginSuccessful -= SocialManager_OnLoginSuccessful;
        SocialManager.OnLoginFailed -= SocialManager_OnLoginFailed;
        OnLoginFail(GameRoom.FailReason.Error);
    }

    /// <summary>
    /// Second stage of the social path: the app token is passed to GameRoom, and the activity view
    /// is shown again while that request runs.
    /// </summary>
    void SocialManager_OnLoginSuccessful()
    {
        SocialManager.OnLoginSuccessful -= SocialManager_OnLoginSuccessful;
        SocialManager.OnLoginFailed -= SocialManager_OnLoginFailed;
        GameRoom.Instance.OnLoginSuccess += OnLoginSuccess;
        GameRoom.Instance.OnLoginFail += OnLoginFail;
        GameRoom.Instance.LoginFacebook(InstancesManager.SocialManager.AppToken);
        InputHelper.ShowActivityView();
    }

    /// <summary>
    /// Records the chosen settings in player info, loads the start layout by its list index with a
    /// random seed, then builds the board through the shared private CreateNewGame.
    /// </summary>
    public void CreateNewGame(NewGameSettings newGameSettings)
    {
        playerInfo.LastLayout = newGameSettings.Layout;
        playerInfo.TimeControl = newGameSettings.Time;
        // The per-move countdown starts full for the new game.
        playerInfo.TimePerMove = playerInfo.CurMoveTime = newGameSettings.TimePerMove;
        playerInfo.TimePerGame = newGameSettings.TimePerGame;

        Singleton<PlayerController>.Instance.StartLayout = CreateLayout(newGameSettings.Layout);
        CreateNewGame();
    }

    /// <summary>
    /// Same as the settings-based CreateNewGame, but the layout comes from the editor's temporary
    /// layout resource.
    /// </summary>
    public void CreateNewTestGame(NewGameSettings newGameSettings)
    {
        playerInfo.LastLayout = newGameSettings.Layout;
        playerInfo.TimeControl = newGameSettings.Time;
        playerInfo.TimePerMove = playerInfo.CurMoveTime = newGameSettings.TimePerMove;
        playerInfo.TimePerGame = newGameSettings.TimePerGame;

        TextAsset asset = Resources.Load<TextAsset>(LoadableResources.LayoutsPath + LevelEditor.TempLayoutName);
        var layout = Serialization.DeSerializeFromData<Layout>(asset.text);
        layout.RandomSeed = Randomizer.GetRandValue(0, 999999);
        Singleton<PlayerController>.Instance.StartLayout = layout;

        CreateNewGame();
    }

    /// <summary>
    /// The code becomes the layout's RandomSeed, which GenerateSolvableBoardImages passes to
    /// Randomizer.InitState; CurrentCode later rebuilds the same layer ID and seed pair.
    /// </summary>
    public void CreateNewGame(string layerID, int code)
    {
        // Clear is skipped while the new-game menu is up and runs in every other case before the
        // board is replaced.
        if (!playerInfo.InNewgameMenu)
        {
            Clear();
        }
        LayerListModel lm = CurrentGameState.Instance.GetModel<LayerListModel>("Layers.LayerListModel");
        playerInfo.LastLayout = lm.GetCurnumFromID(layerID);

        Singleton<PlayerController>.Instance.StartLayout = CreateLayout(layerID, code);
        CreateNewGame();
    }

    public void CreateNewGame(string layerID, LeaderBoardInfo info)
    {
        CreateNewGame(layerID, Randomizer.GetRandValue(0, 999999));
        // Must follow CreateNewGame, because the revenge view is set on the game interface that
        // call creates.
        SetRevengeInterface(info);
    }

    /// <summary>
    /// Marks the game as a revenge against the given leaderboard entry; TimerOnTick ends the game
    /// once TotalTime reaches that entry's Score.
    /// </summary>
    private void SetRevengeInterface(LeaderBoardInfo info)
    {
        playerInfo.RevengeMode = true;
        playerInfo.OpponentInfo = info;
        gameInterface.View.SetRevenge(info);
    }

    /// <summary>
    /// Создаёт новую игру с уже выбранными настройками layout'а, особенными для нее
    /// </summary>
    private void CreateNewGame()
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Game:" + Singleton<PlayerController>.Instance.StartLayout.Name + ":New");

        CameraZoomer.Instance.ZoomOut(0); // Zoom for not full loaded board
        // Layout is a new object built from StartLayout, so StartLayout stays as the untouched
        // reference for Restart and for the half-board banner threshold.
        Singleton<PlayerController>.Instance.Layout = new Layout(Singleton<PlayerController>.Instance.StartLayout);
        CreateBoard(true);

        gameInterface = InstancesManager.WindowsManager.CreateWindow<GameInterfaceView>(new GameInterfaceStarter());
        gameInterface.View.OnSettingsOpen += OnSettingsOpen;
        gameInterface.View.OnSettingsClose += OnSettingsClose;
        gameInterface.View.Show();

        CreateTimer();
        Singleton<PlayerController>.Instance.PlayerInfo.InNewgameMenu = false;
    }

    /// <summary>
    /// Rebuilds the current StartLayout after Clear. With fill false the tiles keep the Ids held in
    /// StartLayout, which the filling pass of CreateBoard copied there, so the same images return.
    /// </summary>
    public void Restart(bool fill = false)
    {
        // Tears down the old board, timer and interface before new ones are created.
        Clear();

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Game:" + Singleton<PlayerController>.Instance.StartLayout.Name + ":New");

        CameraZoomer.Instance.ZoomOut(0); // Zoom for not full loaded board
        Singleton<PlayerController>.Instance.Layout = new Layout(Singleton<PlayerController>.Instance.StartLayout);
        CreateBoard(fill);

        gameInterface = InstancesManager.WindowsManager.CreateWindow<GameInterfaceView>(new GameInterfaceStarter());
        gameInterface.View.OnSettingsOpen += OnSettingsOpen;
        gameInterface.View.OnSettingsClose += OnSettingsClose;
        gameInterface.View.Show();

        CreateTimer();
        // Clear does not reset RevengeMode, so a restarted revenge game keeps its opponent view.
        if (playerInfo.RevengeMode)
        {
            gameInterface.View.SetRevenge(playerInfo.OpponentInfo);
        }
    }

    /// <summary>
    /// Rebuilds a kept Layout without generating images, then handles a board with no move left and
    /// restores the banner and revenge state.
    /// </summary>
    private void LoadSavedGame()
    {
        // CalcNeisForTiles runs on both layouts before any tiles are built.
        Singleton<PlayerController>.Instance.StartLayout.CalcNeisForTiles();
        Singleton<PlayerController>.Instance.Layout.CalcNeisForTiles();
        CreateBoard();

        gameInterface = InstancesManager.WindowsManager.CreateWindow<GameInterfaceView>(new GameInterfaceStarter());
        gameInterface.View.OnSettingsOpen += OnSettingsOpen;
        gameInterface.View.OnSettingsClose += OnSettingsClose;
        gameInterface.View.Show();

        CreateTimer();
        Singleton<PlayerController>.Instance.PlayerInfo.InNewgameMenu = false;

        // A kept board may have no clickable pair left, and the player is offered the same
        // recovery window as after a match.
        if (IsUnsolvable())
        {
            // Pre-increment stores and uses the next seed, so a kept seed of 500 becomes 501 for
            // the new images.
            int seed = ++Singleton<PlayerController>.Instance.Layout.RandomSeed;
            var isSuccess = GenerateSolvableBoardImages(seed);

            var noMoreMatchesWindow = InstancesManager.WindowsManager.CreateWindow<NoMoreMatchesView>(new NoMoreMatchesStarter(isSuccess));
            noMoreMatchesWindow.View.Show();
            PauseTimerForUI(noMoreMatchesWindow.View);
        }

        // The banner appears once half the tiles are gone; with 144 starting tiles that is at 72
        // or fewer, and with 143 at 71 or fewer because of integer division.
        if (!IsBannerActive &&
            Singleton<PlayerController>.Instance.Layout.Tiles.Count <= Singleton<PlayerController>.Instance.StartLayout.Tiles.Count / 2)
        {
            ShowBanner();
        }
        if (playerInfo.RevengeMode)
        {
            gameInterface.View.SetRevenge(playerInfo.OpponentInfo);
        }
    }

    /// <summary>
    /// Loads a layout by its index into layerNames and gives it a random seed.
    /// </summary>
    private static Layout CreateLayout(int layoutType)
    {
        LayerListModel lm = CurrentGameState.Instance.GetModel<LayerListModel>("Layers.LayerListModel");
        TextAsset asset = Resources.Load<TextAsset>(LoadableResources.LayoutsPath + lm.layerNames[layoutType]);
        var layout = Serialization.DeSerializeFromData<Layout>(asset.text);
        // Random seed between 0 and 999999, as used for every fresh game.
        layout.RandomSeed = Randomizer.GetRandValue(0, 999999);

        return layout;
    }

    /// <summary>
    /// Loads a layout by layer ID with the given seed, so a shared ID and code can rebuild the same
    /// game.
    /// </summary>
    private static Layout CreateLayout(string layerID, int seed)
    {
        LayerListModel lm = CurrentGameState.Instance.GetModel<LayerListModel>("Layers.LayerListModel");
        TextAsset asset = Resources.Load<TextAsset>(LoadableResources.LayoutsPath + lm.GetNameFromID(layerID));
        var layout = Serialization.DeSerializeFromData<Layout>(asset.text);
        layout.RandomSeed = seed;

        return layout;
    }

    /// <summary>
    /// Создать игровое поле
    /// </summary>
    /// <param name="fill">Если true - нужно генерировать Layout (расставить фишки)</param>
    private void CreateBoard(bool fill = false)
    {
        // Creates one tile object per layout tile under its layer's transform; the object name
        // carries the index, Id and X/Y for inspection.
        for (int i = 0; i < Singleton<PlayerController>.Instance.Layout.Tiles.Count; ++i)
        {
            var gameTile = Instantiate(MahjongTilePrefab, LayerTransforms[Singleton<PlayerController>.Instance.Layout.Tiles[i].Layer]);
            gameTile.gameObject.name = "Tile(" + i + ")(" + Singleton<PlayerController>.Instance.Layout.Tiles[i].Id + ") X:" + Singleton<PlayerController>.Instance.Layout.Tiles[i].X + ", Y: " + Singleton<PlayerController>.Instance.Layout.Tiles[i].Y;
            var tv = gameTile.GetComponent<TileVision>();
            tv.Init(Singleton<PlayerController>.Instance.Layout.Tiles[i]);
        }

        // Any player input then stops running hint animations; because Clear nulls OnAction, a
        // board built after Clear carries a single subscription.
        OnAction += TileVision.CheckAndStopHintAnimations;

        if (fill)
        {
            bool isSuccess;
            do
            {
                // Post-increment: each attempt uses the current seed and the stored seed moves on,
                // so if seed 10 fails and 11 succeeds, Layout.RandomSeed ends at 12.
                int seed = Singleton<PlayerController>.Instance.Layout.RandomSeed++;
                isSuccess = GenerateSolvableBoardImages(seed);
            } while (!isSuccess);

            for (int i = 0; i < Singleton<PlayerController>.Instance.Layout.Tiles.Count; ++i)
            {
                // Copies each generated Id into the tile at the same index of StartLayout, which
                // relies on the Layout copy keeping StartLayout's order and count.
                Singleton<PlayerController>.Instance.StartLayout.Tiles[i].Id = Singleton<PlayerController>.Instance.Layout.Tiles[i].Id;
            }
        }

        for (int i = 0; i < Singleton<PlayerController>.Instance.Layout.Tiles.Count; ++i)
        {
            // Each tile applies its Id through SetID; a false result is logged as a critical
            // analytics error tagged with CurrentCode, and the board is still used.
            if (!Singleton<PlayerController>.Instance.Layout.Tiles[i].SetID(Singleton<PlayerController>.Instance.Layout.Tiles[i].Id))
            {
                GameAnalytics.NewErrorEvent(GAErrorSeverity.Critical, CurrentCode + "trace: CreateBoard");
            }
        }

        // Easy mode greys tiles that are not clickable right after the board is built.
        if (EasyMode)
        {
            ProcessEasyMode();
        }
        MonoBehaviourExSingleton<TrackController>.Instance.InitTrack();
    }

    /// <summary>
    /// Seeds the randomizer, prepares one face per pair, marks every tile unassigned with -1,
    /// shuffles the face list and runs the pair search; it returns the search result.
    /// </summary>
    private bool GenerateSolvableBoardImages(int seed = 42)
    {
        float t = Time.realtimeSinceStartup;

        Randomizer.InitState(seed);
        int iTCount = Singleton<PlayerController>.Instance.Layout.Tiles.Count;

        // A random order of all 42 faces, so consecutive pairs get different faces until the list
        // wraps.
        int[] randOrder = Randomizer.CreateRandomOrder(0, UniqueTileImageCount);
        int[] tileIDs = new int[iTCount / 2];
        for (int i = 0; i < iTCount / 2; i++)
        {
            // i % 42 repeats the permutation when a board has more than 42 pairs.
            tileIDs[i] = randOrder[i % UniqueTileImageCount];
        }
        // Every Id is reset to -1 before the search, so nothing from an earlier board remains.
        for (int i = 0; i < iTCount; i++)
        {
            Singleton<PlayerController>.Instance.Layout.Tiles[i].Id = -1;
        }
        // Shuffles which face goes to which search depth, so repeated faces do not always fill the
        // last pairs.
        Randomizer.RandomizeArray(ref tileIDs);

        if (!GeneratePair(tileIDs))
        {
            Debug.Log("Unsolvable layout");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Backtracking search: depth is the index of the pair being placed in tileIDs. Each level
    /// gives face tileIDs[depth] to two candidate tiles and recurses, and it undoes the assignment
    /// if the deeper levels fail.
    /// </summary>
    private bool GeneratePair(int[] tileIDs, int depth = 0)
    {
        int iTCount = Singleton<PlayerController>.Instance.Layout.Tiles.Count;
        // All pairs are placed once depth reaches half the tile count.
        if (depth == iTCount / 2)
        {
            return true;
        }

        // Candidates are collected again at every depth, after the Id assignments made at earlier
        // depths.
        List<Tile> candidates = new List<Tile>();
        for (int i = 0; i < iTCount; i++)
        {
            if (Singleton<PlayerController>.Instance.Layout.Tiles[i].IsCreatable())
            {
                candidates.Add(Singleton<PlayerController>.Instance.Layout.Tiles[i]);
            }
        }

        // Fewer than two candidates is a dead end and makes the caller try another pair.
        if (candidates.Count < 2)
        {
            return false;
        }

        // A random start and step vary which pair is tried first, so different seeds give
        // different boards.
        var startOffset = Randomizer.GetRandValue(0, candidates.Count);
        var step = Randomizer.GetRandValue(1, candidates.Count - 1);

        // For each i2, step plus xOffset runs through Count consecutive values modulo Count, so
        // every other candidate becomes i3 at some xOffset, and each unordered pair is reached
        // twice, once in each order.
        for (int xOffset = 0; xOffset < candidates.Count; xOffset++)
        {
            for (int i1 = 0; i1 < candidates.Count; i1++)
            {
                int i2 = (startOffset + i1) % candidates.Count;
                int i3 = (i2 + step + xOffset) % candidates.Count;

                // Skips the case where both indices point at the same tile.
                if (i2 == i3)
                {
                    continue;
                }

                int tileID = tileIDs[depth];

                // Both tiles of the pair receive this depth's face before recursing.
                candidates[i3].Id = tileID;
                candidates[i2].Id = tileID;

                if (GeneratePair(tileIDs, depth + 1))
                {
                    return true;
                }

                // Restores the unassigned mark so the failed pair does not affect the next try; on
                // total failure every Id is back to -1.
                candidates[i3].Id = -1;
                candidates[i2].Id = -1;
            }
        }
        return false;
    }

    /// <summary>
    /// Each game gets a new timer with an effectively unlimited duration and a tick interval of
    /// 1000; DontSave keeps it out of saving.
    /// </summary>
    private void CreateTimer()
    {
        // Int64.MaxValue as the duration, so the timer does not end on its own and the game's end
        // conditions stop it.
        timer = new Timer("Timer", Int64.MaxValue);
        timer.TickInterval = 1000;
        timer.OnTick += TimerOnTick;
        timer.DontSave = true;
        timer.Start();

        // Pushes the current hint cooldown to listeners right after the timer starts.
        if (OnHintTimeChange != null)
        {
            OnHintTimeChange(playerInfo.HintTime);
        }
    }

    /// <summary>
    /// Per tick it raises OnTimeChange, counts the hint cooldown down, then checks the three loss
    /// conditions; only if none holds are the game clocks advanced.
    /// </summary>
    private void TimerOnTick(Timer senderTimer)
    {
        if (OnTimeChange != null)
        {
            OnTimeChange();
        }
        
        #region HintTimer
        // The cooldown stops at 0 and is never lowered below it.
        if (playerInfo.HintTime != 0)
        {
            --playerInfo.HintTime;
            if (OnHintTimeChange != null)
            {
                OnHintTimeChange(playerInfo.HintTime);
            }
        }

        #endregion
        // Revenge loss: reaching the opponent's time means the player can no longer beat it. The
        // check uses equality, so it relies on TotalTime rising by exactly one per tick.
        if (playerInfo.RevengeMode && TotalTime == playerInfo.OpponentInfo.Score)
        {
            timer.Stop(true);
            LayerListModel lm = CurrentGameState.Instance.GetModel<LayerListModel>("Layers.LayerListModel");
            if (FullVersion)
            {
                GameRoom.Instance.CommitGameResult(lm.GetIDFromName(LayoutName), TotalTime, false, true);
            }
            ++playerInfo.GamesPlayed;
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Game:" + Singleton<PlayerController>.Instance.StartLayout.Name + ":Lose", TotalTime);
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Game:" + Singleton<PlayerController>.Instance.StartLayout.Name + ":LoseHints", HintsCount);
            InstancesManager.WindowsManager.CreateWindow<GameCanceledView>(new GameCanceledStarter(lm.GetLocIDFromName(LayoutName), lm.GetIDFromName(LayoutName), TotalTime, GetBestTime(), GameCanceledView.GameOverType.TimeOver)).View.Show();
            Clear();
        }
        else if (TimeControl == NewGameSettings.TimeControl.TimePerMove && playerInfo.CurMoveTime == 0)
        {
            // Per-move loss: CurMoveTime reached 0 on an earlier tick, and this tick ends the game
            // before anything is decremented again.
            timer.Stop(true);
            LayerListModel lm = CurrentGameState.Instance.GetModel<LayerListModel>("Layers.LayerListModel");
            if (FullVersion)
            {
                GameRoom.Instance.CommitGameResult(lm.GetIDFromName(LayoutName), TotalTime, false, true);
            }
            ++playerInfo.GamesPlayed;
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Game:" + Singleton<PlayerController>.Instance.StartLayout.Name + ":Lose", TotalTime);
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Game:" + Singleton<PlayerController>.Instance.StartLayout.Name + ":LoseHints", HintsCount);
            InstancesManager.WindowsManager.CreateWindow<GameCanceledView>(new GameCanceledStarter(lm.GetLocIDFromName(LayoutName), lm.GetIDFromName(LayoutName), TotalTime, GetBestTime(), GameCanceledView.GameOverType.TimeOver)).View.Show();
            Clear();
        }
        else if (playerInfo.TimeControl == NewGameSettings.TimeControl.TimePerGame && playerInfo.TotalTime == playerInfo.TimePerGame)
        {
            // Per-game loss: the comparison runs before the increment, so with TimePerGame 300 the
            // 300th tick brings TotalTime to 300 and the 301st ends the game.
            timer.Stop(true);
            LayerListModel lm = CurrentGameState.Instance.GetModel<LayerListModel>("Layers.LayerListModel");
            if (FullVersion)
            {
                GameRoom.Instance.CommitGameResult(lm.GetIDFromName(LayoutName), TotalTime, false, true);
            }
            ++playerInfo.GamesPlayed;
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Game:" + Singleton<PlayerController>.Instance.StartLayout.Name + ":Lose", TotalTime);
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Game:" + Singleton<PlayerController>.Instance.StartLayout.Name + ":LoseHints", HintsCount);
            InstancesManager.WindowsManager.CreateWindow<GameCanceledView>(new GameCanceledStarter(lm.GetLocIDFromName(LayoutName), lm.GetIDFromName(LayoutName), TotalTime, GetBestTime(), GameCanceledView.GameOverType.TimeOver)).View.Show();
            Clear();
        }
        else
        {
            // Normal tick. Clear resets TotalTime but never OverallTime, so OverallTime keeps
            // adding up across games.
            ++playerInfo.TotalTime;
            ++playerInfo.OverallTime;
            if (playerInfo.TimeControl == NewGameSettings.TimeControl.TimePerMove)
            {
                // Only the per-move mode counts down here; Match refills CurMoveTime to
                // TimePerMove after each pair.
                --playerInfo.CurMoveTime;
            }
        }
    }

    /// <summary>
    /// Closing settings brings the banner back under the same half-board rule used elsewhere.
    /// </summary>
    private void OnSettingsClose()
    {
        if (
            !IsBannerActive &&
            Singleton<PlayerController>.Instance.Layout.Tiles.Count <= Singleton<PlayerController>.Instance.StartLayout.Tiles.Count / 2
            )
        {
            ShowBanner();
        }
    }

    /// <summary>
    /// Opening settings hides an active banner.
    /// </summary>
    private void OnSettingsOpen()
    {
        if (IsBannerActive)
        {
            HideBanner();
        }
    }

    /// <summary>
    /// Single entry point for clicks on tiles; the banner rule and DoAction run before the
    /// selection logic.
    /// </summary>
    public void Select(Tile tile)
    {
        if (
            !IsBannerActive &&
            Singleton<PlayerController>.Instance.Layout.Tiles.Count <= Singleton<PlayerController>.Instance.StartLayout.Tiles.Count / 2
            )
        {
            ShowBanner();
        }
        // Notifies OnAction listeners before the selection changes, which also stops any running
        // hint animation.
        DoAction();
        // No selection selects the tile, the same tile deselects it, an equal Id matches the pair,
        // and a different Id moves the selection to the new tile.
        if (selectedTile == null)
        {
            SelectTile(tile);
        }
        else if (selectedTile == tile)
        {
            DeselectTile();
        }
        else if (selectedTile.Id == tile.Id)
        {
            Match(selectedTile, tile);
        }
        else
        {
            NoMatchWith(tile);
        }
    }

    /// <summary>
    /// Plays the select sound and marks the tile as the pending first half of a pair.
    /// </summary>
    private void SelectTile(Tile tile)
    {
        InstancesManager.AudioManager.PlaySoundInGroup("Sounds", "select");
        selectedTile = tile;
        selectedTile.Select();
    }

    /// <summary>
    /// Requires a selected tile; every caller checks selectedTile first or comes from a path where
    /// it is set.
    /// </summary>
    private void DeselectTile()
    {
        selectedTile.Deselect();
        selectedTile = null;
    }

    /// <summary>
    /// Refills the per-move time, pushes the pair onto the undo stacks, removes both tiles from the
    /// layout, then plays the chosen match effect and reports the move to the track controller.
    /// </summary>
    private void Match(Tile tile1, Tile tile2)
    {
        InstancesManager.AudioManager.PlaySoundInGroup("Sounds", "select");
        // Matching in per-move mode resets the countdown and tells listeners right away.
        if (playerInfo.TimeControl == NewGameSettings.TimeControl.TimePerMove)
        {
            playerInfo.CurMoveTime = playerInfo.TimePerMove;
            if (OnTimeChange != null)
            {
                OnTimeChange();
            }
        }

        // The selection is cleared before the tiles are removed.
        DeselectTile();
        lastMatchedTile1.Add(tile1);
        lastMatchedTile2.Add(tile2);

        // Both tiles leave Layout.Tiles now, so easy-mode greying and the empty-board check in
        // OnMatchEnd already see the board without them.
        DestroyTile(tile1);
        DestroyTile(tile2);
        if (EasyMode)
        {
            ProcessEasyMode();
        }

        // Removing the handler before adding it keeps one subscription even if a new match starts
        // before the previous animation ends.
        TileVision.OnMatchEnd -= OnMatchEnd;
        TileVision.OnMatchEnd += OnMatchEnd;

        // Effect 1 uses the second animation, and any other value falls back to the first.
        switch (playerInfo.CurrentEffect)
        {
            case 0:
                TileVision.ShowMatchAnimation(tile1.Vision, tile2.Vision);
                break;
            case 1:
                TileVision.ShowMatchAnimation2(tile1.Vision, tile2.Vision);
                break;
            default:
                TileVision.ShowMatchAnimation(tile1.Vision, tile2.Vision);
                break;
        }
        
        // The track controller receives both tiles' X, Y and layer.
        MonoBehaviourExSingleton<TrackController>.Instance.OnMatch(
            tile1.X, tile1.Y, tile1.Layer,
            tile2.X, tile2.Y, tile2.Layer);
    }

    /// <summary>
    /// Waits until the end of the frame before leaving for the editor.
    /// </summary>
    IEnumerator BackToEditorNextFrame()
    {
        yield return new WaitForEndOfFrame();
        InstancesManager.LevelsManager.GoByWay("ToEditor");
    }

    /// <summary>
    /// Runs once per match animation. An empty board is a win; otherwise a board with no clickable
    /// pair gets new images and a recovery window; OnMatchAnimEnd is raised afterwards.
    /// </summary>
    private void OnMatchEnd()
    {
        TileVision.OnMatchEnd -= OnMatchEnd;

        if (
            !IsBannerActive &&
            Singleton<PlayerController>.Instance.Layout.Tiles.Count <= Singleton<PlayerController>.Instance.StartLayout.Tiles.Count / 2
            )
        {
            ShowBanner();
        }

        // With no tiles left the game is won.
        if (Singleton<PlayerController>.Instance.Layout.Tiles.Count == 0)
        {
            // In the editor an empty board just returns to the editor without any results or
            // statistics.
            if (inEditor)
            {
                StartCoroutine(BackToEditorNextFrame());
                return;
            }
            InstancesManager.AudioManager.PlaySoundInGroup("Sounds", "new_level");
            LayerListModel lm = CurrentGameState.Instance.GetModel<LayerListModel>("Layers.LayerListModel");
            if (FullVersion)
            {
                GameRoom.Instance.CommitGameResult(lm.GetIDFromName(LayoutName), TotalTime, true, true);
            }

            // The best time is updated before GetBestTime is read for the congratulations window,
            // so that window shows a new record.
            UpdateBestTime();
            ++playerInfo.GamesWon;
            ++playerInfo.GamesPlayed;
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Game:" + Singleton<PlayerController>.Instance.StartLayout.Name + ":Win", TotalTime);
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Game:" + Singleton<PlayerController>.Instance.StartLayout.Name + ":WinHints", HintsCount);
            InstancesManager.WindowsManager.CreateWindow<CongratulationsView>(new CongratulationsStarter(lm.GetLocIDFromName(LayoutName), lm.GetIDFromName(LayoutName), TotalTime, GetBestTime())).View.Show();
            Clear();
        }
        else if (IsUnsolvable())
        {
            // Only the tiles still in Layout.Tiles get new Ids, using the next seed. Reshuffle is
            // the method in this class that pushes each Id through SetID.
            int seed = ++Singleton<PlayerController>.Instance.Layout.RandomSeed;
            var isSuccess = GenerateSolvableBoardImages(seed);

            var noMoreMatchesWindow = InstancesManager.WindowsManager.CreateWindow<NoMoreMatchesView>(new NoMoreMatchesStarter(isSuccess));
            noMoreMatchesWindow.View.Show();
            PauseTimerForUI(noMoreMatchesWindow.View);
        }
        // After a win, Clear has already set this event to null, so it is raised only when the
        // game goes on.
        if (OnMatchAnimEnd != null)
        {
            OnMatchAnimEnd();
        }
    }

    /// <summary>
    /// Selecting a tile with a different face moves the selection to it.
    /// </summary>
    private void NoMatchWith(Tile tile)
    {
        DeselectTile();
        SelectTile(tile);
    }

    /// <summary>
    /// Returns 0 when the layout has no recorded time yet.
    /// </summary>
    public long GetBestTime()
    {
        if (playerInfo.BestTimes.ContainsKey(LayoutName))
        {
            return playerInfo.BestTimes[LayoutName];
        }
        return 0;
    }

    /// <summary>
    /// Keeps the lower time: a stored 300 and a finish of 250 give 250, while a finish of 400
    /// leaves 300.
    /// </summary>
    private void UpdateBestTime()
    {
        if (playerInfo.BestTimes.ContainsKey(LayoutName))
        {
            playerInfo.BestTimes[LayoutName] = Math.Min(TotalTime, playerInfo.BestTimes[LayoutName]);
        }
        else
        {
            playerInfo.BestTimes[LayoutName] = TotalTime;
        }
    }

    /// <summary>
    /// Ungreys clickable tiles and greys the rest, over every tile still in the layout.
    /// </summary>
    private void ProcessEasyMode()
    {
        for (int i = 0; i < Singleton<PlayerController>.Instance.Layout.Tiles.Count; ++i)
        {
            if (Singleton<PlayerController>.Instance.Layout.Tiles[i].IsClickable)
            {
                Singleton<PlayerController>.Instance.Layout.Tiles[i].Vision.UnSetGrey();
            }
            else
            {
                Singleton<PlayerController>.Instance.Layout.Tiles[i].Vision.SetGrey();
            }
        }
    }

    /// <summary>
    /// True when no two clickable tiles share an Id, meaning no move is possible right now. It
    /// checks every pair, so the cost grows with the square of the tile count.
    /// </summary>
    private bool IsUnsolvable()
    {
        // An empty board counts as solved, so the win path in OnMatchEnd handles it instead.
        if (Singleton<PlayerController>.Instance.Layout.Tiles.Count == 0)
            return false;

        for (int i = 0; i < Singleton<PlayerController>.Instance.Layout.Tiles.Count - 1; ++i)
        {
            var tile1 = Singleton<PlayerController>.Instance.Layout.Tiles[i];
            if (tile1.IsClickable)
            {
                for (int j = i + 1; j < Singleton<PlayerController>.Instance.Layout.Tiles.Count; ++j)
                {
                    var tile2 = Singleton<PlayerController>.Instance.Layout.Tiles[j];
                    if (tile1.Id == tile2.Id && tile2.IsClickable)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Match uses the default withVision false, while Clear calls Destroy(true) on tiles directly.
    /// </summary>
    private void DestroyTile(Tile tile, bool withVision = false)
    {
        Singleton<PlayerController>.Instance.Layout.Tiles.Remove(tile);
        tile.Destroy(withVision);
    }

    /// <summary>
    /// The revived tile is appended at the end of Layout.Tiles, so an undo changes the order of the
    /// tile list.
    /// </summary>
    private void ReviveTile(Tile tile)
    {
        Singleton<PlayerController>.Instance.Layout.Tiles.Add(tile);
        tile.Revive();
    }

    /// <summary>
    /// Applies every tile's current Id again through SetID; a failure is logged as a critical
    /// analytics error and the loop continues.
    /// </summary>
    public void Reshuffle()
    {
        for (int i = 0; i < Singleton<PlayerController>.Instance.Layout.Tiles.Count; ++i)
        {
            if (!Singleton<PlayerController>.Instance.Layout.Tiles[i].SetID(Singleton<PlayerController>.Instance.Layout.Tiles[i].Id))
            {
                GameAnalytics.NewErrorEvent(GAErrorSeverity.Critical, MonoBehaviourExSingleton<Mahjong>.Instance.CurrentCode + "trace: Reshuffle");
            }
        }
    }

    /// <summary>
    /// Counts the hint and restarts the cooldown, zooms out, then points at a partner of the
    /// selected tile or, failing that, at the first clickable pair; if no pair exists nothing is
    /// highlighted.
    /// </summary>
    public void ShowHint()
    {
        DoAction();
        ++HintsCount;
        playerInfo.HintTime = StartHintTime;
        if (OnHintTimeChange != null)
        {
            OnHintTimeChange(playerInfo.HintTime);
        }
        // Zooms out around the center of the sensitive area so the highlighted tiles are more
        // likely to be visible.
        CameraZoomer.Instance.ZoomOutInPoint(CameraZoomer.Instance.SensitiveAreaRect.center, .5f, 2);
        // With nothing selected the hint picks any available pair.
        if (selectedTile == null)
        {
            ShowHintForTwoTiles();
        }
        else
        {
            // A selected tile without a clickable partner is deselected so the hint shows a full
            // pair instead.
            if (!ShowHintForSelectedSprite())
            {
                DeselectTile();
                ShowHintForTwoTiles();
            }
        }
    }

    /// <summary>
    /// Revives the two tiles of the most recent match and updates easy mode and the track
    /// controller.
    /// </summary>
    public void Undo()
    {
        DoAction();
        // DoAction is raised even when there is nothing to undo.
        if (lastMatchedTile1.Count == 0)
        {
            return;
        }
        if (selectedTile != null)
        {
            DeselectTile();
        }

        // Pops from both stacks at once, which keeps them the same length.
        ReviveTile(lastMatchedTile1._Last());
        lastMatchedTile1.RemoveAt(lastMatchedTile1.Count - 1);

        ReviveTile(lastMatchedTile2._Last());
        lastMatchedTile2.RemoveAt(lastMatchedTile2.Count - 1);

        if (EasyMode)
        {
            ProcessEasyMode();
        }
        MonoBehaviourExSingleton<TrackController>.Instance.OnUndo();
    }

    /// <summary>
    /// Highlights the first clickable tile in list order that shares the selected tile's Id;
    /// returns false if none exists.
    /// </summary>
    private bool ShowHintForSelectedSprite()
    {
        for (int i = 0; i < Singleton<PlayerController>.Instance.Layout.Tiles.Count; ++i)
        {
            var tile = Singleton<PlayerController>.Instance.Layout.Tiles[i];
            if (tile != selectedTile && tile.Id == selectedTile.Id && tile.IsClickable)
            {
                tile.Vision.StartSingleHintAnimation();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Searches pairs in list order and highlights only the first clickable matching pair it finds.
    /// </summary>
    private void ShowHintForTwoTiles()
    {
        for (int i = 0; i < Singleton<PlayerController>.Instance.Layout.Tiles.Count - 1; ++i)
        {
            var tile1 = Singleton<PlayerController>.Instance.Layout.Tiles[i];
            if (tile1.IsClickable)
            {
                for (int j = i + 1; j < Singleton<PlayerController>.Instance.Layout.Tiles.Count; ++j)
                {
                    var tile2 = Singleton<PlayerController>.Instance.Layout.Tiles[j];
                    if (tile1.Id == tile2.Id && tile2.IsClickable)
                    {
                        tile1.Vision.StartMultipleHintAnimation(tile2.Vision);
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Feedback for a click that cannot select a tile; it still counts as an action for OnAction
    /// listeners.
    /// </summary>
    public void WrongSelect(Tile tile)
    {
        DoAction();
        InstancesManager.AudioManager.PlaySoundInGroup("Sounds", "wrong");
        tile.Vision.WrongClick();
    }

    /// <summary>
    /// Raises OnAction when any listener is attached.
    /// </summary>
    private void DoAction()
    {
        if (OnAction != null)
        {
            OnAction();
        }
    }

    /// <summary>
    /// Opens the cancel-game dialog, with the game timer paused while it is open.
    /// </summary>
    public void OnBackClick()
    {
        DoAction();
        var onBackWindow = InstancesManager.WindowsManager.CreateWindow<CancelGameView>(new CancelGameStarter());
        onBackWindow.View.Show();
        PauseTimerForUI(onBackWindow.View);
    }

    /// <summary>
    /// Pauses the timer now and resumes it when the given window closes.
    /// </summary>
    public void PauseTimerForUI(ViewController vc)
    {
        if (timer != null)
        {
            timer.Pause();
        }
        // The closure reads the timer field when the window closes, so it skips a timer that Clear
        // has nulled and resumes one created in the meantime.
        vc.OnWindowClosed += (cvc) =>
        {
            if (timer != null)
            {
                timer.UnPause();
            }
        };
    }

    /// <summary>
    /// Drops all listeners, destroys the visions of the remaining and matched tiles, sets Layout to
    /// null, empties the undo stacks, resets times and hints, stops the timer, closes the interface
    /// and hides the banner. Until a new board is built, calls that read Layout cannot run.
    /// </summary>
    public void Clear()
    {
        // Listeners from the old board are dropped before any tile is destroyed.
        OnAction = null;
        OnTimeChange = null;
        OnMatchAnimEnd = null;
        OnHintTimeChange = null;

        var t = Time.realtimeSinceStartup;
        playerInfo.HintTime = 0;
        // A null Layout is allowed here, because Clear can run before any board exists.
        if (Singleton<PlayerController>.Instance.Layout != null)
        {
            for (int i = 0; i < Singleton<PlayerController>.Instance.Layout.Tiles.Count; ++i)
            {
                Singleton<PlayerController>.Instance.Layout.Tiles[i].Destroy(true);
            }
        }
        // Matched tiles are no longer in the layout, so their visions are destroyed from the undo
        // stacks.
        for (int i = 0; i < lastMatchedTile1.Count; ++i)
        {
            lastMatchedTile1[i].Destroy(true);
        }
        for (int i = 0; i < lastMatchedTile2.Count; ++i)
        {
            lastMatchedTile2[i].Destroy(true);
        }
        if (Singleton<PlayerController>.Instance.Layout != null)
        {
            Singleton<PlayerController>.Instance.Layout.Tiles.Clear();
        }

        OnAction = null;
        // Marks that no game is in progress, which Start checks when deciding to create a new
        // game.
        Singleton<PlayerController>.Instance.Layout = null;
        selectedTile = null;

        lastMatchedTile1 = new List<Tile>();
        lastMatchedTile2 = new List<Tile>();

        // Resets the game clock and refills the per-move countdown for the next game.
        playerInfo.TotalTime = 0;
        playerInfo.CurMoveTime = playerInfo.TimePerMove;
        if (timer != null)
        {
            timer.Stop(true);
        }
        timer = null;

        HintsCount = 0;
        if (gameInterface != null && gameInterface.View != null)
        {
            gameInterface.View.Close();
        }
        HideBanner();

        Debug.Log("Mahjong.Clear time: " + (Time.realtimeSinceStartup - t));
    }

    /// <summary>
    /// Static guard that allows only one error popup at a time; it is cleared when that popup
    /// closes.
    /// </summary>
    static bool isError = false;

    /// <summary>
    /// Timeout and Offline have their own popups, while Error and False share the generic one.
    /// </summary>
    public static void ShowError(GameRoom.FailReason reason)
    {
        if (isError)
            return;

        isError = true;
        ErrorView error;
        // An unlisted reason throws, and in that case no popup is shown.
        switch (reason)
        {
            case GameRoom.FailReason.Timeout:
                error = InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.TimeoutError)).View;
                break;
            case GameRoom.FailReason.Offline:
                error = InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.Offline)).View;
                break;
            case GameRoom.FailReason.Error:
                error = InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.Error)).View;
                break;
            case GameRoom.FailReason.False:
                error = InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.Error)).View;
                break;
            default:
                throw new ArgumentOutOfRangeException("reason", reason, null);
        }

        // The guard is reset only through this popup's close event.
        error.Show();
        error.OnWindowClosed += controller =>
        {
            isError = false;
        };
    }

    /// <summary>
    /// Static SocialManager events would keep calling this object after it is destroyed, so its
    /// handlers are removed here.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        SocialManager.OnInitialized -= SocialManager_OnInitialized;
        SocialManager.OnLoginSuccessful -= SocialManager_OnLoginSuccessful;
        SocialManager.OnLoginFailed -= SocialManager_OnLoginFailed;
        OnAction = null;
        OnTimeChange = null;
        OnMatchAnimEnd = null;
        OnHintTimeChange = null;
    }

    // behavior for tutorial
    public void ShowPreviwMatchAnim()
    {
        // Tutorial preview: it zooms out, blocks input, places the two preview tiles at x = 300
        // and x = -300, and plays the current match effect; OnTestMatchEnd undoes the setup.
        CameraZoomer.Instance.ZoomOutInPoint(CameraZoomer.Instance.SensitiveAreaRect.center, .5f, 2);

        // Input stays off until OnTestMatchEnd switches it back on.
        InputHelper.SwitchOFF();

        // Subscribed before the animation starts so its end event is not missed.
        TileVision.OnMatchEnd += OnTestMatchEnd;

        // Both preview tiles share z = -5 and sit symmetrically on each side of the origin.
        previewTile1.ReviveTest(new Vector3(300f, 0, -5));
        previewTile2.ReviveTest(new Vector3(-300f, 0, -5));

        switch (playerInfo.CurrentEffect)
        {
            case 0:
                TileVision.ShowMatchAnimation(previewTile1, previewTile2);
                break;
            case 1:
                TileVision.ShowMatchAnimation2(previewTile1, previewTile2);
                break;
            default:
                TileVision.ShowMatchAnimation(previewTile1, previewTile2);
                break;
        }
    }

    /// <summary>
    /// One-shot: it unsubscribes, hides both preview tiles and switches input back on.
    /// </summary>
    void OnTestMatchEnd()
    {
        TileVision.OnMatchEnd -= OnTestMatchEnd;

        previewTile1.gameObject.SetActive(false);
        previewTile2.gameObject.SetActive(false);

        InputHelper.SwitchON();
    }
}
