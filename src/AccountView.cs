/*
 * Shows the player's account screen: game statistics, the current layout code, time-control
 * settings and login state, and starts new games from entered, saved or leaderboard codes.
 * AccountStarter fills the public GamesPlayed, GamesWon, TotalGameTime, CurrentCode and
 * TimeControl fields before Init reads them. When the full version is logged in, statistics come
 * from the GameRoom server instead, requested once the window is shown. Leaving the screen or
 * loading a code writes the chosen time control into PlayerInfo. GameRoom and PlayerInfo handlers
 * subscribed here are removed again in OnDestroy or by the handlers themselves.
 */
using UnityEngine;
using System;

public class AccountView : MahjongViewController, IBackButtonProcessor
{
    public UILabel GamesPlayedLabel;

    public UILabel GamesWonLabel;
    public UILabel WinPercentageLabel;
    public UILabel TotalGameTimeLabel;
    public UILabel CurrentCodeLabel;
    public UILabel LoadCodeLabel;
    public UILabel TimePerMoveLabel;
    public UILabel TimePerGameLabel;
    /// <summary>
    /// Toggle index is the time-control mode: index 1 uses TimePerMoveLabel and index 2 uses
    /// TimePerGameLabel, as IsSameTimeControl checks.
    /// </summary>
    public UIToggle[] TimeControlToggles;

    public UISprite LoadLayoutButton;
    public UISprite CopyCodeButton;
    public UILabel CurrentCodeMessageLabel;

    public GameObject LogoutButton;
    public GameObject LoginButton;

    public int GamesPlayed;

    public int GamesWon;

    public long TotalGameTime;

    public string CurrentCode;

    /// <summary>
    /// Mode index stored when the window opened; it is compared against the toggles to detect a
    /// change and is used to restore them.
    /// </summary>
    public int TimeControl;
    public GameObject RestorePurchaseButton;

    public event Action OnTimeControlChange;

    public event Action OnCreateNewGame;

    /// <summary>
    /// Set only when the confirmation popup is opened from OnBackButton, so it can be null on the
    /// other paths into CloseWithTimeControlChange.
    /// </summary>
    private ChangeTimeControlPopupView changeTimeControlPopupView;

    public GameObject LoadingPointsGamesPlayed;
    public GameObject LoadingPointsGamesWon;
    public GameObject LoadingPointsTotalGameTime;
    public GameObject LoadingPointsWinPercentage;

    /// <summary>
    /// Kept so OnTopListAfterLogin can run once the login window closes.
    /// </summary>
    ViewControllerReference<LoginView> loginView;

    #region IViewController implementation

    public override void Init()
    {
        // Local statistics from the starter are shown unless the full version is logged in, in
        // which case the server's numbers replace them.
        if (!Mahjong.FullVersion || MonoBehaviourExSingleton<GameRoom>.Instance.Status != GameRoom.WebStatus.Logged)
        {

            LoadingPointsGamesPlayed.SetActive(false);
            LoadingPointsGamesWon.SetActive(false);
            LoadingPointsTotalGameTime.SetActive(false);
            LoadingPointsWinPercentage.SetActive(false);
            GamesPlayedLabel.text = GamesPlayed.ToString();
            GamesWonLabel.text = GamesWon.ToString();
            if (GamesPlayed != 0)
            {
                // 100.0f makes the division floating point before truncation: 7 wins of 9 games
                // gives 77.77, shown as "77%".
                WinPercentageLabel.text = ((int)(100.0f * GamesWon / GamesPlayed)).ToString() + "%";
            }
            else
            {
                // Zero games played would divide by zero, so a fixed "100 %" is shown.
                WinPercentageLabel.text = "100 %";
            }
            TotalGameTimeLabel.text = TimeConverter.GetDays(TotalGameTime) + LocalizationManager.GetLocalizedString("ID_Text_Days")
                                        + TimeConverter.GetHours(TotalGameTime) + LocalizationManager.GetLocalizedString("ID_Text_Hours")
                                            + TimeConverter.GetMinutes(TotalGameTime) + LocalizationManager.GetLocalizedString("ID_Text_Minutes");
        }
        else
        {
            // Labels stay blank, and the loading indicators keep their state, until
            // OnGetStatisticsSuccess or OnGetStatisticsFail runs.
            GamesPlayedLabel.text = string.Empty;
            GamesWonLabel.text = string.Empty;
            WinPercentageLabel.text = string.Empty;
            TotalGameTimeLabel.text = string.Empty;

            // The request waits until the window is shown; GetStatistics unsubscribes itself so it
            // fires once.
            this.OnWindowWasShown += GetStatistics;
        }
        CurrentCodeLabel.text = CurrentCode;
        for (int i = 0; i < TimeControlToggles.Length; i++)
        {
            // Checks only the toggle matching the stored mode; a mode outside the array leaves all
            // unchecked, which GetNewTimeControl reads as 0.
            TimeControlToggles[i].value = (i == TimeControl);
        }
        TimePerMoveLabel.text = Singleton<PlayerController>.Instance.PlayerInfo.TimePerMove.ToString();
        TimePerGameLabel.text = Singleton<PlayerController>.Instance.PlayerInfo.TimePerGame.ToString();
        // With no current code the load, copy and message controls are dimmed; OnSaveLayoutClick
        // and OnShareCodeClick also return early on an empty code.
        if (CurrentCode == string.Empty)
        {
            LoadLayoutButton.alpha = 0.25882354f;
            CopyCodeButton.alpha = 0.25882354f;
            CurrentCodeMessageLabel.alpha = 0.25882354f;
        }
        else
        {
            LoadLayoutButton.alpha = 1.0f;
            CopyCodeButton.alpha = 1.0f;
            CurrentCodeMessageLabel.alpha = 1.0f;
        }
        // Login and logout buttons appear only in the full version, and only one of them at a
        // time.
        if (Mahjong.FullVersion)
        {
            if (MonoBehaviourExSingleton<GameRoom>.Instance.Status == GameRoom.WebStatus.Logged)
            {
                LogoutButton.SetActive(true);
                LoginButton.SetActive(false);
            }
            else
            {
                LogoutButton.SetActive(false);
                LoginButton.SetActive(true);
            }
        }
        else
        {
            LogoutButton.SetActive(false);
            LoginButton.SetActive(false);
        }

        Singleton<PlayerController>.Instance.PlayerInfo.OnUnlockedChanged += PlayerInfo_OnUnlockedChanged;

        // Login made elsewhere while this window is open (for example from OnLoginClick) reaches
        // OnLogin through this subscription.
        MonoBehaviourExSingleton<GameRoom>.Instance.OnLoginSuccess += OnLogin;
        base.Init();
    }

    private void PlayerInfo_OnUnlockedChanged()
    {
        // The restore-purchase button is hidden once the version is unlocked and shown again if it
        // becomes locked.
        RestorePurchaseButton.SetActive(!Singleton<PlayerController>.Instance.PlayerInfo.UnlockedVersion);
    }

    public void OnRestorePurchaseClick()
    {
        Singleton<PlayerController>.Instance.RestorePurchases();
    }

    /// <summary>
    /// Default argument lets the same method serve both as the OnWindowWasShown handler and as a
    /// direct call from OnLogin.
    /// </summary>
    private void GetStatistics(ViewController obj = null)
    {
        this.OnWindowWasShown -= GetStatistics;
        MonoBehaviourExSingleton<GameRoom>.Instance.OnGetStatisticsSuccess += OnGetStatisticsSuccess;
        MonoBehaviourExSingleton<GameRoom>.Instance.OnGetStatisticsFail += OnGetStatisticsFail;
        MonoBehaviourExSingleton<GameRoom>.Instance.GetStatistics();
    }

    public void OnLogoutClick()
    {
        var logoutPopup = InstancesManager.WindowsManager.CreateWindow<LogoutPopupView>(new LogoutPopupStarter()).View;
        logoutPopup.Show();
        logoutPopup.OnLogout += Logout;
    }

    /// <summary>
    /// Local credentials and name are cleared before the server logout is sent, so they stay
    /// cleared even if OnLogoutFail runs.
    /// </summary>
    private void Logout()
    {
        // The activity view stays up until OnLogoutSuccess or OnLogoutFail hides it.
        InputHelper.ShowActivityView();
    	Singleton<PlayerController>.Instance.PlayerInfo.Email = string.Empty;
    	Singleton<PlayerController>.Instance.PlayerInfo.Password = string.Empty;
        Singleton<PlayerController>.Instance.PlayerInfo.UserID = 0;
        Singleton<PlayerController>.Instance.PlayerInfo.PlayerName = string.Empty;
        MonoBehaviourExSingleton<GameRoom>.Instance.AvatarTexture = null;
        // Handlers are subscribed per logout and both remove themselves, so repeated logouts do
        // not stack subscriptions.
        MonoBehaviourExSingleton<GameRoom>.Instance.OnLogoutSuccess += OnLogoutSuccess;
        MonoBehaviourExSingleton<GameRoom>.Instance.OnLogoutFail += OnLogoutFail;
        MonoBehaviourExSingleton<GameRoom>.Instance.Logout();
        // The social network session is logged out as well, but only when that manager is
        // initialized and logged in.
        if (SocialManager.Initialized && InstancesManager.SocialManager.Logged)
        {
            InstancesManager.SocialManager.Logout();
        }
    }

    private void OnLogoutSuccess()
    {
        InputHelper.HideActivityView();
        MonoBehaviourExSingleton<GameRoom>.Instance.OnLogoutSuccess -= OnLogoutSuccess;
        MonoBehaviourExSingleton<GameRoom>.Instance.OnLogoutFail -= OnLogoutFail;
        LogoutButton.SetActive(false);
        LoginButton.SetActive(true);
    }

    private void OnLogoutFail(GameRoom.FailReason reason)
    {
        InputHelper.HideActivityView();
        MonoBehaviourExSingleton<GameRoom>.Instance.OnLogoutSuccess -= OnLogoutSuccess;
        MonoBehaviourExSingleton<GameRoom>.Instance.OnLogoutFail -= OnLogoutFail;
        Mahjong.ShowError(reason);
    }
	
    public void OnToplistClick()
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("UI:TopList");
        // Top list needs the full version; otherwise an error popup is shown instead.
        if (!Mahjong.FullVersion)
        {
            InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.NoTopList)).View.Show();
            return;
        }

        if (MonoBehaviourExSingleton<GameRoom>.Instance.Status == GameRoom.WebStatus.Logged)
        {
            // Layer 0 is used from the new-game menu; during a game the current layout's index in
            // the layer list is used.
            int layer = 0;
            if (!Singleton<PlayerController>.Instance.PlayerInfo.InNewgameMenu)
            {
                LayerListModel list = CurrentGameState.Instance.GetModel<LayerListModel>("Layers.LayerListModel");
                layer = list.GetCurnumFromName(MonoBehaviourExSingleton<Mahjong>.Instance.LayoutName);
            }

            TopListView view = InstancesManager.WindowsManager.CreateWindow<TopListView>(new TopListStarter(layer)).View;
            view.OnPlay += OnPlay;
            view.OnRevenge += OnRevenge;
            view.Show();
        }
        else
        {
            // Without a login the login window is shown first, and the top list opens from
            // OnTopListAfterLogin when it closes.
            loginView = InstancesManager.WindowsManager.CreateWindow<LoginView>(new LoginStarter());
            loginView.View.Show();
            loginView.View.OnWindowClosed += OnTopListAfterLogin;
        }
    }

    private void OnTopListAfterLogin(ViewController obj)
    {
        // Closing the login window without logging in opens nothing.
        if (MonoBehaviourExSingleton<GameRoom>.Instance.Status != GameRoom.WebStatus.Logged)
        {
            return;
        }

        // Same layer choice and top-list setup as in OnToplistClick.
        int layer = 0;
        if (!Singleton<PlayerController>.Instance.PlayerInfo.InNewgameMenu)
        {
            LayerListModel list = CurrentGameState.Instance.GetModel<LayerListModel>("Layers.LayerListModel");
            layer = list.GetCurnumFromName(MonoBehaviourExSingleton<Mahjong>.Instance.LayoutName);
        }

        TopListView view = InstancesManager.WindowsManager.CreateWindow<TopListView>(new TopListStarter(layer)).View;
        view.OnPlay += OnPlay;
        view.OnRevenge += OnRevenge;
        view.Show();
    }

    private void OnRevenge(string layerID, LeaderBoardInfo info)
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("UI:Revenge");
        // Listeners are told before the window closes and the revenge game, carrying the
        // opponent's leaderboard info, is created.
        if (OnCreateNewGame != null)
        {
            OnCreateNewGame();
        }
        Close();
        MonoBehaviourExSingleton<Mahjong>.Instance.CreateNewGame(layerID, info);
    }

    private void OnPlay(string layerID)
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("UI:PlayCode");
        // Builds a code for OnLoad by appending a number from Randomizer.GetRandValue(0, 999999);
        // OnLoad takes the first three characters as the ID, so the code parses as intended only
        // for a three-character layerID.
        OnLoad(layerID + Randomizer.GetRandValue(0, 999999).ToString());
    }

    public void OnUrlClick()
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("UI:UrlClick");
        Application.OpenURL("http://tile-portal.example/");
    }

    public void OnSaveLayoutClick()
    {
        if (CurrentCode == string.Empty)
        {
            return;    
        }

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("UI:SaveLayout");

        // A code is added only once, and its date is added in the same step, so Saves and
        // SavesDates stay index-aligned; the saved popup appears either way.
        if (!Singleton<PlayerController>.Instance.PlayerInfo.Saves.Contains(CurrentCode))
        {
            Singleton<PlayerController>.Instance.PlayerInfo.Saves.Add(CurrentCode);
            Singleton<PlayerController>.Instance.PlayerInfo.SavesDates.Add(DateTime.Now);
        }
        InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.SavedLayout)).View.Show();
    }

    public void OnLoadLayoutClick()
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("UI:LoadLayout");

        // With no saves an error popup is shown instead of the load list.
        if (Singleton<PlayerController>.Instance.PlayerInfo.Saves.Count == 0)
        {
            InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.NoSaves)).View.Show();
            return;
        }

        LoadLayoutView view = InstancesManager.WindowsManager.CreateWindow<LoadLayoutView>(new LoadLayoutViewStarter()).View;
        // A layout picked in LoadLayoutView goes through the same validation as a typed code.
        view.OnLoad += OnLoad;
        view.Show();
    }

    /// <summary>
    /// A code is a three-character layer ID followed by a decimal game number: "ABC123" gives id
    /// "ABC" and number 123.
    /// </summary>
    private void OnLoad(string codestr)
    {
        // Codes shorter than four characters have no number part and are rejected.
        if (codestr.Length < 4)
        {
            InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.WrongCode)).View.Show();
            return;
        }

        int number;
        try
        {
            // Convert.ToInt32 throws on non-digit text or a value too large for int; both cases
            // show the wrong-code popup.
            number = Convert.ToInt32(codestr.Substring(3));
        }
        catch (Exception)
        {
            InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.WrongCode)).View.Show();
            return;
        }

        string id = codestr.Substring(0, 3);

        LayerListModel list = CurrentGameState.Instance.GetModel<LayerListModel>("Layers.LayerListModel");
        // The ID must name an existing layer in the layer list.
        if (!list.IsIDExist(id))
        {
            InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.WrongCode)).View.Show();
            return;
        }

        // The chosen time control is saved before the game is created, so the new game uses it.
        UpdateTimeControl();
        if (OnCreateNewGame != null)
        {
            OnCreateNewGame();
        }
        Close();
        // A game loaded from a code always leaves revenge mode.
        Singleton<PlayerController>.Instance.PlayerInfo.RevengeMode = false;
        MonoBehaviourExSingleton<Mahjong>.Instance.CreateNewGame(id, number);
    }

    public override void OnBackButton()
    {
        // No change to mode or time values means the window just closes.
        if (IsSameTimeControl())
        {
            this.Close();
        }
        else
        {
            // From the new-game menu the change is applied without asking; during a game a popup
            // asks first, Yes applying it and No reverting it.
            if (Singleton<PlayerController>.Instance.PlayerInfo.InNewgameMenu)
            {
                CloseWithTimeControlChange();
            }
            else
            {

                changeTimeControlPopupView = InstancesManager.WindowsManager.CreateWindow<ChangeTimeControlPopupView>(new ChangeTimeControlPopupStarter()).View;
                changeTimeControlPopupView.Show();
                changeTimeControlPopupView.OnYes += CloseWithTimeControlChange;
                changeTimeControlPopupView.OnNo += RestoreTimeControl;
            }
        }
    }

    /// <summary>
    /// Undoes unsaved edits by resetting toggles and labels to the values stored when the window
    /// opened and in PlayerInfo.
    /// </summary>
    private void RestoreTimeControl()
    {
        changeTimeControlPopupView.OnYes -= CloseWithTimeControlChange;
        changeTimeControlPopupView.OnNo -= RestoreTimeControl;
        for (int i = 0; i < TimeControlToggles.Length; i++)
        {
            TimeControlToggles[i].value = (i == TimeControl);
        }
        TimePerMoveLabel.text = Singleton<PlayerController>.Instance.PlayerInfo.TimePerMove.ToString();
        TimePerGameLabel.text = Singleton<PlayerController>.Instance.PlayerInfo.TimePerGame.ToString();
    }

    private void CloseWithTimeControlChange()
    {
        // Null when reached directly from OnBackButton in the new-game menu, where no popup was
        // created.
        if (changeTimeControlPopupView != null)
        {
            changeTimeControlPopupView.OnYes -= CloseWithTimeControlChange;
            changeTimeControlPopupView.OnNo -= RestoreTimeControl;
        }

        Singleton<PlayerController>.Instance.PlayerInfo.RevengeMode = false;
        UpdateTimeControl();
        // OnTimeControlChange is raised after the window closes and the new settings are stored.
        this.Close();
        if (OnTimeControlChange != null)
        {
            OnTimeControlChange();
        }
    }

    public void OnEnterCodeAndPlayClick()
    {
        // The typed text goes through the same checks as saved and leaderboard codes.
        OnLoad(LoadCodeLabel.text);
    }

    private void UpdateTimeControl()
    {
        // The toggle index is cast straight to the TimeControl enum, so toggle order must match
        // the enum's values.
        Singleton<PlayerController>.Instance.PlayerInfo.TimeControl = (NewGameSettings.TimeControl)GetNewTimeControl();
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("UI:TimeControlChange", (float)Singleton<PlayerController>.Instance.PlayerInfo.TimeControl);
        // Requires both labels to hold integer text; Convert.ToInt32 throws otherwise.
        Singleton<PlayerController>.Instance.PlayerInfo.TimePerMove = Convert.ToInt32(TimePerMoveLabel.text);
        Singleton<PlayerController>.Instance.PlayerInfo.TimePerGame = Convert.ToInt32(TimePerGameLabel.text);
    }

    private bool IsSameTimeControl()
    {
        int newTimeControl = GetNewTimeControl();

        if (newTimeControl != TimeControl)
        {
            return false;
        }

        // Time values are compared only for the mode that uses them: per-move time for mode 1,
        // per-game time for mode 2.
        if (TimeControl == 1 && Singleton<PlayerController>.Instance.PlayerInfo.TimePerMove != Convert.ToInt32(TimePerMoveLabel.text))
        {
            return false;
        }
        if (TimeControl == 2 && Singleton<PlayerController>.Instance.PlayerInfo.TimePerGame != Convert.ToInt32(TimePerGameLabel.text))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the first checked toggle; with none checked it falls back to mode 0.
    /// </summary>
    private int GetNewTimeControl()
    {
        for (int i = 0; i < TimeControlToggles.Length; i++)
        {
            if (TimeControlToggles[i].value)
            {
                return i;
            }
        }
        return 0;
    }

    public void OnShareCodeClick()
    {
        if (CurrentCode == string.Empty)
        {
            return;
        }

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("UI:ShareCode");

        string message = LocalizationManager.GetLocalizedString("ID_Text_ShareCode_Message");
        var adsModel = CurrentGameState.Instance.GetModel<AdsSettingsModel>("Settings.AdsSettings");
        // The localized message's [code] and [link] placeholders are filled before sharing.
        message = message.Replace("[code]", CurrentCode).Replace("[link]", "https://www.facebook.com/ExampleTilePuzzle/");
        // Shared as text with an empty image argument.
        AndroidNativeAPI.shareImage(string.Empty, LocalizationManager.GetLocalizedString("ID_Text_ShareCode_Title"), message);
    }

    public void OnLoginClick()
    {
        ViewControllerReference<LoginView> loginView = InstancesManager.WindowsManager.CreateWindow<LoginView>(new LoginStarter());
        loginView.View.Show();
    }

    /// <summary>
    /// After any successful login the buttons swap and fresh statistics are requested.
    /// </summary>
    private void OnLogin()
    {
        LogoutButton.SetActive(true);
        LoginButton.SetActive(false);
        GetStatistics();
    }

    private void OnGetStatisticsFail(GameRoom.FailReason obj)
    {
        // Both handlers are removed on either outcome, so each request gets one reply.
        MonoBehaviourExSingleton<GameRoom>.Instance.OnGetStatisticsSuccess -= OnGetStatisticsSuccess;
        MonoBehaviourExSingleton<GameRoom>.Instance.OnGetStatisticsFail -= OnGetStatisticsFail;

        LoadingPointsGamesPlayed.SetActive(false);
        LoadingPointsGamesWon.SetActive(false);
        LoadingPointsTotalGameTime.SetActive(false);
        LoadingPointsWinPercentage.SetActive(false);
        Mahjong.ShowError(obj);
    }

    private void OnGetStatisticsSuccess(GameRoom.Statistics stats)
    {
        MonoBehaviourExSingleton<GameRoom>.Instance.OnGetStatisticsSuccess -= OnGetStatisticsSuccess;
        MonoBehaviourExSingleton<GameRoom>.Instance.OnGetStatisticsFail -= OnGetStatisticsFail;

        LoadingPointsGamesPlayed.SetActive(false);
        LoadingPointsGamesWon.SetActive(false);
        LoadingPointsTotalGameTime.SetActive(false);
        LoadingPointsWinPercentage.SetActive(false);

        GamesPlayedLabel.text = stats.GameCount.ToString();
        GamesWonLabel.text = stats.WinCount.ToString();
        if (stats.GameCount != 0)
        {
            // Same formatting and zero-games rule as Init, applied to the server's statistics.
            WinPercentageLabel.text = ((int)(100.0f * stats.WinCount / stats.GameCount)).ToString() + "%";
        }
        else
        {
            WinPercentageLabel.text = "100 %";
        }
        TotalGameTimeLabel.text = TimeConverter.GetDays(stats.TotalTime) + LocalizationManager.GetLocalizedString("ID_Text_Days")
            + TimeConverter.GetHours(stats.TotalTime) + LocalizationManager.GetLocalizedString("ID_Text_Hours")
                + TimeConverter.GetMinutes(stats.TotalTime) + LocalizationManager.GetLocalizedString("ID_Text_Minutes");
    }

    /// <summary>
    /// Removes every handler this view may still hold; the GameRoom check covers the case where
    /// that singleton is already gone.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Singleton<PlayerController>.Instance.PlayerInfo.OnUnlockedChanged -= PlayerInfo_OnUnlockedChanged;
        if (MonoBehaviourExSingleton<GameRoom>.Instance != null)
        {
            MonoBehaviourExSingleton<GameRoom>.Instance.OnLoginSuccess -= OnLogin;
            MonoBehaviourExSingleton<GameRoom>.Instance.OnLogoutSuccess -= OnLogoutSuccess;
            MonoBehaviourExSingleton<GameRoom>.Instance.OnLogoutFail -= OnLogoutFail;
            MonoBehaviourExSingleton<GameRoom>.Instance.OnGetStatisticsSuccess -= OnGetStatisticsSuccess;
            MonoBehaviourExSingleton<GameRoom>.Instance.OnGetStatisticsFail -= OnGetStatisticsFail; 
        }
    }

    #endregion
}
