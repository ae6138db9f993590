/*
 * Drives the in-game HUD: the timer, the undo and hint buttons, an expanding settings panel, and
 * the account and revenge-match display. Init reads the current settings and subscribes to
 * Mahjong's time, match-animation and hint-time events and to GameRoom's login and logout;
 * OnDestroy removes these subscriptions. Timer text goes to whichever label TimerLabel points at,
 * and SetRevenge switches it to the revenge label. The settings panel opens in two LeanTween
 * stages, widening the background and then fading in the buttons, and closes in reverse order. A
 * click during an animation cancels the running tween and continues from the current width and
 * alpha.
 */
using System;
using GoogleAnalysis;
using Holoville.HOTween;
using UnityEngine;

public class GameInterfaceView : MahjongViewController, IBackButtonProcessor
{
    /// <summary>
    /// Points at TimerLabelStandartMode after Init and at TimerLabelRevengeMode after SetRevenge.
    /// UpdateTime writes only through this reference.
    /// </summary>
    private UILabel TimerLabel;
    public UILabel TimerLabelRevengeMode;
    public UILabel TimerLabelStandartMode;

    public GameObject UndoButton;

    public UISprite OptionsBackground;
    public UISprite SoundSprite;
    public UISprite EasyModeSprite;
    public UISprite ChangeBackgoundSprite;
    public UISprite ChangeEffectSprite;
    public UISprite TurnOffSprite;
    public UISprite[] ButtonsBackgrounds;
    /// <summary>
    /// Collapsed and expanded widths of OptionsBackground. The tween durations are times for the
    /// full range, scaled by how much of the range is left.
    /// </summary>
    private const int startSize = 82;
    private const int endSize = 546;
    private const float timeResizeTween = .1f;
    private const float timeAlphaTween = .1f;

    public UITexture MyAvaTexture;
    public UILabel MyNameLabel;
    public UITexture EnemyAvaTexture;
    public UILabel EnemyNameLabel;
    public UILabel EnemyTimeLabel;
    public GameObject RevengeObjects;

    public GameObject AccountButtonObject;
    public GameObject MyAvatarObject;

    public UILabel HintTimerLabel;
    public BoxCollider HintButtonCollider;
    public UISprite HintButtonSprite;
    public UISprite HintButtonBGSprite;

    public GameObject BackToEditorButton;

    public event Action OnSettingsOpen;
    public event Action OnSettingsClose;

    /// <summary>
    /// Toggled on every settings click, after the open or close animation has been started.
    /// </summary>
    private bool optionsOpen;
    /// <summary>
    /// Once SetRevenge sets this, nothing here clears it, and UpdateTime then shows total elapsed
    /// time whatever the time control.
    /// </summary>
    private bool revengeMode;
    private SettingsModel settingsModel;

    /// <summary>
    /// Indexed with Convert.ToInt32 of a bool: false picks index 0 and true picks index 1.
    /// </summary>
    private readonly string[] soundSpriteStrings = new string[2] { "Sound_off_button", "sound_button" };
    private readonly string[] easyModeStrings = new string[2] { "eyes_closed_button", "eyes_open_button" };

    public override void Init()
    {
        BackToEditorButton.SetActive(Mahjong.inEditor);
        settingsModel = CurrentGameState.Instance.GetModel<SettingsModel>("Settings.AudioSettings");
        EasyModeSprite.spriteName = easyModeStrings[Convert.ToInt32(Mahjong.Instance.EasyMode)];
        SoundSprite.spriteName = soundSpriteStrings[Convert.ToInt32(settingsModel.SoundEnabled)];
        Mahjong.Instance.OnTimeChange += UpdateTime;
        Mahjong.Instance.OnMatchAnimEnd += UpdateUndoButton;
        // The undo button starts visible only if Mahjong reports that an undo is possible.
        UndoButton.SetActive(Mahjong.Instance.CanUndo);
        TimerLabel = TimerLabelStandartMode;
        Mahjong.Instance.OnHintTimeChange += UpdateHintTime;

        // Applies the current login state now, then subscribes for later changes.
        if (MonoBehaviourExSingleton<GameRoom>.Instance.Status == GameRoom.WebStatus.Logged)
        {
            Login();
        }
        else
        {
            Logout();
        }
        MonoBehaviourExSingleton<GameRoom>.Instance.OnLoginSuccess += Login;
        MonoBehaviourExSingleton<GameRoom>.Instance.OnLogoutSuccess += Logout;

        base.Init();
    }

    private void UpdateHintTime(int time)
    {
        // 0 means the hint is available: the button is clickable and opaque, with no countdown.
        // Any other value shows the count, dims the button to half alpha and disables its
        // collider.
        if (time == 0)
        {
            HintButtonCollider.enabled = true;
            HintButtonBGSprite.alpha = 1;
            HintButtonSprite.alpha = 1;
            HintTimerLabel.text = string.Empty;
        }
        else
        {
            HintTimerLabel.text = time.ToString();
            HintButtonBGSprite.alpha = .5f;
            HintButtonSprite.alpha = .5f;
            HintButtonCollider.enabled = false;
        }
    }
    

    public void OnAccountClick()
    {
        // A snapshot of the player's statistics at click time is passed to AccountView.
        var overAllTime = PlayerController.Instance.PlayerInfo.OverallTime;
        var playedGames = PlayerController.Instance.PlayerInfo.GamesPlayed;
        var wonGames = PlayerController.Instance.PlayerInfo.GamesWon;
        var currentCode = Mahjong.Instance.CurrentCode;
        var timeControl = (int)PlayerController.Instance.PlayerInfo.TimeControl;
        var accountView = InstancesManager.WindowsManager.CreateWindow<AccountView>(new AccountStarter(playedGames, wonGames, overAllTime, currentCode, timeControl)).View;
        // A time-control change made in the account window restarts the game.
        accountView.OnTimeControlChange += OnTimeControlChange;
        accountView.Show();
        Mahjong.Instance.PauseTimerForUI(accountView);
    }

    private void OnTimeControlChange()
    {
        Mahjong.Instance.Restart(false);
    }

    private void UpdateUndoButton()
    {
        // Shows the button after each match animation ends, without checking CanUndo.
        UndoButton.SetActive(true);
    }

    public void OnHintClick()
    {
        Mahjong.Instance.ShowHint();
    }

    public void OnSettingsClick()
    {
        // Cancels any open or close tween still running on this object, so the new animation
        // starts from the current width and alpha.
        LeanTween.cancel(gameObject);
        if (!optionsOpen)
        {
            if (OnSettingsOpen != null) OnSettingsOpen();
            OptionsBackground.gameObject.SetActive(true);
            // The widening tween is started through LeanTween.delayedCall and fades the buttons in
            // once it finishes.
            LeanTween.delayedCall(gameObject, () =>
            {
                // Duration scales with the remaining distance. From width 82 it takes the full
                // 0.1; from a half-open 314 it takes 0.1*(546-314)/(546-82) = 0.05.
                LeanTween.value(gameObject, width => { OptionsBackground.width = (int)width; },
                    OptionsBackground.width, endSize, timeResizeTween*(endSize - OptionsBackground.width)/(endSize - startSize)).setOnComplete(ShowAddinationalButtons);}, 1);
        }
        else
        {
            if (OnSettingsClose != null) OnSettingsClose();
            // Closing disables the button colliders before the fade, so the buttons cannot be
            // pressed while they disappear.
            HideAddinationalButtons();
        }
        optionsOpen = !optionsOpen;
    }

    private void ShowAddinationalButtons()
    {
        // SoundSprite's alpha stands for all panel sprites because ChangeAlpha sets them together.
        // From alpha 0.4 the fade takes 0.1*(1-0.4) = 0.06.
        LeanTween.value(gameObject, ChangeAlpha, SoundSprite.alpha, 1f, timeAlphaTween*(1F - SoundSprite.alpha)).setOnComplete(EndShow);
    }

    /// <summary>
    /// Colliders are enabled only after the fade-in completes.
    /// </summary>
    private void EndShow()
    {
        SoundSprite.gameObject.GetComponent<BoxCollider>().enabled = true;
        EasyModeSprite.gameObject.GetComponent<BoxCollider>().enabled = true;
        ChangeBackgoundSprite.gameObject.GetComponent<BoxCollider>().enabled = true;
        ChangeEffectSprite.gameObject.GetComponent<BoxCollider>().enabled = true;
        TurnOffSprite.gameObject.GetComponent<BoxCollider>().enabled = true;
    }

    private void HideAddinationalButtons()
    {
        SoundSprite.gameObject.GetComponent<BoxCollider>().enabled = false;
        EasyModeSprite.gameObject.GetComponent<BoxCollider>().enabled = false;
        ChangeBackgoundSprite.gameObject.GetComponent<BoxCollider>().enabled = false;
        ChangeEffectSprite.gameObject.GetComponent<BoxCollider>().enabled = false;
        TurnOffSprite.gameObject.GetComponent<BoxCollider>().enabled = false;
        LeanTween.value(gameObject, ChangeAlpha, SoundSprite.alpha, 0F, timeAlphaTween*SoundSprite.alpha).setOnComplete(HideOptionsBackground);
    }

    /// <summary>
    /// Runs after the fade-out. It shrinks the background back to 82 with a proportional duration,
    /// then deactivates it.
    /// </summary>
    private void HideOptionsBackground()
    {
        LeanTween.value(gameObject, width => { OptionsBackground.width = (int)width; }, OptionsBackground.width,
                    startSize, timeResizeTween*(OptionsBackground.width - startSize)/(endSize - startSize)).setOnComplete(() =>
                    {OptionsBackground.gameObject.SetActive(false);});
    }

    /// <summary>
    /// Applies one alpha to every option sprite and every button background, so they fade as a
    /// group.
    /// </summary>
    private void ChangeAlpha(float alpha)
    {
        SoundSprite.alpha = alpha;
        EasyModeSprite.alpha = alpha;
        ChangeBackgoundSprite.alpha = alpha;
        ChangeEffectSprite.alpha = alpha;
        TurnOffSprite.alpha = alpha;
        for(var i = 0; i < ButtonsBackgrounds.Length; i++)
            ButtonsBackgrounds[i].alpha = alpha;
    }

    

    public void OnEasyModeClick()
    {
        // The sprite is picked from the new value, so the icon matches the mode after the toggle.
        Mahjong.Instance.EasyMode = !Mahjong.Instance.EasyMode;
        EasyModeSprite.spriteName = easyModeStrings[Convert.ToInt32(Mahjong.Instance.EasyMode)];
    }

    public void OnSoundsClick()
    {
        // SoundEnabled is stored on the settings model obtained in Init.
        settingsModel.SoundEnabled = !settingsModel.SoundEnabled;
        SoundSprite.spriteName = soundSpriteStrings[Convert.ToInt32(settingsModel.SoundEnabled)];
    }

    public void OnTurnOffClick()
    {
        // The game timer is paused for the quit window, as it is for the account window.
        var quitGame = InstancesManager.WindowsManager.CreateWindow<QuitGameView>(new QuitGameStarter()).View;
        quitGame.Show();
        Mahjong.Instance.PauseTimerForUI(quitGame);
    }

    public override void OnBackButton()
    {
        Mahjong.Instance.OnBackClick();
    }

    public void OnUndoClick()
    {
        // Undo is ignored while a match animation plays. Afterwards the button hides when nothing
        // is left to undo.
        if (Mahjong.Instance.InMatchAnimation){return;}
        Mahjong.Instance.Undo();
        UndoButton.SetActive(Mahjong.Instance.CanUndo);
        
    }

    public void OnChangeBackgroundClock()
    {
        var backgroundModel = CurrentGameState.Instance.GetModel("Layers.BackgroundModel") as BackgroundModel;
        // Cycles through backgrounds: with three sprite names the index goes 0, 1, 2 and back to
        // 0. AtlasNames is read at the same index as SpriteNames.
        PlayerController.Instance.PlayerInfo.CurrentBackground++;
        if (PlayerController.Instance.PlayerInfo.CurrentBackground == backgroundModel.SpriteNames.Count)
        {
            PlayerController.Instance.PlayerInfo.CurrentBackground = 0;
        }
        Mahjong.Instance.Background.SetSprite(
            tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(backgroundModel.AtlasNames[
                PlayerController.Instance.PlayerInfo.CurrentBackground]),
            backgroundModel.SpriteNames[PlayerController.Instance.PlayerInfo.CurrentBackground]);
    }

    public void OnChangeEffectClick()
    {
        // Ignored during a match animation. The effect index cycles between 0 and 1, and a preview
        // animation is played.
        if (TileVision.IsMatchAnim) return;
        PlayerController.Instance.PlayerInfo.CurrentEffect++;
        if(PlayerController.Instance.PlayerInfo.CurrentEffect == 2)
        {
            PlayerController.Instance.PlayerInfo.CurrentEffect = 0;
        }
        Mahjong.Instance.ShowPreviwMatchAnim();
    }
 
    private void UpdateTime()
    {
        // In revenge mode, total elapsed time is shown as hours:minutes:seconds before the
        // time-control switch is reached.
        if (revengeMode)
        {
            var revTime = Mahjong.Instance.TotalTime;
            TimerLabel.text = TimeConverter.GetTotalHours(revTime) + ":" + TimeConverter.GetMinutes(revTime) +
                              ":" + TimeConverter.GetSeconds(revTime);
            return;
        }
        switch (Mahjong.Instance.TimeControl)
        {
            case NewGameSettings.TimeControl.NoTimeControl:
                var time = Mahjong.Instance.TotalTime;
                TimerLabel.text = TimeConverter.GetTotalHours(time) + ":" + TimeConverter.GetMinutes(time) +
                                  ":" + TimeConverter.GetSeconds(time);
                break;
            case NewGameSettings.TimeControl.TimePerMove:
                // Per-move control shows the current move's time as minutes:seconds.
                var moveTime = Mahjong.Instance.CurMoveTime;
                TimerLabel.text = TimeConverter.GetTotalMinutes(moveTime) + ":" + TimeConverter.GetSeconds(moveTime);
                break;
            case NewGameSettings.TimeControl.TimePerGame:
                // Shows what is left of the game budget: below 3600 as minutes:seconds, otherwise
                // as hours:minutes:seconds. With a budget of 4000 and 300 spent, 3700 remains and
                // takes the three-part form; with 500 spent, 3500 takes the two-part form.
                var gameTime = PlayerController.Instance.PlayerInfo.TimePerGame - Mahjong.Instance.TotalTime;
                if(gameTime < 3600)
                {
                    TimerLabel.text = TimeConverter.GetTotalMinutes(gameTime) + ":" + TimeConverter.GetSeconds(gameTime);
                }
                else
                {
                    TimerLabel.text = TimeConverter.GetTotalHours(gameTime) + ":" + TimeConverter.GetMinutes(gameTime) +
                    ":" + TimeConverter.GetSeconds(gameTime);
                }
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public void BackToEditor()
    {
        InstancesManager.LevelsManager.GoByWay("ToEditor");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        StopAllCoroutines();
        // Each singleton is checked for null before unsubscribing. The avatar handler is removed
        // too, in case a load is still pending.
        if (MonoBehaviourExSingleton<GameRoom>.Instance != null)
        {
            MonoBehaviourExSingleton<GameRoom>.Instance.OnLoginSuccess -= Login;
            MonoBehaviourExSingleton<GameRoom>.Instance.OnLogoutSuccess -= Logout;
            MonoBehaviourExSingleton<GameRoom>.Instance.OnAvatarLoad -= OnMyAvatarLoad;
        }
        if (Mahjong.Instance != null)
        {
            Mahjong.Instance.OnTimeChange -= UpdateTime;
            Mahjong.Instance.OnMatchAnimEnd -= UpdateUndoButton;
            Mahjong.Instance.OnHintTimeChange -= UpdateHintTime;
        }
        // Clearing the events drops every outside subscriber along with the view.
        OnSettingsOpen = null;
        OnSettingsClose = null;
    }

    public void SetRevenge(LeaderBoardInfo info)
    {
        revengeMode = true;
        // An avatar already on the info is used directly. Otherwise it is fetched from AvatarUrl,
        // and OnEnemyAvatarLoad applies it later.
        if (info.Avatar != null)
        {
            EnemyAvaTexture.mainTexture = info.Avatar;
        }
        else
        {
            MonoBehaviourExSingleton<GameRoom>.Instance.LoadPictureURL(this, info.AvatarUrl, OnEnemyAvatarLoad);
        }
        EnemyNameLabel.text = info.Nickname;
        EnemyTimeLabel.text = TimeConverter.GetTotalHours(info.Score) + ":" + TimeConverter.GetMinutes(info.Score) + ":" + TimeConverter.GetSeconds(info.Score);
        // Clears the standard label and redirects TimerLabel, so later UpdateTime calls write to
        // the revenge label, starting from 00:00:00.
        TimerLabelStandartMode.text = string.Empty;
        TimerLabel = TimerLabelRevengeMode;
        TimerLabel.text = "00:00:00";
        MyNameLabel.text = PlayerController.Instance.PlayerInfo.PlayerName;
        RevengeObjects.SetActive(true);
    }

    private void OnEnemyAvatarLoad(Texture2D obj)
    {
        EnemyAvaTexture.mainTexture = obj;
    }

    private void OnMyAvatarLoad()
    {
        // Detaches itself, so the texture is applied once for each Login that waited on it.
        MonoBehaviourExSingleton<GameRoom>.Instance.OnAvatarLoad -= OnMyAvatarLoad;
        MyAvaTexture.mainTexture = MonoBehaviourExSingleton<GameRoom>.Instance.AvatarTexture;
    }

    private void Login()
    {
        AccountButtonObject.SetActive(false);
        MyAvatarObject.SetActive(true);
        // If the avatar is not loaded yet, it is applied when GameRoom raises OnAvatarLoad.
        if (MonoBehaviourExSingleton<GameRoom>.Instance.AvatarTexture == null)
        {
            MonoBehaviourExSingleton<GameRoom>.Instance.OnAvatarLoad += OnMyAvatarLoad;
        }
        else
        {
            MyAvaTexture.mainTexture = MonoBehaviourExSingleton<GameRoom>.Instance.AvatarTexture;
        }
    }

    private void Logout()
    {
        AccountButtonObject.SetActive(true);
        MyAvatarObject.SetActive(false);
        // Removes a pending avatar handler, so a load that finishes after logout does not set the
        // texture.
        MonoBehaviourExSingleton<GameRoom>.Instance.OnAvatarLoad -= OnMyAvatarLoad;
    }
}
