/// <summary>
/// Opens the no-more-matches popup and passes it the flag for whether a reshuffle is allowed, which
/// SetupModels sets on the view.
/// </summary>
public class NoMoreMatchesStarter : IWindowStarter
{
	private readonly bool canReshuffle;
	
	public NoMoreMatchesStarter(bool canReshuffle)
	{
		this.canReshuffle = canReshuffle;
	}

	public string GetGroup()
	{
		return "Popups";
	}

	public string GetName()
	{
		return "NoMoreMatchesPopup";
	}

	public void SetupModels(ViewController viewController)
	{
		(viewController as NoMoreMatchesView).CanReshuffle = canReshuffle;
	}
}
