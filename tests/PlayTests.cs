/*
 * Runs the Mahjong program end to end through Game, which takes text commands such as tap, click,
 * wait and screen and answers with text dumps of the screen. Each test first writes a saved game
 * into a fresh data folder with Saved and starts the program on that folder. It then finds tiles
 * by parsing the dump with BoardTile.Parse, so every tap goes to a tile's current position.
 * Animations and window fades take game time, so WaitFor, After and SessionMade advance it in
 * short waits before anything is checked. Several tests dispose the game and then read the saved
 * state back with Load to see what the program stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static SavedGame;

/// <summary>
/// Playing a game. Boards are prepared as a saved game (through the game's own classes, in a fresh data
/// folder) that the program resumes at its start, then played with the device's taps and clicks. Bridge
/// is dealt pair by pair on the first two creatable slots, pair k with face k: at the start tiles 0 and 1
/// (pair 0), 26 and 27 (pair 9) and 7 (pair 3) are among the free ones; tile 2 is blocked on both sides.
/// </summary>
public class PlayTests
{
	/// <summary>
	/// The RGB part of the tint that easy mode gives a blocked tile; colors are compared with
	/// StartsWith, so the alpha after it does not matter.
	/// </summary>
	const string Grey = "0.68,0.68,0.68";

	/// <summary>
	/// Dealt once and shared by every test; Saved and Free wrap it in new Layout before they remove
	/// or destroy tiles.
	/// </summary>
	static readonly Layout Bridge = DealBridge();

	static Layout DealBridge()
	{
		// The deserialized layout is wrapped in new Layout before IsCreatable is asked, as
		// LayoutRuleTests.Turtle does.
		var layout = new Layout(Serialization.DeSerializeFromData<Layout>(File.ReadAllText("Resources/Layouts/Bridge.json")));
		// Keeps dealing while any slot still has Id -1, the undealt mark; pair counts up from 0,
		// so pair k gets face k.
		for (int pair = 0; layout.Tiles.Any(t => t.Id == -1); pair++)
		{
			// Take(2) follows list order, so each pair goes to the two lowest-indexed creatable
			// slots: the first pass gives tiles 0 and 1 face 0.
			layout.Tiles.Where(t => t.IsCreatable()).Take(2).ToList().ForEach(t => t.Id = pair);
		}
		return layout;
	}

	/// <summary>
	/// A data folder with a saved game of the dealt Bridge: the board in play holds the dealt tiles given
	/// (all when null; on the board they are numbered in that order), with the faces given, if any.
	/// </summary>
	static string Saved(int[] inPlay = null, int[] faces = null, Action<PlayerInfoModel> player = null)
	{
		// Each call gets its own temporary folder, so no test sees another test's save.
		string data = Directory.CreateTempSubdirectory("mahjong-play").FullName;
		var board = new Layout(Bridge);
		if (inPlay != null)
		{
			// Tiles are picked by their index in the full deal and kept by reference; RemoveAll
			// leaves the survivors in board order. Every call here passes ascending indices, so
			// new index i is the i-th entry of inPlay: Saved(new[] { 13, 16 }) leaves a board
			// whose tiles 0 and 1 are old 13 and 16.
			var kept = inPlay.Select(i => board.Tiles[i]).ToList();
			board.Tiles.RemoveAll(t => !kept.Contains(t));
			// Faces are written by new index and only when inPlay is given; with faces { 20, 22,
			// 21, 20, 21, 22 }, new tiles 0 and 3 share face 20.
			for (int i = 0; faces != null && i < faces.Length; i++)
			{
				board.Tiles[i].Id = faces[i];
			}
		}
		var info = new PlayerInfoModel { OpponentInfo = new LeaderBoardInfo() };
		// The hook runs after the defaults are set, so a test can preset HintTime, TotalTime,
		// BestTimes or the time control before the save.
		player?.Invoke(info);
		var state = new CurrentGameState();
		state.Init(true);
		state.DynamicDataRoot.AddNode(PlayerController.PlayerGroupPath, info);
		// StartLayout keeps the complete deal and Layout the board in play; the win test shows
		// that Replay deals the StartLayout again.
		state.GenericDataStorage["PlayerController.StartLayout"] = Bridge;
		state.GenericDataStorage["PlayerController.Layout"] = board;
		// SaveToFile needs the folder under the data path to exist first.
		Directory.CreateDirectory(Path.Combine(data, Path.GetDirectoryName(StatePath)));
		state.SaveToFile(Path.Combine(data, StatePath));
		return data;
	}

	/// <summary>
	/// Used after the game is disposed, so it reads what the program saved to the folder, not the
	/// live state.
	/// </summary>
	static PlayerInfoModel SavedPlayer(string data) => Load(data).DynamicDataRoot.Find<PlayerInfoModel>(PlayerController.PlayerInfoPath);

	/// <summary>Indices of the free tiles of the dealt Bridge once the given tiles are gone.</summary>
	static HashSet<int> Free(params int[] gone)
	{
		var model = new Layout(Bridge);
		gone.ToList().ForEach(i => model.Tiles[i].Destroy());
		// Bridge has 36 slots (the Replay test counts 36 tiles); gone tiles are destroyed on a
		// fresh layout and left out of the result.
		return Enumerable.Range(0, 36).Where(i => !gone.Contains(i) && model.Tiles[i].IsClickable).ToHashSet();
	}

	static List<BoardTile> Board(Game game) => BoardTile.Parse(game.Do("screen Tile("));

	/// <summary>
	/// Gives null when no tile with that index is on the board, e.g. once it has been matched.
	/// </summary>
	static BoardTile At(Game game, int index) => Board(game).SingleOrDefault(t => t.Index == index);

	static string Position(BoardTile tile) => tile.X + "," + tile.Y;

	static void Tap(Game game, params int[] indices)
	{
		// Select is lazy, so each tile's position is read just before its own tap, after the taps
		// before it have taken effect.
		foreach (BoardTile tile in indices.Select(i => At(game, i)))
		{
			game.Do($"tap {tile.X} {tile.Y}");
		}
	}

	/// <summary>Where the selection frame is drawn, or null.</summary>
	static string Selection(Game game)
	{
		// Captures the "x,y" after "at", minus signs allowed, in the same form Position builds.
		Match m = Regex.Match(game.Do("screen Selection"), @"at (-?\d+,-?\d+)");
		return m.Success ? m.Groups[1].Value : null;
	}

	static string Timer(Game game) => game.Do("screen label Timer:").Trim();

	/// <summary>Runs a command (if any), lets a window fade in or out, and returns the screen.</summary>
	static string After(Game game, string command = null)
	{
		// An empty command lets After(game) just wait and return the screen.
		game.Do(command ?? "");
		game.Do("wait 0.4");
		return game.Do("screen");
	}

	/// <summary>Lets the game run until its session is made (its answer resumes the game clock).</summary>
	static void SessionMade(Game game)
	{
		game.Do("wait 0.3");
		// Polls the log in 0.1 s steps, at most 50 times (about 5 s after the first 0.3 s), and
		// returns without failing if the line never comes.
		for (int i = 0; i < 50 && !game.Log.ToString().Contains("OnCreateNewGamerSessionCompletedSuccess"); i++)
		{
			game.Do("wait 0.1");
		}
	}

	/// <summary>Lets the game run until the screen shows what is looked for (at most a few seconds).</summary>
	static string WaitFor(Game game, Func<string, bool> done, float seconds = 6f)
	{
		string screen = game.Do("screen");
		// With the default 6 s this makes at most 30 steps of 0.2 s; the final assertion fails
		// with the last screen as its message.
		for (float t = 0; t < seconds && !done(screen); t += 0.2f)
		{
			game.Do("wait 0.2");
			screen = game.Do("screen");
		}
		Assert.True(done(screen), screen);
		return screen;
	}

	/// <summary>A manager of the run, e.g. the AudioManager (no output, but it records what it plays).</summary>
	static dynamic Manager(Game game, string name) => game.Type("Mahjong", "InstancesManager").GetProperty(name).GetValue(null);

	[Fact]
	public void TapsSelectMoveDeselectAndMatchFreeTilesOnly()
	{
		using var game = new Game(Saved());
		string tile0 = Position(At(game, 0));
		Tap(game, 0);
		Assert.Equal(tile0, Selection(game));
		Tap(game, 0);
		Assert.Null(Selection(game));
		// Tiles 0 and 7 are both free but of pairs 0 and 3, so the second tap moves the selection
		// instead of matching.
		Tap(game, 0, 7);
		Assert.Equal(Position(At(game, 7)), Selection(game));
		// A blocked tile is tinted while the finger is down, and only then.
		Type player = game.Type("Stubs", "UnityEngine.StandIn.Player");
		var print = game.Type("Stubs", "UnityEngine.StandIn.ScreenPrinter").GetMethod("Print");
		var frames = new List<string>();
		// Runs after every frame while blocked tile 2 is tapped and keeps that frame's Selection
		// dump, since the red tint lasts only while the finger is down.
		Action hook = () => frames.Add((string)print.Invoke(null, new object[] { "Selection" }));
		player.GetEvent("AfterFrame").AddEventHandler(null, hook);
		Tap(game, 2);
		player.GetEvent("AfterFrame").RemoveEventHandler(null, hook);
		Assert.Contains(frames, f => f.Contains("1.00,0.37,0.37,1.00 at " + Position(At(game, 2))));
		// Once the tap is over no red tint is drawn and the earlier selection on tile 7 is
		// untouched.
		Assert.DoesNotContain("0.37", game.Do("screen Selection"));
		Assert.Equal(Position(At(game, 7)), Selection(game));
		// No tap reaches the board under a modal window.
		Assert.Contains("window CancelGamePopup", After(game, "back"));
		// The board is under CancelGamePopup, so this tap must leave the selection on tile 7.
		Tap(game, 0);
		Assert.Equal(Position(At(game, 7)), Selection(game));
		After(game, "click No");
		// Tiles 0 and 1 are pair 0: the match clears the selection, tile 0 first moves away from
		// its place, then both leave and 36 - 2 = 34 remain.
		Tap(game, 0, 1);
		Assert.Null(Selection(game));
		WaitFor(game, s => BoardTile.Parse(s).Any(t => t.Index == 0 && Position(t) != tile0));
		WaitFor(game, s => !BoardTile.Parse(s).Any(t => t.Index <= 1));
		Assert.Equal(34, Board(game).Count);
	}

	[Fact]
	public void UndoPutsMatchedPairsBackOneByOne()
	{
		using var game = new Game(Saved());
		var before = Board(game).OrderBy(t => t.Index).ToList();
		// Two matches, pair 0 and then pair 9, so 32 tiles remain and the Undo button appears.
		Tap(game, 0, 1, 26, 27);
		WaitFor(game, s => BoardTile.Parse(s).Count == 32 && s.Contains("button Undo"));
		// The first Undo brings back only the last match, tiles 26 and 27, at their old positions;
		// tiles 0 and 1 stay gone.
		game.Do("click Undo");
		Assert.Equal(before.Where(t => t.Index >= 26), Board(game).Where(t => t.Index >= 26).OrderBy(t => t.Index));
		Tap(game, 26);
		Assert.Equal(Position(before[26]), Selection(game));
		Assert.Contains("button Undo", game.Do("screen Undo"));
		// The second Undo also drops the selection made on 26 and restores the whole board; with
		// nothing left to undo the button is no longer on screen.
		game.Do("click Undo");
		Assert.Null(Selection(game));
		Assert.Equal(before, Board(game).OrderBy(t => t.Index));
		Assert.DoesNotContain("Undo", game.Do("screen Undo"));
		Tap(game, 26, 27);
		WaitFor(game, s => s.Contains("button Undo"));
	}

	[Fact]
	public void HintBlinksAFreePairAndStartsTheCooldown()
	{
		string data = Saved();
		using (var game = new Game(data))
		{
			game.Do("wait 0.3");
			game.Do("click Hint");
			game.Do("wait 0.15");
			// 0.15 s after the click only tiles 0 and 1, the first free pair, have a color whose
			// alpha is not 1.00.
			Assert.All(Board(game), t => Assert.Equal(t.Index <= 1, !t.Color.EndsWith(",1.00")));
			string hint = game.Do("screen Hint");
			// The cooldown starts at 20 s; 19 allows for a tick before the screen is read.
			Assert.Matches(@"label HintTimer: (20|19)\n", hint);
			Assert.Contains("button Hint disabled", hint);
			game.Do("wait 1.1");
			Assert.Matches(@"label HintTimer: 1\d\n", hint = game.Do("screen Hint"));
			Assert.Contains("button Hint disabled", hint);
			// A click while the button is disabled; the saved HintsCount of 1 shows it was not
			// counted.
			game.Do("click Hint");
		}
		Assert.Equal(1, SavedPlayer(data).HintsCount);
	}

	[Fact]
	public void HintCooldownRunsOutAndAHintFindsThePartnerOfTheSelection()
	{
		// With HintTime = 2 the cooldown is already running at the start and ends within the 6 s
		// WaitFor allows, when the label empties and the button loses "disabled".
		using var game = new Game(Saved(player: p => p.HintTime = 2));
		game.Do("wait 0.3");
		Assert.Contains("button Hint disabled", game.Do("screen Hint"));
		Assert.Matches(@"label HintTimer: [12]\n", game.Do("screen HintTimer"));
		Assert.Contains("label HintTimer: \n", WaitFor(game, s => s.Contains("button Hint\n")));
		// With 26 selected, the hint shows only its partner 27 and not the first free pair 0 and
		// 1.
		Tap(game, 26);
		game.Do("click Hint");
		game.Do("wait 0.15");
		Assert.Equal(new[] { 27 }, Board(game).Where(t => !t.Color.EndsWith(",1.00")).Select(t => t.Index));
		Assert.Matches(@"label HintTimer: (20|19)\n", game.Do("screen HintTimer"));
	}

	[Fact]
	public void OptionsPanelSwitchesEasyModeSoundBackgroundAndEffect()
	{
		string data = Saved();
		using (var game = new Game(data))
		{
			game.Do("wait 0.3");
			Assert.DoesNotContain("button EasyMode", game.Do("screen"));
			game.Do("click Settings");
			WaitFor(game, s => s.Contains("button EasyMode\n") && s.Contains("button TurnOff\n"));
			// Every tile still on the board must be grey exactly when Free says it is blocked once
			// the given tiles are gone.
			void GreyIffBlocked(params int[] gone)
			{
				var free = Free(gone);
				Assert.All(Board(game).Where(t => !gone.Contains(t.Index)), t => Assert.Equal(!free.Contains(t.Index), t.Color.StartsWith(Grey)));
			}
			game.Do("click EasyMode");
			Assert.Contains("sprite EasyMode: eyes_open_button", game.Do("screen EasyMode"));
			GreyIffBlocked();
			Assert.StartsWith(Grey, At(game, 2).Color);
			Tap(game, 0, 1);
			// After the match of 0 and 1 the tiles they blocked turn white, and Undo makes them
			// grey again.
			GreyIffBlocked(0, 1);
			WaitFor(game, s => s.Contains("button Undo"));
			game.Do("click Undo");
			GreyIffBlocked();
			game.Do("click EasyMode");
			Assert.All(Board(game), t => Assert.StartsWith("1.00,1.00,1.00", t.Color));
			game.Do("click Sound");
			Assert.Contains("sprite Sound: Sound_off_button", game.Do("screen Sound"));
			int played = Manager(game, "AudioManager").PlayedSoundsCount;
			// The first tap selects and the second deselects; with sound off neither adds to the
			// played count.
			Tap(game, 0, 0);
			Assert.Equal(played, Manager(game, "AudioManager").PlayedSoundsCount);
			Assert.Contains("tile Background background_01", game.Do("screen Background"));
			game.Do("click ChangeBackground");
			Assert.Contains("tile Background background_02", game.Do("screen Background"));
			game.Do("click ChangeEffect");
			Assert.Contains("tile PreviewTile1", game.Do("screen PreviewTile"));
			game.Do("click Settings");
			WaitFor(game, s => !s.Contains("EasyMode"));
		}
		var state = Load(data);
		Assert.False(state.DynamicDataRoot.Find<SettingsModel>(SettingsModel.path).SoundEnabled);
		PlayerInfoModel player = state.DynamicDataRoot.Find<PlayerInfoModel>(PlayerController.PlayerInfoPath);
		// background_02 is saved as CurrentBackground 1, one effect change as CurrentEffect 1, and
		// easy mode as off since it was switched back.
		Assert.Equal((1, 1, false), (player.CurrentBackground, player.CurrentEffect, player.EasyMode));
	}

	[Fact]
	public void MatchingTheLastPairWinsAndReplayDealsTheSameBoard()
	{
		// Only old tiles 13 and 16 stay, as board tiles 0 and 1, so one match wins; TotalTime 100
		// is preset.
		string data = Saved(new[] { 13, 16 }, null, p => p.TotalTime = 100);
		using (var game = new Game(data))
		{
			Tap(game, 0, 1);
			string screen = WaitFor(game, s => s.Contains("window Congratulations"));
			Assert.Contains("label Layout: Layout: Bridge", screen);
			// The preset 100 s is part of the time shown: 100 s is 00 h 01 min 40 s, and a few
			// more seconds of play give 4x.
			Assert.Matches(@"label YourTime: Your time: 00 h 01 min 4\d s", screen);
			Assert.Matches(@"label BestTime: Best time: 00 h 01 min 4\d s", screen);
			Assert.Empty(BoardTile.Parse(screen));
			Assert.EndsWith("new_level", (string)Manager(game, "AudioManager").LastPlayed);
			Assert.DoesNotContain("window Congratulations", After(game, "click Replay"));
			screen = game.Do("screen");
			// Replay deals the saved start layout again: tile i shows Bridge's face for tile i as
			// two digits, e.g. tile 26 shows "09".
			Assert.Equal(Bridge.Tiles.Select((t, i) => (i, t.Id.ToString("D2"))), BoardTile.Parse(screen).Select(t => (t.Index, t.Face)).OrderBy(t => t.Index));
			Assert.Matches(@"label Timer: 00:00:0\d", screen);
		}
		PlayerInfoModel player = SavedPlayer(data);
		Assert.Equal((1, 1), (player.GamesPlayed, player.GamesWon));
		Assert.InRange(player.BestTimes["Bridge"], 100, 110);
		var results = (List<GameResult>)Load(data).GenericDataStorage["PlayerController.GameResults"];
		// The game result is stored with victory set and the same time as the best time.
		Assert.Contains(results, r => r.LayoutID == "103" && r.Victory && r.Time == player.BestTimes["Bridge"]);
	}

	[Fact]
	public void BestTimeKeepsTheMinimumAndNextOpensTheNewGameWindow()
	{
		// A best time of 50 s is preset, below the roughly 100 s this win takes, so the minimum
		// stays 50.
		string data = Saved(new[] { 13, 16 }, null, p => (p.TotalTime, p.BestTimes["Bridge"]) = (100, 50));
		using (var game = new Game(data))
		{
			Tap(game, 0, 1);
			string screen = WaitFor(game, s => s.Contains("window Congratulations"));
			Assert.Contains("label BestTime: Best time: 00 h 00 min 50 s", screen);
			game.Do("click Next");
			Assert.Empty(BoardTile.Parse(WaitFor(game, s => s.Contains("window NewGame") && !s.Contains("window Congratulations"))));
		}
		Assert.Equal(50, SavedPlayer(data).BestTimes["Bridge"]);
	}

	[Fact]
	public void NoFreePairLeftDealsTheRestAgainOrEndsTheGame()
	{
		// Tiles 26 and 27 lie on 5 and 8: once 0 and 25 are matched, no free pair is left.
		string data = Saved(new[] { 0, 5, 8, 25, 26, 27 }, new[] { 20, 22, 21, 20, 21, 22 });
		using (var game = new Game(data))
		{
			// The timer must be running before the popup is checked to have frozen it.
			SessionMade(game);
			Tap(game, 0, 3);
			Assert.Contains("button Reshuffle", WaitFor(game, s => s.Contains("window NoMoreMatchesPopup")));
			string time = Timer(game);
			game.Do("wait 1.1");
			Assert.Equal(time, Timer(game));
			Assert.DoesNotContain("NoMoreMatches", After(game, "click Reshuffle"));
			// Dealt again as a top pair and a bottom pair, and play goes on.
			var board = Board(game).ToDictionary(t => t.Index);
			// After the reshuffle both top tiles and both bottom tiles have equal faces, so the
			// top pair can be matched at once.
			Assert.True(board[4].Face == board[5].Face && board[1].Face == board[2].Face, string.Join(" ", board.Values));
			Tap(game, 4, 5);
			Assert.Null(Selection(game));
			WaitFor(game, s => BoardTile.Parse(s).Any(t => t.Index == 4 && Position(t) != Position(board[4])));
		}
		// A resumed game without a free pair opens the popup at once, dealt again with the next seed;
		// Finish loses the game.
		data = Saved(new[] { 5, 8, 26, 27 }, new[] { 22, 21, 21, 22 });
		using (var game = new Game(data))
		{
			Assert.Contains("window NoMoreMatchesPopup", After(game, "pause"));
			Assert.Equal(Bridge.RandomSeed + 1, ((Layout)Load(data).GenericDataStorage["PlayerController.Layout"]).RandomSeed);
			game.Do("resume");
			game.Do("click Finish");
			string screen = WaitFor(game, s => s.Contains("window GameCanceled"));
			Assert.Contains("label Title: Game over", screen);
			Assert.Contains("label Layout: Layout: Bridge", screen);
			Assert.Empty(BoardTile.Parse(screen));
		}
		// A lost game counts as played but not won.
		Assert.Equal((1, 0), (SavedPlayer(data).GamesPlayed, SavedPlayer(data).GamesWon));
	}

	[Fact]
	public void BackAsksToCancelWithTheTimerPaused()
	{
		string data = Saved();
		using (var game = new Game(data))
		{
			SessionMade(game);
			Assert.Contains("window CancelGamePopup", After(game, "back"));
			string time = Timer(game);
			game.Do("wait 1.1");
			Assert.Equal(time, Timer(game));
			Assert.DoesNotContain("CancelGame", After(game, "click No"));
			game.Do("wait 0.7");
			// After No the clock runs again, so 0.7 s later the shown time differs.
			Assert.NotEqual(time, Timer(game));
			After(game, "back");
			game.Do("click Yes");
			string screen = WaitFor(game, s => s.Contains("window GameCanceled"));
			Assert.Contains("label Title: Game canceled", screen);
			// Only a few seconds were played, so the time shown is 1 to 9 s.
			Assert.Matches(@"label YourTime: Your time: 00 h 00 min 0[1-9] s", screen);
			Assert.Empty(BoardTile.Parse(screen));
			game.Do("click Next");
			WaitFor(game, s => s.Contains("window NewGame") && !s.Contains("window GameCanceled"));
		}
		Assert.Equal((1, 0), (SavedPlayer(data).GamesPlayed, SavedPlayer(data).GamesWon));
	}

	[Fact]
	public void TimeControlsCountDownAndLoseTheGameAtZero()
	{
		// Four seconds per move: a second later the clock shows 1 to 3 s, a match resets it to
		// 00:04, and it then runs out within 8 s.
		using (var game = new Game(Saved(player: p => (p.TimeControl, p.TimePerMove, p.CurMoveTime) = (NewGameSettings.TimeControl.TimePerMove, 4, 4))))
		{
			game.Do("wait 1");
			Assert.Matches(@"label Timer: 00:0[1-3]$", Timer(game));
			Tap(game, 0, 1);
			Assert.Equal("label Timer: 00:04", Timer(game));
			Assert.Contains("label Title: Time is up", WaitFor(game, s => s.Contains("window GameCanceled"), 8));
		}
		// Three seconds for the game: it ends with "Time is up" at exactly 3 s, and Replay deals
		// all 36 tiles again.
		using (var game = new Game(Saved(player: p => (p.TimeControl, p.TimePerGame) = (NewGameSettings.TimeControl.TimePerGame, 3))))
		{
			game.Do("wait 1");
			Assert.Matches(@"label Timer: 00:0[1-3]$", Timer(game));
			string screen = WaitFor(game, s => s.Contains("window GameCanceled"));
			Assert.Contains("label Title: Time is up", screen);
			Assert.Contains("label YourTime: Your time: 00 h 00 min 03 s", screen);
			Assert.DoesNotContain("window GameCanceled", screen = After(game, "click Replay"));
			Assert.Equal(36, BoardTile.Parse(screen).Count);
		}
	}

	[Fact]
	public void TurnOffAsksThenSavesAndQuits()
	{
		string data = Saved();
		using (var game = new Game(data))
		{
			game.Do("wait 0.3");
			game.Do("click Settings");
			WaitFor(game, s => s.Contains("button TurnOff\n"));
			Assert.Contains("window QuitGamePopup", After(game, "click TurnOff"));
			Assert.DoesNotContain("QuitGame", After(game, "click No"));
			After(game, "click TurnOff");
			game.Do("click Yes");
			// Yes asks the Player type in the Stubs assembly to quit, which it records in
			// QuitRequested.
			Assert.True((bool)game.Type("Stubs", "UnityEngine.StandIn.Player").GetProperty("QuitRequested").GetValue(null));
		}
		// The state is saved on quitting with at least the second or so of play added to
		// TotalTime.
		Assert.True(SavedPlayer(data).TotalTime >= 1);
	}

	[Fact]
	public void ErrorPopupsShowLocalizedTextsOneAtATimeAndCloseOnContinue()
	{
		// Without a server the game opens an error popup on its own.
		using var game = new Game(withServer: false);
		string screen = WaitFor(game, s => s.Contains("label Title: Error\n"));
		Assert.Contains("label Title: Error\n", screen);
		Assert.Contains("label Message: Something went wrong. Please try again later.", screen);
		Tap(game, 0);
		Assert.Null(Selection(game));
		// While one is open, Mahjong.ShowError opens no other.
		var showError = game.Type("Mahjong", "Mahjong").GetMethod("ShowError");
		object timeout = Enum.Parse(game.Type("Mahjong", "GameRoom+FailReason"), "Timeout");
		showError.Invoke(null, new[] { timeout });
		// Showing a Timeout error while the first popup is open still leaves one ErrorPopup on
		// screen.
		Assert.Single(Regex.Matches(After(game), "window ErrorPopup"));
		Assert.DoesNotContain("ErrorPopup", After(game, "click Continue"));
		showError.Invoke(null, new[] { timeout });
		// With no popup open, the same Timeout error opens one titled "No answer".
		Assert.Contains("label Title: No answer", game.Until("screen", s => s.Contains("label Title: No answer")));
		// Every type has its own texts.
		Type type = game.Type("Mahjong", "ErrorStarter+ErrorPopupType");
		foreach (object value in Enum.GetValues(type))
		{
			// Each error type gets its own window through WindowsManager, not through ShowError,
			// so all of them open next to the "No answer" popup.
			Manager(game, "WindowsManager").CreateWindow((dynamic)Activator.CreateInstance(game.Type("Mahjong", "ErrorStarter"), value)).View.Show();
		}
		game.Do("wait 0.2");
		var texts = Regex.Matches(game.Do("screen"), @"label (Title|Message): (.*)").Select(m => m.Groups[2].Value).ToList();
		// One popup per type plus the open "No answer" popup, each with a Title and a Message:
		// with n types, 2 * (n + 1) texts; none may be empty or start with "ID_".
		Assert.Equal(2 * (Enum.GetValues(type).Length + 1), texts.Count);
		Assert.All(texts, t => Assert.False(t.Length == 0 || t.StartsWith("ID_"), t));
	}
}
