/*
 * Login window offering email sign-in, social login, account creation and password recovery. Both
 * login paths subscribe to GameRoom's success and fail events and show the activity view.
 * Whichever event fires first unsubscribes both, hides the activity view, and either raises
 * OnLogin and closes or shows an error. The social path first waits for SocialManager's own
 * result, then logs into GameRoom with its AppToken.
 */
using System;
using UnityEngine;

public class LoginView : MahjongViewController, IBackButtonProcessor {
    public event Action OnLogin;

    public UILabel Email;
    public UIToggle RememberMeToggle;

    /// <summary>
    /// Set only by OnPasswordSubmit, so it stays empty if the password field never submits.
    /// </summary>
    private string password = string.Empty;

    public void OnFacebookClick() {
        SocialManager.OnLoginSuccessful += this.SocialManager_OnLoginSuccessful;
        SocialManager.OnLoginFailed += this.SocialManager_OnLoginFailed;
        InstancesManager.SocialManager.Login();
    }

    private void SocialManager_OnLoginFailed(string obj) {
        SocialManager.OnLoginSuccessful -= this.SocialManager_OnLoginSuccessful;
        SocialManager.OnLoginFailed -= this.SocialManager_OnLoginFailed;
        // A failed social login is reported the same way as a GameRoom error.
        this.OnLoginFail(GameRoom.FailReason.Error);
    }

    private void SocialManager_OnLoginSuccessful() {
        SocialManager.OnLoginSuccessful -= this.SocialManager_OnLoginSuccessful;
        SocialManager.OnLoginFailed -= this.SocialManager_OnLoginFailed;
        GameRoom.Instance.OnLoginSuccess += OnLoginSuccess;
        GameRoom.Instance.OnLoginFail += OnLoginFail;
        GameRoom.Instance.LoginFacebook(InstancesManager.SocialManager.AppToken);
        InputHelper.ShowActivityView();
    }

    
    public void OnSignInClick() {
        var playerInfo = Singleton<PlayerController>.Instance.PlayerInfo;
        // With the toggle off, any stored email and password are cleared, not just left unsaved.
        if (RememberMeToggle.value) {
            playerInfo.Email = Email.text;
            playerInfo.Password = password;
        } else {
            playerInfo.Email = string.Empty;
            playerInfo.Password = string.Empty;
        }
        InputHelper.ShowActivityView();
        GameRoom.Instance.OnLoginSuccess += OnLoginSuccess;
        GameRoom.Instance.OnLoginFail += OnLoginFail;
        GameRoom.Instance.Login(Email.text, password);
    }

    private void OnLoginSuccess() {
        GameRoom.Instance.OnLoginSuccess -= OnLoginSuccess;
        GameRoom.Instance.OnLoginFail -= OnLoginFail;
        InputHelper.HideActivityView();
        if (OnLogin != null) {
            OnLogin();
        }
        this.Close();
    }

    private void OnLoginFail(GameRoom.FailReason reason) {
        InputHelper.HideActivityView();
        GameRoom.Instance.OnLoginSuccess -= OnLoginSuccess;
        GameRoom.Instance.OnLoginFail -= OnLoginFail;
        // FailReason.False opens the authorization error popup, and every other reason goes to
        // Mahjong.ShowError.
        if (reason == GameRoom.FailReason.False) {
            InstancesManager.WindowsManager.CreateWindow<ErrorView>(new ErrorStarter(ErrorStarter.ErrorPopupType.AutorizationError)).View.Show();  
        } else {
            Mahjong.ShowError(reason);
        }
    }

    public void OnPasswordSubmit() {
        // Reads UIInput.current, so this must run from the password input's own callback.
        password = UIInput.current.value;
    }

    public void OnCreateAccountClick() {
        var reference = InstancesManager.WindowsManager.CreateWindow<RegistrationView>(new RegistrationStarter());
        reference.View.Show();
    }

    public void OnForgotPasswordClick() {
        var reference = InstancesManager.WindowsManager.CreateWindow<RestorePasswordView>(new RestorePasswordStarter());
        reference.View.Show();    
    }

    public override void OnBackButton() {
        this.Close();
    }
}
