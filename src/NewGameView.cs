/*
 * Main new-game menu. Init builds layout tiles in pages of three, with one page indicator per
 * page, and preselects PlayerInfo.LastLayout. It swaps the account button for the avatar while
 * logged in and follows later GameRoom login and logout events. Centering on a page selects that
 * page's first layout unless the selection already lies on it. Starting a game may first show a
 * video ad; then the menu closes and CreateNewGame runs with the selected layout and the player's
 * time settings.
 */
using System;

using System.Collections.Generic;
using GameAnalyticsSDK;
using UnityEngine;


public class NewGameView : MahjongViewController, IBackButtonProcessor {
    public GameObject LayoutSVItemPrefab;
    public GameObject ScrollItemPrefab;
    public GameObject LayoutGridPrefab;
    public UIScrollView ScrollView;
    public UIGrid Grid;
    public UIGrid ScrollItemsGrid;
    public UITexture MyAvaTexture;

    public GameObject AccountButtonObject;
    public GameObject MyAvatarObject;

    /// <summary>
    /// One tile per layout, indexed by layout number, which is also the id each tile passes back to
    /// Select.
    /// </summary>
    private List<LayoutSVItem> items;
    /// <summary>
    /// One indicator per page; the index equals the page number.
    /// </summary>
    private List<ScrollPageTooltip> scrollItems;

    /// <summary>
    /// Page to center on first: the page holding LastLayout, else the first page built.
    /// </summary>
    private GameObject startPage;

    private int selected = 0;
    /// <summary>
    /// Page whose indicator is highlighted, kept so OnScroll can unhighlight it.
    /// </summary>
    private int prevPage = 0;

    private int lastId = -1;
    private LayerListModel layerListModel;

    public override void Init() {
        // Sets the account button or avatar for the current status, then follows later changes.
        if (GameRoom.Instance.Status == GameRoom.WebStatus.Logged) {
            Login();
        } else {
            Logout();
        }
        
        GameRoom.Instance.OnLoginSuccess += Login;
        GameRoom.Instance.OnLogoutSuccess += Logout;

        // Screen aspect divided by the UIRoot design aspect, e.g. a 2400x1080 screen with
        // manualWidth 1334 and manualHeight 750 gives 2.222*750/1334 ≈ 1.25.
        float ratio = 1f * Screen.width / Screen.height * InstancesManager.WindowsManager.UIRoot.manualHeight / InstancesManager.WindowsManager.UIRoot.manualWidth;
      
        Singleton<PlayerController>.Instance.PlayerInfo.InNewgameMenu = true;

        ScrollView.ResetPosition();
        // Each page cell spans the design width stretched by ratio, e.g. (int)(1334*1.249) = 1666.
        Grid.cellWidth = (int)(InstancesManager.WindowsManager.UIRoot.manualWidth * ratio);
        layerListModel = CurrentGameState.Instance.GetModel<LayerListModel>("Layers.LayerListModel");
        items = new List<LayoutSVItem>(layerListModel.layerNames.Count);
        scrollItems = new List<ScrollPageTooltip>(layerListModel.layerNames.Count/3);

        startPage = null;

        // Each pass builds one page of three tiles, so the layout count must be a multiple of
        // three, or i + j runs past the model's lists.
        for (int i = 0; i < layerListModel.layerNames.Count; i += 3) {
            var go = Instantiate(this.LayoutGridPrefab, this.Grid.transform);
            if (startPage == null) {
                startPage = go;
            }
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            for (int j = 0; j < 3; j++) {
                GameObject layoutSVItem = Instantiate(this.LayoutSVItemPrefab, go.transform);
                layoutSVItem.transform.localPosition = Vector3.zero;
                // Tiles stretch horizontally by ratio; the label is scaled back by 1/ratio so text
                // is not stretched, and the image gets ratio on y so it scales evenly on both
                // axes.
                layoutSVItem.transform.localScale = new Vector3(ratio, 1, 1);
                LayoutSVItem lvi = layoutSVItem.GetComponent<LayoutSVItem>();
                lvi.LayoutName.transform.localScale = new Vector3(1/ratio, 1, 1);
                lvi.LayoutImage.transform.localScale = new Vector3(1, ratio, 1);
                items.Add(lvi);
                // Every tile starts unlocked, with its layout index as id.
                items[i + j].Init(i + j, layerListModel.layerLocalizationIDs[i + j], layerListModel.spriteNames[i+j], false);

                // LastLayout moves both the selection and the starting page; with no match,
                // selected keeps its value and the first page is used.
                if (Singleton<PlayerController>.Instance.PlayerInfo.LastLayout == i + j) {
                    selected = i + j;
                    startPage = go;
                }
            }
            var grid = go.GetComponent<UIGrid>();
            // Three tiles share one page width, e.g. (int)(1666/3f) = 555.
            grid.cellWidth = (int)(Grid.cellWidth / 3f);
            grid.Reposition();
            // Page number is i/3, e.g. the page starting at layout 6 is page 2, matching its
            // scrollItems index.
            grid.GetComponent<ScrollPage>().NumPage = i/3;

            GameObject item = Instantiate(this.ScrollItemPrefab, this.ScrollItemsGrid.transform);
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            ScrollPageTooltip pageToolTip = item.GetComponent<ScrollPageTooltip>();
            scrollItems.Add(pageToolTip);

        }

        // Lowers the indicators by 133 scaled by 1 - (1 - ratio)/2, e.g. ratio 1.25 gives
        // -133*1.125 ≈ -149.6.
        ScrollItemsGrid.transform.localPosition = new Vector3(0, -133 * (1 - 0.5f*(1-ratio)), 0);
        ScrollItemsGrid.Reposition();

        Grid.Reposition();
        ScrollView.ResetPosition();
        items[selected].Select();
        // Highlights the page holding the selection, e.g. layout 7 is on page 2.
        prevPage = selected / 3;
        scrollItems[prevPage].Select();
        // The huge spring strength makes the first centering near-instant; Reposition then runs
        // once and lowers it to 8 for later scrolling.
        Grid.GetComponent<UICenterOnChild>().onFinished += Reposition;
        Grid.GetComponent<UICenterOnChild>().springStrength = 999999.9f;
        NGUITools.ImmediatelyCreateDrawCalls(this.gameObject);

        this.OnActualSizeInit += CheckRevenge;
        
        base.Init();
    }

    /// <summary>
    /// Opens the top list for RevengeLayout once and clears the flag so later runs skip it.
    /// </summary>
    private void CheckRevenge(ViewController obj) {
        if (Singleton<PlayerController>.Instance.PlayerInfo.RevengeMode) {
            var topListView = InstancesManager.WindowsManager.CreateWindow<TopListView>(new TopListStarter(Singleton<PlayerController>.Instance.PlayerInfo.RevengeLayout)).View;
            topListView.OnRevenge += OnRevenge;
            topListView.Show();
            Singleton<PlayerController>.Instance.PlayerInfo.RevengeMode = false;
        }
    }

    /// <summary>
    /// Closes this menu before creating the game from the chosen layer id and leaderboard entry.
    /// </summary>
    private void OnRevenge(string layerID, LeaderBoardInfo info) {
        GameAnalytics.NewDesignEvent("UI:Revenge");
        this.Close();
        Mahjong.Instance.CreateNewGame(layerID, info);
    }

    protected override void ShowAnimation() {
        this.AnimateAlpha(0.01f, 1, OnShown);
    }

    protected override void HideAnimation() {
        this.AnimateAlpha(1, 0.01f, OnHidden);
    }

    public void OnAccountClick() {
        var playerTime = Singleton<PlayerController>.Instance.PlayerInfo.OverallTime;
        var playerGamesPlayed = Singleton<PlayerController>.Instance.PlayerInfo.GamesPlayed;
        var playerGamesWon = Singleton<PlayerController>.Instance.PlayerInfo.GamesWon;
        var playerCode = string.Empty;
        var playerTimeControl = (int)Singleton<PlayerController>.Instance.PlayerInfo.TimeControl;
        var accountWindow = InstancesManager.WindowsManager.CreateWindow<AccountView>(new AccountStarter(playerGamesPlayed, playerGamesWon, playerTime, playerCode, playerTimeControl));
        accountWindow.View.Show();
        // Starting a game from the account view also closes this menu.
        accountWindow.View.OnCreateNewGame += this.Close;
    }

    /// <summary>
    /// One-shot handler for the first centering: it unsubscribes itself, centers on startPage, and
    /// only then hooks OnScroll, so later centering updates the selection.
    /// </summary>
    private void Reposition() {
        var centerOnChild = Grid.GetComponent<UICenterOnChild>();
        centerOnChild.onFinished -= Reposition;
        Grid.Reposition();
        centerOnChild.CenterOn(startPage.transform);
        NGUITools.ImmediatelyCreateDrawCalls(this.gameObject);
        centerOnChild.onCenter += OnScroll;
        centerOnChild.springStrength = 8f;
    }

    public void OnNewGameClick() {
        // Passes null because NewGameAfterUnlock never reads its argument.
        NewGameAfterUnlock(null);
    }

    private void NewGameAfterUnlock(ViewController obj) {
        // An ad is tried only on even GamesPlayed counts (0, 2, 4...), when neither WithoutAds nor
        // UnlockedVersion is set and a video is ready; otherwise the game starts at once.
        if (Singleton<PlayerController>.Instance.PlayerInfo.GamesPlayed % 2 == 0 && !Mahjong.WithoutAds && !Singleton<PlayerController>.Instance.PlayerInfo.UnlockedVersion && InstancesManager.AdsManager.IsVideoAdsAvailable) {
            AdsManager.OnInterstitialAdEnded += OnInterstitialAdEnded;
            InstancesManager.AdsManager.ShowAvailableVideoAd(true, string.Empty);
            Singleton<PlayerController>.Instance.PlayerInfo.adsWasShown = true;
        } else {
            OnInterstitialAdEnded(true);
        }
    }

    /// <summary>
    /// Runs after an ad or directly, and its bool is not read; unsubscribing first keeps a later ad
    /// end from starting a second game.
    /// </summary>
    private void OnInterstitialAdEnded(bool obj) {
        AdsManager.OnInterstitialAdEnded -= OnInterstitialAdEnded;
        // The selected layout index goes in with the player's stored time control and time limits.
        NewGameSettings settings = new NewGameSettings(Singleton<PlayerController>.Instance.PlayerInfo.TimeControl,
            selected,
            Singleton<PlayerController>.Instance.PlayerInfo.TimePerMove,
            Singleton<PlayerController>.Instance.PlayerInfo.TimePerGame);
        this.Close();
        Mahjong.Instance.CreateNewGame(settings);
    }

    /// <summary>
    /// Called by a tile's OnItemClick and by OnScroll; moves the highlight from the old tile to
    /// tile id.
    /// </summary>
    public void Select(int id) {
        items[selected].UnSelect();
        selected = id;
        items[selected].Select();
    }

    private void Reselect(ViewController obj) {
        Select(lastId);
    }

    /// <summary>
    /// Runs when centering lands on a page; a selection outside that page moves to the page's first
    /// tile, e.g. selected 4 on page 2 selects 6.
    /// </summary>
    private void OnScroll(GameObject go) {
        var page = go.GetComponent<ScrollPage>().NumPage;
        if (selected < page*3 || selected >= (page + 1)*3) {
            Select(page*3);
        }
        scrollItems[prevPage].UnSelect();
        prevPage = page;
        scrollItems[page].Select();
    }

    public override void OnBackButton() {
        InstancesManager.WindowsManager.CreateWindow(this, new QuitGameStarter()).View.Show();
    }

	/// <summary>
	/// Removes the AdsManager and GameRoom handlers this view may have added.
	/// </summary>
	protected override void OnDestroy () {
		base.OnDestroy();

        AdsManager.OnInterstitialAdEnded -= OnInterstitialAdEnded;

        if (GameRoom.Instance != null) {
            GameRoom.Instance.OnLoginSuccess -= Login;
            GameRoom.Instance.OnLogoutSuccess -= Logout;
            GameRoom.Instance.OnAvatarLoad -= OnMyAvatarLoad;
        }
    }

    /// <summary>
    /// One-shot handler: it unsubscribes, then shows the loaded avatar.
    /// </summary>
    private void OnMyAvatarLoad() {
        GameRoom.Instance.OnAvatarLoad -= OnMyAvatarLoad;
        MyAvaTexture.mainTexture = GameRoom.Instance.AvatarTexture;
    }

    private void Login() {
        AccountButtonObject.SetActive(false);
        MyAvatarObject.SetActive(true);
        // With no avatar loaded yet, waits for OnAvatarLoad instead.
        if (GameRoom.Instance.AvatarTexture == null) {
            GameRoom.Instance.OnAvatarLoad += OnMyAvatarLoad;
        } else {
            MyAvaTexture.mainTexture = GameRoom.Instance.AvatarTexture;
        }
    }

    private void Logout() {
        AccountButtonObject.SetActive(true);
        MyAvatarObject.SetActive(false);
        // Drops a pending avatar wait, so a late load does not fill the hidden avatar.
        GameRoom.Instance.OnAvatarLoad -= OnMyAvatarLoad;
    }

    
}
