using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// One local player profile. Its game state (CurrentGameState) is kept in its own folder under the
/// persistent data path and loaded on first use.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class Player
{
	public const string GameStateFileName = "GameState.dat";

	[JsonProperty] protected string name = string.Empty;

	[JsonProperty] protected string folder = string.Empty;

	protected CurrentGameState gameState = null;

	public string Name
	{
		get { return name; }
	}

	public CurrentGameState GameState
	{
		get { return gameState; }
	}

	public bool IsLoaded
	{
		get { return gameState != null; }
	}

	public string FolderPath
	{
		get { return Path.Combine(PlayersManager.PlayersPath, folder); }
	}

	public string GameStatePath
	{
		get { return Path.Combine(FolderPath, GameStateFileName); }
	}

	public Player()
	{
	}

	public Player(string playerName)
	{
		name = playerName;
		folder = MakeFolderName(playerName);
	}

	/// <summary>
	/// Reads the saved game state, or starts a new one from the static data when there is no save or
	/// the save cannot be read. Does nothing once loaded, so a scene restart keeps unsaved progress.
	/// </summary>
	public void Load()
	{
		if (gameState != null)
		{
			return;
		}
		CurrentGameState state = new CurrentGameState();
		bool loaded = false;
		if (File.Exists(GameStatePath))
		{
			try
			{
				loaded = state.LoadFromFile(GameStatePath, false);
			}
			catch (Exception ex)
			{
				Debug.LogWarning("Saved game of player " + name + " cannot be read, starting anew: " + ex.Message);
				state = new CurrentGameState();
			}
		}
		if (!loaded)
		{
			state.Init(false);
		}
		gameState = state;
		Debug.Log("Player " + name + (loaded ? " loaded from " + GameStatePath : " started with new data"));
	}

	/// <summary>
	/// Writes to a temporary file first, so an interrupted save never destroys the previous one.
	/// </summary>
	public void Save()
	{
		if (gameState == null)
		{
			return;
		}
		Directory.CreateDirectory(FolderPath);
		string tempPath = GameStatePath + ".tmp";
		gameState.SaveToFile(tempPath);
		if (File.Exists(GameStatePath))
		{
			File.Delete(GameStatePath);
		}
		File.Move(tempPath, GameStatePath);
	}

	protected static string MakeFolderName(string playerName)
	{
		char[] chars = playerName.ToCharArray();
		char[] invalid = Path.GetInvalidFileNameChars();
		for (int i = 0; i < chars.Length; i++)
		{
			if (Array.IndexOf(invalid, chars[i]) >= 0 || chars[i] == '.')
			{
				chars[i] = '_';
			}
		}
		return chars.Length > 0 ? new string(chars) : "_";
	}
}
