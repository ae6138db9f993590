/*
 * Drives the program's service integrations, Facebook login and social calls, the unlock purchase,
 * banner and video ads, audio, analytics and push notifications, against the service types of the
 * run's Stubs assembly. Tests start a fresh Game, or one on a folder written by SavedBridge, and
 * steer it with clicks, taps and reflection calls. They read outcomes from the run's log text,
 * from screen dumps, and from objects reached by reflection and dynamic. Got turns a callback
 * parameter found by reflection into a delegate that records its arguments, so what the game
 * passes back can be checked after Until has let enough game time pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Facebook, the unlock purchase, ads, sound, analytics and push, through the program with the stand-ins
/// of those services (sharing the layout code is tested with the account window, in MenuTests). Results
/// only kept in the game's state are read by reflection in the run's context.
/// </summary>
public class ServicesTests
{
	/// <summary>Records the calls of a game callback (an Action of the run's own types).</summary>
	sealed class Got
	{
		/// <summary>
		/// One entry per invocation, holding that call's arguments in order.
		/// </summary>
		public readonly List<object[]> Calls = new List<object[]>();
		public void One(object a) => Calls.Add(new[] { a });
		public void Two(object a, bool b) => Calls.Add(new[] { a, b });
		public void Flag(bool b) => Calls.Add(new object[] { b });

		/// <summary>A recorder and the callback for parameter <paramref name="parameter"/> of a method of type.</summary>
		public static (Got, dynamic) For(Type type, string method, int parameter)
		{
			var got = new Got();
			// The parameter's type is itself a delegate type; its Invoke method tells how many
			// arguments the callback takes.
			Type callback = type.GetMethod(method).GetParameters()[parameter].ParameterType;
			var ps = callback.GetMethod("Invoke").GetParameters();
			// Two parameters bind to Two, one bool to Flag, anything else to One; AskItem's fifth
			// parameter, whose calls carry a list and a bool, gets Two.
			string name = ps.Length == 2 ? "Two" : ps[0].ParameterType == typeof(bool) ? "Flag" : "One";
			// The delegate is bound to this recorder, so each call the game makes lands in
			// got.Calls.
			return (got, Delegate.CreateDelegate(callback, got, typeof(Got).GetMethod(name)));
		}
	}

	static dynamic Manager(Game game, string name)
	{
		return game.Type("Mahjong", "InstancesManager").GetProperty(name).GetValue(null);
	}

	static dynamic PlayerInfo(Game game)
	{
		// FlattenHierarchy lets GetProperty find a public static Instance declared on a base class
		// of PlayerController.
		dynamic controller = game.Type("Mahjong", "PlayerController").GetProperty("Instance",
			System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy).GetValue(null);
		return controller.PlayerInfo;
	}

	/// <summary>Lets the game run until the condition holds (at most a few seconds).</summary>
	static void Until(Game game, Func<bool> condition, float seconds = 6)
	{
		// Re-checks the condition before every 0.1 s wait, at most 60 times with the default 6 s;
		// dynamic reads inside it see fresh values.
		for (float waited = 0; !condition() && waited < seconds; waited += 0.1f)
		{
			game.Do("wait 0.1");
		}
		Assert.True(condition());
	}

	static bool Logged(Game game, string text) => game.Log.ToString().Contains(text);

	/// <summary>Clicks the named objects one after another, letting each window fade in.</summary>
	static void Click(Game game, params string[] names)
	{
		foreach (string name in names)
		{
			// A click must answer with an empty string, then 0.4 s lets a window fade in.
			Assert.Equal("", game.Do("click " + name));
			game.Do("wait 0.4");
		}
	}

	/// <summary>
	/// A data folder with a saved Bridge game: pair k dealt on the first two creatable slots with face
	/// k, only pairs 0..pairs-1 still on the board, so the highest pair is always free; edit may change
	/// the board and the player before saving.
	/// </summary>
	static string SavedBridge(int pairs, Action<Layout, PlayerInfoModel> edit = null)
	{
		// Deals the same way as PlayTests.DealBridge: pair k on the first two creatable slots,
		// with face k.
		var start = new Layout(Serialization.DeSerializeFromData<Layout>(File.ReadAllText("Resources/Layouts/Bridge.json")));
		for (int pair = 0; start.Tiles.Any(t => t.Id == -1); pair++)
		{
			start.Tiles.Where(t => t.IsCreatable()).Take(2).ToList().ForEach(t => t.Id = pair);
		}
		var board = new Layout(start);
		// Bridge deals 18 pairs, so SavedBridge(18) keeps the whole board, while SavedBridge(10)
		// keeps 20 of the 36 tiles.
		board.Tiles.RemoveAll(t => t.Id >= pairs);
		var player = new PlayerInfoModel { OpponentInfo = new LeaderBoardInfo() };
		// The edit runs after trimming and before the save, so it can unset a face or preset
		// GamesPlayed.
		edit?.Invoke(board, player);
		var state = new CurrentGameState();
		state.Init(true);
		state.DynamicDataRoot.AddNode(PlayerController.PlayerGroupPath, player);
		state.GenericDataStorage["PlayerController.StartLayout"] = start;
		state.GenericDataStorage["PlayerController.Layout"] = board;
		string data = Directory.CreateTempSubdirectory("mahjong-services").FullName;
		// SaveToFile needs this folder to exist first.
		Directory.CreateDirectory(Path.Combine(data, "Players/Player"));
		state.SaveToFile(Path.Combine(data, "Players/Player/GameState.dat"));
		return data;
	}

	/// <summary>Taps the two tiles showing that face.</summary>
	static void Match(Game game, int face)
	{
		// Faces are shown as two digits, so face 9 is matched as "09"; every tile with that face
		// on the board is tapped in screen order.
		foreach (var tile in BoardTile.Parse(game.Do("screen Tile(")).Where(t => t.Face == face.ToString("D2")))
		{
			game.Do($"tap {tile.X} {tile.Y}");
		}
	}

	[Fact]
	public void FacebookLoginFromTheLoginWindowLoadsTheProfileAndLastsUntilLogout()
	{
		string data;
		using (var game = new Game())
		{
			data = game.DataPath;
			Until(game, () => Logged(game, "OnCreateNewGamerSessionCompletedSuccess"));
			Assert.Contains("Facebook initialized.", game.Log.ToString());
			Click(game, "Account", "Login", "Facebook");
			// A 16x16 texture on MyAvatar shows the profile picture has loaded after login.
			Until(game, () => game.Do("screen MyAvatar").Contains("texture MyAvatar: 16x16"));
			Assert.Equal("Local Player", (string)PlayerInfo(game).PlayerName);
			game.Do("wait 0.4");
			Assert.DoesNotContain("window Login", game.Do("screen window"));
			Assert.Contains("button Logout", game.Do("screen Logout"));
		}
		using (var again = new Game(data))
		{
			Until(again, () => again.Do("screen MyAvatar").Contains("texture MyAvatar: 16x16"));
			// A second run on the same data folder starts already logged in.
			Assert.Contains("Facebook: initialized, app 1000000000000001, logged in", again.Log.ToString());
			Click(again, "MyAvatar", "Logout", "Yes");
			Until(again, () => Logged(again, "Facebook: logged out"));
			// The game room's answer to the logout brings the login button back.
			Until(again, () => again.Do("screen Login").Contains("button Login"));
		}
	}

	[Fact]
	public void CancelledFacebookLoginOpensTheErrorPopup()
	{
		using var game = new Game();
		Type fb = game.Type("Stubs", "Facebook.Unity.FB");
		// Set before the login so that the Facebook login answers with Cancel.
		fb.GetField("StandInLoginOutcome").SetValue(null, Enum.Parse(fb.GetNestedType("LoginOutcome"), "Cancel"));
		Until(game, () => Logged(game, "OnCreateNewGamerSessionCompletedSuccess"));
		Click(game, "Account", "Login", "Facebook");
		string screen = game.Do("screen");
		Assert.Contains("window ErrorPopup", screen);
		Assert.Contains("window Login", screen);
		Assert.Contains("GameAnalytics: design FirstSession:FB:Login:Failed", game.Log.ToString());
		// After a cancelled login the self-ID callback is never logged.
		Assert.DoesNotContain("OGetSelfIDCallbackSuccess", game.Log.ToString());
	}

	[Fact]
	public void SocialCallsFillTheListsAndAnswerTheirCallbacks()
	{
		using var game = new Game();
		game.Do("wait 0.3");
		dynamic social = Manager(game, "SocialManager");
		Type type = game.Type("Mahjong", "SocialManager");
		social.Login();
		Until(game, () => social.Logged);
		social.LoadAll();
		// LoadAll fills Me, the friends and the invitable friends; the wait ends once all have
		// arrived.
		Until(game, () => social.Me != null && social.InvitableFriends.Count == 1);
		Assert.Equal("Local Player", (string)social.Me.Name);
		Assert.Equal(new[] { "Ann Local", "Ben Local" }, ((IEnumerable)social.Friends).Cast<dynamic>().Select(f => (string)f.Name));
		dynamic ann = social.Friends[0];

		// Each call gets its own recorder, made from the callback parameter's position in that
		// method.
		var (asked, onAsked) = Got.For(type, "AskItem", 4);
		dynamic data = Activator.CreateInstance(game.Type("Mahjong", "SocialManager+GiftRequestData"));
		social.AskItem(social.Friends, data, "Send me a hint", "Hints", onAsked);
		var (invited, onInvited) = Got.For(type, "Invite", 2);
		social.Invite(social.InvitableFriends, "Play with me", onInvited);
		var (shared, onShared) = Got.For(type, "Share", 6);
		social.Share(social.Me, "https://example.com/", "Mahjong", "Title", "Beat me", "https://example.com/p.png", onShared);
		// A request from Ann that the game answers (and deletes), and one that arrives with a payload
		// this game's settings don't read, which the load drops.
		dynamic request = Activator.CreateInstance(game.Type("Mahjong", "SocialManager+GiftRequest"), "10000000002", "10000000001", data, false);
		social.Requests.Add(request);
		var (answered, onAnswered) = Got.For(type, "Answer", 3);
		social.Answer(social.GetRequests(), "Here you are", "Hints", onAnswered);
		game.Type("Stubs", "Facebook.Unity.FB").GetMethod("StandInReceiveRequest").Invoke(null, new object[] { "10000000003", "A gift", "gift" });
		social.LoadGiftsRequests();
		ann.GetImage();
		// The wait covers the answer callback, Ann's picture and the share callback, which arrive
		// on later frames.
		Until(game, () => answered.Calls.Count == 1 && ann.Image != null && shared.Calls.Count == 1);

		// AskItem reports both friends asked and success.
		Assert.Equal(2, ((IList)asked.Calls.Single()[0]).Count);
		Assert.True((bool)asked.Calls.Single()[1]);
		Assert.Equal(new[] { "AVinvitable10000000004" }, (IEnumerable<string>)invited.Calls.Single()[0]);
		Assert.False((bool)shared.Calls.Single()[0]);
		Assert.Equal("Ann Local", (string)((dynamic)((IList)answered.Calls.Single()[0])[0]).Name);
		// The answered request is deleted and the received one with an unread payload is dropped,
		// so none remain.
		Assert.Equal(0, social.Requests.Count);
		Assert.NotNull(social.Me.Image);
		// CleanUp drops the friends' loaded pictures.
		social.CleanUp();
		Assert.Null(ann.Image);

		// A request from someone not among the friends is kept, and so is one whose answer was not sent.
		Type giftRequest = game.Type("Mahjong", "SocialManager+GiftRequest");
		social.Requests.Add((dynamic)Activator.CreateInstance(giftRequest, "10000000009", "10000000001", data, false));
		social.Requests.Add((dynamic)Activator.CreateInstance(giftRequest, "10000000002", "10000000001", data, false));
		// After LogOut the answer cannot be sent, so its callback reports false and both requests
		// stay.
		game.Type("Stubs", "Facebook.Unity.FB").GetMethod("LogOut").Invoke(null, null);
		var (unsent, onUnsent) = Got.For(type, "Answer", 3);
		social.Answer(social.GetRequests(), "Here you are", "Hints", onUnsent);
		Until(game, () => unsent.Calls.Count == 1);
		Assert.False((bool)unsent.Calls.Single()[1]);
		Assert.Equal(2, social.Requests.Count);
	}

	[Fact]
	public void RequestsHistoryLetsAFriendBeAskedAgainAfterADay()
	{
		Timer.OnTimersUpdate();
		var history = new RequestsHistory();
		history.AddUsers(new List<SocialManager.Friend> { new SocialManager.Friend(false) { ID = "2" }, new SocialManager.Friend(true) { ID = "4" } });
		// Right after AddUsers, user "2" cannot be asked but user "4" can.
		Assert.False(history.IsUserRequestable("2"));
		Assert.True(history.IsUserRequestable("4"));
		// Moving the request time back a day (86,400,000 ms) makes "2" askable again and removes
		// its history entry.
		history.GetHistory("2").RequestTime -= (long)TimeSpan.FromDays(1).TotalMilliseconds;
		Assert.True(history.IsUserRequestable("2"));
		Assert.Null(history.GetHistory("2"));
	}

	[Fact]
	public void UnlockNowPurchaseIsDeclinedAndTheVersionStaysLocked()
	{
		using var game = new Game();
		Until(game, () => Logged(game, "OnInitialized"));
		// The unlock window is opened directly through WindowsManager rather than from a menu.
		Manager(game, "WindowsManager").CreateWindow((dynamic)Activator.CreateInstance(game.Type("Mahjong", "UnlockNowStarter"))).View.Show();
		game.Do("wait 0.4");
		Assert.Contains("button UnlockNow", game.Do("screen UnlockNow"));
		game.Do("click UnlockNow");
		// The purchase shows ActivityView while it runs; once it closes, the unlock window is gone
		// as well.
		Assert.Contains("window ActivityView", game.Do("screen window"));
		Until(game, () => !game.Do("screen window").Contains("ActivityView"));
		Assert.DoesNotContain("window UnlockNow", game.Do("screen window"));
		Assert.Contains("GameAnalytics: design Purchase:com.tilepuzzle.mahjong.unlock:Failed:PaymentDeclined", game.Log.ToString());

		Click(game, "Account", "RestorePurchase");
		Assert.Contains("GameAnalytics: design Purchase:Restore:Failed", game.Log.ToString());
		Assert.Contains("RestorePurchases found nothing, unlocked: False", game.Log.ToString());
		// Even a purchase the store delivers is refused by the receipt check.
		game.Type("Stubs", "UnityEngine.Purchasing.StandInStore").GetMethod("CompletePurchaseForTest").Invoke(null, new object[] { "com.tilepuzzle.mahjong.unlock" });
		game.Do("wait 0.2");
		Assert.Contains("Purchase:com.tilepuzzle.mahjong.unlock:InvalidReceipt", game.Log.ToString());
		Assert.Contains("button RestorePurchase", game.Do("screen RestorePurchase"));
		Assert.False((bool)PlayerInfo(game).UnlockedVersion);
	}

	/// <summary>
	/// The last banner line of the log, i.e. the banner's state after all earlier shows and hides.
	/// </summary>
	static string LastBanner(Game game) => game.Log.ToString().Split('\n').Last(l => l.StartsWith("Ads: banner"));

	[Fact]
	public void BannerShowsOnceHalfTheTilesAreGoneWhileNothingCoversIt()
	{
		using var game = new Game(SavedBridge(10));
		game.Do("wait 0.5");
		Assert.DoesNotContain("Ads: banner", game.Log.ToString());
		// SavedBridge(10) leaves 20 tiles; matching pair 9 leaves 18, half of the 36, so the
		// banner appears.
		Match(game, 9);
		Until(game, () => Logged(game, "Ads: banner shown at BottomLeft"));
		// The settings panel hides the banner and closing it shows the banner again.
		Click(game, "Settings");
		Assert.Equal("Ads: banner hidden", LastBanner(game));
		Click(game, "Settings");
		Assert.Equal("Ads: banner shown at BottomLeft", LastBanner(game));
		// Zoomed in, a tile comes to lie under the banner's corner; moved away, it leaves it free.
		game.Do("pinch 640 360 100 400");
		Assert.Equal("Ads: banner hidden", LastBanner(game));
		game.Do("drag 640 360 100 10");
		Assert.Equal("Ads: banner shown at BottomLeft", LastBanner(game));
		// Starting a new game hides the banner.
		Click(game, "NewGame", "Yes");
		Assert.Equal("Ads: banner hidden", LastBanner(game));
	}

	[Fact]
	public void EverySecondNewGameWaitsForAVideoAd()
	{
		// GamesPlayed is preset to 1, so the game started from the NewGame window is one that
		// waits for a video ad.
		using var game = new Game(SavedBridge(18, (board, player) => player.GamesPlayed = 1));
		game.Do("wait 1");
		Click(game, "NewGame", "Yes", "Next", "StartGame");
		Assert.Contains("Ads: video ad shown", game.Log.ToString());
		// Right after StartGame the game view is held back until the ad closes.
		Assert.DoesNotContain("window GameInterface", game.Do("screen window"));
		Until(game, () => game.Do("screen window").Contains("window GameInterface"));
		Assert.Contains("Ads: ad closed", game.Log.ToString());
	}

	[Fact]
	public void AnAdThatFailsToLoadLetsTheGameStartAtOnce()
	{
		using var game = new Game(SavedBridge(18, (board, player) => player.GamesPlayed = 1));
		// With no network the video fails to load, and StartGame opens the game view at once with
		// no ad shown.
		game.Type("Stubs", "UnityEngine.StandIn.Player").GetProperty("InternetReachability")
			.SetValue(null, Enum.Parse(game.Type("Stubs", "UnityEngine.NetworkReachability"), "NotReachable"));
		Until(game, () => Logged(game, "Ads: video failed to load: Network Error"));
		Click(game, "NewGame", "Yes", "Next", "StartGame");
		Assert.Contains("window GameInterface", game.Do("screen window"));
		Assert.DoesNotContain("Ads: video ad shown", game.Log.ToString());
	}

	[Fact]
	public void SoundsAndTheLevelsMusicPlayAndFollowTheSettingsFromStartToStart()
	{
		var turtle = Serialization.DeSerializeFromData<Layout>(File.ReadAllText("Resources/Layouts/Turtle.json"));
		// The index of the first tile on layer 4 in the raw Turtle layout, used as the board index
		// of that tile on screen.
		int top = turtle.Tiles.FindIndex(t => t.Layer == 4);
		string data;
		BoardTile tile;
		using (var game = new Game())
		{
			data = game.DataPath;
			game.Do("wait 0.5");
			dynamic audio = Manager(game, "AudioManager");
			Assert.Equal("Audio/music_01", (string)audio.CurrentTrack);
			// The position is kept so the second run can tap the same tile.
			tile = BoardTile.Parse(game.Do("screen Tile(")).Single(t => t.Index == top);
			game.Do($"tap {tile.X} {tile.Y}");
			Assert.Equal("Audio/select", (string)audio.LastPlayed);
			Click(game, "Settings");
			Assert.Equal("Audio/tap", (string)audio.LastPlayed);
			dynamic settings = game.Type("Mahjong", "SettingsModel").GetProperty("Instance").GetValue(null);
			settings.MusicEnabled = false;
			settings.MusicVolume = 0.5f;
			settings.SoundVolume = 0f;
			// Switching music off stops the current track at once.
			Assert.Null((string)audio.CurrentTrack);
		}
		using (var again = new Game(data))
		{
			again.Do("wait 0.3");
			dynamic audio = Manager(again, "AudioManager");
			Assert.Null((string)audio.CurrentTrack);
			int played = audio.PlayedSoundsCount;
			again.Do($"tap {tile.X} {tile.Y}");
			// SoundVolume 0 was saved, so a tap in the second run plays nothing.
			Assert.Equal(played, (int)audio.PlayedSoundsCount);
			dynamic settings = again.Type("Mahjong", "SettingsModel").GetProperty("Instance").GetValue(null);
			settings.MusicEnabled = true;
			Assert.Equal("Audio/music_01", (string)audio.CurrentTrack);
			// Switching music back on plays the first track at the saved volume of 0.5.
			Assert.Equal(0.5f, (float)audio.CurrentMusicVolume);
		}
	}

	[Fact]
	public void AnalyticsEventsReachTheLogAndNotificationsFollowTheSettings()
	{
		// A board whose tile lost its face (as a failed deal leaves it) is reported as an error.
		using var game = new Game(SavedBridge(18, (board, player) => board.Tiles[0].Id = -1));
		game.Do("wait 0.3");
		// The unset face is logged as a critical error from CreateBoard.
		Assert.Matches(@"GameAnalytics: error Critical 103\d+trace: CreateBoard", game.Log.ToString());
		Click(game, "NewGame", "Yes");
		// Cancelling the game through NewGame then Yes logs a cancel event for Bridge with a
		// number.
		Assert.Matches(@"GameAnalytics: design Game:Bridge:Cancel = \d+", game.Log.ToString());
		dynamic settings = game.Type("Mahjong", "SettingsModel").GetProperty("Instance").GetValue(null);
		settings.NotificationEnabled = false;
		// Each change of NotificationEnabled at once flips whether PushManager blocks remote
		// notifications.
		Assert.True((bool)Manager(game, "PushManager").RemoteNotificationsBlocked);
		settings.NotificationEnabled = true;
		Assert.False((bool)Manager(game, "PushManager").RemoteNotificationsBlocked);
	}
}
