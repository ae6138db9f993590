using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Camera, rotation, back button, scene loading and the game's tools, through the host.
/// </summary>
public class ToolsTests
{
	// The run's types (the game's own, else a stand-in's) and members, reached by reflection.
	static Type GameType(Game game, string name)
	{
		try { return game.Type("Mahjong", name); }
		catch (TypeLoadException) { return game.Type("Stubs", name); }
	}

	const BindingFlags Statics = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;

	static dynamic Static(Game game, string type, string member) =>
		(object)GameType(game, type).GetProperty(member, Statics)?.GetValue(null) ?? GameType(game, type).GetField(member, Statics).GetValue(null);

	static dynamic CallStatic(Game game, string type, string method, params object[] arguments) =>
		GameType(game, type).GetMethods(Statics).Single(m => m.Name == method && !m.IsGenericMethod && m.GetParameters().Length == arguments.Length)
			.Invoke(null, arguments);

	static dynamic NewObject(Game game, string name) => Activator.CreateInstance(GameType(game, "UnityEngine.GameObject"), name);
	static dynamic Add(dynamic gameObject, Game game, string component) => gameObject.AddComponent(GameType(game, component));
	static dynamic Find(Game game, string name) => CallStatic(game, "UnityEngine.GameObject", "Find", name);

	/// <summary>A second level of the run, built empty but for a marker object.</summary>
	static void RegisterLevel(Game game, string name) =>
		CallStatic(game, "UnityEngine.StandIn.Player", "RegisterScene", name, (Action)(() => NewObject(game, name + "Marker")));

	static List<Tile> LayoutTiles(string file)
	{
		var layout = Serialization.DeSerializeFromData<Layout>(File.ReadAllText(file));
		layout.CalcNeisForTiles();
		return layout.Tiles;
	}

	static List<BoardTile> Board(Game game) => BoardTile.Parse(game.Do("screen Tile("));
	static BoardTile TileAt(Game game, int index) => Board(game).Single(t => t.Index == index);
	static void Near(int expected, int actual) => Assert.InRange(actual, expected - 2, expected + 2);

	static void Do(Game game, params string[] commands)
	{
		foreach (string command in commands)
		{
			game.Do(command);
		}
	}

	/// <summary>Taps a free pair of equal faces (by the layout's neighbours), waits for the match to end.</summary>
	static (BoardTile, BoardTile) TapFreePair(Game game, List<Tile> layout)
	{
		var board = Board(game);
		var on = board.Select(t => t.Index).ToHashSet();
		bool Gone(List<Tile> tiles) => tiles.All(n => !on.Contains(layout.IndexOf(n)));
		var free = board.Where(t => Gone(layout[t.Index].UpNeis) && (Gone(layout[t.Index].LeftNeis) || Gone(layout[t.Index].RightNeis))).ToList();
		var pair = free.SelectMany(a => free.Where(b => b.Index > a.Index && b.Face == a.Face).Select(b => (a, b))).First();
		Do(game, $"tap {pair.a.X} {pair.a.Y}", $"tap {pair.b.X} {pair.b.Y}");
		for (int i = 0; i < 20 && Board(game).Any(t => t.Index == pair.a.Index || t.Index == pair.b.Index); i++)
		{
			game.Do("wait 0.2");
		}
		return pair;
	}

	[Fact]
	public void PinchZoomsBetweenLimitsPansWithInertiaAndIsSaved()
	{
		string data;
		(int X, int Y) zoomed;
		using (var game = new Game())
		{
			game.Do("wait 1");
			// Tile 0 lies right of and below the centre (640,360); zoom grows its offset.
			BoardTile start = TileAt(game, 0);
			Do(game, "pinch 640 360 100 150", "wait 0.4");
			Assert.InRange((TileAt(game, 0).X - 640) / (double)(start.X - 640), 1.2, 1.6);

			// Past the closest rest zoom (200 %) the view springs back to it.
			Do(game, "pinch 640 360 100 600", "wait 0.4");
			Near(640 + 2 * (start.X - 640), TileAt(game, 0).X);

			// A tap selects a tile (the free top one) while no gesture runs.
			var turtle = LayoutTiles("Resources/Layouts/Turtle.json");
			BoardTile top = TileAt(game, turtle.FindIndex(t => t.Layer == 4));
			game.Do($"tap {top.X} {top.Y}");
			Assert.Contains("tile Selection", game.Do("screen Selection"));
			BoardTile near = TileAt(game, 0);

			// A fast drag pans the camera and keeps gliding; the view stays within the board.
			game.Do("drag 700 500 400 300");
			BoardTile dragged = TileAt(game, 0);
			Assert.InRange(dragged.X, near.X - 310, near.X - 250);
			game.Do("wait 0.3");
			Assert.True(TileAt(game, 0).X < dragged.X);
			game.Do("drag 60 20 1260 700");
			zoomed = (TileAt(game, 0).X, TileAt(game, 0).Y);
			// Dragged to the board's left bottom corner (the view's half size past the board's centre).
			Near(640 + 2 * (start.X - 640) + 640, zoomed.X);
			Near(360 + 2 * (start.Y - 360) + 360, zoomed.Y);
			data = game.DataPath;
		}

		// The zoom is saved on quit and restored with the board.
		using (var again = new Game(data))
		{
			again.Do("wait 0.5");
			Assert.Equal(zoomed, (TileAt(again, 0).X, TileAt(again, 0).Y));
			// A hint zooms out to the whole board.
			Do(again, "click Hint", "wait 2.2");
			BoardTile whole = TileAt(again, 0);
			Do(again, "pinch 640 360 100 600", "wait 0.4");
			Assert.NotEqual(whole.X, TileAt(again, 0).X);
			// A new game (after cancelling this one) deals at the whole-board view.
			Do(again, "click NewGame", "wait 0.5", "click Yes", "wait 0.5", "click Replay", "wait 0.5");
			Assert.Equal(whole.X, TileAt(again, 0).X);

			// Bounds of twice the view's size that start at zero hold the view too: it pans to their right edge.
			dynamic zoomer = Static(again, "CameraZoomer", "Instance");
			float width = zoomer.RightTopPoint.x - zoomer.LeftBottomPoint.x, height = zoomer.RightTopPoint.y - zoomer.LeftBottomPoint.y;
			zoomer.boardBounds = (dynamic)Activator.CreateInstance(GameType(again, "UnityEngine.Rect"), 0f, 0f, 2 * width, 2 * height);
			zoomer.PostInit(false);
			Do(again, "drag 1260 360 60 360", "drag 1260 360 60 360", "drag 1260 360 60 360", "wait 0.5");
			Assert.InRange((float)zoomer.transform.position.x, 1.49f * width, 1.51f * width);
		}
	}

	[Fact]
	public void RotationRebuildsWindowsThatHaveALayoutForTheNewOrientation()
	{
		using var game = new Game();
		Do(game, "wait 1", "back", "wait 0.5");
		dynamic windows = Static(game, "InstancesManager", "WindowsManager");
		object popup = windows.GetWindow("Popups_CancelGamePopup!0");

		game.Do("rotate");
		string screen = game.Do("screen");
		// The interface is rebuilt from its portrait layout at its depth; the popup
		// (one layout for both) stays, above it.
		Assert.Contains("window GameInterface_p depth 1 ", screen);
		Assert.DoesNotContain("GameInterface_l", screen);
		Assert.Contains("window CancelGamePopup depth 11 ", screen);
		Assert.Same(popup, windows.GetWindow("Popups_CancelGamePopup!0"));
		Assert.Equal((720, 1280), ((int)windows.UIRoot.manualWidth, (int)windows.UIRoot.manualHeight));
		// The whole board is in sight on the narrow screen.
		Assert.All(BoardTile.Parse(screen), t => Assert.InRange(t.X, 0, 720));

		// The back button still reaches the popup first; the rebuilt interface hears the game clock.
		Do(game, "back", "wait 1.1");
		screen = game.Do("screen window");
		Assert.DoesNotContain("CancelGamePopup", screen);
		Assert.Matches(@"label Timer: 00:00:0[1-9]", game.Do("screen Timer"));
		game.Do("rotate");
		Assert.Contains("window GameInterface_l depth 1 ", game.Do("screen window"));
	}

	[Fact]
	public void BackGoesToTheTopWindowOnceItIsShown()
	{
		using var game = new Game();
		game.Do("wait 1");
		// The interface handles the back button by asking to cancel the game.
		game.Do("back");
		// The popup on top takes the next press, but not while it is still fading in.
		game.Do("back");
		Assert.Single(game.Do("screen window").Split('\n'), l => l.StartsWith("window CancelGamePopup"));
		Do(game, "wait 0.4", "back", "wait 0.5");
		Assert.Equal("window GameInterface_l", game.Do("screen window").Split(" depth")[0]);
	}

	[Fact]
	public void WaysLoadLevelsBehindTheLoadingWindow()
	{
		using var game = new Game();
		// The level holds a copy of the manager of its own, which gives way to the running one.
		CallStatic(game, "UnityEngine.StandIn.Player", "RegisterScene", "LevelEditor", (Action)(() =>
		{
			NewObject(game, "LevelEditorMarker");
			Add(NewObject(game, "InstancesManager"), game, "InstancesManager");
		}));
		game.Do("wait 1");
		dynamic levels = Static(game, "InstancesManager", "LevelsManager");
		Type manager = GameType(game, "LevelsManager");
		int shownAndHidden = 0;
		Action block = () => { };
		Action hidden = () => shownAndHidden++;
		manager.GetEvent("OnPreloadLevelBlocking").AddEventHandler(null, block);
		manager.GetEvent("OnLevelLoadedAndFadeWasHidden").AddEventHandler(null, hidden);

		Assert.True(levels.GoTo("LevelEditor"));
		// One load at a time.
		Assert.False(levels.GoByWay("ToEditor"));
		game.Do("wait 0.7");
		// The cover is up and the load waits for the blocking listener; the back button is ignored
		// and the screen does not turn meanwhile.
		Do(game, "back", "rotate");
		string screen = game.Do("screen");
		Assert.Contains("window Loading depth 1000 alpha 1.00", screen);
		Assert.Contains("progress Progress: 0.00", screen);
		Assert.Contains("sprite WindowBackground: window_background", screen);
		Assert.DoesNotContain("CancelGamePopup", screen);
		Assert.Contains("GameInterface_l", screen);
		Assert.Equal(144, BoardTile.Parse(screen).Count);

		manager.GetEvent("OnPreloadLevelBlocking").RemoveEventHandler(null, block);
		game.Do("wait 1.3");
		// The level is up: scene objects are gone, managers and windows live on, the cover has
		// faded and the screen has turned.
		screen = game.Do("screen");
		Assert.Empty(BoardTile.Parse(screen));
		Assert.DoesNotContain("window Loading", screen);
		Assert.Contains("window GameInterface_p", screen);
		Assert.NotNull(Find(game, "LevelEditorMarker"));
		Assert.Equal("LevelEditor", (string)levels.CurLevel.name);
		Assert.Equal(1, shownAndHidden);
		// The log goes on once, as before: an entry is written a single time.
		CallStatic(game, "UnityEngine.Debug", "Log", "Editor level is up");
		Do(game, "pause", "resume");
		string logs = string.Concat(Directory.GetFiles(Path.Combine(game.DataPath, "Logs")).Select(f =>
			new StreamReader(new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)).ReadToEnd()));
		Assert.Single(logs.Split('\n'), l => l.Contains("Editor level is up"));

		// And back the way it came: the Game level is built again around the saved board.
		Assert.True(levels.GoByWay("#GoBack#"));
		game.Do("wait 1.5");
		Assert.Equal(144, Board(game).Count);
		Assert.Null(Find(game, "LevelEditorMarker"));
		Assert.Equal(2, shownAndHidden);
	}

	[Fact]
	public void MatchesAndUndosAreSavedAsATrackAndReplayedOnTheSameDeal()
	{
		using var game = new Game();
		game.Do("wait 1");
		var turtle = LayoutTiles("Resources/Layouts/Turtle.json");
		var first = TapFreePair(game, turtle);
		game.Do("click Undo");
		string code = Static(game, "Mahjong", "Instance").CurrentCode;

		// Replaying the deal (a new game after cancelling this one) saves the track.
		Do(game, "click NewGame", "wait 0.4", "click Yes", "wait 0.4", "click Replay", "wait 0.4");
		var track = Serialization.DeSerialize<TrackInfo>(Path.Combine(game.DataPath, "Tracks", code + ".txt"));
		Assert.Equal(code, track.Code);
		Assert.Equal(new[] { "MatchAction", "UndoAction" }, track.MahjongActions.Select(a => a.GetType().Name));
		var match = (TrackInfo.MatchAction)track.MahjongActions[0];
		Assert.Equal((turtle[first.Item1.Index].X, turtle[first.Item1.Index].Y, turtle[first.Item2.Index].Layer),
			(match.x1, match.y1, match.layer2));

		// Loaded again, the track replays its moves one by one on the new board.
		Assert.Equal(144, Board(game).Count);
		dynamic tracks = Static(game, "TrackController", "Instance");
		tracks.LoadTrack();
		tracks.NextAction();
		game.Do("wait 2.8");
		var left = Board(game).Select(t => t.Index).ToList();
		Assert.Equal(142, left.Count);
		Assert.DoesNotContain(first.Item1.Index, left);
		tracks.NextAction();
		Assert.Equal(144, Board(game).Count);
	}

	[Fact]
	public void ATileMapBecomesALayoutThatTheEditorsTestRunPlays()
	{
		using var game = new Game();
		RegisterLevel(game, "LevelEditor");
		game.Do("wait 1");
		string name = Static(game, "LevelEditor", "TempLayoutName");
		string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Layouts", name + ".json");
		try
		{
			// A row of four tiles on a 2D Toolkit tile map (a tile takes two cells).
			dynamic map = Add(NewObject(game, "TileMap"), game, "tk2dTileMap");
			map.width = 8;
			map.height = 1;
			map.Layers = new[] { new[] { 0, -1, 0, -1, 0, -1, 0, -1 } };
			Add(NewObject(game, "Converter"), game, "tk2dTileMapConverter").Convert(map, name);
			var layout = LayoutTiles(file);
			Assert.Equal(4, layout.Count);

			// The editor's test run: the Game level again, flagged as inside the editor.
			GameType(game, "Mahjong").GetField("inEditor").SetValue(null, true);
			Assert.True(Static(game, "InstancesManager", "LevelsManager").ReloadLevel());
			game.Do("wait 1.5");
			string screen = game.Do("screen");
			Assert.Equal(4, BoardTile.Parse(screen).Count);
			Assert.Contains("button BackToEditor", screen);
			Assert.False(Static(game, "Mahjong", "FullVersion"));

			// Clearing the board goes back to the editor.
			TapFreePair(game, layout);
			TapFreePair(game, layout);
			game.Do("wait 1.5");
			Assert.NotNull(Find(game, "LevelEditorMarker"));
			Assert.DoesNotContain("Congratulations", game.Do("screen window"));
		}
		finally
		{
			File.Delete(file);
		}
	}

	[Fact]
	public void SceneTextsAndPicturesTakeTheirLocalizedTextStyleFontAndSprite()
	{
		using var game = new Game();
		game.Do("wait 0.5");
		// A 3D text and a picture of the scene, localized by string ID; a text styled by style ID.
		dynamic month = NewObject(game, "Month");
		dynamic monthText = Add(month, game, "UnityEngine.TextMesh");
		Add(month, game, "SceneLocalization").ID = "ID_Text_Month_01";
		dynamic logo = NewObject(game, "Logo");
		dynamic logoLocalization = Add(logo, game, "SceneLocalization");
		logoLocalization.ID = "ID_Sprite_Background";
		logoLocalization.Target = Add(logo, game, "tk2dSprite");
		dynamic caption = NewObject(game, "Caption");
		dynamic captionText = Add(caption, game, "UnityEngine.TextMesh");
		captionText.text = "Score";
		Add(caption, game, "SceneStyleTextMounter").ID = "Style_Title";
		// The same style on a text that a perspective camera of its own observes.
		dynamic sign = NewObject(game, "Sign");
		dynamic signText = Add(sign, game, "UnityEngine.TextMesh");
		dynamic signMounter = Add(sign, game, "SceneStyleTextMounter");
		signMounter.ID = "Style_Title";
		signMounter.observeCamera = Add(NewObject(game, "Eye"), game, "UnityEngine.Camera");
		signMounter.observeCamera.enabled = false;
		// A 2D Toolkit text in the font of a tk2d style.
		dynamic score = NewObject(game, "Score");
		dynamic scoreText = Add(score, game, "tk2dTextMesh");
		Add(score, game, "LocalizationStyleStringMounter").Style = "Style_tk2d_Default";
		// Without a style of its own a 2D Toolkit text keeps its font.
		dynamic plain = NewObject(game, "Plain");
		Add(plain, game, "tk2dTextMesh");
		Add(plain, game, "LocalizationStyleStringMounter");
		game.Do("wait 0.1");

		float scale = Static(game, "Platformer", "CurRetinaScale");
		Assert.Equal(("January", "Default", (int)(24 * scale), "Normal"),
			((string)monthText.text, (string)monthText.font.name, (int)monthText.fontSize, monthText.fontStyle.ToString()));
		Assert.Equal(("Score", "Default", (int)(32 * scale), "Bold"),
			((string)captionText.text, (string)captionText.font.name, (int)captionText.fontSize, captionText.fontStyle.ToString()));
		// The character size fits an orthographic observer only.
		Assert.Equal((10f / scale, 1f), ((float)captionText.characterSize, (float)signText.characterSize));
		Assert.Contains("tile Logo background_02", game.Do("screen Logo"));
		Assert.Equal("Default_tk2d", (string)scoreText.font.name);
		Assert.DoesNotContain("NullReferenceException", game.Log.ToString());

		// A tk2d style makes text objects in its font, each under a name of its own.
		dynamic style = Static(game, "InstancesManager", "LocalizationManager").CurLocalization.GetItem("Style_tk2d_Default");
		dynamic label = style.InstanciateFont("Label");
		dynamic other = style.InstanciateFont("Label", "Hi");
		Assert.Equal(("Label", "Label0"), ((string)label.name, (string)other.name));
		Type mesh = GameType(game, "tk2dTextMesh");
		Assert.Equal(("Template", "Hi"), ((string)label.GetComponent(mesh).FormattedText, (string)other.GetComponent(mesh).FormattedText));
		Assert.Equal("Default_tk2d", (string)other.GetComponent(mesh).font.name);
	}

	[Fact]
	public void EasySaveTypesAreRegisteredAtStartAndRoundTripAClipAndASprite()
	{
		using (var game = new Game())
		{
			game.Do("wait 0.2");
			// ES2Init registered the types when it woke and removed its object.
			Assert.Null(Find(game, "ES2Init"));
			Assert.True(Static(game, "ES2", "initialised"));
			var types = ((System.Collections.IDictionary)Static(game, "ES2TypeManager", "types")).Keys.Cast<Type>().Select(t => t.Name);
			Assert.Subset(types.ToHashSet(), new HashSet<string> { "AudioClip", "Sprite" });
		}

		ES2Init.Init();
		var texture = new Texture2D(4, 2);
		texture.SetPixel(1, 1, new Color(1f, 0f, 0f, 1f));
		var sprite = Sprite.Create(texture, new Rect(1f, 0f, 3f, 2f), new Vector2(0.25f, 1f), 50f);
		sprite.name = "Logo";
		var clip = AudioClip.Create("Tap", 3, 2, 22050, false);
		clip.SetData(new[] { 0.1f, -0.2f, 0.3f, -0.4f, 0.5f, -0.6f }, 0);
		var stream = new MemoryStream();
		using (var writer = new ES2Writer(stream))
		{
			writer.Write(clip);
			writer.Write(sprite);
		}
		using var reader = new ES2Reader(new MemoryStream(stream.ToArray()));
		AudioClip clipBack = reader.Read<AudioClip>();
		Sprite spriteBack = reader.Read<Sprite>();

		var samples = new float[6];
		clipBack.GetData(samples, 0);
		Assert.Equal(("Tap", 3, 2, 22050), (clipBack.name, clipBack.samples, clipBack.channels, clipBack.frequency));
		Assert.Equal(new[] { 0.1f, -0.2f, 0.3f, -0.4f, 0.5f, -0.6f }, samples);
		// The pivot (in pixels: a quarter of the width, the top) survives the trip through the bounds.
		Assert.Equal(("Logo", sprite.rect, 50f, 0.75, 2.0), (spriteBack.name, spriteBack.rect, spriteBack.pixelsPerUnit,
			Math.Round(spriteBack.pivot.x, 3), Math.Round(spriteBack.pivot.y, 3)));
		Assert.Equal(texture.GetPixels(), spriteBack.texture.GetPixels());
	}

	[Fact]
	public void ComponentsOfThePrefabsWorkInPlace()
	{
		using var game = new Game();
		game.Do("wait 0.5");
		// The end-of-game window's dots (shown while its best time loads) grow in turn.
		Do(game, "back", "wait 0.4", "click Yes", "wait 0.4");
		dynamic windows = Static(game, "InstancesManager", "WindowsManager");
		dynamic points = windows.GetWindow("GameCanceled_GameCanceled!0").LoadingPoints;
		points.SetActive(true);
		dynamic dots = points.GetComponent(GameType(game, "LoadingPoints")).Points;
		var largest = new List<int>();
		for (int i = 0; i < 4; i++)
		{
			game.Do("wait 0.1");
			var widths = Enumerable.Range(0, 3).Select(d => (int)dots[d].width).ToList();
			largest.Add(widths.IndexOf(widths.Max()));
		}
		Assert.True(largest.Distinct().Count() >= 2, string.Join(",", largest));

		// Two tiles loop the match animation.
		int ends = 0;
		Action ended = () => ends++;
		GameType(game, "TileVision").GetEvent("OnMatchEnd").AddEventHandler(null, ended);
		object tilePrefab = CallStatic(game, "UnityEngine.Resources", "Load", "GUI/Game/Tile");
		dynamic left = CallStatic(game, "UnityEngine.Object", "Instantiate", tilePrefab);
		dynamic right = CallStatic(game, "UnityEngine.Object", "Instantiate", tilePrefab);
		right.name = "RightTile";
		right.transform.localPosition = (dynamic)Activator.CreateInstance(GameType(game, "UnityEngine.Vector3"), 200f, 0f, -20f);
		dynamic matcher = Add(NewObject(game, "TestMatcher"), game, "TestMatcher");
		matcher.LeftTile = left.GetComponent(GameType(game, "TileVision"));
		matcher.RightTile = right.GetComponent(GameType(game, "TileVision"));
		game.Until("wait 0.1", _ => ends >= 1, 6);
		// The first round has ended; the tiles are back in sight and on the move again.
		Assert.True(ends >= 1);
		string again = game.Until("screen RightTile", o => o.Contains("1.00 at "), 3);
		Assert.Contains("1.00 at ", again);
		game.Do("wait 0.1");
		Assert.NotEqual(again, game.Do("screen RightTile"));

		// Plain components: the bank raises its change event on a real change only, a GUI item its
		// ready event when it becomes ready.
		int changes = 0, ready = 0;
		dynamic bank = Activator.CreateInstance(GameType(game, "InGameCurrency"), 5);
		bank.OnCurrencyChanged += (Action)(() => changes++);
		bank.Currency = 5;
		bank.Currency = 8;
		dynamic item = Activator.CreateInstance(GameType(game, "DynamicGUIItemComponent"));
		item.OnReady += (Action)(() => ready++);
		item.Ready = false;
		item.Ready = true;
		Assert.Equal((1, 1), (changes, ready));
	}

	[Fact]
	public void RemovingALevelClearsTheWaysToItAndMovesHigherIdsDown()
	{
		var levels = new GameObject("Levels").AddComponent<LevelsManager>();
		for (int i = 0; i < 4; i++)
		{
			levels.Levels.Add(new LevelsManager.Level(i, "Scenes/L" + i));
		}
		LevelsManager.Way Way(string name, int to) => new LevelsManager.Way(name, levels.GenerateWayID()) { levelID = to };
		levels.Levels[0].Ways.Add(Way("ToL2", 2));
		levels.Levels[0].Ways.Add(Way("ToL3", 3));
		levels.Levels[3].Ways.Add(Way("ToL1", 1));
		var group = new LevelsManager.Group("Menus", levels.GenerateGroupID());
		group.Levels.AddRange(new[] { 1, 2, 3 });
		group.Ways.Add(Way("Home", 3));
		group.Ways.Add(new LevelsManager.Way("Back", 9) { levelID = 2 });
		levels.Groups.Add(group);

		levels.RemoveLevel(2);
		Assert.Equal(new[] { ("L0", 0), ("L1", 1), ("L3", 2) }, levels.Levels.Select(l => (l.GetName(), l.id)));
		Assert.Equal((-1, -1), (levels.GetWayGlobal("ToL2").levelID, group.GetWay("Back").levelID));
		Assert.Equal((2, 1, 2), (levels.GetWayGlobal("ToL3").levelID, levels.GetWayGlobal("ToL1").levelID, group.GetWay("Home").levelID));
		Assert.Equal(new[] { 1, 2 }, group.Levels);
		// A group's ways belong to its levels only; way ids go on counting.
		Assert.Same(group.GetWay("Home"), levels.GetWay(levels.GetLevel("L3"), "Home"));
		Assert.Null(levels.GetWay(levels.GetLevel("L0"), "Home"));
		Assert.Same(group.GetWay("Home"), levels.GetWay(3));
		Assert.Equal(4, levels.GenerateWayID());
		levels.RemoveLevel(7);
		Assert.Equal(3, levels.Levels.Count);
	}

	[Fact]
	public void WindowsOfATypeTakeTheLowestFreeIdAndAreFoundByTheirUniqueId()
	{
		using var game = new Game();
		game.Do("wait 0.5");
		dynamic windows = Static(game, "InstancesManager", "WindowsManager");
		Type starter = GameType(game, "ErrorStarter");
		object kind = Enum.Parse(starter.GetNestedType("ErrorPopupType"), "Error");
		dynamic Popup()
		{
			dynamic view = windows.CreateWindow((dynamic)Activator.CreateInstance(starter, kind)).View;
			view.Show();
			return view;
		}
		dynamic first = Popup();
		dynamic second = Popup();
		Assert.Equal(("Popups_ErrorPopup!0", "Popups_ErrorPopup!1"), ((string)first.UniqueID, (string)second.UniqueID));
		Assert.Same(second, windows.GetWindow("Popups_ErrorPopup!1"));
		Assert.Null(windows.GetWindow("Popups_ErrorPopup"));
		Assert.Null(windows.GetWindow("Popups_ErrorPopup!2"));

		first.Close();
		game.Do("wait 0.5");
		dynamic third = Popup();
		Assert.Equal(0, (int)third.ID);
		Assert.Same(third, windows.GetWindow("Popups_ErrorPopup!0"));
		Assert.Same(second, windows.GetWindow("Popups_ErrorPopup!1"));
	}
}
