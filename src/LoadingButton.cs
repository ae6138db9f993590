/*
 * Keeps a button in step with GameRoom's online status. Refresh reads the status and either
 * re-enables the button and runs OnLogged or OnNotLogged, or disables it and shows LoadingSprite
 * while a session is created or a login runs. In the second case it waits on the matching GameRoom
 * success or fail event. Outside the full version it always acts as logged in. Each handler
 * removes itself from GameRoom when it runs, and OnDestroy removes all of them.
 */
using System;
using UnityEngine;

public class LoadingButton : MonoBehaviourEx {

    public BoxCollider ButtonCollider;
    public UISprite LoadingSprite;

    public EventDelegate OnLogged;
    public EventDelegate OnNotLogged;

    public void Refresh() {
        if (!Mahjong.FullVersion) {
            Logged();
            return;
        }
        // Removes earlier Refresh subscriptions first, so repeated calls leave at most one of
        // each.
        GameRoom.Instance.OnStartCreatingNewGamerSession -= this.Refresh;
        GameRoom.Instance.OnStartLogin -= this.Refresh;
        switch (GameRoom.Instance.Status) {
        case GameRoom.WebStatus.Offline:
            // Offline changes nothing on screen; Refresh runs again once session creation starts.
            GameRoom.Instance.OnStartCreatingNewGamerSession += this.Refresh;
            break;
        case GameRoom.WebStatus.NotLogged:
            NotLogged();
            // After showing the not-logged state, Refresh runs again when a login starts.
            GameRoom.Instance.OnStartLogin += this.Refresh;
            break;
        case GameRoom.WebStatus.CreatingSession:
            CreatingSession();
            break;
        case GameRoom.WebStatus.Logging:
            Loggining();
            break;
        case GameRoom.WebStatus.Logged:
            Logged();
            break;
        default:
            throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Blocks clicks and shows the sprite until creation succeeds or fails; unlike Loggining, no
    /// spin is started here.
    /// </summary>
    private void CreatingSession() {
        GameRoom.Instance.OnCreateNewGamerSessionSuccess += OnCreateNewGamerSessionSuccess;
        GameRoom.Instance.OnCreateNewGamerSessionFail += OnCreateNewGamerSessionFail;
        ButtonCollider.enabled = false;
        LoadingSprite.enabled = true;
    }

    private void OnCreateNewGamerSessionFail(GameRoom.FailReason obj) {
        GameRoom.Instance.OnCreateNewGamerSessionSuccess -= OnCreateNewGamerSessionSuccess;
        GameRoom.Instance.OnCreateNewGamerSessionFail -= OnCreateNewGamerSessionFail;
        NotLogged();
    }

    private void OnCreateNewGamerSessionSuccess() {
        GameRoom.Instance.OnCreateNewGamerSessionSuccess -= OnCreateNewGamerSessionSuccess;
        GameRoom.Instance.OnCreateNewGamerSessionFail -= OnCreateNewGamerSessionFail;
        // Refreshes one second later instead of at once.
        LeanTween.delayedCall(this.Refresh, 1);
    }

    private void Loggining() {
        GameRoom.Instance.OnLoginSuccess += OnLoginSuccess;
        GameRoom.Instance.OnLoginFail += OnLoginFail;
        ButtonCollider.enabled = false;
        LoadingSprite.enabled = true;
        // Spins this object from 0 to -360 degrees over 1.3 seconds and repeats without end
        // (setRepeat(-1)); Logged, NotLogged and OnDestroy cancel it.
        LeanTween.value(this.gameObject, Rotate, 0, -360, 1.3f).setRepeat(-1);
    }

    private void OnLoginFail(GameRoom.FailReason obj) {
        GameRoom.Instance.OnLoginSuccess -= OnLoginSuccess;
        GameRoom.Instance.OnLoginFail -= OnLoginFail;
        NotLogged();
    }

    private void OnLoginSuccess() {
        GameRoom.Instance.OnLoginSuccess -= OnLoginSuccess;
        GameRoom.Instance.OnLoginFail -= OnLoginFail;
        Logged();
    }

    /// <summary>
    /// Both end states restore clicks, hide the sprite, stop any spin and run their EventDelegate.
    /// </summary>
    private void Logged() {
        ButtonCollider.enabled = true;
        LoadingSprite.enabled = false;
        LeanTween.cancel(this.gameObject);
        OnLogged.Execute();
    }

    private void NotLogged() {
        ButtonCollider.enabled = true;
        LoadingSprite.enabled = false;
        LeanTween.cancel(this.gameObject);
        OnNotLogged.Execute();
    }

    /// <summary>
    /// Removes every GameRoom handler this class can add; the null check covers GameRoom.Instance
    /// being gone.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        LeanTween.cancel(this.gameObject);
        if (GameRoom.Instance != null) {
            GameRoom.Instance.OnLoginSuccess -= OnLoginSuccess;
            GameRoom.Instance.OnLoginFail -= OnLoginFail;
            GameRoom.Instance.OnCreateNewGamerSessionSuccess -= OnCreateNewGamerSessionSuccess;
            GameRoom.Instance.OnCreateNewGamerSessionFail -= OnCreateNewGamerSessionFail;
            GameRoom.Instance.OnStartCreatingNewGamerSession -= this.Refresh;
            GameRoom.Instance.OnStartLogin -= this.Refresh;
        }
    }

    /// <summary>
    /// Tween callback that sets the z rotation to the tweened angle.
    /// </summary>
    private void Rotate(float euler) {
        this.transform.localRotation = Quaternion.Euler(0, 0, euler);
    }
}
