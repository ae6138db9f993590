using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The local player profiles and which one is playing; stored as JSON beside the players' folders.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class PlayersCollection
{
	[JsonProperty] protected List<Player> players = new List<Player>();

	[JsonProperty] protected string currentPlayerName = string.Empty;

	protected Player currentPlayer = null;

	public List<Player> All
	{
		get { return players; }
	}

	/// <summary>
	/// Setting a player that is not in the collection adds it.
	/// </summary>
	public Player CurrentPlayer
	{
		get
		{
			if (currentPlayer == null && !string.IsNullOrEmpty(currentPlayerName))
			{
				currentPlayer = GetPlayer(currentPlayerName);
			}
			return currentPlayer;
		}
		set
		{
			if (value != null && !players.Contains(value))
			{
				players.Add(value);
			}
			currentPlayer = value;
			currentPlayerName = value != null ? value.Name : string.Empty;
		}
	}

	public Player GetPlayer(string name)
	{
		for (int i = 0; i < players.Count; i++)
		{
			if (players[i].Name == name)
			{
				return players[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the existing profile when the name is taken.
	/// </summary>
	public Player AddPlayer(string name)
	{
		Player player = GetPlayer(name);
		if (player == null)
		{
			player = new Player(name);
			players.Add(player);
		}
		return player;
	}

	public static PlayersCollection LoadFromFile(string path)
	{
		if (File.Exists(path))
		{
			try
			{
				PlayersCollection collection = JsonConvert.DeserializeObject<PlayersCollection>(File.ReadAllText(path));
				if (collection != null)
				{
					return collection;
				}
			}
			catch (JsonException ex)
			{
				Debug.LogWarning("Players list cannot be read: " + ex.Message);
			}
		}
		return new PlayersCollection();
	}

	public void SaveToFile(string path)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, JsonConvert.SerializeObject(this, Formatting.Indented));
	}
}
