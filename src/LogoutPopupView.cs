/*
 * Logout confirmation popup. Yes closes it first and then raises OnLogout, so subscribers act
 * after the popup is gone; No and back close without raising anything.
 */
using System;

public class LogoutPopupStarter : IWindowStarter
{
	public string GetGroup()
	{
		return "Popups";
	}

	public string GetName()
	{
		return "LogoutPopup";
	}

	public void SetupModels(ViewController viewController)
	{

	}
}

public class LogoutPopupView : MahjongViewController, IBackButtonProcessor
{
	public event Action OnLogout;

	public void OnYesClick()
	{
		Close();
		if (OnLogout != null)
			OnLogout();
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
