/// <summary>
/// Window starter naming the UnlockNow group and window, with no models to set up.
/// </summary>
public class UnlockNowStarter : IWindowStarter
{
    public string GetGroup()
	{
		return "UnlockNow";
	}

	public string GetName()
	{
		return "UnlockNow";
	}

	public void SetupModels(ViewController viewController)
	{
	}
}
