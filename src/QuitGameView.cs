/*
 * Quit confirmation popup with an empty starter. Yes quits the application through
 * InstancesManager.Quit without closing the popup; No and the back button only close it.
 */
using UnityEngine;

public class QuitGameStarter : IWindowStarter
{
	public string GetGroup()
	{
		return "Popups";
	}

	public string GetName()
	{
		return "QuitGamePopup";
	}

	public void SetupModels(ViewController viewController)
	{

	}
}

public class QuitGameView : MahjongViewController, IBackButtonProcessor
{
    public void OnYesClick()
    {
		InstancesManager.Quit();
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
