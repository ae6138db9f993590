/// <summary>
/// Стартер для вьюхи CongratulationsView.
/// </summary>
public class CongratulationsStarter : IWindowStarter
{
    /// <summary>
    /// Использованный пасьянс.
    /// </summary>
    private readonly string layout;

    /// <summary>
    /// ID использованного пасьянса.
    /// </summary>
    private readonly string layoutID;

    /// <summary>
    /// Время игры.
    /// </summary>
    private readonly long yourTime;

    /// <summary>
    /// Лучшее время пасьянса.
    /// </summary>
    private readonly long bestTime;

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="layout"> Использованный пасьянс. </param>
    /// <param name="layoutID"> ID использованного пасьянса. </param>
    /// <param name="yourTime"> Время игры. </param>
    /// <param name="bestTime"> Лучшее время пасьянса. </param>
    public CongratulationsStarter(string layout, string layoutID, long yourTime, long bestTime)
    {
        // Stored until SetupModels passes them to the view unchanged.
        this.layout = layout;
        this.layoutID = layoutID;
        this.yourTime = yourTime;
        this.bestTime = bestTime;
    }

    public string GetGroup()
    {
        return "Congratulations";
    }

    /// <summary>
    /// A single layout serves every screen ratio, unlike AccountStarter.
    /// </summary>
    public string GetName()
    {
        return "Congratulations";
    }

    /// <summary>
    /// Each cast assumes a CongratulationsView; any other controller gives null and the first
    /// assignment throws NullReferenceException.
    /// </summary>
    public void SetupModels(ViewController viewController)
    {
        (viewController as CongratulationsView).LayoutName = layout;
        (viewController as CongratulationsView).LayoutID = layoutID;
        (viewController as CongratulationsView).YourTime = yourTime;
        (viewController as CongratulationsView).BestTime = bestTime;
    }
}
