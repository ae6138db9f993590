/*
 * Popup shown when the board has no matches left. It offers a reshuffle when the flag allows one,
 * or ending the game. Ending follows the same flow as cancelling but is recorded as a loss: result
 * commit in the full version, the games-played count, Lose and LoseHints events, and then the
 * game-over window of type GameOver, before the board is cleared.
 */
using GameAnalyticsSDK;

public class NoMoreMatchesView : MahjongViewController, IBackButtonProcessor
{
    public bool CanReshuffle;
    public UISprite ReshuffleButton;

    public override void Init()
    {
        base.Init();
        if (!CanReshuffle)
        {
            // A disallowed reshuffle only dims the button; the guard in the click handler is what
            // actually blocks it.
            ReshuffleButton.alpha = 0.3f;
        }
    }

    public void OnReshuffleClick()
    {
        if (!CanReshuffle) return;

        Mahjong.Instance.Reshuffle();
        Close();
    }

    public void OnFinishClick()
    {
        Close();

        var layerListModel = CurrentGameState.Instance.GetModel<LayerListModel>("Layers.LayerListModel");

        if (Mahjong.FullVersion)
            GameRoom.Instance.CommitGameResult(layerListModel.GetIDFromName(Mahjong.Instance.LayoutName), Mahjong.Instance.TotalTime, false, true);

        PlayerController.Instance.PlayerInfo.GamesPlayed++;

        GameAnalytics.NewDesignEvent("Game:" + PlayerController.Instance.StartLayout.Name + ":Lose", Mahjong.Instance.TotalTime);
        GameAnalytics.NewDesignEvent("Game:" + PlayerController.Instance.StartLayout.Name + ":LoseHints", Mahjong.Instance.HintsCount);

        InstancesManager.WindowsManager.CreateWindow<GameCanceledView>(new GameCanceledStarter(layerListModel.GetLocIDFromName(Mahjong.Instance.LayoutName), layerListModel.GetIDFromName(Mahjong.Instance.LayoutName), Mahjong.Instance.TotalTime, Mahjong.Instance.GetBestTime(), GameCanceledView.GameOverType.GameOver)).View.Show();

        Mahjong.Instance.Clear();
    }

    /// <summary>
    /// The back button does nothing here, so the player has to choose one of the two buttons.
    /// </summary>
    public override void OnBackButton()
    {
    }
}
