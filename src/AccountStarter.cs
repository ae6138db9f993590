/// <summary>
/// Стартер для вьюхи AccountView.
/// </summary>
public class AccountStarter : IWindowStarter
{
    /// <summary>
    /// Сколько игр сыграно.
    /// </summary>
    private readonly int gamesPlayed;

    /// <summary>
    /// Количество побед.
    /// </summary>
    private readonly int gamesWon;

    /// <summary>
    /// Продолжительность всех игр.
    /// </summary>
    private readonly long totalGameTime;

    /// <summary>
    /// Код текущего пасьянса.
    /// </summary>
    private readonly string currentCode;

    /// <summary>
    /// Тип контроля времени.
    /// </summary>
    private readonly int timeControl;

    /// <summary>
    /// Holds the values until SetupModels copies them into the view; nothing here validates or
    /// changes them.
    /// </summary>
    public AccountStarter(int gamesPlayed, int gamesWon, long totalGameTime, string currentCode, int timeControl)
    {
        this.gamesPlayed = gamesPlayed;
        this.gamesWon = gamesWon;
        this.totalGameTime = totalGameTime;
        this.currentCode = currentCode;
        this.timeControl = timeControl;
    }

    public string GetGroup()
    {
        return "Account";
    }

    public string GetName()
    {
        // Screens that pass the 4:3 check or match ratio 1.5 get the "Account43" layout; every
        // other ratio uses "Account".
        if (Extensions.IsScreen43() || Extensions.IsScreenRatio(1.5f))
        {
            return "Account43";
        }
        return "Account";
    }

    /// <summary>
    /// Each cast assumes an AccountView; any other controller gives null and the first assignment
    /// throws NullReferenceException.
    /// </summary>
    public void SetupModels(ViewController viewController)
    {
        (viewController as AccountView).GamesPlayed = gamesPlayed;
        (viewController as AccountView).GamesWon = gamesWon;
        (viewController as AccountView).TotalGameTime = totalGameTime;
        (viewController as AccountView).CurrentCode = currentCode;
        (viewController as AccountView).TimeControl = timeControl;
    }
}
