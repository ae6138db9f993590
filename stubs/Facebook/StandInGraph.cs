// Stand-in for Facebook's Graph API service: one local account with two friends and one invitable friend, its
// app requests, kept in memory; answers the Graph paths the game asks for as JSON objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Facebook.Unity
{
	internal static class StandInGraph
	{
		public const string AppId = "1000000000000001";
		public const string AppName = "Mahjong";
		/// <summary>Where profile pictures are fetched from: the game room stand-in's avatar service.</summary>
		public const string PictureUrlFormat = "http://gameroom.example/avatars/{0}.png";

		private class User
		{
			public string Id;
			public string Name;
			public string Email;
		}

		private static readonly User me = new User { Id = "10000000001", Name = "Local Player", Email = "local.player@example.com" };
		private static readonly List<User> friends = new List<User>
		{
			new User { Id = "10000000002", Name = "Ann Local" },
			new User { Id = "10000000003", Name = "Ben Local" }
		};
		private static readonly List<User> invitableFriends = new List<User>
		{
			new User { Id = "AVinvitable10000000004", Name = "Cleo Local" }
		};
		private static readonly List<Dictionary<string, object>> requests = new List<Dictionary<string, object>>();
		private static long nextId = 500000000001;

		public static string MyId
		{
			get { return me.Id; }
		}

		private static User FindUser(string id)
		{
			if (id == "me" || id == me.Id)
				return me;
			return friends.Concat(invitableFriends).FirstOrDefault(u => u.Id == id);
		}

		private static Dictionary<string, object> Ref(User user)
		{
			return new Dictionary<string, object> { { "id", user.Id }, { "name", user.Name } };
		}

		private static Dictionary<string, object> Picture(string id, int width, int height)
		{
			return new Dictionary<string, object> { { "data", new Dictionary<string, object>
			{
				{ "url", string.Format(PictureUrlFormat, id) }, { "is_silhouette", false },
				{ "width", width }, { "height", height }
			} } };
		}

		/// <summary>Answers one Graph call; returns null and sets error for a refused one.</summary>
		public static object Answer(string query, HttpMethod method, out string error)
		{
			error = null;
			AccessToken token = AccessToken.CurrentAccessToken;
			// A missing or expired token gets error #104 here, where the Graph API answers an
			// expired token with OAuth error #190; an access_token argument in the query is
			// ignored, though Graph accepts one there.
			if (token == null || !token.Valid)
			{
				error = "(#104) An access token is required to request this resource.";
				return null;
			}
			string[] pathAndQuery = (query ?? string.Empty).TrimStart('/').Split(new[] { '?' }, 2);
			string[] path = pathAndQuery[0].Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			Dictionary<string, string> args = new Dictionary<string, string>();
			if (pathAndQuery.Length > 1)
			{
				foreach (string pair in pathAndQuery[1].Split('&'))
				{
					string[] kv = pair.Split(new[] { '=' }, 2);
					args[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : string.Empty;
				}
			}

			User user = path.Length > 0 ? FindUser(path[0]) : null;
			if (method == HttpMethod.GET && user == me && path.Length == 1)
				return Profile(args);
			// Lists come whole, without the paging cursors the Graph API adds, so a caller never
			// sees a next page.
			if (method == HttpMethod.GET && user == me && path.Length == 2 && path[1] == "friends")
				return new Dictionary<string, object>
				{
					{ "data", friends.Select(f => (object)Ref(f)).ToList() },
					{ "summary", new Dictionary<string, object> { { "total_count", friends.Count } } }
				};
			if (method == HttpMethod.GET && user == me && path.Length == 2 && path[1] == "invitable_friends")
				return new Dictionary<string, object> { { "data", invitableFriends.Select(f =>
				{
					Dictionary<string, object> entry = Ref(f);
					entry["picture"] = Picture(f.Id, 50, 50);
					return (object)entry;
				}).ToList() } };
			if (method == HttpMethod.GET && user == me && path.Length == 2 && path[1] == "apprequests")
				return new Dictionary<string, object> { { "data", requests
					.Where(r => (string)((Dictionary<string, object>)r["to"])["id"] == me.Id)
					.Select(r => (object)new Dictionary<string, object>(r)).ToList() } };
			// Always answers with the picture data, as the Graph API does only for redirect=false;
			// without that, the service redirects to the image itself. Width and height echo the
			// request, 50 when absent or not a number.
			if (method == HttpMethod.GET && user != null && path.Length == 2 && path[1] == "picture")
				return Picture(user.Id, ArgInt(args, "width"), ArgInt(args, "height"));
			if (method == HttpMethod.POST && user == me && path.Length == 2 && path[1] == "feed")
			{
				if (!token.Permissions.Contains("publish_actions"))
				{
					error = "(#200) The user hasn't authorized the application to perform this action";
					return null;
				}
				return new Dictionary<string, object> { { "id", AddPost() } };
			}
			if (path.Length == 1 && user == null)
			{
				Dictionary<string, object> request = requests.Find(r => (string)r["id"] == path[0]);
				if (request != null && method == HttpMethod.GET)
					return request;
				if (request != null && method == HttpMethod.DELETE)
				{
					requests.Remove(request);
					return new Dictionary<string, object> { { "success", true } };
				}
			}
			error = "(#803) Some of the aliases you requested do not exist: " + pathAndQuery[0];
			return null;
		}

		private static int ArgInt(Dictionary<string, string> args, string name)
		{
			int value;
			string text;
			return args.TryGetValue(name, out text) && int.TryParse(text, out value) ? value : 50;
		}

		private static Dictionary<string, object> Profile(Dictionary<string, string> args)
		{
			// Locale and currency are fixed values here, while the Graph API gives each user's
			// own.
			Dictionary<string, object> all = new Dictionary<string, object>
			{
				{ "id", me.Id }, { "name", me.Name }, { "email", me.Email }, { "locale", "en_US" },
				{ "picture", Picture(me.Id, 50, 50) },
				{ "currency", new Dictionary<string, object>
				{
					{ "user_currency", "USD" }, { "usd_exchange", 1.0 }, { "usd_exchange_inverse", 1.0 },
					{ "currency_offset", 100 }
				} }
			};
			string fields;
			if (!args.TryGetValue("fields", out fields))
				fields = "name";
			Dictionary<string, object> profile = new Dictionary<string, object> { { "id", me.Id } };
			foreach (string field in fields.Split(','))
			{
				// An unknown field is dropped silently; the Graph API refuses the whole call with
				// error #100.
				if (all.ContainsKey(field))
					profile[field] = all[field];
			}
			return profile;
		}

		/// <summary>A new post on the user's feed (its content is not kept); returns the post ID.</summary>
		public static string AddPost()
		{
			return me.Id + "_" + (nextId++);
		}

		/// <summary>
		/// Sends one app request from a user to known users; each recipient gets an entry "REQUEST_USER".
		/// Returns the request ID and the recipients it reached, or null when none is known.
		/// </summary>
		public static string CreateRequest(string fromId, IEnumerable<string> to, string message, string data, out List<string> reached)
		{
			reached = new List<string>();
			User from = FindUser(fromId);
			string requestId = (nextId++).ToString(CultureInfo.InvariantCulture);
			foreach (string id in to)
			{
				User recipient = FindUser(id);
				if (recipient == null || from == null || recipient == from)
					continue;
				Dictionary<string, object> request = new Dictionary<string, object>
				{
					{ "id", requestId + "_" + recipient.Id },
					{ "application", new Dictionary<string, object> { { "id", AppId }, { "name", AppName } } },
					{ "to", Ref(recipient) }, { "from", Ref(from) }, { "message", message ?? string.Empty },
					{ "created_time", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss+0000", CultureInfo.InvariantCulture) }
				};
				if (!string.IsNullOrEmpty(data))
					request["data"] = data;
				requests.Add(request);
				reached.Add(recipient.Id);
			}
			return reached.Count > 0 ? requestId : null;
		}
	}
}
