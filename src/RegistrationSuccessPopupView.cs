/*
 * Registration-success popup whose starter sets no models; it closes on the back button, and
 * RegistrationView closes itself once this popup has closed.
 */
using UnityEngine;

public class RegistrationSuccessPopupStarter : IWindowStarter
{
	public string GetGroup()
	{
		return "Popups";
	}

	public string GetName()
	{
		return "RegistrationSuccessPopup";
	}

	public void SetupModels(ViewController viewController)
	{
	}
}

public class RegistrationSuccessPopupView : MahjongViewController, IBackButtonProcessor
{
	public override void OnBackButton()
	{
        Close();
	}
}
