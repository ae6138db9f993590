using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;


[JsonObject(MemberSerialization.OptIn)]
public class RequestsHistory
{
	public static string DataTypeName = "GiftsRequestsHistory";

	/// <summary>
	/// Only this list is serialized, because the class opts in member by member.
	/// </summary>
	[JsonPropertyAttribute]
	protected List<HistoryItem>	history	= new List<HistoryItem>();

	//==================================================================

	public RequestsHistory() {}

	public List<HistoryItem> History { get { return history; } }

	//==================================================================

	[JsonObject]
	public class HistoryItem
	{
		public long		RequestTime;
		public string	UserID			= string.Empty;

		public HistoryItem(string user) 
		{
			UserID			= user;
			// Stored as milliseconds, since IsUserRequestable converts it with
			// TicksPerMillisecond.
			RequestTime		= Timer.CurSystemTime;
		}
	}

	//==================================================================

	public HistoryItem GetHistory(string userID)
	{
		for (int i = 0; i < history.Count; ++i)
		{
			if (history[i].UserID == userID)
			{
				return history[i];
			}
		}
		return null;
	}

	//==================================================================

	public void AddUser(string userID)
	{
		// Keeps one entry per user, so a repeat call leaves the first request time unchanged.
		if (GetHistory(userID) != null) return;
		history.Add(new HistoryItem(userID));
	}

	public void AddUsers(List<SocialManager.Friend> users) 
	{
		// Only friends who are not invitable get recorded, and users already in the history are
		// skipped.
		for (int i = 0; i < users.Count; ++i)
			if (!users[i].IsInvitable && GetHistory(users[i].ID) == null)
				history.Add(new HistoryItem(users[i].ID)); 
	}

	public bool IsUserRequestable(string userID)
	{
		HistoryItem item = GetHistory(userID);
		if (item != null)
		{
			DateTime oldTime = new System.DateTime(item.RequestTime * System.TimeSpan.TicksPerMillisecond);
			DateTime time	 = new System.DateTime(Timer.CurSystemTime * System.TimeSpan.TicksPerMillisecond);
			int days		 = (time - oldTime).Days;
			// With under a full day elapsed, a change of calendar date still counts: 23:00 to
			// 01:00 the next day gives Days 0 but a day difference of 1.
			if (days < 1) { days = Mathf.Abs(time.Day - oldTime.Day); }
			
			if (days >= 1)
			{
				// Clears the entry, so a user who is requestable again must be added anew.
				history.Remove(item);
				return true;
			}
			return false;
		}
		// A user with no history can always be asked.
		return true;
	}

	//==================================================================
}
