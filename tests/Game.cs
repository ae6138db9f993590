using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using GameRoomServerStandIn;

/// <summary>
/// One run of the program as the host starts it, in a fresh load context so each start begins from clean
/// statics, driven with the device's commands. Data lives in the given persistent folder.
/// </summary>
public sealed class Game : IDisposable
{
	sealed class Context : AssemblyLoadContext
	{
		public Context() : base(true) { }

		protected override Assembly Load(AssemblyName name)
		{
			string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
			return name.Name.StartsWith("xunit") || !File.Exists(path) ? null : LoadFromAssemblyPath(path);
		}
	}

	static GameRoomServer server;

	readonly Context context = new Context();
	readonly Func<string, string> execute;
	public readonly StringWriter Log = new StringWriter();
	public readonly string DataPath;

	public Game(string dataPath = null, bool withServer = true)
	{
		DataPath = dataPath ?? Directory.CreateTempSubdirectory("mahjong").FullName;
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
		if (withServer && server == null)
		{
			server = new GameRoomServer(0);
			server.Start();
		}
		int port = withServer ? server.Port : 1;
		Environment.SetEnvironmentVariable("WWW_HOST_MAP", $"gameroom.example=127.0.0.1:{port};leaderboard.example=127.0.0.1:{port}");
		Type player = Type("Stubs", "UnityEngine.StandIn.Player");
		player.GetProperty("LogWriter").SetValue(null, Log);
		Type("MahjongHost", "GameScene").GetMethod("Start").Invoke(null, new object[] { 1280, 720 });
		execute = Type("Stubs", "UnityEngine.StandIn.Device").GetMethod("Execute").CreateDelegate<Func<string, string>>();
	}

	public Type Type(string assembly, string name)
	{
		return context.LoadFromAssemblyName(new AssemblyName(assembly)).GetType(name, true);
	}

	/// <summary>
	/// Runs one device command (tap, click, wait, screen …) and returns what it printed.
	/// </summary>
	public string Do(string command)
	{
		return execute(command);
	}

	/// <summary>
	/// Lets the game run until the command's output satisfies the condition (or the time is up) and returns
	/// the last output, so a test waits for what it needs rather than for a fixed time.
	/// </summary>
	public string Until(string command, Func<string, bool> done, float seconds = 10f)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		string output = Do(command);
		while (!done(output) && clock.Elapsed.TotalSeconds < seconds)
		{
			Do("wait 0.1");
			output = Do(command);
		}
		return output;
	}

	public void Dispose()
	{
		if (!Type("Stubs", "UnityEngine.StandIn.Player").GetProperty("QuitRequested").GetValue(null).Equals(true))
		{
			Do("quit");
		}
		context.Unload();
	}
}

/// <summary>
/// A board tile as the screen dump shows it: its index in the layout, face, colour and screen position.
/// </summary>
public record BoardTile(int Index, string Face, string Color, int X, int Y)
{
	static readonly System.Text.RegularExpressions.Regex Line =
		new(@"^tile Tile\((\d+)\)\S* (\S+) (\S+) at (-?\d+),(-?\d+)$", System.Text.RegularExpressions.RegexOptions.Multiline);

	public static System.Collections.Generic.List<BoardTile> Parse(string screen)
	{
		var tiles = new System.Collections.Generic.List<BoardTile>();
		foreach (System.Text.RegularExpressions.Match m in Line.Matches(screen.Replace("\r", "")))
		{
			tiles.Add(new BoardTile(int.Parse(m.Groups[1].Value), m.Groups[2].Value, m.Groups[3].Value,
				int.Parse(m.Groups[4].Value), int.Parse(m.Groups[5].Value)));
		}
		return tiles;
	}
}

/// <summary>
/// The current player's saved game state in a data folder, read through the game's own classes.
/// </summary>
public static class SavedGame
{
	public const string StatePath = "Players/Player/GameState.dat";

	public static CurrentGameState Load(string data)
	{
		var state = new CurrentGameState();
		Xunit.Assert.True(state.LoadFromFile(Path.Combine(data, StatePath), true));
		return state;
	}
}
