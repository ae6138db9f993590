/*
 * Client for two game web services, run as a single Unity component: it opens and keeps alive a
 * server session, registers, logs in and out, and sends game results and leaderboard queries. Each
 * public call builds a POST form and starts a WaitForData coroutine, which waits for the reply and
 * hands it to a private success or fail handler; the handler parses the XML through WWWHelper,
 * updates status and raises the matching public event. Calls made while status is Offline go
 * through Reconnect, which creates a new session, logs in again when an email is stored, and then
 * runs the held action. The session ID, status, pending credentials and the pending reconnect
 * action are shared fields, so results depend on the order in which replies arrive. Results that
 * cannot be sent are queued in PlayerController's GameResults and resent after the next accepted
 * login.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameRoom : MonoBehaviourExSingleton<GameRoom>
{
    #region EventHandlers

    /// <summary>
    /// Most operations report through a Success/Fail pair. Transport failures arrive as the strings
    /// "Timeout", "Offline" or an error text, and the fail handlers map any other string, including
    /// an empty one, to Error. FailReason.False means the service replied but the reply was false
    /// or could not be parsed.
    /// </summary>
    public event Action OnStartCreatingNewGamerSession;
    public event Action OnCreateNewGamerSessionSuccess;
    public event Action<FailReason> OnCreateNewGamerSessionFail;

    public event Action OnProlongGamerSessionSuccess;
    public event Action<FailReason> OnProlongGamerSessionFail;

    public event Action OnRegisterSucess;
    public event Action<RegisterFailReason> OnRegisterFail;

    public event Action OnStartLogin;
    public event Action OnLoginSuccess;
    public event Action<FailReason> OnLoginFail;

    public event Action OnRestorePasswordSuccess;
    public event Action<FailReason> OnRestorePasswordFail;

    public event Action OnLogoutSuccess;
    public event Action<FailReason> OnLogoutFail;

    public event Action OnCommitGameResultSuccess;
    public event Action<FailReason> OnCommitGameResultFail;

    /// <summary>
    /// Private, so code outside this class cannot subscribe. They are raised only by the
    /// leaderboard commit handlers below.
    /// </summary>
    private event Action OnCommitLeaderBoardSuccess;
    private event Action<FailReason> OnCommitLeaderBoardFail;

    /// <summary>
    /// Receives only the score, and 0 when the reply could not be parsed. The Full variant below
    /// receives the whole parsed info, which can then be null.
    /// </summary>
    public event Action<long> OnGetMyLeaderBoardSuccess;
    public event Action<LeaderBoardInfo> OnGetMyLeaderBoardSuccessFull;
    public event Action<FailReason> OnGetMyLeaderBoardFail;

    /// <summary>
    /// Receives the list exactly as WWWHelper parses it from the reply; a null parse is reported
    /// through OnGetLeaderBoardFail instead.
    /// </summary>
    public event Action<ArrayList> OnGetLeaderBoardSuccess;
    public event Action<FailReason> OnGetLeaderBoardFail;

    public event Action<int> OnGetQuantityPlayersSuccess;
    public event Action<FailReason> OnGetQuantityPlayersFail;
    public event Action<Statistics> OnGetStatisticsSuccess;

    public event Action<FailReason> OnGetStatisticsFail;
    /// <summary>
    /// Raised after every avatar download attempt that actually starts, including failed ones, so
    /// AvatarTexture may be null when it fires.
    /// </summary>
    public event Action OnAvatarLoad;

    #endregion EventHandlers

    #region URLs

    /// <summary>
    /// Method names are appended directly, so the value must end with a slash. It serves session,
    /// account, avatar and leaderboard-commit calls through CreateWWW.
    /// </summary>
    private const string url = @"https://gameroom.example/Services/GameRoomWebService.asmx/";
    /// <summary>
    /// Base for game results, leaderboard queries and statistics, reached only through CreateWWW2.
    /// </summary>
    private const string url2 = @"https://gameroom.example/GamesServices/mahjongService.asmx/";

    #endregion URLs

    #region PublicProperties

    /// <summary>
    /// Read-only outside the class; only this class's handlers change the underlying field.
    /// </summary>
    public WebStatus Status { get { return status; } }

    #endregion PublicProperties

    #region Enums

    /// <summary>
    /// Usual path: Offline, then CreatingSession while a session is requested, NotLogged once it
    /// exists, Logging during a login request, Logged after a true login reply. Session failures
    /// fall back to Offline, and login failures fall back to NotLogged.
    /// </summary>
    public enum WebStatus
    {
        Offline,
        CreatingSession,
        NotLogged,
        Logging,
        Logged
    }

    /// <summary>
    /// Offline and Timeout come from WaitForData, Error from any other transport failure or an
    /// unparsable reply, and False from a reply the service sent as false.
    /// </summary>
    public enum FailReason
    {
        Offline,
        Timeout,
        Error,
        False
    }

    /// <summary>
    /// Separate from FailReason because registration can also fail on a name or email the service
    /// reports as taken.
    /// </summary>
    public enum RegisterFailReason
    {
        Timeout,
        UsernameUsed,
        EmailUsed,
        Error,
        Offline
    }

    #endregion Enums

    #region NestedTypes

    /// <summary>
    /// Filled by WWWHelper.GetStatisticsFromXML and handed to OnGetStatisticsSuccess; a null parse
    /// is reported as FailReason.False.
    /// </summary>
    public class Statistics
    {
        public int WinCount;
        public int GameCount;
        public long TotalTime;
    }

    #endregion NestedTypes

    #region PrivateProperties

    private WebStatus  status;
    /// <summary>
    /// Set only by OnLoadAvatarSuccess, either from the game user card or from the social network
    /// profile. It becomes null when a download fails.
    /// </summary>
    public  Texture2D  AvatarTexture;

    #endregion PrivateProperties

    #region PrivateFields

    /// <summary>
    /// In seconds, because WaitForData compares it with Time.time. CheckEmail triples it.
    /// </summary>
    private float             timeout       = 10.0f;
    /// <summary>
    /// Passed to every Timer created after a session is opened or a prolong reply arrives.
    /// </summary>
    private long              sessionTime   = 600000; //Время жизни сесии 10 минут

    /// <summary>
    /// Empty until a session reply gives a non-empty ID. Requests built before then send the empty
    /// value.
    /// </summary>
    private string            gamerSessionID = string.Empty;
    /// <summary>
    /// Replaced, not reused, every time a new timer is needed, and each new instance is subscribed
    /// to ProlongSession.
    /// </summary>
    private Timer             sessionTimer;

    /// <summary>
    /// Held between the asynchronous steps CheckScreenname, CheckEmail and Register, which take no
    /// arguments.
    /// </summary>
    private string            registerUsername;
    private string            registerEmail;
    private string            registerPassword;

    /// <summary>
    /// Kept in fields so Reconnect can run LoginStandart later through a parameterless delegate.
    /// </summary>
    private string            login_email;
    private string            login_password;

    /// <summary>
    /// Kept for the same reason, so the parameterless LoginFacebook overload can be run after a
    /// reconnect.
    /// </summary>
    private string            login_fbtoken;

    /// <summary>
    /// Read by the parameterless RestorePassword overload, directly or after Reconnect.
    /// </summary>
    private string            restorePassword_email;

    /// <summary>
    /// Holds one pending reconnect at a time. A later Reconnect call replaces both delegates.
    /// </summary>
    System.Action             curAction;
    System.Action<FailReason> curFailAction;

    #endregion PrivateFields

    #region Methods

    /// <summary>
    /// When an instance is already set, this component skips all setup. The status assignment only
    /// makes the default explicit, because Offline is the enum's first member and therefore the
    /// field's default value.
    /// </summary>
    protected override void Awake()
    {
        if (instance != null) return;
        instance = this;
        status = WebStatus.Offline;
    }

    /// <summary>
    /// A null form gets one empty field so the request always carries form data when posted.
    /// Callers pass only the method name, which is appended to url.
    /// </summary>
    WWW CreateWWW(string methodName, WWWForm form = null)
    {
        if (form == null)
        {
            form = new WWWForm();
            form.AddField(String.Empty, String.Empty);
        }
        return new WWW(url + methodName, form);
    }

    /// <summary>
    /// Same as CreateWWW but against url2. Callers choose the service by choosing the method.
    /// </summary>
    WWW CreateWWW2(string methodName, WWWForm form = null)
    {
        if (form == null)
        {
            form = new WWWForm();
            form.AddField(String.Empty, String.Empty);
        }
        return new WWW(url2 + methodName, form);
    }

    IEnumerator WaitForData(WWW www, float maxDelay, Action<string> OnResponceSuccess, Action<string> OnResponceFail)
    {
        // Checked before waiting, so with no network the fail callback runs at once during
        // StartCoroutine and status drops to Offline.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            status = WebStatus.Offline;
            if (OnResponceFail != null) OnResponceFail("Offline");
            yield break;
        }

        // Polls every 0.2 s against a deadline counted from the coroutine's start. With maxDelay
        // 10 and startTime 5.0 it stops polling at the first check after 15.0, so about 10.2 s is
        // the longest wait.
        float startTime = Time.time;
        while (!www.isDone && startTime + maxDelay > Time.time)
            yield return new WaitForSeconds(0.2f);
        // A request still unfinished at the deadline counts as a timeout, even if it completes
        // later; done is checked before error so both are not reported.
        if (!www.isDone)
        {
            Debug.Log("Timeout=" + maxDelay);
            if (OnResponceFail != null) OnResponceFail("Timeout");
        }
        else if (www.error != null)
        {
            Debug.Log("Error=" + www.error);
            if (OnResponceFail != null) OnResponceFail(www.error);
        }
        else
        {
            Debug.Log("Success");
            // Parsing is left to the callback, which receives the XML text unchanged.
            if (OnResponceSuccess != null) OnResponceSuccess(www.text);
        }
        Debug.Log("Finished Async URL request: " + (Time.time - startTime) + " seconds");
    }

    /// <summary>
    /// Same waiting logic as WaitForData, but the fail callback also receives the layout ID,
    /// victory flag and time of the commit, so it can queue the result for a later resend.
    /// </summary>
    IEnumerator WaitForDataGameResult(WWW www, float maxDelay, string layoutID, bool victory, long time, Action<string> OnResponceSuccess, Action<string, string, bool, long> OnResponceFail)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            status = WebStatus.Offline;
            if (OnResponceFail != null) OnResponceFail("Offline", layoutID, victory, time);
            yield break;
        }

        float startTime = Time.time;
        while (!www.isDone && startTime + maxDelay > Time.time)
            yield return new WaitForSeconds(0.2f);
        if (!www.isDone)
        {
            Debug.Log("Timeout=" + maxDelay);
            if (OnResponceFail != null) OnResponceFail("Timeout", layoutID, victory, time);
        }
        else if (www.error != null)
        {
            Debug.Log("Error=" + www.error);
            if (OnResponceFail != null) OnResponceFail(www.error, layoutID, victory, time);
        }
        else
        {
            Debug.Log("Success");
            if (OnResponceSuccess != null) OnResponceSuccess(www.text);
        }
        Debug.Log("Finished Async URL request: " + (Time.time - startTime) + " seconds");
    }

    /// <summary>
    /// Status becomes CreatingSession before the request starts, and the start event fires before
    /// the request so listeners can show progress.
    /// </summary>
    public void CreateNewGamerSession()
    {
        status = WebStatus.CreatingSession;

        if (OnStartCreatingNewGamerSession != null) OnStartCreatingNewGamerSession();
        WWWForm form = new WWWForm();
        form.AddField(@"SessionType", @"mobilemahjong");
        StartCoroutine(WaitForData(CreateWWW(@"CreateNewGamerSessionWithType", form), timeout, OnCreateNewGamerSessionCompletedSuccess, OnCreateNewGamerSessionCompletedFail));
        Debug.Log("CreateNewGamerSession " + gamerSessionID);
    }

    void OnCreateNewGamerSessionCompletedSuccess(string result)
    {
        // An empty ID from the reply is treated as a failed session, so status returns to Offline
        // and FailReason.Error is raised.
        gamerSessionID = WWWHelper.GetStringFromXML(result);
        if (gamerSessionID == string.Empty)
        {
            OnCreateNewGamerSessionCompletedFail(string.Empty);
            return;
        }
        Debug.Log("OnCreateNewGamerSessionCompletedSuccess " + gamerSessionID);
        status = WebStatus.NotLogged;
        if (OnCreateNewGamerSessionSuccess != null) OnCreateNewGamerSessionSuccess();

        // The prolong timer starts only after a session ID is stored and the success event has
        // fired.
        sessionTimer = new Timer(@"sessionTimer", sessionTime);
        sessionTimer.OnTimerFinished += ProlongSession;
        sessionTimer.Start();
    }

    /// <summary>
    /// Any failure leaves status Offline, which makes later public calls such as Login go through
    /// Reconnect.
    /// </summary>
    void OnCreateNewGamerSessionCompletedFail(string obj)
    {
        Debug.Log("OnCreateNewGamerSessionCompletedFail " + obj);
        status = WebStatus.Offline;
        if (OnCreateNewGamerSessionFail != null)
            if (obj == "Timeout") OnCreateNewGamerSessionFail(FailReason.Timeout);
            else if (obj == "Offline") OnCreateNewGamerSessionFail(FailReason.Offline);
            else OnCreateNewGamerSessionFail(FailReason.Error);
    }

    /// <summary>
    /// Adapts the timer's callback signature to the parameterless prolong call.
    /// </summary>
    void ProlongSession(Timer obj)
    {
        ProlongNewGamerSession();
    }

    /// <summary>
    /// Sends the current session ID. The reply handlers below create the next timer, so prolonging
    /// continues as long as replies arrive.
    /// </summary>
    public void ProlongNewGamerSession()
    {
        WWWForm form = new WWWForm();
        form.AddField(@"gamerSessionID", gamerSessionID);
        StartCoroutine(WaitForData(CreateWWW(@"ProlongGamerSession", form), timeout, OnProlongNewGamerSessionCompletedSuccess, OnProlongNewGamerSessionCompletedFail));
        Debug.Log("ProlongNewGamerSession " + gamerSessionID);
    }

    /// <summary>
    /// A false reply marks the session as lost (Offline) but still starts a new timer, so the next
    /// prolong attempt is scheduled either way.
    /// </summary>
    void OnProlongNewGamerSessionCompletedSuccess(string result)
    {
        bool res = WWWHelper.GetBoolFromXML(result);
        Debug.Log("OnProlongNewGamerSessionCompletedSuccess " + gamerSessionID);
        if (res)
        {
            if (OnProlongGamerSessionSuccess != null) OnProlongGamerSessionSuccess();
        }
        else
        {
            status = WebStatus.Offline;
            if (OnProlongGamerSessionFail != null) OnProlongGamerSessionFail(FailReason.False);
        }

        // Запускаем таймер для продления сессии
        sessionTimer = new Timer(@"sessionTimer", sessionTime);
        sessionTimer.OnTimerFinished += ProlongSession;
        sessionTimer.Start();
    }

    /// <summary>
    /// No new timer is created on this path, so automatic prolonging stops until a session is
    /// created again.
    /// </summary>
    void OnProlongNewGamerSessionCompletedFail(string obj)
    {
        Debug.Log("OnProlongNewGamerSessionCompletedFail " + obj);
        status = WebStatus.Offline;
        if (OnProlongGamerSessionFail != null)
            if (obj == "Timeout") OnProlongGamerSessionFail(FailReason.Timeout);
            else if (obj == "Offline") OnProlongGamerSessionFail(FailReason.Offline);
            else OnProlongGamerSessionFail(FailReason.Error);
    }

    /// <summary>
    /// Stores the details first, because the chain that follows, direct or through Reconnect, reads
    /// them from the fields.
    /// </summary>
    public void Register(string username, string email, string password)
    {
        registerUsername = username;
        registerEmail    = email;
        registerPassword = password;

        if (Status == WebStatus.Offline)
        {
            // If the reconnect fails, OnRegisterCallbackFail turns the session failure into a
            // register failure.
            Reconnect(CheckScreenname, OnRegisterCallbackFail);
            return;
        }

        CheckScreenname();
    }

    /// <summary>
    /// Only Timeout keeps its meaning; Offline, Error and False all become
    /// RegisterFailReason.Error.
    /// </summary>
    void OnRegisterCallbackFail(FailReason fail)
    { 
        if (OnRegisterFail != null)
            if (fail == FailReason.Timeout) OnRegisterFail(RegisterFailReason.Timeout);
            else OnRegisterFail(RegisterFailReason.Error);
    }

    /// <summary>
    /// Last step of registration, reached only after both the name check and the email check pass.
    /// </summary>
    void Register()
    {
        WWWForm form = new WWWForm();
        form.AddField(@"name", registerUsername);
        form.AddField(@"email", registerEmail);
        form.AddField(@"password", registerPassword);
        form.AddField(@"gamerSessionID", gamerSessionID);
        StartCoroutine(WaitForData(CreateWWW(@"RegisterNewUser", form), timeout, OnRegisterNewUserSucess, OnRegisterNewUserFail));
    }

    /// <summary>
    /// First step of registration; this request sends no session ID.
    /// </summary>
    void CheckScreenname()
    {
        WWWForm form = new WWWForm();
        form.AddField(@"nickname", registerUsername);
        StartCoroutine(WaitForData(CreateWWW(@"CheckScreenname", form), timeout, OnCheckScreennameSucess, OnCheckScreennameFail));
    }

    void OnCheckScreennameFail(string data)
    {
        if (OnRegisterFail != null)
            if (data == "Timeout") OnRegisterFail(RegisterFailReason.Timeout);
            else if (data == "Offline") OnRegisterFail(RegisterFailReason.Offline);
            else OnRegisterFail(RegisterFailReason.Error);
    }

    /// <summary>
    /// A true reply lets registration continue to the email check; false is reported as
    /// UsernameUsed.
    /// </summary>
    void OnCheckScreennameSucess(string data)
    {
        if (WWWHelper.GetBoolFromXML(data))
            CheckEmail();
        else
        {
            if (OnRegisterFail != null) OnRegisterFail(RegisterFailReason.UsernameUsed);
        }
    }

    /// <summary>
    /// Uses three times the normal timeout, 30 s with the default of 10.
    /// </summary>
    void CheckEmail()
    {
        WWWForm form = new WWWForm();
        form.AddField(@"email", registerEmail);//check email
        StartCoroutine(WaitForData(CreateWWW(@"CheckEmail", form), timeout * 3, OnCheckEmailSucess, OnCheckEmailFail));
    }

    void OnCheckEmailFail(string data)
    {
        if (OnRegisterFail != null)
            if (data == "Timeout") OnRegisterFail(RegisterFailReason.Timeout);
            else if (data == "Offline") OnRegisterFail(RegisterFailReason.Offline);
            else OnRegisterFail(RegisterFailReason.Error);
    }

    /// <summary>
    /// The reply is read the other way round from the name check: false continues to Register, and
    /// true is reported as EmailUsed.
    /// </summary>
    void OnCheckEmailSucess(string data)
    {
        if (!WWWHelper.GetBoolFromXML(data))
            Register();
        else
        {
            if (OnRegisterFail != null) OnRegisterFail(RegisterFailReason.EmailUsed);
        }
    }

    /// <summary>
    /// A false reply carries no reason, so it is reported as RegisterFailReason.Error.
    /// </summary>
    void OnRegisterNewUserSucess(string data)
    {
        if (WWWHelper.GetBoolFromXML(data))
        { 
            if (OnRegisterSucess != null) OnRegisterSucess();
        }
        else
        {
            if (OnRegisterFail != null) OnRegisterFail(RegisterFailReason.Error);
        }
    }

    void OnRegisterNewUserFail(string data)
    {

        if (OnRegisterFail != null)
            if (data == "Timeout") OnRegisterFail(RegisterFailReason.Timeout);
            else if (data == "Offline") OnRegisterFail(RegisterFailReason.Offline);
            else OnRegisterFail(RegisterFailReason.Error);
    }

    /// <summary>
    /// Stores the token first, because both the direct path and the reconnect path read it from
    /// login_fbtoken.
    /// </summary>
    public void LoginFacebook(string fbtoken)
    {

        login_fbtoken = fbtoken;

        if (Status == WebStatus.Offline)
        {
            // The method group resolves to the parameterless overload, which
            // ReconnectSessionSuccess recognises and so skips the automatic email login.
            Reconnect(LoginFacebook, OnLoginFail);
            return;
        }

        LoginFacebook();
    }

    /// <summary>
    /// Same pattern as LoginFacebook: store the credentials, reconnect when Offline, otherwise log
    /// in at once.
    /// </summary>
    public void Login(string email, string password)
    {
        login_email   = email;
        login_password = password;
        if (Status == WebStatus.Offline)
        {
            Reconnect(LoginStandart, OnLoginFail);
            return;
        }
        LoginStandart();
    }

    /// <summary>
    /// Both login methods share the same reply handlers, so the rest of the login chain is
    /// identical whatever the sign-in method.
    /// </summary>
    void LoginStandart()
    {
        status = WebStatus.Logging;
        if (OnStartLogin != null) OnStartLogin();

        WWWForm form = new WWWForm();
        form.AddField(@"email", login_email);
        form.AddField(@"password", login_password);
        form.AddField(@"gamerSessionID", gamerSessionID);
        StartCoroutine(WaitForData(CreateWWW(@"Login", form), timeout, OnLoginCallbackSucess, OnLoginCallbackFail));
    }

    void LoginFacebook()
    {
        status = WebStatus.Logging;
        if (OnStartLogin != null) OnStartLogin();



        WWWForm form = new WWWForm();
        form.AddField(@"gamerSessionID", gamerSessionID);
        form.AddField(@"FacebookToken", login_fbtoken);
        StartCoroutine(WaitForData(CreateWWW(@"LoginFacebook", form), timeout, OnLoginCallbackSucess, OnLoginCallbackFail));
    }

    /// <summary>
    /// A true reply sets Logged, resends queued results, then requests the user ID. OnLoginSuccess
    /// is raised only after GetSelfID succeeds, so listeners see the ID already set.
    /// </summary>
    void OnLoginCallbackSucess(string data)
    {
        if (WWWHelper.GetBoolFromXML(data))
        {
            status = WebStatus.Logged;

            // Queued entries keep their original routing. Leaderboard entries hold an already
            // offset layout ID and go straight to CommitLeaderBoard. Game results hold the
            // original ID and go through CommitGameResult with withLeaderBoard false, so no second
            // leaderboard commit is made.
            for (int i = 0; i < PlayerController.Instance.GameResults.Count; i++)
            {
                if (PlayerController.Instance.GameResults[i].ToLeaderBoard)
                {
                    CommitLeaderBoard(PlayerController.Instance.GameResults[i].LayoutID, PlayerController.Instance.GameResults[i].Time.ToString());
                }
                else
                { 
                    CommitGameResult(PlayerController.Instance.GameResults[i].LayoutID, PlayerController.Instance.GameResults[i].Time, PlayerController.Instance.GameResults[i].Victory, false);
                }
            }
            // Runs after all resends have started; entries queued by their later failures are
            // added to the emptied list.
            PlayerController.Instance.GameResults.Clear();

            GetSelfID();
        }
        else
        {
            // A false reply from the service is reported as FailReason.False, and status returns
            // to NotLogged.
            status = WebStatus.NotLogged;
            if (OnLoginFail != null) OnLoginFail(FailReason.False);
        }
    }

    void OnLoginCallbackFail(string data)
    {
        status = WebStatus.NotLogged;
        if (OnLoginFail != null)
            if (data == "Timeout") OnLoginFail(FailReason.Timeout);
            else if (data == "Offline") OnLoginFail(FailReason.Offline);
            else OnLoginFail(FailReason.Error);
    }

    /// <summary>
    /// The user ID request and the social network load run in parallel; which finishes first
    /// decides which source sets PlayerName last.
    /// </summary>
    private void GetSelfID()
    {
        WWWForm form = new WWWForm();
        form.AddField(@"gamerSessionID", gamerSessionID);
        StartCoroutine(WaitForData(CreateWWW(@"GetSelfID", form), timeout, OnGetSelfIDCallbackSuccess, OnGetSelfIDCallbackFail));
        Debug.Log("GetStatistics");
        // When a social network account is signed in, name and avatar come from its profile
        // instead of the game user card.
        if (InstancesManager.SocialManager.Logged)
        {
            SocialManager.OnLoadingCompleted += SocialManager_OnLoadingCompleted;
            InstancesManager.SocialManager.LoadAll();
        }
    }

    /// <summary>
    /// Unsubscribes first, so each subscription made in GetSelfID serves exactly one load. A failed
    /// load leaves name and avatar unchanged.
    /// </summary>
    void SocialManager_OnLoadingCompleted(bool res)
    {
        SocialManager.OnLoadingCompleted -= SocialManager_OnLoadingCompleted;
        if (res)
        {
            InstancesManager.SocialManager.Me.GetImage(OnFBAvatarLoaded);
            PlayerController.Instance.PlayerInfo.PlayerName = InstancesManager.SocialManager.Me.Name;
        }
    }

    /// <summary>
    /// The texture returned by UseImage goes through the same path as a downloaded avatar, so
    /// OnAvatarLoad fires for both sources.
    /// </summary>
    void OnFBAvatarLoaded(SocialManager.Friend user)
    {
        OnLoadAvatarSuccess(user.UseImage(gameObject));
    }

    /// <summary>
    /// The parsed user ID is stored before OnLoginSuccess fires, so login listeners can read it.
    /// </summary>
    void OnGetSelfIDCallbackSuccess(string data)
    {
        Debug.Log("OGetSelfIDCallbackSuccess" + data);
        long res = WWWHelper.GetLongFromXML(data);
        // WWWHelper returns long.MinValue when the ID cannot be read; an empty reason then maps to
        // FailReason.Error.
        if (res == long.MinValue)
        {
            OnGetSelfIDCallbackFail(String.Empty);
            return;
        }

        PlayerController.Instance.PlayerInfo.UserID = res;

        // The card request is skipped when a social account is signed in, because the profile load
        // started in GetSelfID supplies name and avatar.
        if (!InstancesManager.SocialManager.Logged)
        {
            GetAvatarUrl();
        }
        // Raised without waiting for the avatar, which arrives later through OnAvatarLoad.
        if (OnLoginSuccess != null) OnLoginSuccess();
    }

    /// <summary>
    /// Raises OnLoginFail, which also ends a reconnect waiting on a login.
    /// </summary>
    void OnGetSelfIDCallbackFail(string data)
    {
        Debug.Log("OnGetSelfIDCallbackFail" + data);
        if (OnLoginFail != null)
            if (data == "Timeout") OnLoginFail(FailReason.Timeout);
            else if (data == "Offline") OnLoginFail(FailReason.Offline);
            else OnLoginFail(FailReason.Error);
    }

    /// <summary>
    /// Asks for the game user card of the ID just stored by OnGetSelfIDCallbackSuccess.
    /// </summary>
    private void GetAvatarUrl()
    {
        WWWForm form = new WWWForm();
        form.AddField(@"gamerSessionID", gamerSessionID);
        form.AddField(@"userID", PlayerController.Instance.PlayerInfo.UserID.ToString());
        StartCoroutine(WaitForData(CreateWWW(@"GetGameUserCard", form), timeout, OnGetAvatarUrlCallbackSuccess, OnGetAvatarUrlCallbackFail));
        Debug.Log("GetAvatarUrl");
    }

    /// <summary>
    /// The card gives both the player name and the avatar address; the name is set even if the
    /// avatar download then fails.
    /// </summary>
    void OnGetAvatarUrlCallbackSuccess(string data)
    {
        Debug.Log("OnGetAvatarUrlCallbackSuccess" + data);
        string url = WWWHelper.GetIconGameUserCardFromXML(data);
        PlayerController.Instance.PlayerInfo.PlayerName = WWWHelper.GetNameGameUserCardFromXML(data);
        LoadAvatar(url);
    }

    /// <summary>
    /// Only logged, so OnAvatarLoad never fires and AvatarTexture keeps its previous value.
    /// </summary>
    void OnGetAvatarUrlCallbackFail(string data)
    {
        Debug.Log("OnGetAvatarUrlCallbackFail" + data);
    }

    /// <summary>
    /// Runs the download on this component; an empty or null address starts nothing.
    /// </summary>
    private void LoadAvatar(string avatarUrl)
    {
        LoadPictureURL(this, avatarUrl, OnLoadAvatarSuccess);
    }

    /// <summary>
    /// Called by both avatar sources with the downloaded texture or with null after a failed
    /// download.
    /// </summary>
    void OnLoadAvatarSuccess(Texture2D ava)
    {
        this.AvatarTexture = ava;
        if (OnAvatarLoad != null) OnAvatarLoad();
    }

    /// <summary>
    /// Same pattern as Login: store the email, reconnect first when Offline, otherwise send now.
    /// </summary>
    public void RestorePassword(string email)
    {
        restorePassword_email = email;

        if (Status == WebStatus.Offline)
        {
            Reconnect(RestorePassword, OnRestorePasswordFail);
            return;
        }

        RestorePassword();
    }

    /// <summary>
    /// Sends the stored email with the current session ID.
    /// </summary>
    void RestorePassword()
    {
        WWWForm form = new WWWForm();
        form.AddField(@"email", restorePassword_email);
        form.AddField(@"gamerSessionID", gamerSessionID);
        StartCoroutine(WaitForData(CreateWWW(@"RestorePassword", form), timeout, OnRestoreSucess, OnRestoreFail));
    }

    /// <summary>
    /// A false reply becomes FailReason.False; transport failures are handled in OnRestoreFail.
    /// </summary>
    void OnRestoreSucess(string data)
    {

        if (WWWHelper.GetBoolFromXML(data))
        {
            if (OnRestorePasswordSuccess != null) OnRestorePasswordSuccess();
        }
        else
        {
            if (OnRestorePasswordFail != null) OnRestorePasswordFail(FailReason.False);
        }
    }

    void OnRestoreFail(string data)
    {
        if (OnRestorePasswordFail != null)
            if (data == "Timeout") OnRestorePasswordFail(FailReason.Timeout);
            else if (data == "Offline") OnRestorePasswordFail(FailReason.Offline);
            else OnRestorePasswordFail(FailReason.Error);
    }

    /// <summary>
    /// Both callbacks are null, so WaitForData reports nothing and no event fires for this request.
    /// </summary>
    public void QuitGameSession()
    {
        WWWForm form = new WWWForm();
        form.AddField(@"gamerSessionID", gamerSessionID);
        form.AddField(@"gamerSessionID", gamerSessionID);
        StartCoroutine(WaitForData(CreateWWW(@"QuitGameSession", form), timeout, null, null));
    }

    /// <summary>
    /// Status is not changed here; the reply handlers decide what happens to the session.
    /// </summary>
    public void Logout()
    {
        WWWForm form = new WWWForm();
        form.AddField(@"gamerSessionID", gamerSessionID);
        StartCoroutine(WaitForData(CreateWWW(@"LogOut", form), timeout, OnLogoutCallbackSuccess, OnLogoutCallbackFail));
        Debug.Log("Logout");
    }

    void OnLogoutCallbackFail(string data)
    {
        Debug.Log("OnLogoutCallbackFail " + data);
        if (OnLogoutFail != null)
            if (data == "Timeout") OnLogoutFail(FailReason.Timeout);
            else if (data == "Offline") OnLogoutFail(FailReason.Offline);
            else OnLogoutFail(FailReason.Error);
    }

    /// <summary>
    /// A true reply is not reported yet: status drops to Offline and a new session is created, and
    /// the logout result is raised only when that session attempt finishes.
    /// </summary>
    void OnLogoutCallbackSuccess(string data)
    {
        Debug.Log("data " + data);
        if (WWWHelper.GetBoolFromXML(data))
        {
            status = WebStatus.Offline;
            OnCreateNewGamerSessionSuccess += OnNewSessionAfterLogoutSuccess;
            OnCreateNewGamerSessionFail += OnNewSessionAfterLogoutFail;
            CreateNewGamerSession();
        }
        else
        {
            if (OnLogoutFail != null) OnLogoutFail(FailReason.False);
        }
    }

    /// <summary>
    /// Both temporary handlers are removed before raising, so a later session creation does not
    /// report another logout.
    /// </summary>
    void OnNewSessionAfterLogoutSuccess()
    {

        OnCreateNewGamerSessionSuccess -= OnNewSessionAfterLogoutSuccess;
        OnCreateNewGamerSessionFail -= OnNewSessionAfterLogoutFail;
        status = WebStatus.NotLogged;
        if (OnLogoutSuccess != null) OnLogoutSuccess();
    }

    /// <summary>
    /// Logout is reported as failed with the session failure's reason, although the service already
    /// accepted it.
    /// </summary>
    void OnNewSessionAfterLogoutFail(FailReason data)
    {
        OnCreateNewGamerSessionSuccess -= OnNewSessionAfterLogoutSuccess;
        OnCreateNewGamerSessionFail -= OnNewSessionAfterLogoutFail;
        status = WebStatus.Offline;
        if (OnLogoutFail != null)
            OnLogoutFail(data);
    }

    /// <summary>
    /// Queues the result locally instead of sending it when status is NotLogged. When victory and
    /// withLeaderBoard are both true, it also commits the time to the leaderboard.
    /// </summary>
    public void CommitGameResult(string layerID, long gametime, bool victory, bool withLeaderBoard = true) 
    {
        // Subtracts 100 from the numeric layout ID; "112" becomes "12". A non-numeric ID makes
        // Convert.ToInt32 throw before anything is sent or queued.
        string layerIDLeaderBoard = (Convert.ToInt32(layerID) - 100).ToString();
        string gametimeToLeaderBoard = gametime.ToString();

        // Only NotLogged takes this path. The result is queued with its original ID and "Offline"
        // is reported, and the leaderboard call below then queues itself the same way.
        if (Status == WebStatus.NotLogged)
        {
            OnCommitGameResultCallbackFail(@"Offline", layerID, victory, gametime);
            if (victory && withLeaderBoard) CommitLeaderBoard(layerIDLeaderBoard, gametimeToLeaderBoard);
            return;
        }

        WWWForm form = new WWWForm();
        form.AddField(@"gamerSessionID", gamerSessionID);
        form.AddField(@"layoutID", layerIDLeaderBoard);
        form.AddField(@"gametime", gametimeToLeaderBoard);
        form.AddField(@"victory", victory.ToString());
        // The original layerID travels with the request, so a failed send queues it un-offset and
        // the resend through this method applies the offset once.
        StartCoroutine(WaitForDataGameResult(CreateWWW2(@"CommitGameResult", form), timeout, layerID, victory, gametime, OnCommitGameResultCallbackSuccess, OnCommitGameResultCallbackFail));
        Debug.Log("CommitGameResult " + gamerSessionID + " ");
        // Started right after the result request without waiting for its reply, so the two
        // requests run side by side.
        if (victory && withLeaderBoard) CommitLeaderBoard(layerIDLeaderBoard, gametimeToLeaderBoard);
    }

    /// <summary>
    /// Every transport failure queues the result with ToLeaderBoard false for the resend after the
    /// next login.
    /// </summary>
    void OnCommitGameResultCallbackFail(string data, string layerID, bool victory, long gametime)
    {
        Debug.Log("OnCommitGameResultCallbackFail " + data + " ");
        PlayerController.Instance.GameResults.Add(new GameResult { LayoutID = layerID, Time = gametime, Victory = victory, ToLeaderBoard = false });
        if (OnCommitGameResultFail != null)
            if (data == "Timeout") OnCommitGameResultFail(FailReason.Timeout);
            else if (data == "Offline") OnCommitGameResultFail(FailReason.Offline);
            else OnCommitGameResultFail(FailReason.Error);
    }

    /// <summary>
    /// A false reply raises a failure but queues nothing, so that result is not resent.
    /// </summary>
    void OnCommitGameResultCallbackSuccess(string data)
    {
        Debug.Log("OnCommitGameResultCallbackSuccess " + data + " ");
        if (WWWHelper.GetBoolFromXML(data))
        {
            if (OnCommitGameResultSuccess != null) OnCommitGameResultSuccess();
        }
        else
        {
            if (OnCommitGameResultFail != null) OnCommitGameResultFail(FailReason.False);
        }
    }

    /// <summary>
    /// Expects an already offset layout ID and a time in the decimal form long.ToString produces,
    /// which long.Parse reads back.
    /// </summary>
    void CommitLeaderBoard(string layerID, string gametime) 
    {

        if (Status == WebStatus.NotLogged)
        {
            OnCommitLeaderBoardCallbackFail(@"Offline", layerID, true, long.Parse(gametime));
            return;
        }

        WWWForm form = new WWWForm();
        form.AddField(@"gameID", @"14");
        form.AddField(@"gamerSessionID", gamerSessionID);
        // Sent as the layout ID and time joined by a bar, for example "12|95000".
        form.AddField(@"DataString", layerID + @"|" + gametime);
        // Sent to the first service through CreateWWW, unlike game results. A victory flag of true
        // is passed so a failure queues it correctly.
        StartCoroutine(WaitForDataGameResult(CreateWWW(@"CommitLeaderBoard", form), timeout, layerID, true, long.Parse(gametime), OnCommitLeaderBoardCallbackSuccess, OnCommitLeaderBoardCallbackFail));
        Debug.Log("CommitLeaderBoard " + gamerSessionID + " ");
    }

    /// <summary>
    /// Queued with ToLeaderBoard true and the offset ID, which the resend loop passes straight back
    /// to CommitLeaderBoard.
    /// </summary>
    void OnCommitLeaderBoardCallbackFail(string data, string layerID, bool victory, long gametime)
    {
        Debug.Log("OnCommitLeaderBoardCallbackFail " + data + " ");
        PlayerController.Instance.GameResults.Add(new GameResult { LayoutID = layerID, Time = gametime, Victory = victory, ToLeaderBoard = true });
        if (OnCommitLeaderBoardFail != null)
            if (data == "Timeout") OnCommitLeaderBoardFail(FailReason.Timeout);
            else if (data == "Offline") OnCommitLeaderBoardFail(FailReason.Offline);
            else OnCommitLeaderBoardFail(FailReason.Error);
    }

    /// <summary>
    /// A false reply is reported but not queued.
    /// </summary>
    void OnCommitLeaderBoardCallbackSuccess(string data)
    {
        Debug.Log("OnCommitLeaderBoardCallbackSuccess " + data + " ");
        if (WWWHelper.GetBoolFromXML(data))
        {
            if (OnCommitLeaderBoardSuccess != null) OnCommitLeaderBoardSuccess();
        }
        else
        {
            if (OnCommitLeaderBoardFail != null) OnCommitLeaderBoardFail(FailReason.False);
        }
    }

    /// <summary>
    /// Applies the same minus-100 layout offset as CommitGameResult, so "112" asks for "12".
    /// </summary>
    public void GetMyLeaderBoard(string layoutID)
    {
        WWWForm form = new WWWForm();
        form.AddField(@"gamerSessionID", gamerSessionID);
        form.AddField(@"layoutID", (Convert.ToInt32(layoutID) - 100).ToString());
        StartCoroutine(WaitForData(CreateWWW2(@"GetLeaderBoardUserPos", form), timeout, OnGetMyLeaderBoardSuccessCallback, OnGetMyLeaderBoardFailCallback));
        Debug.Log("GetMyLeaderBoard");
    }

    /// <summary>
    /// A reply that cannot be parsed still counts as success: the score listener gets 0 and the
    /// Full listener gets null.
    /// </summary>
    void OnGetMyLeaderBoardSuccessCallback(string data)
    {
        Debug.Log("OnGetMyLeaderBoardSuccessCallback" + data);
        LeaderBoardInfo leaderBoardInfo = WWWHelper.GetLeaderBoardInfoFromXML(data);
        if (OnGetMyLeaderBoardSuccess != null)
            if (leaderBoardInfo == null) OnGetMyLeaderBoardSuccess(0);
            else OnGetMyLeaderBoardSuccess(leaderBoardInfo.Score);
        if (OnGetMyLeaderBoardSuccessFull != null) OnGetMyLeaderBoardSuccessFull(leaderBoardInfo);
    }

    void OnGetMyLeaderBoardFailCallback(string data)
    {
        Debug.Log("OnGetMyLeaderBoardFailCallback" + data);
        if (OnGetMyLeaderBoardFail != null)
            if (data == "Timeout") OnGetMyLeaderBoardFail(FailReason.Timeout);
            else if (data == "Offline") OnGetMyLeaderBoardFail(FailReason.Offline);
            else OnGetMyLeaderBoardFail(FailReason.Error);
    }

    /// <summary>
    /// Same layout offset; startPos and count are passed through unchanged as the start position
    /// and the number of rows.
    /// </summary>
    public void GetLeaderBoard(string layoutID, int startPos, int count)
    {
        WWWForm form = new WWWForm();
        form.AddField(@"gamerSessionID", gamerSessionID);
        form.AddField(@"layoutID", (Convert.ToInt32(layoutID) - 100).ToString());
        form.AddField(@"startPosition", startPos.ToString());
        form.AddField(@"quantityPositions", count.ToString());
        StartCoroutine(WaitForData(CreateWWW2(@"GetLeaderBoard", form), timeout, OnGetLeaderBoardSuccessCallback, OnGetLeaderBoardFailCallback));
        Debug.Log("GetLeaderBoard");
    }

    /// <summary>
    /// A null parse is reported as Error, and an empty list is still a success.
    /// </summary>
    void OnGetLeaderBoardSuccessCallback(string data)
    {
        Debug.Log("OnGetLeaderBoardSuccessCallback" + data);
        ArrayList leaderboardinfoarray = WWWHelper.GetLeaderBoardInfoArrayListFromXML(data);
        if (leaderboardinfoarray == null)
        {
            if (OnGetLeaderBoardFail != null) OnGetLeaderBoardFail(FailReason.Error);
            return;
        }

        if (OnGetLeaderBoardSuccess != null) OnGetLeaderBoardSuccess(leaderboardinfoarray);
    }

    void OnGetLeaderBoardFailCallback(string data)
    {
        Debug.Log("OnGetLeaderBoardFailCallback" + data);
        if (OnGetLeaderBoardFail != null)
            if (data == "Timeout") OnGetLeaderBoardFail(FailReason.Timeout);
            else if (data == "Offline") OnGetLeaderBoardFail(FailReason.Offline);
            else OnGetLeaderBoardFail(FailReason.Error);
    }

    /// <summary>
    /// Same layout offset as the other leaderboard queries.
    /// </summary>
    public void GetQuantityPlayers(string layoutID)
    {
        WWWForm form = new WWWForm();
        form.AddField(@"gamerSessionID", gamerSessionID);
        form.AddField(@"layoutID", (Convert.ToInt32(layoutID) - 100).ToString());
        StartCoroutine(WaitForData(CreateWWW2(@"GetQuantityPlayers", form), timeout, OnGetQuantityPlayersSuccessCallback, OnGetQuantityPlayersFailCallback));
        Debug.Log("GetQuantityPlayers");
    }

    /// <summary>
    /// WWWHelper returns -1 when the count cannot be read, which is reported as Error.
    /// </summary>
    void OnGetQuantityPlayersSuccessCallback(string data)
    {
        Debug.Log("OnGetQuantityPlayersSuccessCallback" + data);
        int qp = WWWHelper.GetIntFromXML(data);
        if (qp == -1)
        {
            OnGetQuantityPlayersFailCallback(string.Empty);
            return;
        }
        if (OnGetQuantityPlayersSuccess != null) OnGetQuantityPlayersSuccess(qp);
    }

    void OnGetQuantityPlayersFailCallback(string data)
    {
        Debug.Log("OnGetQuantityPlayersFailCallback" + data);
        if (OnGetQuantityPlayersFail != null)
            if (data == "Timeout") OnGetQuantityPlayersFail(FailReason.Timeout);
            else if (data == "Offline") OnGetQuantityPlayersFail(FailReason.Offline);
            else OnGetQuantityPlayersFail(FailReason.Error);
    }

    /// <summary>
    /// When Offline it reconnects and then re-runs itself, so the offline check passes on the
    /// second run.
    /// </summary>
    public void GetStatistics()
    {
        if (Status == WebStatus.Offline)
        {
            Reconnect(GetStatistics, OnGetStatisticsFail);
            return;
        }

        WWWForm form = new WWWForm();
        form.AddField(@"gamerSessionID", gamerSessionID);
        StartCoroutine(WaitForData(CreateWWW2(@"GetPlayerStats", form), timeout, OnGetStatisticsCallbackSuccess, OnGetStatisticsCallbackFail));
        Debug.Log("GetStatistics");
    }

    /// <summary>
    /// A null parse is reported as FailReason.False.
    /// </summary>
    void OnGetStatisticsCallbackSuccess(string data)
    {
        Debug.Log("OnGetStatisticsCallbackSuccess" + data);
        Statistics res = WWWHelper.GetStatisticsFromXML(data);
        if (res != null)
        {
            if (OnGetStatisticsSuccess != null) OnGetStatisticsSuccess(res);
        }
        else
        {
            if (OnGetStatisticsFail != null) OnGetStatisticsFail(FailReason.False);
        }
    }

    void OnGetStatisticsCallbackFail(string data)
    {
        Debug.Log("OnGetStatisticsCallbackFail" + data);
        if (OnGetStatisticsFail != null)
            if (data == "Timeout") OnGetStatisticsFail(FailReason.Timeout);
            else if (data == "Offline") OnGetStatisticsFail(FailReason.Offline);
            else OnGetStatisticsFail(FailReason.Error);
    }

    #region Utils

    /// <summary>
    /// The coroutine runs on the given script, so it stops if that component's object is destroyed
    /// or deactivated. An empty or null address starts nothing, and the callback is never called.
    /// </summary>
    public void LoadPictureURL(MonoBehaviour script, string url, Action<Texture2D> callback)
    {
        if (!String.IsNullOrEmpty(url))
            script.StartCoroutine(LoadPictureEnumerator(url, callback));
    }

    /// <summary>
    /// Yields until the download finishes, then passes the texture, or null when an error was
    /// reported.
    /// </summary>
    IEnumerator LoadPictureEnumerator(string url, Action<Texture2D> callback)
    {
        WWW www = new WWW(url);
        yield return www;

        callback(String.IsNullOrEmpty(www.error) ? www.texture : null);
    }

    #endregion Utils

    #region Reconnection
    /// <summary>
    /// Subscribes temporary handlers to the session events before creating the session, so the
    /// session result reaches them as well as other listeners.
    /// </summary>
    void Reconnect(System.Action nextAction, System.Action<FailReason> failAction)
    { 
        curAction = nextAction;
        curFailAction = failAction;
        OnCreateNewGamerSessionSuccess += ReconnectSessionSuccess;
        OnCreateNewGamerSessionFail += ReconnectSessionFail;
        CreateNewGamerSession();
    }

    /// <summary>
    /// The handlers unhook themselves first, so later session events started by other calls do not
    /// run the pending action again.
    /// </summary>
    void ReconnectSessionSuccess()
    {
        OnCreateNewGamerSessionSuccess -= ReconnectSessionSuccess;
        OnCreateNewGamerSessionFail -= ReconnectSessionFail;
        // If the player has a stored email, the new session is logged in again before the pending
        // action runs, so actions that need a logged-in session see one. Social-network-only
        // players skip this and run the action on an unlogged session, and so does a pending
        // login, which signs in with the credentials it was given.
        if (PlayerController.Instance.PlayerInfo.Email != String.Empty && curAction != (System.Action)LoginStandart && curAction != (System.Action)LoginFacebook)
        {
            // OnLoginSuccess fires only after GetSelfID succeeds, so the pending action waits for
            // the whole login chain.
            OnLoginSuccess += ReconnectLoginSuccess;
            OnLoginFail += ReconnectLoginFail;
            Login(PlayerController.Instance.PlayerInfo.Email, PlayerController.Instance.PlayerInfo.Password);
        }
        else { curAction(); }
    }

    /// <summary>
    /// Status has already dropped to Offline in the session fail handler.
    /// </summary>
    void ReconnectSessionFail(FailReason reason)
    {
        OnCreateNewGamerSessionSuccess -= ReconnectSessionSuccess;
        OnCreateNewGamerSessionFail -= ReconnectSessionFail;
        // The fail action is the caller's event as it was subscribed then, which may be empty.
        if (curFailAction != null) curFailAction(reason);
    }

    /// <summary>
    /// Runs the pending action only after the automatic login and the user ID lookup both
    /// succeeded.
    /// </summary>
    void ReconnectLoginSuccess()
    {
        OnLoginSuccess -= ReconnectLoginSuccess;
        OnLoginFail -= ReconnectLoginFail;
        curAction();
    }

    /// <summary>
    /// Any login failure, whether a false reply, a transport failure or a failed ID lookup, ends
    /// the reconnect with that reason.
    /// </summary>
    void ReconnectLoginFail(FailReason reason)
    { 
        OnLoginSuccess -= ReconnectLoginSuccess;
        OnLoginFail -= ReconnectLoginFail;
        if (curFailAction != null) curFailAction(reason);
    }
    #endregion Reconnection

    /// <summary>
    /// Sets each public event's delegate to null, releasing listeners that still hold references to
    /// this component, before the base cleanup runs.
    /// </summary>
    protected override void OnDestroy()
    {
        OnStartCreatingNewGamerSession = null;
        OnCreateNewGamerSessionSuccess = null;
        OnCreateNewGamerSessionFail = null;
        OnProlongGamerSessionSuccess = null;
        OnProlongGamerSessionFail = null;
        OnRegisterSucess = null;
        OnRegisterFail = null;
        OnStartLogin = null;
        OnLoginSuccess = null;
        OnLoginFail = null;
        OnRestorePasswordSuccess = null;
        OnRestorePasswordFail = null;
        OnLogoutSuccess = null;
        OnLogoutFail = null;
        OnCommitGameResultSuccess = null;
        OnCommitGameResultFail = null;
        OnGetMyLeaderBoardSuccess = null;
        OnGetMyLeaderBoardFail = null;
        OnGetLeaderBoardSuccess = null;
        OnGetLeaderBoardFail = null;
        OnGetQuantityPlayersSuccess = null;
        OnGetQuantityPlayersFail = null;
        OnGetStatisticsSuccess = null;
        OnGetStatisticsFail = null;
        OnAvatarLoad = null;
        base.OnDestroy();
    }

    #endregion Methods
}
