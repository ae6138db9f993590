/*
 * Yes/No confirmation popup whose starter sets no models; each button raises its own event for
 * whoever subscribed and then closes, and the back button counts as No.
 */
using System;

public class ChangeTimeControlPopupStarter : IWindowStarter
{
	public string GetGroup()
	{
		return "Popups";
	}

	public string GetName()
	{
		return "ChangeTimeControlPopup";
	}

	public void SetupModels(ViewController viewController)
	{

	}
}

public class ChangeTimeControlPopupView : MahjongViewController, IBackButtonProcessor
{
	public event Action OnYes;
	public event Action OnNo;

	public void OnYesClick()
	{
		if (OnYes != null)
			OnYes();
		Close();
	}

	public void OnNoClick()
	{
		if (OnNo != null)
			OnNo();
		Close();
	}

	public override void OnBackButton()
	{
		OnNoClick();
	}
}
