/*
 * Shows the end-of-game window for a lost, timed-out or canceled game: a title chosen by GameOver,
 * the layout name, the player's time and a best time. GameCanceledStarter.SetupModels fills its
 * public fields, and Init reads them. In the full version while logged in, the best time comes
 * from the leaderboard after the window is shown, with LoadingPoints visible until a callback
 * arrives; otherwise the local BestTime is used. A best time of 0 from either source leaves the
 * best-time label empty. The window fades in and out through its alpha.
 */
using System;
using GoogleAnalysis;
using Holoville.HOTween;
using Prime31;
using UnityEngine;

public class GameCanceledView : MahjongViewController, IBackButtonProcessor
{
    public enum GameOverType
    {
        GameOver,
        TimeOver,
        GameCanceled
    }

    public UILabel TitleLabel;
    public UILabel LayoutLabel;
    public UILabel YourTimeLabel;
    public UILabel BestTimeLabel;

    public string LayoutName;
    public string LayoutID;
    public long YourTime;
    public long BestTime;
    public GameObject LoadingPoints;
    /// <summary>
    /// Selects the title in Init; a value outside the three cases throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public GameOverType GameOver;

    public override void Init()
    {
        // Placeholder without a time, kept while the leaderboard request is pending.
        BestTimeLabel.text = LocalizationManager.GetLocalizedString("ID_Text_GameCanceled_BestTime");

        if (!Mahjong.FullVersion || MonoBehaviourExSingleton<GameRoom>.Instance.Status != GameRoom.WebStatus.Logged)
        {
            LoadingPoints.SetActive(false);
            // 0 means no stored best time, so the label is cleared rather than showing a zero
            // time.
            if (BestTime != 0)
            {
                BestTimeLabel.text = LocalizationManager.GetLocalizedString("ID_Text_GameCanceled_BestTime") + TimeConverter.GetTotalHours(BestTime) + LocalizationManager.GetLocalizedString("ID_Text_Hours") + TimeConverter.GetMinutes(BestTime) + LocalizationManager.GetLocalizedString("ID_Text_Minutes") + TimeConverter.GetSeconds(BestTime) + LocalizationManager.GetLocalizedString("ID_Text_Seconds");
            }
            else
            {
                BestTimeLabel.text = string.Empty;
            }
        }
        else
        {
            // Deferred until the window is shown; GetLeaderboard detaches itself, so only one
            // request is sent.
            OnWindowWasShown += GetLeaderboard;
        }
        switch (GameOver)
        {
            case GameOverType.GameOver:
                TitleLabel.text = LocalizationManager.GetLocalizedString("ID_Text_GameCanceled_GameOver");
                break;
            case GameOverType.TimeOver:
                TitleLabel.text = LocalizationManager.GetLocalizedString("ID_Text_GameCanceled_TimeOff");
                break;
            case GameOverType.GameCanceled:
                TitleLabel.text = LocalizationManager.GetLocalizedString("ID_Text_GameCanceled_GameCanceled");
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        LayoutLabel.text = LocalizationManager.GetLocalizedString("ID_Text_GameCanceled_Layout") + LocalizationManager.GetLocalizedString(LayoutName);
        YourTimeLabel.text = LocalizationManager.GetLocalizedString("ID_Text_GameCanceled_YourTime") + TimeConverter.GetTotalHours(YourTime) + LocalizationManager.GetLocalizedString("ID_Text_Hours") + TimeConverter.GetMinutes(YourTime) + LocalizationManager.GetLocalizedString("ID_Text_Minutes") + TimeConverter.GetSeconds(YourTime) + LocalizationManager.GetLocalizedString("ID_Text_Seconds");

        PlayerController.Instance.PlayerInfo.InNewgameMenu = true;

        base.Init();
    }

    private void GetLeaderboard(ViewController obj)
    {
        OnWindowWasShown -= GetLeaderboard;

        // Handlers are attached before the request is sent; whichever one fires first detaches
        // both.
        MonoBehaviourExSingleton<GameRoom>.Instance.OnGetMyLeaderBoardSuccess += OnGetBestTimeSuccess;
        MonoBehaviourExSingleton<GameRoom>.Instance.OnGetMyLeaderBoardFail += OnGetBestTimeFail;
        MonoBehaviourExSingleton<GameRoom>.Instance.GetMyLeaderBoard(LayoutID);
    }

    protected override void ShowAnimation()
    {
        // Fades from 0.01 to full alpha and calls OnShown when done; HideAnimation runs the
        // reverse and calls OnHidden.
        AnimateAlpha(0.01f, 1, OnShown);
    }

    protected override void HideAnimation()
    {
        AnimateAlpha(1, 0.01f, OnHidden);
    }

    public void OnNextClick()
    {
        var newGame = InstancesManager.WindowsManager.CreateWindow<NewGameView>(new NewGameStarter());
        newGame.View.Show();
        Close();
    }

    public void OnReplayClick()
    {
        // Clears the new-game menu flag set in Init before restarting through Mahjong.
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
        MonoBehaviourExSingleton<GameRoom>.Instance.OnGetMyLeaderBoardSuccess -= OnGetBestTimeSuccess;
        MonoBehaviourExSingleton<GameRoom>.Instance.OnGetMyLeaderBoardFail -= OnGetBestTimeFail;
        LoadingPoints.SetActive(false);
        // Unlike the failure path, a server value of 0 clears the label instead of falling back to
        // the local BestTime.
        if (bestTime != 0)
        {
            BestTimeLabel.text = LocalizationManager.GetLocalizedString("ID_Text_GameCanceled_BestTime") + TimeConverter.GetTotalHours(bestTime) + LocalizationManager.GetLocalizedString("ID_Text_Hours") + TimeConverter.GetMinutes(bestTime) + LocalizationManager.GetLocalizedString("ID_Text_Minutes") + TimeConverter.GetSeconds(bestTime) + LocalizationManager.GetLocalizedString("ID_Text_Seconds");
        }
        else
        {
            BestTimeLabel.text = string.Empty;
        }
    }

    private void OnGetBestTimeFail(GameRoom.FailReason reason)
    {
        MonoBehaviourExSingleton<GameRoom>.Instance.OnGetMyLeaderBoardSuccess -= OnGetBestTimeSuccess;
        MonoBehaviourExSingleton<GameRoom>.Instance.OnGetMyLeaderBoardFail -= OnGetBestTimeFail;
        LoadingPoints.SetActive(false);
        // The error is shown first, and the local BestTime then stands in for the missing server
        // value.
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
        // Removes the leaderboard handlers if the window is destroyed before a reply, as long as
        // GameRoom still exists.
        if (MonoBehaviourExSingleton<GameRoom>.Instance != null)
        {
            MonoBehaviourExSingleton<GameRoom>.Instance.OnGetMyLeaderBoardSuccess -= OnGetBestTimeSuccess;
            MonoBehaviourExSingleton<GameRoom>.Instance.OnGetMyLeaderBoardFail -= OnGetBestTimeFail;
        }
    }
}
