/// <summary>
/// Carries the data for the game-canceled window: layout name, layout ID, the player's time, the
/// best time and the GameOverType. GetGroup and GetName both return "GameCanceled". SetupModels
/// copies each stored value onto the view's public fields, so the view it receives must be a
/// GameCanceledView.
/// </summary>
public class GameCanceledStarter: IWindowStarter
{
    private readonly string layout;
    private readonly string layoutID;
    private readonly long yourTime;
    private readonly GameCanceledView.GameOverType gameOver;
    private readonly long bestTime;

    public GameCanceledStarter(string layout, string layoutID, long yourTime, long bestTime, GameCanceledView.GameOverType gameOver)
    {
        this.layout = layout;
        this.layoutID = layoutID;
        this.yourTime = yourTime;
        this.bestTime = bestTime;
        this.gameOver = gameOver;
    }

    public string GetGroup()
    {
        return "GameCanceled";
    }

    public string GetName()
    {
        return "GameCanceled";
    }

    public void SetupModels(ViewController viewController)
    {
        (viewController as GameCanceledView).LayoutName = layout;
        (viewController as GameCanceledView).LayoutID = layoutID;
        (viewController as GameCanceledView).YourTime = yourTime;
        (viewController as GameCanceledView).GameOver = gameOver;
        (viewController as GameCanceledView).BestTime = bestTime;
    }
}
