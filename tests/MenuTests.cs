/*
 * Each test starts a Game with its own data folder and reads plain-text screen dumps through small
 * regex helpers: label values, the selected layout, the lit page dot and tile lists. The tests
 * cover the new-game menu's paging and selection, the account window's statistics and timer pause,
 * time-control limits and the restart prompt, saving and loading layout codes, and sharing a code.
 * ToMenu is the shared way into the menu from a running game, by cancelling the game and pressing
 * Next, so most tests first wait for the game to start.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The new-game menu, the account window, time controls and layout codes, through the device.
/// </summary>
public class MenuTests
{
	static string Label(string screen, string name)
	{
		return Labels(screen, name).FirstOrDefault();
	}

	static List<string> Labels(string screen, string name)
	{
		// It matches only indented lines of the form "label NAME: value". Carriage returns are
		// removed so that $ ends at the value. The name is escaped, which makes it match
		// literally.
		return Regex.Matches(screen.Replace("\r", ""), "^  label " + Regex.Escape(name) + ": (.*)$", RegexOptions.Multiline)
			.Select(m => m.Groups[1].Value).ToList();
	}

	static string Screen(Game game, string command = null, double wait = 0)
	{
		if (command != null)
		{
			game.Do(command);
		}
		if (wait > 0)
		{
			// The invariant culture keeps 0.6 from being written with a comma, which the wait
			// command would misread.
			game.Do("wait " + wait.ToString(CultureInfo.InvariantCulture));
		}
		return game.Do("screen");
	}

	/// <summary>The layout whose item shows its selection frame.</summary>
	static string SelectedLayout(string screen)
	{
		// The selected item is the one whose LayoutName line is directly followed by the selection
		// sprite.
		return Regex.Match(screen, @"label LayoutName: (\w+)\n  sprite Selection: layout_selection").Groups[1].Value;
	}

	/// <summary>1-based number of the page dot that is lit.</summary>
	static int SelectedDot(string screen)
	{
		// This counts the unlit dot lines before the first lit one. If no dot is lit, IndexOf
		// gives -1 and Substring throws.
		string before = screen.Substring(0, screen.IndexOf("page_dot_selected", StringComparison.Ordinal));
		return Regex.Matches(before, @"sprite PageDot\(Clone\): page_dot\n").Count;
	}

	static List<(int, string, int, int)> Board(string screen)
	{
		// Tuples of index, face and position let two deals be compared with Assert.Equal.
		return BoardTile.Parse(screen).Select(t => (t.Index, t.Face, t.X, t.Y)).ToList();
	}

	/// <summary>The interface's new-game button: cancel the game, then Next on the result window.</summary>
	static string ToMenu(Game game)
	{
		game.Do("click NewGame");
		game.Do("wait 0.4");
		game.Do("click Yes");
		game.Do("wait 0.4");
		return Screen(game, "click Next", 0.6);
	}

	/// <summary>Types a code into the open account window and plays it.</summary>
	static string PlayCode(Game game, string code)
	{
		game.Do("type LoadCode " + code);
		return Screen(game, "click EnterCodeAndPlay", 0.6);
	}

	static string Popup(Game game, string command)
	{
		// The popup's title is read from the screen taken before Continue dismisses it.
		string screen = Screen(game, command, 0.4);
		game.Do("click Continue");
		game.Do("wait 0.4");
		return Label(screen, "Title");
	}

	[Fact]
	public void NewGameMenuPagesLayoutsSelectsAndStartsTheSelectedOne()
	{
		using var game = new Game();
		game.Do("wait 1.5");
		string menu = ToMenu(game);
		Assert.Equal(new[] { "Turtle", "Pyramid", "Bridge" }, Labels(menu, "LayoutName"));
		Assert.Contains("sprite LayoutImage: layout_102", menu);
		Assert.Equal(2, Regex.Matches(menu, @"PageDot\(Clone\): page_dot").Count);
		Assert.Equal("Turtle", SelectedLayout(menu));
		Assert.Equal(1, SelectedDot(menu));

		// A tap on the middle item selects Pyramid without paging.
		Assert.Equal("Pyramid", SelectedLayout(Screen(game, "tap 640 440")));
		// A long left drag turns to the second page, and the first layout on that page becomes
		// selected.
		menu = Screen(game, "drag 1200 440 100 440", 0.6);
		Assert.Equal(new[] { "Fortress", "Cross", "Steps" }, Labels(menu, "LayoutName"));
		Assert.Equal("Fortress", SelectedLayout(menu));
		Assert.Equal(2, SelectedDot(menu));
		// A short swipe centres the same page again: the selection on it stays.
		game.Do("tap 1066 440");
		Assert.Equal("Steps", SelectedLayout(Screen(game, "drag 700 440 560 440", 0.6)));

		Assert.Contains("window QuitGamePopup", Screen(game, "back", 0.4));
		game.Do("click No");
		// One game played: no video ad (the every-second-game ad is ServicesTests' case); Steps has 34 tiles.
		Assert.Equal(34, BoardTile.Parse(Screen(game, "click StartGame", 0.4)).Count);

		// Back in the menu it opens on the last layout's page with that layout selected.
		menu = ToMenu(game);
		Assert.Equal("Steps", SelectedLayout(menu));
		Assert.Equal(2, SelectedDot(menu));
	}

	[Fact]
	public void LeftInTheMenuTheNextStartOpensTheMenu()
	{
		string data;
		using (var game = new Game())
		{
			game.Do("wait 1.5");
			Assert.Contains("window NewGame", ToMenu(game));
			data = game.DataPath;
		}
		using var again = new Game(data);
		string screen = Screen(again, "wait 0.5");
		Assert.Contains("window NewGame", screen);
		Assert.DoesNotContain("window GameInterface", screen);
		Assert.Empty(BoardTile.Parse(screen));
	}

	[Fact]
	public void AccountWindowShowsThePlayersDataAndPausesTheGameTimer()
	{
		using var game = new Game();
		game.Do("wait 1.5");
		ToMenu(game);
		game.Do("click StartGame");
		game.Do("wait 0.5");
		string account = Screen(game, "click Account", 0.5);
		// Starting a game counts it as played, which gives 1 played, 0 won and 0%.
		Assert.Equal(("1", "0", "0%"), (Label(account, "GamesPlayed"), Label(account, "GamesWon"), Label(account, "WinPercentage")));
		Assert.Matches(@"^0 d 0 h 00 min $", Label(account, "TotalGameTime"));
		// The Turtle deal's code starts with 101.
		Assert.Matches(@"^101\d+$", Label(account, "CurrentCode"));
		Assert.Contains("toggle NoTimeControl: on\n  sprite PerMove: toggle\n  toggle PerMove: off", account);
		Assert.Equal(("30", "600"), (Label(account, "TimePerMoveLabel"), Label(account, "TimePerGameLabel")));

		string paused = Label(account, "Timer");
		// The timer stands still while the account window is open and runs again once it is
		// closed.
		Assert.Equal(paused, Label(Screen(game, "wait 1.5"), "Timer"));
		Assert.NotEqual(paused, Label(Screen(game, "click Close", 1.5), "Timer"));
	}

	[Fact]
	public void ChangedTimeControlAsksInAGameAndIsSavedAtOnceInTheMenu()
	{
		using var game = new Game();
		game.Do("wait 1.5");
		// The board is recorded so the restart with the new time control can be shown to deal the
		// same tiles.
		var board = Board(game.Do("screen Tile("));
		game.Do("click Account");
		game.Do("wait 0.5");
		game.Do("click PerMove");
		game.Do("type TimePerMove 45");
		// Leaving with a changed control during a game asks first; No restores the previous
		// settings.
		Assert.Contains("window ChangeTimeControlPopup", Screen(game, "back", 0.4));
		string restored = Screen(game, "click No", 0.4);
		Assert.Contains("toggle NoTimeControl: on", restored);
		Assert.Equal("30", Label(restored, "TimePerMoveLabel"));

		game.Do("click PerMove");
		game.Do("type TimePerMove 50");
		game.Do("click Close");
		game.Do("wait 0.4");
		string restarted = Screen(game, "click Yes", 0.6);
		Assert.DoesNotContain("window Account", restarted);
		// The new 50-second per-move limit starts counting at once, so 49 or lower is accepted
		// too.
		Assert.Matches(@"label Timer: 00:(50|4\d)\n", restarted);
		Assert.Equal(board, Board(restarted));

		ToMenu(game);
		game.Do("click Account");
		game.Do("wait 0.5");
		game.Do("click PerGame");
		game.Do("type TimePerGame 120");
		// In the menu, leaving saves the change at once without asking.
		string menu = Screen(game, "back", 0.4);
		Assert.DoesNotContain("window ChangeTimeControlPopup", menu);
		Assert.DoesNotContain("window Account", menu);
		Assert.Matches(@"label Timer: (02:00|01:5\d)\n", Screen(game, "click StartGame", 0.4));
	}

	[Fact]
	public void PerMoveAndPerGameSecondsAreClampedToOneTo999()
	{
		using var game = new Game();
		game.Do("wait 1");
		game.Do("click Account");
		game.Do("wait 0.5");
		// Values above 999 become 999 and 0 becomes 1. Non-numeric text shows 30 rather than
		// keeping the previous 1.
		foreach (var (typed, shown) in new[] { ("5000", "999"), ("0", "1"), ("abc", "30"), ("45", "45") })
		{
			game.Do("type TimePerMove " + typed);
			Assert.Equal(shown, Label(game.Do("screen TimePerMoveLabel"), "TimePerMoveLabel"));
		}
	}

	[Fact]
	public void SavedCodesAreListedByLayoutNewestFirstAndLoadDealsTheirBoard()
	{
		using var game = new Game();
		game.Do("wait 1.5");
		string account = Screen(game, "click Account", 0.5);
		string turtle = Label(account, "CurrentCode");
		Assert.Equal("No saved games", Popup(game, "click LoadLayout"));
		Assert.Equal("Layout saved", Popup(game, "click SaveLayout"));
		// The same code is saved twice here, yet the list below shows it only once.
		Assert.Equal("Layout saved", Popup(game, "click SaveLayout"));

		// A code starting with 103 deals the 36-tile Bridge board.
		var bridge = Board(PlayCode(game, "1031234"));
		Assert.Equal(36, bridge.Count);
		game.Do("click Account");
		game.Do("wait 0.5");
		Popup(game, "click SaveLayout");
		PlayCode(game, "1035555");
		game.Do("click Account");
		game.Do("wait 0.5");
		Popup(game, "click SaveLayout");

		string list = Screen(game, "click LoadLayout", 0.5);
		Assert.Equal("Turtle", Label(list, "LayoutName"));
		Assert.Contains("sprite LayoutPicture: layout_101", list);
		Assert.Equal(new[] { turtle }, Labels(list, "Code"));
		string month = DateTime.Now.ToString("MMMM", CultureInfo.InvariantCulture);
		Assert.Matches(@"^\d+  " + month + @"  \d{4}   \d+:\d\d:\d\d$", Label(list, "Time"));

		// Pyramid has no save: the arrow goes on to Bridge, and no further.
		list = Screen(game, "click Right");
		Assert.Equal("Bridge", Label(list, "LayoutName"));
		// Bridge's codes are listed newest first.
		Assert.Equal(new[] { "1035555", "1031234" }, Labels(list, "Code"));
		Assert.Equal("Bridge", Label(Screen(game, "click Right"), "LayoutName"));

		// The tap on the second row selects the older code, 1031234, which Load must then deal
		// again.
		Assert.Contains("sprite Selected: line_selected\n  label Code: 1031234", Screen(game, "tap 640 332"));
		Assert.Equal(bridge, Board(Screen(game, "click Load", 0.6)));
	}

	[Fact]
	public void LayoutCodesNeedAKnownLayoutAndANumberAndTheSameCodeDealsTheSameBoard()
	{
		using var game = new Game();
		game.Do("wait 1");
		game.Do("click Account");
		game.Do("wait 0.5");
		// This rejects a code that is too short, one with letters, and one with an unknown layout
		// prefix.
		foreach (string code in new[] { "12", "101abc", "9991234" })
		{
			game.Do("type LoadCode " + code);
			Assert.Equal("Wrong code", Popup(game, "click EnterCodeAndPlay"));
		}
		// The same code must deal the same 72-tile board both times.
		var first = Board(PlayCode(game, "1021234"));
		Assert.Equal(72, first.Count);
		game.Do("click Account");
		game.Do("wait 0.5");
		Assert.Equal(first, Board(PlayCode(game, "1021234")));
	}

	[Fact]
	public void ShareSendsTheCodeAndLinkAndUrlOpensThePortal()
	{
		using var game = new Game();
		game.Do("wait 1.5");
		string code = Label(Screen(game, "click Account", 0.5), "CurrentCode");
		game.Do("click ShareCode");
		Assert.Contains("share: Share layout code | Can you beat me? Play my Mahjong board with code " + code
			+ ": https://www.facebook.com/ExampleTilePuzzle/", game.Log.ToString());
		game.Do("click Url");
		Assert.Contains("OpenURL http://tile-portal.example/", game.Log.ToString());

		// In the menu there is no current code: nothing is shared.
		game.Do("click Close");
		game.Do("wait 0.4");
		ToMenu(game);
		// In the menu the current code is empty, so the Share click below writes no second share
		// line.
		Assert.Equal("", Label(Screen(game, "click Account", 0.5), "CurrentCode"));
		game.Do("click ShareCode");
		Assert.Single(Regex.Matches(game.Log.ToString(), "share: "));
	}
}
