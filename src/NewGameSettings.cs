/// <summary>
/// Read-only bundle of new-game options: a time-control mode from the nested enum, a layout index
/// and the per-move and per-game time limits, all set once through the constructor. Default gives
/// no time control, layout 0, 30 per move and 600 per game.
/// </summary>
public class NewGameSettings
{
	private readonly NewGameSettings.TimeControl time;
	private readonly int timePerMove;
	private readonly int timePerGame;
	private readonly int layout;

	public enum TimeControl
	{
		NoTimeControl,
		TimePerMove,
		TimePerGame,
	}

	public NewGameSettings(NewGameSettings.TimeControl time, int layout, int timePerMove , int timePerGame)
	{
		this.time = time;
		this.layout = layout;
        this.timePerMove = timePerMove;
		this.timePerGame = timePerGame;
	}

	public NewGameSettings.TimeControl Time
	{
		get
		{
			return time;
		}
	}

	public int TimePerMove
	{
		get
		{
			return timePerMove;
		}
	}

	public int TimePerGame
	{
		get
		{
			return timePerGame;
		}
	}

	public int Layout
	{
		get
		{
			return layout;
		}
	}

	public static NewGameSettings Default
	{
		get
		{
			return new NewGameSettings(NewGameSettings.TimeControl.NoTimeControl, 0, 30, 600);
		}
	}
}
