/*
 * Registration form. The two password inputs report their values through submit callbacks, which
 * store them, while the username and email are read from labels when Create Account is clicked.
 * CheckFields runs its checks in order and shows an error popup for the first one that fails. When
 * all pass, the form shows a busy indicator and subscribes to the GameRoom register events before
 * calling Register. Whichever result handler runs hides the indicator and unsubscribes both
 * handlers, so the next attempt does not start with leftover subscriptions.
 */
using System.Text.RegularExpressions;

public class RegistrationStarter : IWindowStarter
{
	public string GetGroup()
	{
		return "Registration";
	}

	public string GetName()
	{
		return "Register";
	}

	public void SetupModels(ViewController viewController)
	{
	}
}

public class RegistrationView : MahjongViewController, IBackButtonProcessor
{
	public UILabel Username;
	public UILabel Email;
	/// <summary>
	/// These are updated only when a password input is submitted, so a field that was never
	/// submitted still counts as empty and fails the length check.
	/// </summary>
	private string password = string.Empty;
	private string passwordConfirm = string.Empty;

	public void OnPasswordSubmit()
	{
		password = UIInput.current.value;
	}

	public void OnConfirmPasswordSubmit()
	{
		passwordConfirm = UIInput.current.value;
	}

	public void OnCreateAccountClick()
	{
		if (!CheckFields())
			return;
		
		InputHelper.ShowActivityView();
        // Both handlers are attached before Register is called, so a result raised during the call
        // is not missed.
        GameRoom.Instance.OnRegisterFail += OnRegisterFail;
        GameRoom.Instance.OnRegisterSucess += OnRegisterSucess;
        GameRoom.Instance.Register(Username.text, Email.text, password);
    }

	void OnRegisterSucess()
	{
		InputHelper.HideActivityView();
        GameRoom.Instance.OnRegisterSucess -= OnRegisterSucess;
        GameRoom.Instance.OnRegisterFail -= OnRegisterFail;
		var page = InstancesManager.WindowsManager.CreateWindow<RegistrationSuccessPopupView>(new RegistrationSuccessPopupStarter()).View;
		page.Show();
		// The form closes only when the success popup is closed.
		page.OnWindowClosed += delegate
		{
			Close();
		};
	}

	void OnRegisterFail(GameRoom.RegisterFailReason reason)
	{
		InputHelper.HideActivityView();
        GameRoom.Instance.OnRegisterSucess -= OnRegisterSucess;
        GameRoom.Instance.OnRegisterFail -= OnRegisterFail;
		switch (reason)
		{
			case GameRoom.RegisterFailReason.UsernameUsed:
				InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.RegistrationUsernameError)).View.Show();
				break;
			case GameRoom.RegisterFailReason.EmailUsed:
				InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.RegistrationEmailUsedError)).View.Show();
				break;
			case GameRoom.RegisterFailReason.Error:
				InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.Error)).View.Show();
				break;
			case GameRoom.RegisterFailReason.Timeout:
				InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.TimeoutError)).View.Show();
				break;
		    case GameRoom.RegisterFailReason.Offline:
		        InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.Offline)).View.Show();
		        break;
            default:
				// Any reason not listed above throws instead of showing a popup; by this point the
				// indicator is already hidden and the handlers removed.
				throw new System.ArgumentOutOfRangeException("reason", reason, null);
		}
	}

	public void OnSignInClick()
	{
		Close();
	}

	public override void OnBackButton()
	{
		Close();
	}

	bool CheckFields()
	{
		if (Username.text.Length == 0)
		{
			InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.RegistratiotNoUsernameError)).View.Show();
			return false;
		}

		// Length is checked before equality. For example, a five-character password fails here
		// even when both entries match.
		if (password.Length < 6)
		{
			InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.RegistratiotPasswordSmallError)).View.Show();
			return false;
		}

		if (password != passwordConfirm)
		{
			InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.RegistratiotPasswordsNotSameError)).View.Show();
			return false;
		}

		// Matched ignoring case, so uppercase letters in the email meet the [0-9a-z] classes.
		if (!Regex.IsMatch(Email.text, @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase))
		{
			InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.RegistrationEmailWrongError)).View.Show();
			return false;
		}

		return true;
	}
}
