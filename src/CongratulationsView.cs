/*
 * Shows the result window after a finished game: the layout name, the player's time and a best
 * time for that layout. Init fills the labels from the public fields, so they must be set before
 * it runs. In the full version while logged in, the best time is requested from the leaderboard
 * only after the window has been shown. LoadingPoints stays visible until a success or failure
 * callback replaces the label. Otherwise the local BestTime is shown at once. Next, Replay and the
 * back button all close the window.
 */
using GoogleAnalysis;
using Holoville.HOTween;
using Prime31;
using UnityEngine;

public class CongratulationsView : MahjongViewController, IBackButtonProcessor
{
    public UILabel LayoutLabel;
    public UILabel YourTimeLabel;
    public UILabel BestTimeLabel;

    /// <summary>
    /// Inputs read by Init. LayoutName goes through localization, LayoutID goes to the leaderboard
    /// request, and BestTime is the fallback when the server returns 0 or fails.
    /// </summary>
    public string LayoutName;
    public string LayoutID;
    public long YourTime;
    public long BestTime;
    public GameObject LoadingPoints;

    public override void Init()
    {
        // Placeholder with no time, left in place while the leaderboard request is pending.
        BestTimeLabel.text = LocalizationManager.GetLocalizedString("ID_Text_GameCanceled_BestTime");

        // The remote best time is used only in the full version while logged in. In every other
        // case the local BestTime is formatted right away, even when it is 0.
        if (!Mahjong.FullVersion || MonoBehaviourExSingleton<GameRoom>.Instance.Status != GameRoom.WebStatus.Logged)
        {
            LoadingPoints.SetActive(false);
            BestTimeLabel.text = LocalizationManager.GetLocalizedString("ID_Text_GameCanceled_BestTime") + TimeConverter.GetTotalHours(BestTime) + LocalizationManager.GetLocalizedString("ID_Text_Hours") + TimeConverter.GetMinutes(BestTime) + LocalizationManager.GetLocalizedString("ID_Text_Minutes") + TimeConverter.GetSeconds(BestTime) + LocalizationManager.GetLocalizedString("ID_Text_Seconds");
        }
        else
        {
            // The request waits until the window is shown. GetLeaderboard removes itself, so it
            // fires once.
            OnWindowWasShown += GetLeaderboard;
        }
        LayoutLabel.text = LocalizationManager.GetLocalizedString("ID_Text_GameCanceled_Layout") + LocalizationManager.GetLocalizedString(LayoutName);
        YourTimeLabel.text = LocalizationManager.GetLocalizedString("ID_Text_GameCanceled_YourTime") + TimeConverter.GetTotalHours(YourTime) + LocalizationManager.GetLocalizedString("ID_Text_Hours") + TimeConverter.GetMinutes(YourTime) + LocalizationManager.GetLocalizedString("ID_Text_Minutes") + TimeConverter.GetSeconds(YourTime) + LocalizationManager.GetLocalizedString("ID_Text_Seconds");

        // Marks the player as being in the new-game menu; OnReplayClick clears this flag before
        // restarting.
        PlayerController.Instance.PlayerInfo.InNewgameMenu = true;

        base.Init();
    }

    private void GetLeaderboard(ViewController obj)
    {
        // Unsubscribing first keeps a later show of the same window from sending a second request.
        OnWindowWasShown -= GetLeaderboard;

        // Both handlers are attached before the request is sent, and each of them detaches both.
        MonoBehaviourExSingleton<GameRoom>.Instance.OnGetMyLeaderBoardSuccess += OnGetBestTimeSuccess;
        MonoBehaviourExSingleton<GameRoom>.Instance.OnGetMyLeaderBoardFail += OnGetBestTimeFail;
        MonoBehaviourExSingleton<GameRoom>.Instance.GetMyLeaderBoard(LayoutID);
    }

    public void OnNextClick()
    {
        var newGame = InstancesManager.WindowsManager.CreateWindow<NewGameView>(new NewGameStarter());
        newGame.View.Show();
        Mahjong.Instance.Clear();
        Close();
    }

    public void OnReplayClick()
    {
        PlayerController.Instance.PlayerInfo.InNewgameMenu = false;
        Mahjong.Instance.Restart(false);
        Close();
    }

    public override void OnBackButton()
    {
        OnNextClick();
    }

    private void OnGetBestTimeSuccess(long bestTime)
    {
        // Detaching both handlers on either outcome stops later leaderboard replies from reaching
        // this window.
        MonoBehaviourExSingleton<GameRoom>.Instance.OnGetMyLeaderBoardSuccess -= OnGetBestTimeSuccess;
        MonoBehaviourExSingleton<GameRoom>.Instance.OnGetMyLeaderBoardFail -= OnGetBestTimeFail;
        LoadingPoints.SetActive(false);
        // A server value of 0 is treated as no record, so the local BestTime is shown instead.
        if (bestTime != 0)
        {
            BestTimeLabel.text = LocalizationManager.GetLocalizedString("ID_Text_GameCanceled_BestTime") + TimeConverter.GetTotalHours(bestTime) + LocalizationManager.GetLocalizedString("ID_Text_Hours") + TimeConverter.GetMinutes(bestTime) + LocalizationManager.GetLocalizedString("ID_Text_Minutes") + TimeConverter.GetSeconds(bestTime) + LocalizationManager.GetLocalizedString("ID_Text_Seconds");
        }
        else
        {
            BestTimeLabel.text = LocalizationManager.GetLocalizedString("ID_Text_GameCanceled_BestTime") + TimeConverter.GetTotalHours(BestTime) + LocalizationManager.GetLocalizedString("ID_Text_Hours") + TimeConverter.GetMinutes(BestTime) + LocalizationManager.GetLocalizedString("ID_Text_Minutes") + TimeConverter.GetSeconds(BestTime) + LocalizationManager.GetLocalizedString("ID_Text_Seconds");
        }
    }

    private void OnGetBestTimeFail(GameRoom.FailReason reason)
    {
        MonoBehaviourExSingleton<GameRoom>.Instance.OnGetMyLeaderBoardSuccess -= OnGetBestTimeSuccess;
        MonoBehaviourExSingleton<GameRoom>.Instance.OnGetMyLeaderBoardFail -= OnGetBestTimeFail;
        LoadingPoints.SetActive(false);
        // After the error is shown, the local BestTime is used, or the label is cleared when it is
        // 0.
        Mahjong.ShowError(reason);
        if (BestTime != 0)
        {
            BestTimeLabel.text = LocalizationManager.GetLocalizedString("ID_Text_GameCanceled_BestTime") + TimeConverter.GetTotalHours(BestTime) + LocalizationManager.GetLocalizedString("ID_Text_Hours") + TimeConverter.GetMinutes(BestTime) + LocalizationManager.GetLocalizedString("ID_Text_Minutes") + TimeConverter.GetSeconds(BestTime) + LocalizationManager.GetLocalizedString("ID_Text_Seconds");
        }
        else
        {
            BestTimeLabel.text = string.Empty;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // GameRoom may already be gone during teardown. If it still exists, the handlers are
        // removed so a reply after destruction does not reach this view.
        if (MonoBehaviourExSingleton<GameRoom>.Instance != null)
        {
            MonoBehaviourExSingleton<GameRoom>.Instance.OnGetMyLeaderBoardSuccess -= OnGetBestTimeSuccess;
            MonoBehaviourExSingleton<GameRoom>.Instance.OnGetMyLeaderBoardFail -= OnGetBestTimeFail;
        }
    }
}
