using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the local players and the current one; their data lives under
/// &lt;persistentDataPath&gt;/Players.
/// </summary>
public class PlayersManager : ICoreManager
{
	public const string PlayersFolder = "Players";
	public const string PlayersFileName = "players.json";

	protected PlayersCollection players = null;

	public static string PlayersPath
	{
		get { return Path.Combine(Application.persistentDataPath, PlayersFolder); }
	}

	protected static string PlayersFilePath
	{
		get { return Path.Combine(PlayersPath, PlayersFileName); }
	}

	public PlayersCollection Players
	{
		get { return players; }
	}

	/// <summary>
	/// Reads the players list; the current player's game state is read later by Player.Load.
	/// </summary>
	public bool Init()
	{
		players = PlayersCollection.LoadFromFile(PlayersFilePath);
		return true;
	}

	/// <summary>
	/// Writes the current player's game state and the players list.
	/// </summary>
	public void ForceSaveCurrentPlayer()
	{
		if (players == null || players.CurrentPlayer == null)
		{
			return;
		}
		try
		{
			players.CurrentPlayer.Save();
			players.SaveToFile(PlayersFilePath);
		}
		catch (IOException ex)
		{
			Debug.LogError("Saving player " + players.CurrentPlayer.Name + " failed: " + ex.Message);
		}
	}
}
