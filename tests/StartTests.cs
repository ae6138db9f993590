using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class StartTests
{
	/// <summary>
	/// Removes free matching pairs (nothing above, one side open, by the layout's neighbour lists) until
	/// the board is empty, depth first, remembering the dead ends.
	/// </summary>
	static bool Solve(List<Tile> all, HashSet<Tile> gone, HashSet<string> dead)
	{
		if (gone.Count == all.Count)
		{
			return true;
		}
		string key = string.Concat(all.Select(t => gone.Contains(t) ? '1' : '0'));
		if (dead.Contains(key))
		{
			return false;
		}
		bool Free(Tile t) => t.UpNeis.All(gone.Contains) && (t.LeftNeis.All(gone.Contains) || t.RightNeis.All(gone.Contains));
		var free = all.Where(t => !gone.Contains(t) && Free(t)).ToList();
		for (int i = 0; i < free.Count; i++)
		{
			for (int j = i + 1; j < free.Count; j++)
			{
				if (free[i].Id != free[j].Id)
				{
					continue;
				}
				gone.Add(free[i]);
				gone.Add(free[j]);
				if (Solve(all, gone, dead))
				{
					return true;
				}
				gone.Remove(free[i]);
				gone.Remove(free[j]);
			}
		}
		dead.Add(key);
		return false;
	}

	static bool Solvable(string layoutName, List<BoardTile> faces)
	{
		var layout = Serialization.DeSerializeFromData<Layout>(File.ReadAllText("Resources/Layouts/" + layoutName + ".json"));
		layout.CalcNeisForTiles();
		foreach (var tile in faces)
		{
			layout.Tiles[tile.Index].Id = int.Parse(tile.Face);
		}
		return Solve(layout.Tiles, new HashSet<Tile>(), new HashSet<string>());
	}

	[Fact]
	public void FirstStartDealsASolvableBoardAndShowsTheInterface()
	{
		using var game = new Game();
		game.Do("wait 1");
		string screen = game.Do("screen");
		Assert.Contains("window GameInterface_l", screen);
		Assert.Matches(@"label Timer: 00:00:0\d", screen);
		Assert.DoesNotContain("button Undo", screen);
		var tiles = BoardTile.Parse(screen);
		Assert.Equal(144, tiles.Count);
		Assert.All(tiles.GroupBy(t => t.Face), g => Assert.True(g.Count() % 2 == 0 && int.Parse(g.Key) is >= 0 and <= 41));
		Assert.All(tiles, t => Assert.InRange(t.X, 0, 1280));
		Assert.True(Solvable("Turtle", tiles));
	}

	[Fact]
	public void QuitAndStartAgainResumesTheSameBoard()
	{
		List<BoardTile> before;
		string data;
		using (var game = new Game())
		{
			game.Do("wait 2.2");
			before = BoardTile.Parse(game.Do("screen"));
			data = game.DataPath;
		}
		using (var again = new Game(data))
		{
			again.Do("wait 0.5");
			string screen = again.Do("screen");
			Assert.Equal(before.Select(t => (t.Index, t.Face)), BoardTile.Parse(screen).Select(t => (t.Index, t.Face)));
			Assert.Matches(@"label Timer: 00:00:0[2-4]", screen);
			Assert.True(File.ReadAllText(Directory.GetFiles(Path.Combine(data, "Logs"))[0]).Length > 0);
		}
	}
}
