/*
 * Wraps the Facebook SDK for a Unity game: initialization, login and logout, loading the player's
 * profile, friends and invitable friends, caching profile pictures, sharing, invites, and gift
 * requests carried as app requests. Callers run Init, then Login, then LoadAll. LoadInfo issues
 * three Graph calls whose callbacks count requestsInProgress down to zero before
 * OnLoadingCompleted(true) is raised. Friend pictures are fetched through the manager, which
 * either resolves a Graph picture path first or downloads a direct URL in a coroutine. Gift
 * requests are fetched into Requests, merged by Name, and deleted on the server once answered;
 * results reach callers through static events and per-call callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Facebook.Unity;
using Facebook.MiniJSON;
using Newtonsoft.Json;
using GameAnalyticsSDK;

public class SocialManager : MonoBehaviour, ICoreManager
{
	/// <summary>
	/// Payload attached to a gift app request. Derived types are expected to override InitFromData
	/// and ToString, since ToString is what AskItem and SendItem send as the request data.
	/// </summary>
	public class GiftRequestData : ICloneable
	{
		public bool IsAnswer = false;

		public GiftRequestData()
		{

		}

		public virtual object Clone()
		{
			return new GiftRequestData() {IsAnswer = this.IsAnswer};
		}

		/// <summary>
		/// The base version accepts nothing, so GiftRequest.InitFromResponse reports failure unless
		/// an override returns true.
		/// </summary>
		public virtual bool InitFromData(string data)
		{
			return false;
		}

		public override string ToString()
		{
			return base.ToString();
		}
	}

	/// <summary>
	/// Only members marked JsonProperty are serialized, so image state, currency symbol, exchange
	/// values and invite state are never written out.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class Friend : ICloneable
	{
		[JsonProperty]
		public string ID = string.Empty;
		[JsonProperty]
		public string Name = string.Empty;
		[JsonProperty]
		public string Mail = string.Empty;
		public bool ImageURLIsFinal = false;
		public string ImageURL = string.Empty;
		[JsonProperty]
		public string CurrencyName = string.Empty;
		/// <summary>
		/// Filled from LocalizationManager.CurrencyDataTable by currency name when the profile
		/// carries a currency block.
		/// </summary>
		public LocalizationManager.CurrencyData CurrencyChar = LocalizationManager.CurrencyData.Empty;
		public float CurrencyExchange = 1;
		public int CurrencyOffset = 100;
		[JsonProperty]
		public string Locale = "en";

		protected bool infoInitialized = false;
		protected bool isInvitable = false;
		protected Texture2D image = null;
		public Texture2D Image
		{
			get{return this.image;}
		}
		public bool IsDeveloper
		{
			get{return this.ID == "100000000000000";}
		}
		public bool IsInvitable
		{
			get{return this.isInvitable;}
		}

		/// <summary>
		/// Objects currently using the texture; CleanUp destroys the texture only when this list is
		/// empty.
		/// </summary>
		protected List<GameObject> referencesKeepers = new List<GameObject>();

		/// <summary>
		/// Set while a picture request is in flight so repeated GetImage calls do not start a
		/// second download.
		/// </summary>
		private bool loading = false;
		public event Action<Friend> OnImageLoaded;

		public Friend(bool invitable)
		{
			this.isInvitable = invitable;
		}

		public void InitFromResponse(string response)
		{
			Dictionary<string, object> dict = SocialManager.DeserializeJSONProfile(response);
			this.InitFromResponse(dict);
		}

		/// <summary>
		/// Fields missing from the response keep their current values. For invitable friends with a
		/// picture block, the direct URL is taken and marked final; for everyone else a Graph
		/// picture path is built that must be resolved through the API before download.
		/// </summary>
		public void InitFromResponse(IDictionary<string, object> response)
		{
			if (response.ContainsKey("id"))
			{
				this.ID = response["id"] as string;
				if (this.isInvitable && response.ContainsKey("picture"))
				{
					// Expects picture.data.url, the nesting the Graph API uses for picture
					// objects; a different shape throws here.
					Dictionary<string, object> dict = (Dictionary<string, object>)((Dictionary<string, object>)response["picture"])["data"];
					this.ImageURL = (string)dict["url"];
					this.ImageURLIsFinal = true;
				}
				else
				{
					this.ImageURL = SocialManager.GetPictureURL(this.ID, 128, 128, "square");
				}
			}

			if (response.ContainsKey("name"))
			{
				this.Name = response["name"] as string;
			}
			if (response.ContainsKey("email"))
			{
				this.Mail = response["email"] as string;
			}
			if (response.ContainsKey("currency"))
			{
				var curr = response["currency"] as Dictionary<string, object>;
				if (curr != null)
				{
					if (curr.ContainsKey("user_currency"))
					{
						this.CurrencyName = curr["user_currency"] as string;
						// Looked up by indexer, so the table must contain the currency name the
						// response reports.
						this.CurrencyChar = LocalizationManager.CurrencyDataTable[this.CurrencyName];
					}
					if (curr.ContainsKey("usd_exchange_inverse"))
					{
						// Converted with Convert so numeric values that arrive as double or long
						// both work.
						this.CurrencyExchange = Convert.ToSingle(curr["usd_exchange_inverse"]);
					}
					if (curr.ContainsKey("currency_offset"))
					{
						this.CurrencyOffset = Convert.ToInt32(curr["currency_offset"]);
					}
				}
			}
			if (response.ContainsKey("locale"))
			{
				// Lowercased so later comparisons against locale codes do not depend on case.
				this.Locale = (response["locale"] as string).ToLowerInvariant();
			}

			this.infoInitialized = true;
		}

		/// <summary>
		/// With showDialog the SDK feed dialog is used; otherwise the post goes straight to the
		/// recipient's feed through the Graph API. In both paths the callback receives true when
		/// the result's Error is non-empty.
		/// </summary>
		public void Share(string link, string linkName, string title, string message, string picture, Action<bool> callback, bool showDialog = false)
		{
			if (showDialog)
			{
				FB.FeedShare(this.ID, new Uri(link), linkName, title, message, new Uri(picture), string.Empty, (IShareResult res) => {
				if (callback != null)
					callback((!String.IsNullOrEmpty(res.Error)));
				});
			} 
			else
			{
				Dictionary<string, string> dictionary = new Dictionary<string, string>()
				{
					{"message", message},
					{"link", link},
					{"caption", title},
					{"picture", picture}
				};
				FB.API(this.ID + "/feed", HttpMethod.POST, (IGraphResult res) => {
				if (callback != null)
					callback((!String.IsNullOrEmpty(res.Error)));
				}, dictionary);
			}
		}

		/// <summary>
		/// The listener is added before the loading check, so a caller arriving during a download
		/// is still notified when that download completes.
		/// </summary>
		public void GetImage(System.Action<Friend> OnLoaded)
		{
			this.OnImageLoaded += OnLoaded;
			this.GetImage();
		}

		public void GetImage()
		{
			if (loading)
				return;

			// A cached texture is handed out only when a listener is waiting; with no listener the
			// else branch starts a new load.
			if (this.image != null && this.OnImageLoaded != null)
			{
				this.OnImageLoaded(this);
				this.OnImageLoaded = null;
			} 
			else
			{
				this.loading = true;
				if (this.ImageURLIsFinal)
				{
					// A final URL is downloaded directly; otherwise the Graph picture path is
					// first resolved to a URL.
					InstancesManager.SocialManager.LoadPictureURL(this.ImageURL, OnPictureLoaded);
				} 
				else
				{
					InstancesManager.SocialManager.LoadPictureAPI(this.ImageURL, OnPictureLoaded);
				}
			}
		}

		/// <summary>
		/// On failure tex is null. A failed API lookup hands back the Graph path itself, which is
		/// not marked final, so a later load looks it up again. The loading flag is cleared either way.
		/// </summary>
		private void OnPictureLoaded(string url, Texture2D tex)
		{
			this.image = tex;
			// Example: ImageURL "/42/picture?g&width=128..." resolves to a direct URL; the two
			// differ, so the resolved URL is stored as final and the next load skips the Graph
			// lookup.
			this.ImageURLIsFinal = this.ImageURLIsFinal || url != this.ImageURL;
			this.ImageURL = url;
			this.loading = false;

			if (this.OnImageLoaded != null)
				this.OnImageLoaded(this);
			// Listeners are one-shot: cleared after firing so each GetImage caller is notified
			// once.
			this.OnImageLoaded = null;
		}
		
		/// <summary>
		/// The caller is registered as a keeper only when a texture exists, so the texture is not
		/// destroyed while the caller still shows it.
		/// </summary>
		public Texture2D UseImage(GameObject dst)
		{
			if (this.image != null)
				referencesKeepers.Add(dst);
			return this.image;
		}
		
		/// <summary>
		/// Unforced cleanup drops keepers whose GameObjects were destroyed, relying on Unity's null
		/// comparison for destroyed objects; forced cleanup drops all of them. Either way pending
		/// image listeners are discarded.
		/// </summary>
		public void CleanUp(bool force = false)
		{
			this.OnImageLoaded = null;
			if (force)
				this.referencesKeepers.Clear();
			else
			referencesKeepers.RemoveAll(i=>i == null);
			
			// The texture is destroyed only when no keeper remains, and the field is nulled so the
			// next GetImage downloads it again.
			if (this.image != null && this.referencesKeepers.Count == 0)
			{
				DestroyImmediate(image);
				this.image = null;
			}
		}

		/// <summary>
		/// The clone shares the same texture reference but starts with an empty keeper list and no
		/// listeners, so cleaning up either copy can destroy the texture both point to.
		/// </summary>
		public object Clone()
		{
			return new Friend(this.isInvitable) {ID = this.ID, Name = this.Name, Mail = this.Mail, image = this.image, 
				ImageURL = this.ImageURL, ImageURLIsFinal = this.ImageURLIsFinal, CurrencyName = this.CurrencyName,
				CurrencyChar = this.CurrencyChar, CurrencyExchange = this.CurrencyExchange, CurrencyOffset = this.CurrencyOffset,
				Locale = this.Locale, infoInitialized = this.infoInitialized};
		}
	}

	/// <summary>
	/// One app request addressed to or from the player. Name holds the Graph request id and is the
	/// key used for merging and deletion.
	/// </summary>
	public class GiftRequest
	{
		public string Name = string.Empty;
		public GiftRequestData Data = null;
		public bool IsAnswer = false;
		public string FromUserID = string.Empty;
		public string ToUserID = string.Empty;

		public GiftRequest()
		{

		}

		/// <summary>
		/// Builds a request locally rather than from a response; its Name is built from both user
		/// ids with the suffix "_syntetic", so it never matches a server id.
		/// </summary>
		public GiftRequest(string from, string to, GiftRequestData data, bool isAnswer)
		{
			this.Name = from + "_" + to + "_syntetic";
			this.FromUserID = from;
			this.ToUserID = to;
			this.Data = data;
			this.IsAnswer = isAnswer;
		}
		
		/// <summary>
		/// Returns true only when a data field is present and the settings-supplied payload accepts
		/// it. An action_type of "send" marks the request as an answer, but a parsed payload then
		/// overrides that flag with its own IsAnswer.
		/// </summary>
		public bool InitFromResponse(Dictionary<string,object> response)
		{
			if (response.ContainsKey("id"))
			{
				this.Name = response["id"] as string;
			}
			if (response.ContainsKey("to"))
			{
				Dictionary<string,object> user = response["to"] as Dictionary<string,object>;
				this.ToUserID = user["id"] as string;
			}
			if (response.ContainsKey("from"))
			{
				Dictionary<string,object> user = response["from"] as Dictionary<string,object>;
				this.FromUserID = user["id"] as string;
			}
			if (response.ContainsKey("action_type"))
			{
				this.IsAnswer = (response["action_type"] as string) == "send";
			}
			if (response.ContainsKey("data"))
			{
				// A new payload instance comes from the game settings, so the concrete gift type
				// is decided there.
				this.Data = InstancesManager.Settings.GetGiftRequestData();
				if (this.Data.InitFromData(response["data"] as string))
				{
					this.IsAnswer = this.Data.IsAnswer;
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Static, so the initialized state is shared by every SocialManager instance and by the static
	/// helpers.
	/// </summary>
	protected static bool initialized = false;
	public static bool Initialized
	{
		get{return initialized;}
	}

	protected bool logged = false;
	public bool Logged
	{
		get{return this.logged;}
	}

	public bool CanShare
	{
		// Sharing without a dialog needs the publish_actions permission granted at login.
		get{return this.GrantedPermissions.Contains("publish_actions");}
	}
	
	public bool CanInvite
	{
		get{return this.logged && this.canInvite;}
	}

	public Friend Me = null;
	public List<Friend> Friends = new List<Friend>();
	public List<Friend> InvitableFriends = new List<Friend>();

	/// <summary>
	/// Cleared when the invitable friends request fails; CanInvite also requires being logged in.
	/// </summary>
	protected bool canInvite = true;

	public List<string> GrantedPermissions = new List<string>();

	public List<GiftRequest> Requests = new List<GiftRequest>();

	/// <summary>
	/// Counts outstanding profile and friends calls; set to 3 by LoadInfo and decremented by each
	/// successful callback.
	/// </summary>
	private int requestsInProgress = 0;

	public string AppToken
	{
		get{return AccessToken.CurrentAccessToken.TokenString;}
	}

	/// <summary>
	/// Guards LoadGiftsRequests against overlapping fetches; cleared on both success and error.
	/// </summary>
	private bool loadingGifts = false;

	/// <summary>
	/// Always returns true; the real outcome arrives through OnInitialized. If FB.Init throws,
	/// OnInit runs at once so listeners still hear a result, taken from FB.IsInitialized.
	/// </summary>
	public bool Init()
	{
		if (!SocialManager.initialized)
		{
			try
			{
				Debug.Log("Initializing Facebook...");
				FB.Init(OnInit, OnHidden, null);
			}
			catch (Exception ex)
			{
				Debug.Log(ex.Message);
				OnInit();
			}
		}
		return true;
	}

	protected void OnInit()
	{
		SocialManager.initialized = FB.IsInitialized;
		if (SocialManager.initialized)
		{
			FB.ActivateApp();
			// Subscribed only on successful initialization so the app is reported active again
			// each time the game resumes.
			InstancesManager.OnPause += OnGamePause;

			this.logged = FB.IsLoggedIn;
			Debug.Log("Facebook initialized.");
		}
		else
		{
			Debug.Log("Failed to initialize Facebook.");
		}
		if (OnInitialized != null)
		{
			OnInitialized(SocialManager.initialized);
		}
	}
	
	private void OnGamePause(bool pause)
	{
		if (!pause)
		{
			FB.ActivateApp();
		}
	}

	protected void OnHidden(bool isShown)
	{
	}

	/// <summary>
	/// Does nothing before initialization. Without network it fails immediately through
	/// OnLoginFailed. If a session already exists, the success path runs without showing the login
	/// dialog.
	/// </summary>
	public void Login()
	{
		if (!SocialManager.initialized)
			return;

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			this.logged = false;
			if (OnLoginFailed != null)
				OnLoginFailed("No connection");
			return;
		}

		if (!FB.IsLoggedIn)
		{
			Debug.Log("Logging IN...");
			GameAnalytics.NewDesignEvent(InstancesManager.FirstSessionAnalyticsPrefix + "FB:Login:Try");
			FB.LogInWithReadPermissions(new string[] {"email", "user_friends"}, OnLoggedIn);
		}
		else
		{
			// The null result is never read, because OnLoggedIn only uses result when
			// FB.IsLoggedIn is false.
			this.OnLoggedIn(null);
		}
	}

	/// <summary>
	/// Resets every piece of session state, including the pending request counter, so a later login
	/// starts from empty lists.
	/// </summary>
	public void Logout()
	{
		if (!SocialManager.initialized)
			return;

		if (FB.IsLoggedIn)
		{
			FB.LogOut();
		}
		
		this.logged = false;
		this.requestsInProgress = 0;
		this.Friends.Clear();
		this.InvitableFriends.Clear();
		this.GrantedPermissions.Clear();
		this.Requests.Clear();

		if (OnLogout != null)
			OnLogout();
	}

	protected void OnLoggedIn(ILoginResult result)
	{
		if (FB.IsLoggedIn)
		{
			Debug.Log("Login successfull.");
			this.logged = true;

			// Appends the token's permissions; Logout is what clears the list.
			this.GrantedPermissions.AddRange(AccessToken.CurrentAccessToken.Permissions);
			Debug.Log("Permissions: " + Utilities.ToCommaSeparateList(this.GrantedPermissions));

			GameAnalytics.NewDesignEvent(InstancesManager.FirstSessionAnalyticsPrefix + "FB:Login:Success");
			if (OnLoginSuccessful != null)
				OnLoginSuccessful();
		}
		else
		{
			GameAnalytics.NewDesignEvent(InstancesManager.FirstSessionAnalyticsPrefix + "FB:Login:Failed");
			Debug.Log("Failed to login: " + result.Error);
			if (OnLoginFailed != null)
				OnLoginFailed(result.Error);
		}
	}

	/// <summary>
	/// The counter is set to 3 after the three calls are issued; OnLoadingCompleted(true) fires
	/// only when all three callbacks have decremented it.
	/// </summary>
	private void LoadInfo()
	{
		if (!SocialManager.initialized)
			return;

		Debug.Log("Loading info...");
		FB.API("/me?fields=name,email,picture,currency,locale", HttpMethod.GET, OnMyInfoLoaded);
		FB.API("/me/friends", HttpMethod.GET, OnFriendsInfoLoaded);
		FB.API("/me/invitable_friends", HttpMethod.GET, OnInvitableFriendsInfoLoaded);
		this.requestsInProgress = 3;
	}

	private void OnMyInfoLoaded(IGraphResult result)
	{
		// On error the counter is not decremented, so this round reports only
		// OnLoadingCompleted(false).
		if (result.Error != null)
		{
			SocialManager.LogError(result.Error);
			if (OnLoadingCompleted != null)
				OnLoadingCompleted(false);
			return;
		}
		this.Me = new Friend(false);
		this.Me.InitFromResponse(result.ResultDictionary);
		// Starts the player's own picture download right away; it has no listener, so the texture
		// is just cached.
		this.Me.GetImage();

		Debug.Log("My info loaded.");
		this.HandleOnInfoFullyLoaded();
	}

	private void HandleOnInfoFullyLoaded()
	{
		// Example: after LoadInfo the counter is 3; profile, friends and invitable friends each
		// take it down by one, and the third reaching 0 raises the success event.
		this.requestsInProgress--;
		if (this.requestsInProgress == 0)
		{
			if (OnLoadingCompleted != null)
				OnLoadingCompleted(true);
		}
	}

	private void OnFriendsInfoLoaded(IGraphResult result)
	{
		this.LoadFriends(false, result, this.Friends);
		Debug.Log("Friends info loaded.");
		this.HandleOnInfoFullyLoaded();
	}

	private void OnInvitableFriendsInfoLoaded(IGraphResult result)
	{
		this.LoadFriends(true, result, this.InvitableFriends);
		Debug.Log("Invitable friends info loaded.");
		this.HandleOnInfoFullyLoaded();
	}

	/// <summary>
	/// A failed friends request reports failure and returns. A failed invitable request only
	/// disables inviting and then parses whatever the result holds. The target list is cleared
	/// before refilling, so a reload replaces rather than appends.
	/// </summary>
	private void LoadFriends(bool invitables, IGraphResult result, List<Friend> resultFriends)
	{
		if (result.Error != null)
		{
			if (!invitables)
			{
				SocialManager.LogError(result.Error);
				if (OnLoadingCompleted != null)
					OnLoadingCompleted(false);
				return;
			}
			else
			{
				this.canInvite = false;
			}
		}
		resultFriends.Clear();
		var friends = SocialManager.DeserializeJSONFriends(result.ResultDictionary);
		for (int i = 0; i < friends.Count; i++)
		{
			var friend = new Friend(invitables);
			friend.InitFromResponse(SocialManager.GetFriend(friends[i]));
			resultFriends.Add(friend);
		}
		// Reports the number of friends loaded, tagged as invitable or plain friends.
		GameAnalytics.NewDesignEvent(InstancesManager.FirstSessionAnalyticsPrefix + "FB:Friends:" + (invitables ? "invitable" : "friends"), resultFriends.Count);
	}

	public void LoadGiftsRequests()
	{
		// Needs the player's profile first and skips if a fetch is already running.
		if (this.loadingGifts || this.Me == null)
			return;
		this.loadingGifts = true;
		FB.API("/me/apprequests?fields=id,application,to,from,data,message,action_type,object,created_time", HttpMethod.GET, OnGiftsRequestsInfoLoaded);
	}
	
	private void OnGiftsRequestsInfoLoaded(IGraphResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
		{
			Debug.Log(result.Error);
			this.loadingGifts = false;
			if (SocialManager.OnGiftsLoaded != null)
				SocialManager.OnGiftsLoaded();
			return;
		}

		// Requests from other apps are ignored. Requests from this app whose payload fails to
		// parse are deleted on the server instead of being kept.
		List<GiftRequest> newRequests = new List<GiftRequest>();

		int i = 0;
		if (result.ResultDictionary.ContainsKey("data"))
		{
			var data = result.ResultDictionary["data"] as List<object>;
			for (i = 0; i < data.Count; i++)
			{
				var gift = data[i] as Dictionary<string,object>;
				if (gift.ContainsKey("application"))
				{
					var app = gift["application"] as Dictionary<string,object>;
					if (app != null && app.ContainsKey("id"))
					{
						var id = app["id"] as string;
						if (id == FB.AppId)
						{
							GiftRequest request = new GiftRequest();
							if (request.InitFromResponse(gift))
							{
								newRequests.Add(request);
							} 
							else
							{
								DeleteGiftRequestItem(request);
							}
						}
					}
				}
			}
		}

		// Merge by Name: new ids are appended, then any stored request absent from the fresh list
		// is dropped. Example: stored {A, B}, fetched {B, C} gives {B, C}, keeping the existing B
		// object.
		for (i = 0; i < newRequests.Count; i++)
		{
			if (Requests.Find(r=>r.Name == newRequests[i].Name) == null)
			{
				Requests.Add(newRequests[i]);
			}
		}

		// The index advances only when nothing is removed, because RemoveAt shifts the next item
		// into slot i.
		for (i = 0; i < Requests.Count; )
		{
			if (newRequests.Find(r=>r.Name == Requests[i].Name) == null)
			{
				Requests.RemoveAt(i);
			} 
			else
			{
				i++;
			}
		}

		this.loadingGifts = false;

		if (SocialManager.OnGiftsLoaded != null)
			SocialManager.OnGiftsLoaded();
	}

	/// <summary>
	/// Searches only regular friends; GetFriendFromAll also falls back to invitable friends.
	/// </summary>
	public Friend GetFriend(string id)
	{
		return this.Friends.Find(f=>f.ID == id);
	}

	public Friend GetFriendFromAll(string id)
	{
		var friend = this.Friends.Find(f=>f.ID == id);
		if (friend == null)
			friend = this.InvitableFriends.Find(f=>f.ID == id);
		return friend;
	}

	public void Share(Friend recipient, string link, string linkName, string title, string message, string picture, Action<bool> callback)
	{
		// Without publish_actions the share goes through the dialog instead of a direct post.
		recipient.Share(link, linkName, title, message, picture, callback, !this.CanShare);
	}

	/// <summary>
	/// Sends at most 49 recipient ids, while the analytics event records the full recipient count.
	/// With null recipients the ids stay null and the app request goes out with no recipients set.
	/// </summary>
	public void Invite(List<Friend> recipients, string message, Action<List<string>> onInvited)
	{
		if (!SocialManager.initialized)
			return;

		string[] ids = null;
		if (recipients != null)
		{
			int count = Mathf.Min(recipients.Count, 49);
			ids = new string[count];
			for (int i = 0; i < count; i++)
			{
				ids[i] = recipients[i].ID;
			}
			GameAnalytics.NewDesignEvent(InstancesManager.FirstSessionAnalyticsPrefix + "FB:Invite", recipients.Count);
		}
		FB.AppRequest(message, ids, null, null, null, string.Empty, InstancesManager.Settings.productName, result => OnInviteCallback(result, onInvited));
	}

	private void OnAppInviteCallback(IAppInviteResult result, Action<List<string>> onInvited)
	{
		if (result != null)
		{
			var resultDict = result.ResultDictionary;
			object obj = 0;
			if (resultDict.TryGetValue("request", out obj))
			{
				SocialManager.Log("Request sent");
			}
			if (onInvited != null)
				onInvited(null);
		} 
		else
		{
			if (onInvited != null)
				onInvited(null);
		}
	}

	/// <summary>
	/// Passes the recipients reported by the SDK as a new list, or null when the result or its
	/// recipients are missing.
	/// </summary>
	private void OnInviteCallback(IAppRequestResult result, Action<List<string>> onInvited)
	{
		if (result != null)
		{
			var resultDict = result.ResultDictionary;
			object obj = 0;
			if (resultDict.TryGetValue("request", out obj))
			{
				SocialManager.Log("Request sent");
			}
			if (onInvited != null)
				onInvited(result.To != null ? new List<string>(result.To): null);
		} 
		else
		{
			if (onInvited != null)
				onInvited(null);
		}
	}

	/// <summary>
	/// Does nothing before initialization or with no recipients. Only the first 49 recipients are
	/// addressed, and the payload travels as its ToString text.
	/// </summary>
	public void AskItem(List<Friend> recipients, GiftRequestData data, string text, string title, Action<List<Friend>,bool> OnSent)
	{
		if (!SocialManager.initialized || recipients.Count == 0)
			return;

		int count = Mathf.Min(recipients.Count, 49);
		string[] ids = new string[count];
		for (int i = 0; i < count; i++)
		{
			ids[i] = recipients[i].ID;
		}
		FB.AppRequest(text, ids, null, null, null, data.ToString(), title, result => OnAskCallback(result, OnSent));
	}

	/// <summary>
	/// Reports sent only when the result has no error and carries both a request id and recipients.
	/// Recipients the SDK reports but who are in neither friend list are left out of the returned
	/// list.
	/// </summary>
	private void OnAskCallback(IAppRequestResult result, Action<List<Friend>,bool> OnSent)
	{
		bool sent = false;
		List<Friend> recipients = new List<Friend>();
		
		if (result != null && result.Error == null)
		{
			Debug.Log(result.RawResult);
			if (result.RequestID != null && result.To != null)
			{
				foreach (string to in result.To)
				{
					Friend friend = this.GetFriendFromAll(to);
					if (friend != null)
						recipients.Add(friend);
				}
				sent = true;
			}
			// In the editor a did_complete flag in the result also counts as sent.
			if (UnityEngine.Application.isEditor && 
			    result.ResultDictionary.ContainsKey("did_complete") &&
			    (bool)result.ResultDictionary["did_complete"])
			{
				sent = true;
			}
		}

		if (OnSent != null)
			OnSent(recipients, sent);
	}

	/// <summary>
	/// Same sending path and 49-recipient limit as AskItem, reporting through the same callback
	/// handler.
	/// </summary>
	public void SendItem(List<Friend> recipients, GiftRequestData data, string text, string title, Action<List<Friend>,bool> OnSent)
	{
		if (!SocialManager.initialized || recipients.Count == 0)
			return;

		int count = Mathf.Min(recipients.Count, 49);
		string[] ids = new string[count];
		for (int i = 0; i < count; i++)
		{
			ids[i] = recipients[i].ID;
		}
		FB.AppRequest(text, ids, null, null, null, data.ToString(), title, result => OnAskCallback(result, OnSent));
	}

	/// <summary>
	/// The delete is issued without a callback, and the local copy is removed by Name at once,
	/// whatever the server replies.
	/// </summary>
	public void DeleteGiftRequestItem(GiftRequest request)
	{
		if (!SocialManager.initialized)
			return;

		FB.API(request.Name, HttpMethod.DELETE);
		Requests.RemoveAll(r=>r.Name == request.Name);
	}
	
	/// <summary>
	/// Answered requests are those whose IsAnswer is set; GetRequests returns the rest.
	/// </summary>
	public List<GiftRequest> GetAnswered()
	{
		List<GiftRequest> res = new List<GiftRequest>();
		Requests.ForEach(r=>{if (r.IsAnswer) res.Add(r);});
		return res;
	}
	public bool HasAnswered()
	{
		for (int i = 0; i < Requests.Count; i++)
		{
			if (Requests[i].IsAnswer)
				return true;
		}
		return false;
	}
	
	public List<GiftRequest> GetRequests()
	{
		List<GiftRequest> res = new List<GiftRequest>();
		Requests.ForEach(r=>{if (!r.IsAnswer) res.Add(r);});
		return res;
	}
	
	public bool HasRequests()
	{
		for (int i = 0; i < Requests.Count; i++)
		{
			if (!Requests[i].IsAnswer)
				return true;
		}
		return false;
	}

	public void Answer(List<GiftRequest> requests, string text, string title, Action<List<Friend>,bool> OnSent)
	{
		List<GiftRequest> reqs = new List<GiftRequest>();
		// A request whose sender is not among the loaded friends is kept for a later answer.
		requests.ForEach(r=>{if (!r.IsAnswer && this.GetFriend(r.FromUserID) != null) reqs.Add(r);});
		if (reqs.Count == 0)
			return;

		List<Friend> recipients = new List<Friend>();
		reqs.ForEach(r=>{recipients.Add(this.GetFriend(r.FromUserID));});
		// All answers carry one payload, cloned from the first request's data and marked as an
		// answer, so the original request objects are not changed.
		GiftRequestData data = reqs[0].Data.Clone() as GiftRequestData;
		data.IsAnswer = true;

		// Requests are deleted locally and on the server only once the answer was sent, so a
		// cancelled or failed send keeps them.
		this.SendItem(recipients, data, text, title, (sentTo, sent) =>
		{
			if (sent)
			{
				for (int i = 0; i < reqs.Count; i++)
				{
					this.DeleteGiftRequestItem(reqs[i]);
				}
			}
			if (OnSent != null)
				OnSent(sentTo, sent);
		});
	}

	/// <summary>
	/// Loading requires both initialization and a logged-in session.
	/// </summary>
	public void LoadAll()
	{
		if (!SocialManager.initialized || !this.Logged)
			return;

		this.LoadInfo();
	}

	/// <summary>
	/// Waits until the end of the frame before cleaning up, so textures released this frame have
	/// their keepers gone or destroyed first.
	/// </summary>
	public void CleanUpDelayed()
	{
		this.StartCoroutine(this.CleanUpCoroutine());
	}

	private IEnumerator CleanUpCoroutine()
	{
		yield return new WaitForEndOfFrame();
		this.CleanUp();
	}
	
	/// <summary>
	/// Cleans both friend lists; unforced cleanup keeps any texture still in use.
	/// </summary>
	public void CleanUp(bool force = false)
	{
		for (int i = 0; i < this.Friends.Count; i++)
		{
			this.Friends[i].CleanUp(force);
		}
		for (int i = 0; i < this.InvitableFriends.Count; i++)
		{
			this.InvitableFriends[i].CleanUp(force);
		}
	}

	/// <summary>
	/// Example: id "42", 128, 128, "square" gives
	/// "/42/picture?g&amp;width=128&amp;height=128&amp;type=square&amp;redirect=false". Because
	/// "&amp;redirect=false" is always appended, the query is never empty and the "?g" prefix is
	/// always added. The redirect=false form returns a JSON picture object, which LoadPictureAPI
	/// resolves to a URL.
	/// </summary>
	public static string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null)
	{
		string url = string.Format("/{0}/picture", facebookID);
		string query = width != null ? "&width=" + width.ToString() : string.Empty;
		query += height != null ? "&height=" + height.ToString() : string.Empty;
		query += type != null ? "&type=" + type : string.Empty;
		query += "&redirect=false";
		if (query != string.Empty)
			url += "?g" + query;
		
		return url;
	}

	/// <summary>
	/// Copies only id, name and, when present, picture, the fields Friend.InitFromResponse reads
	/// for friends. A friend entry missing id or name throws here.
	/// </summary>
	public static Dictionary<string, object> GetFriend(object friendObj)
	{
		var friend = friendObj as Dictionary<string,object>;
		var data = new Dictionary<string,object>();
		
		data["id"] = friend["id"];
		data["name"] = friend["name"];
		
		if (friend.ContainsKey("picture"))
		{
			data["picture"] = friend["picture"];
		}
		
		return data;
	}

	public static Dictionary<string, object> DeserializeJSONProfile(string response)
	{
		return Json.Deserialize(response) as Dictionary<string,object>;
	}
	
	/// <summary>
	/// Returns an empty list when the response has no data field.
	/// </summary>
	public static List<object> DeserializeScores(string response)
	{
		var dict = Json.Deserialize(response) as Dictionary<string,object>;
		object scoresh;
		List<object> scores = new List<object>();
		
		if (dict.TryGetValue("data", out scoresh))
		{
			scores = (List<object>) scoresh;
		}

		return scores;
	}

	/// <summary>
	/// Returns an empty list when there is no data field; a data value that is not a list comes
	/// back as null.
	/// </summary>
	public static List<object> DeserializeJSONFriends(IDictionary<string, object> responseObject)
	{
		List<object> friendList = new List<object>();
		if (responseObject.ContainsKey("data"))
		{
			friendList = responseObject["data"] as List<object>;
		}
		return friendList;
	}
	
	/// <summary>
	/// Returns null when the picture object has no url entry.
	/// </summary>
	public static string DeserializePictureURLObject(IDictionary<string, object> pictureObj)
	{
		var data = (Dictionary<string,object>)pictureObj["data"];
		object imageUrl = null;
		if (data.TryGetValue("url", out imageUrl))
		{
			return (string) imageUrl;
		}

		return null;
	}

	#region internal callers

	/// <summary>
	/// The callback gets back the URL it was given, with a null texture when the download reports
	/// an error.
	/// </summary>
	private IEnumerator LoadPictureEnumerator(string url, Action<string, Texture2D> callback)
	{
		WWW www = new WWW(url);
		yield return www;
		callback(url, string.IsNullOrEmpty(www.error) ? www.texture : null);
	}

	/// <summary>
	/// On success the callback gets the resolved image URL rather than the Graph path, which is how
	/// Friend learns to mark it final; on error it gets the Graph path itself and no texture.
	/// </summary>
	private void LoadPictureAPI(string url, Action<string, Texture2D> callback)
	{
		FB.API(url, HttpMethod.GET, result =>
			{
				if (result.Error != null)
				{
					callback(url, null);
					return;
				}
				string imageUrl = SocialManager.DeserializePictureURLObject(result.ResultDictionary);
				this.StartCoroutine(this.LoadPictureEnumerator(imageUrl, callback));
			});
	}

	private void LoadPictureURL(string url, Action<string, Texture2D> callback)
	{
		this.StartCoroutine(this.LoadPictureEnumerator(url, callback));
	}

	#endregion

	/// <summary>
	/// Writes to the browser console of the page hosting the player.
	/// </summary>
	private static void JavascriptLog(string msg)
	{
		Application.ExternalCall("console.log", new object[]{msg});
	}

	/// <summary>
	/// Also echoes the message to the browser console when running in the web player.
	/// </summary>
	public static void Log(string message)
	{
		Debug.Log(message);
		if (Application.isWebPlayer)
			SocialManager.JavascriptLog(message);
	}

	public static void LogError(string message)
	{
		Debug.LogError(message);
		if (Application.isWebPlayer)
			SocialManager.JavascriptLog(message);
	}

	/// <summary>
	/// Static events, so subscribers hear from whichever instance raises them and must unsubscribe
	/// themselves.
	/// </summary>
	public static event Action<bool> OnInitialized = null;
	public static event Action OnLoginSuccessful = null;
	public static event Action<string> OnLoginFailed = null;
	public static event Action OnLogout = null;
	public static event Action<bool> OnLoadingCompleted = null;
	public static event Action OnGiftsLoaded = null;
}
