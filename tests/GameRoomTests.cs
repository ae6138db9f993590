/*
 * Each test starts a local GameRoomServer in a Room, seeds users, results and leaderboard rows
 * through that server's own web methods, then starts the program with its host routed to that
 * server and drives it through game.Do commands, checking screen dumps, the game log and the
 * server's request log. Start swaps the Game class's private static server field only while the
 * constructor runs. Saved writes a player state file before start, and SavedPlayer reads it back
 * after the Game is disposed. Some tests repoint the WWW_HOST_MAP environment variable mid-run to
 * a second server or to a listener that never answers, so they can provoke errors and timeouts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using GameRoomServerStandIn;
using Xunit;
using static SavedGame;

/// <summary>
/// The online game room: each test runs the program against a game room server stand-in of its own (a known
/// server state), prepared through the server's own web methods, and drives the game with the device.
/// </summary>
public class GameRoomTests
{
	/// <summary>
	/// One client serves every Room; Call blocks on its tasks with .Result, so each request
	/// finishes before Call returns.
	/// </summary>
	static readonly HttpClient http = new HttpClient();

	/// <summary>A fresh server; Calls posts a form to one of its web methods, Log collects its request lines.</summary>
	sealed class Room : IDisposable
	{
		/// <summary>
		/// Only these method names go to the mahjong service path; any other name goes to the game
		/// room web service.
		/// </summary>
		static readonly string[] mahjong = { "CommitGameResult", "GetLeaderBoardUserPos", "GetLeaderBoard", "GetPlayerStats" };
		/// <summary>
		/// Tests read the listening port back from Server.Port after construction rather than using
		/// the 0 given here.
		/// </summary>
		public readonly GameRoomServer Server = new GameRoomServer(0);
		public readonly List<string> Log = new List<string>();

		public Room()
		{
			// The callback is attached before Start so the first request is logged too; it locks
			// on Log because the server calls it while the test reads the list.
			Server.Log = line => { lock (Log) Log.Add(line); };
			Server.Start();
		}

		public string Call(string method, string form)
		{
			string service = mahjong.Contains(method) ? "GamesServices/mahjongService.asmx/" : "Services/GameRoomWebService.asmx/";
			var content = new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
			// The HTTP status is not checked, so the body is returned even for failed calls, and
			// tests can look for replies such as ">false<".
			return http.PostAsync($"http://127.0.0.1:{Server.Port}/{service}{method}", content).Result.Content.ReadAsStringAsync().Result;
		}

		/// <summary>
		/// A session logged in as user NAME (NAME@example.com, password secret1), who is registered first if new.
		/// </summary>
		public string User(string name)
		{
			// The session id is the word inside the first <string> element of the reply.
			string session = Regex.Match(Call("CreateNewGamerSessionWithType", "SessionType=test"), @"<string[^>]*>(\w+)<").Groups[1].Value;
			// Neither reply is checked, so calling User again for a name that already exists just
			// returns a fresh session logged in as that user, which several tests rely on.
			Call("RegisterNewUser", $"name={name}&email={name}@example.com&password=secret1&gamerSessionID={session}");
			Call("Login", $"email={name}@example.com&password=secret1&gamerSessionID={session}");
			return session;
		}

		public void Dispose()
		{
			Server.Dispose();
		}
	}

	/// <summary>Starts the program as the host does, with the hosts mapped to this room's server.</summary>
	static Game Start(Room room, string data = null)
	{
		// The field is set only around the constructor, so the Game picks up this room's server
		// while it is built; the finally puts the old value back even if construction throws, so
		// later Games are unaffected.
		FieldInfo shared = typeof(Game).GetField("server", BindingFlags.NonPublic | BindingFlags.Static);
		object before = shared.GetValue(null);
		shared.SetValue(null, room.Server);
		try
		{
			return new Game(data);
		}
		finally
		{
			shared.SetValue(null, before);
		}
	}

	/// <summary>The lines of one window of a screen dump.</summary>
	static string Window(string screen, string name)
	{
		// The match is the "window NAME" header line plus every following line that starts with
		// two spaces, so a window ends at the next unindented line. The name is inserted as a
		// regex fragment, not escaped.
		Match m = Regex.Match(screen, @"^window " + name + @" .*\n(  .*\n)*", RegexOptions.Multiline);
		Assert.True(m.Success, "no window " + name + " in\n" + screen);
		return m.Value;
	}

	static void Do(Game game, params string[] commands)
	{
		foreach (string command in commands)
		{
			game.Do(command);
		}
	}

	static void SetGameRoomField(Game game, string name, object value)
	{
		// Instance is looked up with FlattenHierarchy so it is found even when a base class
		// declares it. The private field named here is then overwritten on that single object,
		// which tests use to shorten sessionTime and timeout.
		object room = game.Type("Mahjong", "GameRoom").GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
		room.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(room, value);
	}

	/// <summary>
	/// Saves a player (in a new data folder, or the given one as the program left it) who is not in the new-game
	/// menu and remembers the credentials of user REMEMBERED (if any); with lastPair, in a game of Bridge (pair k
	/// dealt on the first two creatable slots, face k) played for 100 seconds with only its last pair left.
	/// </summary>
	static string Saved(string remembered, bool lastPair = false, string data = null)
	{
		var state = new CurrentGameState();
		// With no folder given, a fresh state is built and the player group node is added by hand.
		// Otherwise the state the program saved is loaded, and loading must succeed.
		if (data == null)
		{
			data = Directory.CreateTempSubdirectory("mahjong-room").FullName;
			// SaveToFile at the end needs StatePath's directory to exist inside the new data
			// folder.
			Directory.CreateDirectory(Path.Combine(data, Path.GetDirectoryName(StatePath)));
			state.Init(true);
			state.DynamicDataRoot.AddNode(PlayerController.PlayerGroupPath, new PlayerInfoModel { OpponentInfo = new LeaderBoardInfo() });
		}
		else
		{
			Assert.True(state.LoadFromFile(Path.Combine(data, StatePath), true));
		}
		PlayerInfoModel player = state.DynamicDataRoot.Find<PlayerInfoModel>(PlayerController.PlayerInfoPath);
		// Clearing InNewgameMenu makes the next start open a game rather than the new-game menu.
		player.InNewgameMenu = false;
		if (remembered != null)
		{
			player.Email = remembered + "@example.com";
			player.Password = "secret1";
		}
		if (lastPair)
		{
			var bridge = new Layout(Serialization.DeSerializeFromData<Layout>(File.ReadAllText("Resources/Layouts/Bridge.json")));
			// Each pass gives the next pair number to the first two tiles that are creatable at
			// that moment, until no tile keeps Id -1. Bridge has 36 tiles, so the pairs are
			// numbered 0 to 17.
			for (int pair = 0; bridge.Tiles.Any(t => t.Id == -1); pair++)
			{
				bridge.Tiles.Where(t => t.IsCreatable()).Take(2).ToList().ForEach(t => t.Id = pair);
			}
			var board = new Layout(bridge);
			// Keeping only Id 17, the last pair dealt, leaves a board of two matching tiles. One
			// pair of taps then wins the game.
			board.Tiles.RemoveAll(t => t.Id != 17);
			state.GenericDataStorage["PlayerController.StartLayout"] = bridge;
			state.GenericDataStorage["PlayerController.Layout"] = board;
			// This played time carries into the queued result, which is why its Time is later
			// expected between 100 and 110.
			player.TotalTime = 100;
		}
		state.SaveToFile(Path.Combine(data, StatePath));
		return data;
	}

	static PlayerInfoModel SavedPlayer(string data)
	{
		return Load(data).DynamicDataRoot.Find<PlayerInfoModel>(PlayerController.PlayerInfoPath);
	}

	static void MatchLastPair(Game game)
	{
		// "screen Tile(" lists only the tiles, and on a last-pair board that means the two tiles
		// to tap.
		foreach (BoardTile tile in BoardTile.Parse(game.Do("screen Tile(")))
		{
			game.Do($"tap {tile.X} {tile.Y}");
		}
	}

	/// <summary>Runs the game until its screen (or log) matches the pattern, at most 20 seconds; returns the screen.</summary>
	static string Until(Game game, string pattern, bool inLog = false)
	{
		// The limit is 20 seconds of wall clock, and between polls the game itself advances 0.1
		// seconds.
		for (var clock = System.Diagnostics.Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 20;)
		{
			string screen = game.Do("screen");
			// With inLog the pattern is looked for in the game log, but the screen is still what
			// is returned.
			if (Regex.IsMatch(inLog ? game.Log.ToString() : screen, pattern))
			{
				return screen;
			}
			game.Do("wait 0.1");
		}
		throw new Xunit.Sdk.XunitException("never shown: " + pattern + "\n" + game.Do("screen window") + (inLog ? game.Log.ToString() : ""));
	}

	/// <summary>
	/// Requiring alpha 1.00 waits until the popup has fully faded in, so the click on Continue that
	/// follows reaches it.
	/// </summary>
	const string Popup = @"window ErrorPopup .* alpha 1\.00";

	[Fact]
	public void TheSessionIsMadeAtStartProlongedAndQuitAndWithoutServerOneErrorOpensAndPlayGoesOn()
	{
		using var room = new Room();
		string session;
		using (var game = Start(room))
		{
			// A small sessionTime makes the game send its prolong request soon enough for the
			// Until below to see it.
			SetGameRoomField(game, "sessionTime", 1000L);
			Until(game, "OnCreateNewGamerSessionCompletedSuccess", true);
			session = Regex.Match(game.Log.ToString(), @"OnCreateNewGamerSessionCompletedSuccess (\w+)").Groups[1].Value;
			Until(game, "OnProlongNewGamerSessionCompletedSuccess " + session, true);
		}
		// Disposing the game sends QuitGameSession, and after that the server no longer prolongs
		// the session.
		Assert.Contains(room.Log, l => l.Contains("QuitGameSession -> 200"));
		Assert.Contains(">false<", room.Call("ProlongGamerSession", "gamerSessionID=" + session));

		// Without a server the session request fails. After 1.2 more seconds there must still be a
		// single popup, and the Timer must have moved on.
		using var alone = new Game(withServer: false);
		string screen = Until(alone, "window ErrorPopup");
		alone.Do("wait 1.2");
		string later = alone.Do("screen");
		Assert.Single(Regex.Matches(later, "window ErrorPopup"));
		Assert.Contains("label Title: Error", Window(later, "ErrorPopup"));
		Assert.NotEqual(Regex.Match(screen, "Timer: .*").Value, Regex.Match(later, "Timer: .*").Value);
	}

	[Fact]
	public void RegisterChecksItsFieldsBeforeSendingThenTheServersAnswerAndSuccessClosesIt()
	{
		using var room = new Room();
		room.User("taken");
		using var game = Start(room);
		Until(game, "OnCreateNewGamerSessionCompletedSuccess", true);
		Do(game, "click Account", "wait 0.3", "click Login", "wait 0.3", "click CreateAccount");
		// This is the request count before the four client-side checks; the assert below proves
		// none of them reached the server.
		int sent = room.Log.Count;
		// Typed text stays in the fields across attempts, so each attempt only fixes the previous
		// error and exposes the next.
		string Attempt(params string[] typed)
		{
			foreach (string text in typed)
			{
				game.Do("type " + text);
			}
			game.Do("click CreateAccount");
			string popup = Window(Until(game, Popup), "ErrorPopup");
			Do(game, "click Continue", "wait 0.3");
			return popup;
		}
		Assert.Contains("Please enter a username.", Attempt());
		Assert.Contains("password is too short", Attempt("Username newbie", "Password 12345"));
		Assert.Contains("passwords do not match", Attempt("Password secret1", "ConfirmPassword secret2"));
		// An address with no dot in the domain, such as newbie at example, is rejected on the
		// client.
		Assert.Contains("valid e-mail", Attempt("ConfirmPassword secret1", "Email newbie@example"));
		Assert.Equal(sent, room.Log.Count);
		Assert.Contains("e-mail is already registered", Attempt("Email taken@example.com"));
		// Case does not matter in an address.
		Assert.Contains("username is already taken", Attempt("Username taken", "Email Newbie@example.com"));

		// The email field still holds the Newbie address typed before, so only the username
		// changes here.
		Do(game, "type Username newbie", "click CreateAccount");
		Until(game, "window RegistrationSuccessPopup");
		Do(game, "click Continue", "wait 0.7");
		string screen = game.Do("screen window");
		Assert.DoesNotContain("window Register", screen);
		Assert.Contains("window Login", screen);
		Assert.Contains("<Statistics", room.Call("GetPlayerStats", "gamerSessionID=" + room.User("newbie")));
	}

	[Fact]
	public void LoginShowsThePlayerAndTheServersStatisticsAndRememberedCredentialsLogInAtTheNextStart()
	{
		using var room = new Room();
		string ann = room.User("ann");
		// One win and one loss give the 50%, 2 played and 1 won that the account window must show.
		room.Call("CommitGameResult", $"gamerSessionID={ann}&layoutID=1&gametime=60&victory=true");
		room.Call("CommitGameResult", $"gamerSessionID={ann}&layoutID=2&gametime=120&victory=false");
		string data;
		using (var game = Start(room))
		{
			Until(game, "OnCreateNewGamerSessionCompletedSuccess", true);
			Do(game, "click Account", "wait 0.3", "click Login", "type Email ann@example.com", "type Password wrong", "click SignIn");
			Assert.Contains("label Title: Login failed", Window(Until(game, Popup), "ErrorPopup"));
			Do(game, "click Continue", "type Password secret1", "click SignIn");
			Until(game, "label WinPercentage: 50%");
			// Waits for the avatar texture to load and for the Login window to close.
			string screen = game.Until("screen", o => o.Contains("texture MyAvatar: 16x16") && !o.Contains("window Login"));
			Assert.DoesNotContain("window Login", screen);
			Assert.Contains("texture MyAvatar: 16x16", Window(screen, "GameInterface_l"));
			string account = Window(screen, "Account");
			Assert.Contains("label GamesPlayed: 2\n  label GamesWon: 1\n", account);
			Assert.Contains("button Logout", account);
			Assert.DoesNotContain("button Login", account);
			data = game.DataPath;
		}
		// The email and name the login produced must have been written to the data folder.
		Assert.Equal(("ann@example.com", "ann"), (SavedPlayer(data).Email, SavedPlayer(data).PlayerName));

		room.Log.Clear();
		using var again = Start(room, data);
		Until(again, "texture MyAvatar: 16x16");
		// With remembered credentials, the request right after session creation must be the Login.
		Assert.Matches("CreateNewGamerSessionWithType.*\n.*/Login -> 200", string.Join("\n", room.Log));
	}

	[Fact]
	public void RestorePasswordChecksTheAddressAndTheServerAndSuccessClosesItAfterTheInformation()
	{
		using var room = new Room();
		room.User("rita");
		using var game = Start(room);
		Until(game, "OnCreateNewGamerSessionCompletedSuccess", true);
		Do(game, "click Account", "wait 0.3", "click Login", "wait 0.3", "click ForgotPassword");
		string Send(string email)
		{
			Do(game, "type Email " + email, "click SendPassword");
			string popup = Window(Until(game, Popup), "ErrorPopup");
			Do(game, "click Continue", "wait 0.7");
			return popup;
		}
		Assert.Contains("label Title: Wrong e-mail", Send("rita@"));
		Assert.Contains("could not be restored", Send("nobody@example.com"));
		Assert.Contains("label Title: Information", Send("Rita@example.com"));
		Assert.Contains(room.Log, l => l.Contains("reminder would be mailed to Rita@example.com"));
		string screen = game.Do("screen window");
		Assert.DoesNotContain("window RestorePassword", screen);
		Assert.Contains("window Login", screen);
	}

	[Fact]
	public void ConfirmedLogoutClearsTheCredentialsOpensANewSessionAndShowsLoginAgain()
	{
		using var room = new Room();
		room.User("lou");
		string data = Saved("lou");
		using (var game = Start(room, data))
		{
			Until(game, "texture MyAvatar: 16x16");
			// Answering No keeps the player logged in, so the Logout button stays.
			Do(game, "click MyAvatar", "wait 0.3", "click Logout", "wait 0.3", "click No", "wait 0.4");
			Assert.Contains("button Logout", Window(game.Do("screen"), "Account"));
			Do(game, "click Logout", "wait 0.3", "click Yes");
			string screen = Until(game, "button Login");
			Assert.DoesNotContain("button Logout", Window(screen, "Account"));
			Assert.Contains("button Account", Window(screen, "GameInterface_l"));
			// One session is made at start and a second after the logout.
			Assert.Equal(2, Regex.Matches(game.Log.ToString(), "OnCreateNewGamerSessionCompletedSuccess").Count);
		}
		// Logout stores an empty email, so the next start does not log in.
		Assert.Equal("", SavedPlayer(data).Email);
	}

	[Fact]
	public void ResultsAreCommittedAndWhileNotLoggedInQueuedAndSentAfterTheNextLogin()
	{
		using var room = new Room();
		room.User("rob");
		// No credentials are saved, so the win below is queued rather than committed.
		string data = Saved(null, true);
		using (var game = Start(room, data))
		{
			Until(game, "OnCreateNewGamerSessionCompletedSuccess", true);
			MatchLastPair(game);
			Until(game, "window Congratulations");
		}
		var queued = (List<GameResult>)Load(data).GenericDataStorage["PlayerController.GameResults"];
		// The single win queues two results, both victories: one for LayoutID "103" and one for
		// "3" marked for the leaderboard.
		Assert.Equal(new[] { ("103", true, false), ("3", true, true) }, queued.Select(r => (r.LayoutID, r.Victory, r.ToLeaderBoard)));
		long time = queued[0].Time;
		Assert.InRange(time, 100, 110);

		// The same data folder is saved again with rob's credentials, so this start logs in and
		// sends the queue.
		using (var again = Start(room, Saved("rob", false, data)))
		{
			Until(again, "texture MyAvatar: 16x16");
			// Cancelling the game is done here before the two queued commits are awaited.
			Do(again, "back", "wait 0.3", "click Yes");
			Until(again, "label Title: Game canceled");
			// The pattern needs two success callbacks, one for each queued result.
			Until(again, @"OnCommitGameResultCallbackSuccess[\s\S]*OnCommitGameResultCallbackSuccess", true);
		}
		// Once both commits succeed the stored queue is empty.
		Assert.Empty((List<GameResult>)Load(data).GenericDataStorage["PlayerController.GameResults"]);
		string rob = room.User("rob");
		Assert.Matches(@"<WinCount>1</WinCount>\s*<GameCount>2</GameCount>", room.Call("GetPlayerStats", "gamerSessionID=" + rob));
		// The leaderboard score equals the time measured in the queued result.
		Assert.Contains($"<Score>{time}</Score>", room.Call("GetLeaderBoardUserPos", $"gamerSessionID={rob}&layoutID=3"));
	}

	[Fact]
	public void TopListShowsTheOwnRowAndFillsPagesAndItsPlayStartsTheLayoutAndRevengeRacesTheRival()
	{
		using var room = new Room();
		for (int i = 1; i <= 25; i++)
		{
			string session = room.User("p" + i);
			// Player i scores i*10 on the first list, so p13 is ranked 13 with 130 seconds, shown
			// as 02m10s.
			room.Call("CommitLeaderBoard", $"gameID=14&gamerSessionID={session}&DataString=1|{i * 10}");
			if (i <= 3)
			{
				// Only p1 to p3 have rows on the second list; p3 has 2 and the others 1.
				room.Call("CommitLeaderBoard", $"gameID=14&gamerSessionID={session}&DataString=2|{(i == 3 ? 2 : 1)}");
			}
		}
		room.Log.Clear();
		using var game = Start(room);
		Until(game, "OnCreateNewGamerSessionCompletedSuccess", true);
		Do(game, "click Account", "wait 0.3", "click TopList");
		Until(game, "window Login");
		Do(game, "type Email p13@example.com", "type Password secret1", "click SignIn");
		// Each page the list loads is one GetLeaderBoard line in the server log.
		int Pages() => room.Log.Count(l => l.Contains("/GetLeaderBoard "));
		string[] Names(string list) => Regex.Matches(list, @"label Username: (\S*)").Select(m => m.Groups[1].Value).ToArray();
		string list = Window(Until(game, "label Username: p5"), "TopList");
		Assert.Contains("label LayoutName: Turtle", list);
		Assert.Contains("label Num: 13\n  texture Avatar: 16x16\n  label Username: p13\n  label Time: 02m10s", list);
		// The first view shows the own row, then the top five.
		Assert.Equal(new[] { "p13", "p1", "p2", "p3", "p4", "p5" }, Names(list));
		Assert.Equal(1, Pages());

		game.Do("click MyPosition");
		list = Window(Until(game, "label Username: p15"), "TopList");
		// MyPosition loads the page around rank 13, which also holds p13's own row, so p13 appears
		// twice. The names are sorted so only the set of names is compared.
		Assert.Equal(new[] { "p11", "p12", "p13", "p13", "p14", "p15" }, Names(list).OrderBy(n => n));
		Assert.Equal(2, Pages());
		// Each drag scrolls the list down; loading p22 takes a third page.
		Do(game, "drag 809 240 809 460", "drag 809 240 809 460", "drag 809 240 809 460");
		Until(game, "label Username: p22");
		Assert.Equal(3, Pages());
		game.Do("click Top5");
		// Top5 reuses rows already loaded, so the screen is checked at once and no request is
		// waited for.
		Assert.Equal(new[] { "p13", "p1", "p2", "p3", "p4", "p5" }, Names(Window(game.Do("screen"), "TopList")));

		game.Do("click Right");
		list = Window(Until(game, "label LayoutName: Pyramid"), "TopList");
		Assert.Equal(new[] { "p1", "p2", "p3" }, Names(list));
		Assert.Contains("sprite PlayerCorner", list);
		Do(game, "click Revenge", "wait 0.5");
		string screen = game.Do("screen");
		Assert.DoesNotContain("window Account", screen);
		// Revenge from the list header closes the account window and deals the Pyramid board of 72
		// tiles.
		Assert.Equal(72, BoardTile.Parse(screen).Count);

		Do(game, "click MyAvatar", "wait 0.3", "click TopList");
		Until(game, "label Username: p3");
		game.Do("click TopListLine(Clone)"); // the last of the three rows: p3, 2 seconds
		Do(game, "click Revenge", "wait 0.3");
		string bar = Window(game.Do("screen"), "GameInterface_l");
		Assert.Contains("label MyName: p13", bar);
		// The rival's 2-second time is shown in the game bar, and the race ends with Time is up
		// once it passes.
		Assert.Contains("texture EnemyAvatar: 16x16\n  label EnemyName: p3\n  label EnemyTime: 00:00:02", bar);
		Until(game, "label Title: Time is up");
	}

	[Fact]
	public void RowsAboveAFarOwnRankAskForTheirOwnPageWhileTheOwnPageIsPending()
	{
		using var room = new Room();
		for (int i = 1; i <= 35; i++)
		{
			// With 35 players and p33 signed in, the own rank lies on a page other than the first.
			room.Call("CommitLeaderBoard", $"gameID=14&gamerSessionID={room.User("p" + i)}&DataString=1|{i * 10}");
		}
		using var game = Start(room);
		Until(game, "OnCreateNewGamerSessionCompletedSuccess", true);
		Do(game, "click Account", "wait 0.3", "click TopList");
		Until(game, "window Login");
		Do(game, "type Email p33@example.com", "type Password secret1", "click SignIn");
		Until(game, "label Username: p5");
		// The own page (ranks 31 to 40) is asked of a server that does not answer.
		var silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		// The host is mapped to the silent listener only for the MyPosition click, then mapped
		// back so later requests are answered.
		Environment.SetEnvironmentVariable("WWW_HOST_MAP", $"gameroom.example=127.0.0.1:{((IPEndPoint)silent.LocalEndpoint).Port}");
		game.Do("click MyPosition");
		Environment.SetEnvironmentVariable("WWW_HOST_MAP", $"gameroom.example=127.0.0.1:{room.Server.Port}");
		// Dragging up asks for the page above, which is answered while the own page is still
		// pending.
		game.Do("drag 809 460 809 240");
		string list = Window(Until(game, "label Username: p30"), "TopList");
		// The answered page fills its own rows only.
		Assert.Contains("label Num: 33\n  texture Avatar: none\n  label Username: ...", list);

		// The next layout's player count is asked of the silent server, and the list is closed meanwhile: the
		// activity view goes with it, and the late failure is no longer the list's to show.
		int Sent(string method) => Regex.Matches(game.Log.ToString(), "^" + method + "$", RegexOptions.Multiline).Count;
		// These are the request counts before the layout switch.
		int pages = Sent("GetLeaderBoard"), counts = Sent("GetQuantityPlayers");
		// route runs after every frame. It points the host at the silent listener only once a new
		// page request has gone out and no new player-count request has yet, so exactly that count
		// request goes unanswered.
		Action route = () => Environment.SetEnvironmentVariable("WWW_HOST_MAP", "gameroom.example=127.0.0.1:" +
			(Sent("GetLeaderBoard") > pages && Sent("GetQuantityPlayers") == counts ? ((IPEndPoint)silent.LocalEndpoint).Port : room.Server.Port));
		EventInfo afterFrame = game.Type("Stubs", "UnityEngine.StandIn.Player").GetEvent("AfterFrame");
		afterFrame.AddEventHandler(null, route);
		game.Do("click Right");
		// The loop waits up to 100 steps of 0.05 seconds for the count request to be sent.
		for (int i = 0; i < 100 && Sent("GetQuantityPlayers") == counts; i++)
		{
			game.Do("wait 0.05");
		}
		afterFrame.RemoveEventHandler(null, route);
		// One last call sets the map from the final counts once the handler is gone.
		route();
		Do(game, "back", "wait 0.5");
		// Stopping the listener ends the pending request, so the fail callback comes after the
		// list is closed.
		silent.Stop();
		Until(game, "OnGetQuantityPlayersFailCallback", true);
		string screen = game.Do("wait 0.3") + game.Do("screen");
		Assert.DoesNotContain("window ErrorPopup", screen);
		Assert.DoesNotContain("window ActivityView", screen);
	}

	[Fact]
	public void CongratulationsAndGameCanceledShowTheBestTimeOfTheTopListWhenLoggedIn()
	{
		using var room = new Room();
		// A 50-second row for bea is what both result windows must show as the best time.
		room.Call("CommitLeaderBoard", $"gameID=14&gamerSessionID={room.User("bea")}&DataString=3|50");
		using var game = Start(room, Saved("bea", true));
		Until(game, "texture MyAvatar: 16x16");
		MatchLastPair(game);
		// While the best time is being fetched, the window shows loading points.
		Assert.Contains("sprite Point0: loading_point", Until(game, "window Congratulations"));
		string screen = Until(game, "label BestTime: Best time: 00 h 00 min 50 s");
		Assert.DoesNotContain("loading_point", screen);

		// Replay starts again, then back and Yes cancel the game, which opens GameCanceled.
		Do(game, "click Replay", "wait 0.3", "back", "wait 0.3", "click Yes");
		Until(game, @"window GameCanceled .*\n(  .*\n)*  label BestTime: Best time: 00 h 00 min 50 s");
	}

	[Fact]
	public void FailuresOfTheServerAreShownByReasonServerErrorFalseReplyTimeoutAndOffline()
	{
		using var room = new Room();
		room.User("fay");
		using var game = Start(room, Saved("fay"));
		Until(game, "texture MyAvatar: 16x16");
		string Statistics()
		{
			game.Do("click MyAvatar");
			string popup = Window(Until(game, Popup), "ErrorPopup");
			Do(game, "click Continue", "wait 0.3", "click Close", "wait 0.3");
			return popup;
		}
		using (var other = new Room())
		{
			// The other server does not know the session, so the statistics call gets HTTP 500 and
			// the error popup.
			Environment.SetEnvironmentVariable("WWW_HOST_MAP", $"gameroom.example=127.0.0.1:{other.Server.Port}");
			Assert.Contains("label Title: Error", Statistics());
			Assert.Contains("OnGetStatisticsCallbackFail500", game.Log.ToString());
		}
		Environment.SetEnvironmentVariable("WWW_HOST_MAP", $"gameroom.example=127.0.0.1:{room.Server.Port}");
		string session = Regex.Matches(game.Log.ToString(), @"OnCreateNewGamerSessionCompletedSuccess (\w+)").Last().Groups[1].Value;
		// The session is logged out on the server only, so the HTTP call succeeds but its reply
		// still opens an error.
		room.Call("LogOut", "gamerSessionID=" + session);
		Assert.Contains("label Title: Error", Statistics());
		Assert.Contains("OnGetStatisticsCallbackSuccess", game.Log.ToString());

		var silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		Environment.SetEnvironmentVariable("WWW_HOST_MAP", $"gameroom.example=127.0.0.1:{((IPEndPoint)silent.LocalEndpoint).Port}");
		// A 0.5 timeout against the silent listener leads to the No answer popup.
		SetGameRoomField(game, "timeout", 0.5f);
		Assert.Contains("label Title: No answer", Statistics());
		silent.Stop();

		Type player = game.Type("Stubs", "UnityEngine.StandIn.Player");
		// Setting reachability to the enum value 0 makes the game treat itself as offline.
		player.GetProperty("InternetReachability").SetValue(null, Enum.ToObject(player.GetProperty("InternetReachability").PropertyType, 0));
		Assert.Contains("label Title: Offline", Statistics());

		// Offline with nobody to hear of it, a call fails quietly.
		dynamic gameRoom = game.Type("Mahjong", "GameRoom").GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
		// GetStatistics is called directly with no window waiting for the result, so the offline
		// path runs without a listener.
		gameRoom.GetStatistics();
		Assert.DoesNotContain("NullReferenceException", game.Log.ToString());

		// Back online, a login signs in with the credentials it was given, not with the remembered ones.
		string SelfOf(string id) => Regex.Match(room.Call("GetSelfID", "gamerSessionID=" + id), @">(-?\d+)<").Groups[1].Value;
		string gus = SelfOf(room.User("gus"));
		// The enum value 2 counts as online, and the host is mapped back to the room's server.
		player.GetProperty("InternetReachability").SetValue(null, Enum.ToObject(player.GetProperty("InternetReachability").PropertyType, 2));
		Environment.SetEnvironmentVariable("WWW_HOST_MAP", $"gameroom.example=127.0.0.1:{room.Server.Port}");
		gameRoom.Login("gus@example.com", "secret1");
		// Signed is the user id of the newest session the game created, asked of the server.
		string Signed() => SelfOf(Regex.Matches(game.Log.ToString(), @"OnCreateNewGamerSessionCompletedSuccess (\w+)").Last().Groups[1].Value);
		// It polls for up to 10 seconds until the game's newest session belongs to gus rather than
		// to the remembered fay.
		for (var clock = System.Diagnostics.Stopwatch.StartNew(); Signed() != gus && clock.Elapsed.TotalSeconds < 10;)
		{
			game.Do("wait 0.1");
		}
		Assert.Equal(gus, Signed());
	}
}
