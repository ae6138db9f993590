// Stand-in for Facebook.Unity.FB (Facebook SDK): init, login for the one local account, Graph calls, app requests
// and feed shares, all answered by the in-memory StandInGraph on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		public enum LoginOutcome
		{
			Success,
			Cancel,
			Error
		}

		/// <summary>Test switch: how the next logins end (the stand-in has no login dialog).</summary>
		public static LoginOutcome StandInLoginOutcome = LoginOutcome.Success;

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.Valid; }
		}

		public static string AppId
		{
			get { return StandInGraph.AppId; }
		}

		/// <summary>Loads the token kept from an earlier run; onInitComplete is called on a later frame.</summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			// onHideUnity and authResponse are ignored, and onHideUnity is never called, since no
			// Facebook view ever covers the game here.
			if (!IsInitialized)
			{
				AccessToken.Load();
				IsInitialized = true;
				Debug.Log("Facebook: initialized, app " + AppId + (IsLoggedIn ? ", logged in" : string.Empty));
			}
			if (onInitComplete != null)
				FacebookGameObject.Post(() => onInitComplete());
		}

		public static void ActivateApp()
		{
			CheckInitialized();
			Debug.Log("Facebook: app activated");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			CheckInitialized();
			FacebookResult result;
			if (StandInLoginOutcome == LoginOutcome.Cancel)
			{
				result = new FacebookResult(new Dictionary<string, object> { { "cancelled", true } });
			}
			else if (StandInLoginOutcome == LoginOutcome.Error)
			{
				result = FacebookResult.Failed("Login failed: the Facebook account could not be signed in.");
			}
			else
			{
				// Every requested permission is granted at once, plus public_profile; the SDK
				// shows a login dialog in which the user may decline some of them.
				List<string> granted = new List<string> { "public_profile" };
				foreach (string permission in permissions ?? new string[0])
				{
					if (!granted.Contains(permission))
						granted.Add(permission);
				}
				DateTime expires = DateTime.UtcNow.AddDays(60);
				AccessToken.CurrentAccessToken = new AccessToken("standin." + StandInGraph.MyId + "." + Guid.NewGuid().ToString("N"),
					StandInGraph.MyId, expires, granted);
				AccessToken.Save();
				result = new FacebookResult(new Dictionary<string, object>
				{
					{ "access_token", AccessToken.CurrentAccessToken.TokenString }, { "user_id", StandInGraph.MyId },
					{ "expiration_timestamp", new DateTimeOffset(expires).ToUnixTimeSeconds() },
					{ "granted_permissions", string.Join(",", granted) }, { "declined_permissions", string.Empty }
				});
			}
			Debug.Log("Facebook: login " + StandInLoginOutcome);
			Deliver(callback, result);
		}

		public static void LogOut()
		{
			CheckInitialized();
			AccessToken.CurrentAccessToken = null;
			AccessToken.Save();
			Debug.Log("Facebook: logged out");
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			CheckInitialized();
			string error;
			// formData is ignored here, unlike the SDK, which sends it with the Graph request.
			object response = StandInGraph.Answer(query, method, out error);
			Deliver(callback, error != null ? FacebookResult.Failed(error) : new FacebookResult(response));
		}

		/// <summary>Sends the request to the listed users; without recipients the (absent) friend picker counts as cancelled.</summary>
		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
			IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
			FacebookDelegate<IAppRequestResult> callback = null)
		{
			CheckInitialized();
			FacebookResult result;
			List<string> reached;
			// No dialog is shown, and filters, excludeIds and maxRecipients are ignored; the SDK
			// opens its request dialog, with a friend picker when to is empty.
			if (!IsLoggedIn)
				result = FacebookResult.Failed("(#104) An access token is required to send app requests.");
			else if (to == null || !to.GetEnumerator().MoveNext())
				result = new FacebookResult(new Dictionary<string, object> { { "cancelled", true } });
			else
			{
				string requestId = StandInGraph.CreateRequest(StandInGraph.MyId, to, message, data, out reached);
				result = requestId == null
					? FacebookResult.Failed("(#100) None of the recipients can receive requests.")
					: new FacebookResult(new Dictionary<string, object> { { "request", requestId }, { "to", string.Join(",", reached) } });
			}
			Debug.Log("Facebook: app request '" + title + "': " + (result.Error ?? result.RawResult));
			Deliver(callback, result);
		}

		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "",
			string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			CheckInitialized();
			FacebookResult result = IsLoggedIn
				? new FacebookResult(new Dictionary<string, object> { { "postId", StandInGraph.AddPost() } })
				: FacebookResult.Failed("(#104) An access token is required to share.");
			Debug.Log("Facebook: share " + link + " '" + linkName + "': " + (result.Error ?? result.RawResult));
			Deliver(callback, result);
		}

		/// <summary>Test-only: a friend of the local account sends it an app request carrying data.</summary>
		public static string StandInReceiveRequest(string fromUserId, string message, string data)
		{
			List<string> reached;
			return StandInGraph.CreateRequest(fromUserId, new[] { StandInGraph.MyId }, message, data, out reached);
		}

		private static void Deliver<T>(FacebookDelegate<T> callback, T result) where T : IResult
		{
			if (callback != null)
				FacebookGameObject.Post(() => callback(result));
		}

		private static void CheckInitialized()
		{
			// The SDK throws a NullReferenceException with this message, not an
			// InvalidOperationException.
			if (!IsInitialized)
				throw new InvalidOperationException("Facebook object is not yet loaded. Did you call FB.Init()?");
		}
	}
}
