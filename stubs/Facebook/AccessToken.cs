// Stand-in for Facebook.Unity.AccessToken (Facebook SDK): the signed-in user's token, kept across runs in a file
// under Application.persistentDataPath (the SDK keeps it in the device's own storage).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Facebook.Unity
{
	public class AccessToken
	{
		private const string FileName = "facebook_access_token.txt";

		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public DateTime ExpirationTime { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }

		/// <summary>
		/// Unlike the SDK constructor, which throws on an empty token string or user ID, this one
		/// accepts them; a null permissions list still throws here, from the List constructor.
		/// </summary>
		public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			ExpirationTime = expirationTime;
			Permissions = new List<string>(permissions);
		}

		internal bool Valid
		{
			get { return ExpirationTime > DateTime.UtcNow; }
		}

		/// <summary>Stores the current token (or its absence) as "token|user|expiry ticks|perm,perm".</summary>
		internal static void Save()
		{
			string path = Path.Combine(Application.persistentDataPath, FileName);
			AccessToken t = CurrentAccessToken;
			if (t == null)
				File.Delete(path);
			else
			{
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllText(path, string.Join("|", t.TokenString, t.UserId, t.ExpirationTime.Ticks.ToString(),
					string.Join(",", t.Permissions)));
			}
		}

		internal static void Load()
		{
			string path = Path.Combine(Application.persistentDataPath, FileName);
			if (!File.Exists(path))
				return;
			string[] parts = File.ReadAllText(path).Split('|');
			long ticks;
			if (parts.Length != 4 || !long.TryParse(parts[2], out ticks))
				return;
			AccessToken token = new AccessToken(parts[0], parts[1], new DateTime(ticks, DateTimeKind.Utc),
				parts[3].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
			if (token.Valid)
				CurrentAccessToken = token;
		}
	}
}
