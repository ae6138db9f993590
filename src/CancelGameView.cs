/*
 * Confirmation popup for abandoning the current game. Yes commits the result in the full version,
 * counts the game as played, sends Cancel and CancelHints events to GameAnalytics, opens the
 * game-over window in its canceled mode and clears the board. No and the back button only close
 * the popup.
 */
using GameAnalyticsSDK;

public class CancelGameView : MahjongViewController, IBackButtonProcessor
{
    public void OnYesClick()
    {
        var layerListModel = CurrentGameState.Instance.GetModel<LayerListModel>("Layers.LayerListModel");

        if (Mahjong.FullVersion)
            GameRoom.Instance.CommitGameResult(layerListModel.GetIDFromName(Mahjong.Instance.LayoutName), Mahjong.Instance.TotalTime, false, true);

        PlayerController.Instance.PlayerInfo.GamesPlayed++;

        GameAnalytics.NewDesignEvent("Game:" + PlayerController.Instance.StartLayout.Name + ":Cancel", Mahjong.Instance.TotalTime);
        GameAnalytics.NewDesignEvent("Game:" + PlayerController.Instance.StartLayout.Name + ":CancelHints", Mahjong.Instance.HintsCount);

        // The window is built before Clear runs, so it reads the layout, total time and best time
        // of the game being abandoned.
        InstancesManager.WindowsManager.CreateWindow<GameCanceledView>(new GameCanceledStarter(layerListModel.GetLocIDFromName(Mahjong.Instance.LayoutName), layerListModel.GetIDFromName(Mahjong.Instance.LayoutName), Mahjong.Instance.TotalTime, Mahjong.Instance.GetBestTime(), GameCanceledView.GameOverType.GameCanceled)).View.Show();

        Mahjong.Instance.Clear();

        Close();
    }

    public void OnNoClick()
    {
        Close();
    }

    public override void OnBackButton()
    {
        OnNoClick();
    }
}
