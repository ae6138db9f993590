// Stand-in for the game room web services: users, gamer sessions, game results and one top list per layout,
// kept in memory. Not thread-safe on its own; the server serialises the calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameRoomServerStandIn
{
	/// <summary>A request the real service answers with an exception, i.e. HTTP 500 and a message.</summary>
	public sealed class ServiceException : Exception
	{
		public ServiceException(string message) : base(message)
		{
		}
	}

	public sealed class TopListRow
	{
		public long UserId;
		public string Name;
		public long Time;
		public int Position;
	}

	public sealed class PlayerStats
	{
		public int WinCount;
		public int GameCount;
		public long TotalTime;
	}

	internal sealed class GameRoomState
	{
		/// <summary>The game ID the mahjong client posts its top list times under.</summary>
		public const int MahjongGameId = 14;

		private sealed class User
		{
			public long Id;
			public string Name;
			public string Email;
			public string Password;
			public string FacebookAccount;
			public readonly List<Result> Results = new List<Result>();
		}

		private sealed class Result
		{
			public int Layout;
			public long Time;
			public bool Victory;
		}

		private sealed class Session
		{
			public string Id;
			public long UserId;
			public DateTime Expires;
		}

		private sealed class Entry
		{
			public long UserId;
			public long Time;
			public long Order;
		}

		private readonly Dictionary<long, User> users = new Dictionary<long, User>();
		private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>(StringComparer.Ordinal);
		private readonly Dictionary<int, List<Entry>> topLists = new Dictionary<int, List<Entry>>();
		private long nextUserId = 1;
		private long nextOrder = 1;

		/// <summary>A session ends this long after its creation or last prolongation.</summary>
		public TimeSpan SessionLifetime = TimeSpan.FromMinutes(15);

		#region Sessions
		/// <summary>A new session ID, or empty when no session type is given.</summary>
		public string CreateSession(string type)
		{
			if (string.IsNullOrWhiteSpace(type))
				return string.Empty;
			var session = new Session { Id = Guid.NewGuid().ToString("N"), Expires = DateTime.UtcNow + SessionLifetime };
			sessions.Add(session.Id, session);
			return session.Id;
		}

		public bool Prolong(string sessionId)
		{
			Session session = Find(sessionId);
			if (session == null)
				return false;
			session.Expires = DateTime.UtcNow + SessionLifetime;
			return true;
		}

		public bool Quit(string sessionId)
		{
			return Find(sessionId) != null && sessions.Remove(sessionId);
		}

		/// <summary>The session stays open but no longer belongs to a user.</summary>
		public bool LogOut(string sessionId)
		{
			Session session = Find(sessionId);
			if (session == null)
				return false;
			session.UserId = 0;
			return true;
		}

		private Session Find(string sessionId)
		{
			DateTime now = DateTime.UtcNow;
			foreach (string id in sessions.Where(s => s.Value.Expires <= now).Select(s => s.Key).ToList())
				sessions.Remove(id);
			Session session;
			return sessionId != null && sessions.TryGetValue(sessionId, out session) ? session : null;
		}

		private Session Require(string sessionId)
		{
			Session session = Find(sessionId);
			if (session == null)
				throw new ServiceException("Unknown or expired gamer session.");
			return session;
		}

		private User LoggedUser(string sessionId)
		{
			Session session = Find(sessionId);
			User user;
			return session != null && users.TryGetValue(session.UserId, out user) ? user : null;
		}
		#endregion

		#region Accounts
		public bool IsNameFree(string name)
		{
			return !string.IsNullOrWhiteSpace(name) && !users.Values.Any(u => Same(u.Name, name));
		}

		public bool IsEmailUsed(string email)
		{
			return !string.IsNullOrWhiteSpace(email) && users.Values.Any(u => Same(u.Email, email));
		}

		public bool Register(string name, string email, string password, string sessionId)
		{
			if (Find(sessionId) == null || !IsNameFree(name) || IsEmailUsed(email) || string.IsNullOrEmpty(password))
				return false;
			email = (email ?? string.Empty).Trim();
			int at = email.IndexOf('@');
			if (at <= 0 || at == email.Length - 1)
				return false;
			AddUser(name.Trim(), email, password, null);
			return true;
		}

		public bool Login(string email, string password, string sessionId)
		{
			Session session = Find(sessionId);
			User user = users.Values.FirstOrDefault(u => u.Password != null && Same(u.Email, email));
			if (session == null || user == null || user.Password != password)
				return false;
			session.UserId = user.Id;
			return true;
		}

		/// <summary>
		/// Only tokens of the Facebook stand-in ("standin.ACCOUNT.NONCE") can be checked here; the account's
		/// user is made at its first login.
		/// </summary>
		public bool LoginFacebook(string sessionId, string token)
		{
			Session session = Find(sessionId);
			string[] parts = (token ?? string.Empty).Split('.');
			if (session == null || parts.Length != 3 || parts[0] != "standin" || parts[1].Length == 0 || parts[2].Length == 0)
				return false;
			User user = users.Values.FirstOrDefault(u => u.FacebookAccount == parts[1]);
			if (user == null)
			{
				string name = "Facebook " + parts[1];
				user = AddUser(IsNameFree(name) ? name : name + " #" + nextUserId, null, null, parts[1]);
			}
			session.UserId = user.Id;
			return true;
		}

		/// <summary>True when the e-mail belongs to a user with a password, who would be sent a reminder.</summary>
		public bool RestorePassword(string email, string sessionId)
		{
			return Find(sessionId) != null && users.Values.Any(u => u.Password != null && Same(u.Email, email));
		}

		public long GetSelfId(string sessionId)
		{
			Session session = Require(sessionId);
			if (session.UserId == 0)
				throw new ServiceException("The gamer session is not logged in.");
			return session.UserId;
		}

		public string GetUserName(string sessionId, long userId)
		{
			Require(sessionId);
			User user;
			if (!users.TryGetValue(userId, out user))
				throw new ServiceException("No user with ID " + userId + ".");
			return user.Name;
		}

		private User AddUser(string name, string email, string password, string facebookAccount)
		{
			var user = new User { Id = nextUserId++, Name = name, Email = email, Password = password, FacebookAccount = facebookAccount };
			users.Add(user.Id, user);
			return user;
		}

		private static bool Same(string a, string b)
		{
			return a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
		}
		#endregion

		#region Results and top lists
		/// <summary>Stores the result for the logged-in user; a win also enters the layout's top list.</summary>
		public bool CommitGameResult(string sessionId, int layout, long time, bool victory)
		{
			User user = LoggedUser(sessionId);
			if (user == null || time < 0)
				return false;
			user.Results.Add(new Result { Layout = layout, Time = time, Victory = victory });
			if (victory)
				EnterTopList(user.Id, layout, time);
			return true;
		}

		/// <summary>dataString is "layout|time"; only mahjong's game ID has top lists here.</summary>
		public bool CommitLeaderBoard(string sessionId, int gameId, string dataString)
		{
			User user = LoggedUser(sessionId);
			string[] parts = (dataString ?? string.Empty).Split('|');
			int layout;
			long time;
			if (user == null || gameId != MahjongGameId || parts.Length != 2 || !int.TryParse(parts[0], out layout)
				|| !long.TryParse(parts[1], out time) || time < 0)
				return false;
			EnterTopList(user.Id, layout, time);
			return true;
		}

		/// <summary>Each user keeps one row per layout with the best (smallest) time; equal times keep their order of arrival.</summary>
		private void EnterTopList(long userId, int layout, long time)
		{
			List<Entry> list;
			if (!topLists.TryGetValue(layout, out list))
				topLists.Add(layout, list = new List<Entry>());
			Entry entry = list.FirstOrDefault(e => e.UserId == userId);
			if (entry != null && entry.Time <= time)
				return;
			if (entry == null)
				list.Add(entry = new Entry { UserId = userId });
			entry.Time = time;
			entry.Order = nextOrder++;
			list.Sort((a, b) => a.Time != b.Time ? a.Time.CompareTo(b.Time) : a.Order.CompareTo(b.Order));
		}

		/// <summary>Rows from a 0-based position, at most count of them.</summary>
		public List<TopListRow> GetTopList(string sessionId, int layout, int start, int count)
		{
			Require(sessionId);
			if (start < 0 || count < 0)
				throw new ServiceException("startPosition and quantityPositions must not be negative.");
			List<Entry> list = TopList(layout);
			var rows = new List<TopListRow>();
			for (int i = start; i < list.Count && i - start < count; i++)
				rows.Add(Row(list[i], i));
			return rows;
		}

		/// <summary>The logged-in user's row, or null when not logged in or without a time on this layout.</summary>
		public TopListRow GetUserPosition(string sessionId, int layout)
		{
			Require(sessionId);
			User user = LoggedUser(sessionId);
			List<Entry> list = TopList(layout);
			int index = user == null ? -1 : list.FindIndex(e => e.UserId == user.Id);
			return index < 0 ? null : Row(list[index], index);
		}

		public int CountPlayers(string sessionId, int layout)
		{
			Require(sessionId);
			return TopList(layout).Count;
		}

		/// <summary>Totals over the logged-in user's committed results, or null when not logged in.</summary>
		public PlayerStats GetStats(string sessionId)
		{
			Require(sessionId);
			User user = LoggedUser(sessionId);
			if (user == null)
				return null;
			return new PlayerStats
			{
				GameCount = user.Results.Count,
				WinCount = user.Results.Count(r => r.Victory),
				TotalTime = user.Results.Sum(r => r.Time)
			};
		}

		private List<Entry> TopList(int layout)
		{
			List<Entry> list;
			return topLists.TryGetValue(layout, out list) ? list : new List<Entry>();
		}

		private TopListRow Row(Entry entry, int position)
		{
			return new TopListRow { UserId = entry.UserId, Name = users[entry.UserId].Name, Time = entry.Time, Position = position };
		}
		#endregion
	}
}
