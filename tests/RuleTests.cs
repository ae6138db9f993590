using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game's rules through its own classes, in the test's own context (no game run needed).
static class RuleEngine
{
	static bool up;

	// Brings up InstancesManager (and the current player's state) as the game does, with its own data folder.
	public static void Up()
	{
		if (up)
			return;
		up = true;
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("mahjong-rules").FullName);
		Environment.SetEnvironmentVariable("WWW_HOST_MAP", "gameroom.example=127.0.0.1:1;leaderboard.example=127.0.0.1:1");
		InstancesManager.CreateInstanceManager();
		// The first frame runs the managers' Start.
		UnityEngine.StandIn.Player.Frame();
	}
}

public class LayoutRuleTests
{
	// As Mahjong.CreateLayout reads it; the copy made for play (new Layout) links the neighbours.
	static Layout Turtle()
	{
		TextAsset asset = Resources.Load<TextAsset>(LoadableResources.LayoutsPath + "Turtle");
		return new Layout(Serialization.DeSerializeFromData<Layout>(asset.text));
	}

	static Tile At(Layout layout, int x, int y, int layer)
	{
		Tile tile = layout.GetTile(x, y, layer);
		Assert.NotNull(tile);
		return tile;
	}

	[Fact]
	public void TurtleNeighboursDecideWhichTilesAreClickable()
	{
		Layout turtle = Turtle();
		Assert.Equal(144, turtle.Tiles.Count);
		// The top tile covers the four tiles of layer 3 (half a tile off on both axes).
		Tile top = At(turtle, -1, 0, 4);
		Tile under = At(turtle, -2, -1, 3);
		Assert.True(top.IsClickable);
		Assert.Equal(4, top.DownNeis.Count);
		Assert.Contains(top, under.UpNeis);
		Assert.False(under.IsClickable);

		// Row y = -7 of the base: its ends are free, its middle is blocked on both sides.
		Assert.True(At(turtle, -12, -7, 0).IsClickable);
		Assert.True(At(turtle, 10, -7, 0).IsClickable);
		Tile middle = At(turtle, -8, -7, 0);
		Assert.Empty(middle.UpNeis);
		Assert.False(middle.IsClickable);

		// The head sits between two rows and blocks both tiles beside it (rows may differ by one).
		Tile head = At(turtle, -14, 0, 0);
		Assert.True(head.IsClickable);
		Assert.Equal(new[] { At(turtle, -12, -1, 0), At(turtle, -12, 1, 0) }.OrderBy(t => t.Y), head.RightNeis.OrderBy(t => t.Y));
		Assert.False(At(turtle, -12, 1, 0).IsClickable);
		// A tile two rows off is no neighbour: (-10, -3) is free on its left.
		Assert.True(At(turtle, -10, -3, 0).IsClickable);

		// The whole board: 35 tiles are free at the start.
		Assert.Equal(35, turtle.Tiles.Count(t => t.IsClickable));

		// Removing a tile (as a match does) frees what it blocked.
		top.Destroy();
		Assert.True(under.IsClickable);
		At(turtle, -10, -7, 0).Destroy();
		Assert.True(middle.IsClickable);
	}

	[Fact]
	public void DealingByCreatableGivesABoardClearableInDealingOrder()
	{
		Layout turtle = Turtle();
		// Before the deal every slot is empty, and the creatable slots are exactly the free tiles.
		Assert.Equal(turtle.Tiles.Where(t => t.IsClickable), turtle.Tiles.Where(t => t.IsCreatable()));

		// A dealt slot counts as gone: dealing the top makes the tile under it creatable.
		Tile top = At(turtle, -1, 0, 4);
		Tile under = At(turtle, -2, -1, 3);
		Assert.False(under.IsCreatable());
		top.Id = 0;
		Assert.False(top.IsCreatable());
		Assert.True(under.IsCreatable());
		top.Id = -1;

		// Deal pairs in order as Mahjong.GeneratePair does (first two creatable slots each time).
		int pairs = 0;
		while (turtle.Tiles.Any(t => t.Id == -1))
		{
			Tile[] pair = turtle.Tiles.Where(t => t.IsCreatable()).Take(2).ToArray();
			Assert.Equal(2, pair.Length);
			pair[0].Id = pair[1].Id = pairs++;
		}
		Assert.Equal(72, pairs);

		// Played back in the same order every pair is free when its turn comes.
		foreach (var pair in turtle.Tiles.GroupBy(t => t.Id).OrderBy(g => g.Key).ToList())
		{
			Assert.All(pair, t => Assert.True(t.IsClickable, "pair " + pair.Key + " is blocked"));
			foreach (Tile tile in pair)
				tile.Destroy();
		}
	}
}

public class DataRuleTests
{
	const string PlayerSettingsPath = "Settings.PlayerSettings";

	[Fact]
	public void DataNodePathsAddSetAndRemove()
	{
		var root = new DataNode("Root");
		var model = new PlayerSettingsModel { FirstFBLogReward = 3 };

		// AddNode makes the missing groups on the way and keeps a node already at the path.
		Assert.Same(model, root.AddNode("Settings.Player", model));
		Assert.Same(model, root.GetNode("Settings").GetNode("Player").GetNode("PlayerSettings"));
		Assert.Same(model, root.Find<PlayerSettingsModel>("Settings.Player.PlayerSettings"));
		Assert.Equal("Settings.Player.PlayerSettings", model.GetFullPath());
		Assert.Same(root, model.GetRoot());
		// A parent of a stage counts the root as the first segment; the root is its own parent.
		Assert.Same(root.GetNode("Settings"), model.GetParent(2));
		Assert.Same(root, root.GetParent(3));
		Assert.Same(model, root.AddNode("Settings.Player", new PlayerSettingsModel()));

		// SetNode replaces the node of that name, or adds it under its (new) group.
		var replacement = new PlayerSettingsModel { FirstFBLogReward = 9 };
		root.SetNode("Settings.Player.PlayerSettings", replacement);
		Assert.Same(replacement, root.Find("Settings.Player.PlayerSettings"));
		Assert.Equal("Settings.Player.PlayerSettings", replacement.GetFullPath());
		root.SetNode("Other.PlayerSettings", model);
		Assert.Same(model, root.Find("Other.PlayerSettings"));

		root.RemoveNode("Other.PlayerSettings");
		Assert.Null(root.Find("Other.PlayerSettings"));
		Assert.Null(model.Parent);
		root.RemoveNode("Settings.Player.PlayerSettings");
		Assert.Null(root.Find("Settings.Player.PlayerSettings"));

		// Without an attachment storage nothing can be kept, so the safe getter gives nothing.
		Assert.Null(model.GetSafeDynamicModelData("Hints", () => new object()));
	}

	[Fact]
	public void DataNodeCloneComparesEqualUntilChanged()
	{
		var root = new DataNode("Root");
		var model = (PlayerSettingsModel)root.AddNode("Settings", new PlayerSettingsModel { FirstFBLogReward = 3 });

		var clone = (PlayerSettingsModel)model.Clone();
		Assert.True(model.Compare(clone));
		// The clone keeps the place of its source, so it can be written back by path.
		Assert.Equal(PlayerSettingsPath, clone.GetFullPath());
		clone.FirstFBLogReward = 4;
		Assert.False(model.Compare(clone));
		Assert.False(model.Compare((DataNode)model.Clone("Renamed")));

		// A player model without a rival compares too.
		Assert.True(new PlayerInfoModel().Compare(new PlayerInfoModel()));
		Assert.False(new PlayerInfoModel().Compare(new PlayerInfoModel { OpponentInfo = new LeaderBoardInfo() }));
	}

	static CurrentGameState NewState()
	{
		RuleEngine.Up();
		var state = new CurrentGameState();
		state.Init(false); // as Player.Load starts a player without a save
		return state;
	}

	[Fact]
	public void GameStateDynamicDataShadowsStaticData()
	{
		CurrentGameState state = NewState();
		Assert.Equal(0, state.StaticDataRoot.Find<PlayerSettingsModel>(PlayerSettingsPath).FirstFBLogReward);

		state.DynamicDataRoot.AddNode("Settings", new PlayerSettingsModel { FirstFBLogReward = 7 });
		var model = state.GetModel<PlayerSettingsModel>(PlayerSettingsPath);
		Assert.Equal(7, model.FirstFBLogReward);
		// A working copy is handed out, the same one on every look-up.
		Assert.NotSame(state.DynamicDataRoot.Find(PlayerSettingsPath), model);
		Assert.Same(model, state.GetModel(PlayerSettingsPath));

		// A path with no player data comes from the static data.
		Assert.Equal("Turtle", state.GetModel<LayerListModel>("Layers.LayerListModel").layerNames[0]);
	}

	[Fact]
	public void GameStateSaveAndLoadKeepChangedModelsOnly()
	{
		CurrentGameState state = NewState();
		state.GetModel<PlayerSettingsModel>(PlayerSettingsPath).FirstFBLogReward = 5;
		state.GetModel<LayerListModel>("Layers.LayerListModel");
		string path = Path.Combine(Directory.CreateTempSubdirectory("mahjong-cgs").FullName, "state.bin");
		state.SaveToFile(path);

		var loaded = new CurrentGameState();
		Assert.True(loaded.LoadFromFile(path, false));
		Assert.Equal(5, loaded.GetModel<PlayerSettingsModel>(PlayerSettingsPath).FirstFBLogReward);
		// Loading again drops the copies handed out before: the file's data is what is read and saved.
		loaded.GetModel<PlayerSettingsModel>(PlayerSettingsPath).FirstFBLogReward = 6;
		Assert.True(loaded.LoadFromFile(path, false));
		Assert.Equal(5, loaded.GetModel<PlayerSettingsModel>(PlayerSettingsPath).FirstFBLogReward);
		Assert.Equal(0, loaded.StaticDataRoot.Find<PlayerSettingsModel>(PlayerSettingsPath).FirstFBLogReward);
		// An unchanged model is not copied into the player's data.
		Assert.Null(loaded.DynamicDataRoot.Find("Layers.LayerListModel"));
	}
}

public class TimerRuleTests
{
	static void RunUntil(Func<bool> done, double seconds)
	{
		var clock = Stopwatch.StartNew();
		while (!done() && clock.Elapsed.TotalSeconds < seconds)
			UnityEngine.StandIn.Player.RunFor(0.02f);
	}

	[Fact]
	public void TimerTicksPausesAndFinishesOnFrames()
	{
		RuleEngine.Up();
		int ticks = 0;
		int finished = 0;
		var timer = new Timer("RuleTimer", 1f);
		timer.TickInterval = 100;
		timer.OnTick += t => ticks++;
		timer.OnTimerFinished += t => finished++;
		Assert.NotNull(timer.Start());
		Assert.Same(timer, BaseGameController.Instance.GetTimer("RuleTimer"));
		// A second timer of the same name is refused and the first keeps running.
		Assert.Null(new Timer("RuleTimer", 1f).Start());
		Assert.Same(timer, BaseGameController.Instance.GetTimer("RuleTimer"));

		RunUntil(() => timer.RemainingTimeMs <= 900, 1);
		Assert.InRange(timer.RemainingTimeMs, 1, 900);
		Assert.True(ticks >= 2, ticks + " ticks");
		Assert.Equal(0, finished);

		timer.Pause();
		long remaining = timer.RemainingTimeMs;
		int pausedTicks = ticks;
		UnityEngine.StandIn.Player.RunFor(0.5f);
		Assert.Equal(remaining, timer.RemainingTimeMs);
		Assert.Equal(pausedTicks, ticks);

		// After UnPause only the time since then is charged, not the paused half second.
		timer.UnPause();
		var clock = Stopwatch.StartNew();
		UnityEngine.StandIn.Player.Frame();
		Assert.InRange(remaining - timer.RemainingTimeMs, 0, clock.ElapsedMilliseconds + 100);
		RunUntil(() => finished > 0, 2);
		Assert.Equal(1, finished);
		Assert.True(ticks > pausedTicks && ticks >= 4, ticks + " ticks");
		Assert.False(timer.Started);
		Assert.Null(BaseGameController.Instance.GetTimer("RuleTimer"));
		// The frame that finished it overshot zero; the remaining time shows as none.
		Assert.Equal("00:00", timer.GetRemainingTimeStringUseFormat("mm:ss"));
	}
}
