/*
 * Password-restore form. The email label is checked against the same pattern used at registration,
 * and if it does not match, an error popup appears and no request is sent. A valid email shows the
 * busy indicator and starts a GameRoom restore request. Each result handler hides the indicator
 * and detaches itself and the other handler, so a later send starts with fresh subscriptions.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class RestorePasswordStarter : IWindowStarter
{
	public string GetGroup()
	{
		return "RestorePassword";
	}

	public string GetName()
	{
		return "RestorePassword";
	}

	public void SetupModels(ViewController viewController)
	{
	}
}

public class RestorePasswordView : MahjongViewController, IBackButtonProcessor
{
	public UILabel EmailLabel;

	public override void OnBackButton()
	{
        Close();
	}

	public void OnSendPasswordClick()
	{
	    // The same email pattern as in RegistrationView, split across two strings, also ignoring case.
	    if (!Regex.IsMatch(EmailLabel.text, @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))"
                                            + @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase))
	    {
	        InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.RestoreEmailWrongError)).View.Show();
	        return;
	    }

	    // Handlers are attached before RestorePassword is called so that a result raised during
	    // the call still reaches them.
	    InputHelper.ShowActivityView();
        GameRoom.Instance.OnRestorePasswordSuccess += OnRestorePasswordSuccess;
        GameRoom.Instance.OnRestorePasswordFail += OnRestorePasswordFail;
        GameRoom.Instance.RestorePassword(EmailLabel.text);
    }

    private void OnRestorePasswordSuccess()
    {
        InputHelper.HideActivityView();
        GameRoom.Instance.OnRestorePasswordSuccess -= OnRestorePasswordSuccess;
        GameRoom.Instance.OnRestorePasswordFail -= OnRestorePasswordFail;
        var errorView = InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.Information)).View;
        errorView.Show();
        // On success the form stays open behind the information popup and closes only when that
        // popup is dismissed.
        errorView.OnWindowClosed += delegate { Close(); };
    }

    private void OnRestorePasswordFail(GameRoom.FailReason reason)
    {
        InputHelper.HideActivityView();
        GameRoom.Instance.OnRestorePasswordSuccess -= OnRestorePasswordSuccess;
        GameRoom.Instance.OnRestorePasswordFail -= OnRestorePasswordFail;
        // FailReason.False gets the restore-specific popup; every other reason is passed to
        // Mahjong.ShowError.
        if(reason == GameRoom.FailReason.False)
            InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.RestorePasswordError)).View.Show();
        else
            Mahjong.ShowError(reason);
    }
}
