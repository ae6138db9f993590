using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The current player's game data. Nothing is kept here: every value lives in the player's
/// CurrentGameState (the one PlayersManager loaded for Players.CurrentPlayer), so it is written
/// with that state on pause and quit and read back at start, and switching players switches the
/// data. PlayerInfo is a model at "Player.PlayerInfo" of the dynamic data; the boards and the
/// queue of unsent results are kept in the state's generic data storage.
/// </summary>
public class PlayerController : Singleton<PlayerController>
{
	public const string PlayerGroupPath = "Player";
	public const string PlayerInfoPath = "Player.PlayerInfo";

	private const string LayoutKey = "PlayerController.Layout";
	private const string StartLayoutKey = "PlayerController.StartLayout";
	private const string GameResultsKey = "PlayerController.GameResults";

	// Store product of the one in-app purchase, which unlocks the full version.
	public static string UnlockIAPSKU
	{
		get
		{
			return "com.tilepuzzle.mahjong.unlock";
		}
	}

	/// <summary>
	/// The working copy of the player's model. On the first start of a player the default model is
	/// put into the dynamic data first, so GetModel hands out a copy that Save writes back when it
	/// changes.
	/// </summary>
	public PlayerInfoModel PlayerInfo
	{
		get
		{
			var state = CurrentGameState.Instance;
			var model = state.GetModel<PlayerInfoModel>(PlayerInfoPath);
			if (model == null)
			{
				// A clone always has an OpponentInfo, so the stored default gets one and equals its clone.
				var defaults = new PlayerInfoModel();
				defaults.OpponentInfo = new LeaderBoardInfo();
				state.DynamicDataRoot.AddNode(PlayerGroupPath, defaults);
				model = state.GetModel<PlayerInfoModel>(PlayerInfoPath);
			}
			return model;
		}
	}

	/// <summary>
	/// The board being played, with the tiles still on it; null when no game runs.
	/// </summary>
	public Layout Layout
	{
		get
		{
			return Storage.GetData<Layout>(LayoutKey);
		}
		set
		{
			Storage[LayoutKey] = value;
		}
	}

	/// <summary>
	/// The board as dealt at the start of the game, used by Restart and for the game code.
	/// </summary>
	public Layout StartLayout
	{
		get
		{
			return Storage.GetData<Layout>(StartLayoutKey);
		}
		set
		{
			Storage[StartLayoutKey] = value;
		}
	}

	/// <summary>
	/// Results that could not be sent to the game room yet; GameRoom replays and clears them after
	/// the next login.
	/// </summary>
	public List<GameResult> GameResults
	{
		get
		{
			var results = Storage.GetData<List<GameResult>>(GameResultsKey);
			if (results == null)
			{
				// Also replaces a value of another type that an old save might hold.
				results = new List<GameResult>();
				Storage[GameResultsKey] = results;
			}
			return results;
		}
	}

	private GenericDataStorageModel Storage
	{
		get
		{
			return CurrentGameState.Instance.GenericDataStorage;
		}
	}

	/// <summary>
	/// Asks the products manager for the purchases already made. The unlock is the only product
	/// that is kept, so a successful restore unlocks the full version.
	/// </summary>
	public void RestorePurchases()
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Purchase:Restore:Started");
		InstancesManager.ProductsManager.RestorePurchases(OnRestorePurchasesComplete);
	}

	private void OnRestorePurchasesComplete(bool success)
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Purchase:Restore:" + (success ? "Completed" : "Failed"));
		if (success)
		{
			PlayerInfo.UnlockedVersion = true;
		}
		Debug.Log("RestorePurchases " + (success ? "completed" : "found nothing") + ", unlocked: " + PlayerInfo.UnlockedVersion);
	}
}
