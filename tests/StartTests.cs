using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class StartTests
{
	/// <summary>
	/// Removes free matching pairs (nothing above, one side open, by the layout's neighbour lists) until the
	/// board is empty, depth first, remembering the dead ends. A face whose tiles left are all free goes at once;
	/// a tile whose face has no other tile left beside it (each lies above or under it) ends the branch; pairs
	/// that cover more go first. A search past its budget of positions starts again with a larger one and
	/// another order among equal pairs, keeping the dead ends, so no unlucky order runs for long.
	/// </summary>
	sealed class Solver
	{
		readonly int[][] up, left, right;
		readonly int[] face, weight;
		readonly bool[,] covers; // covers[a, b]: tile b lies under tile a, directly or not
		readonly bool[] gone;
		readonly HashSet<string> dead = new HashSet<string>();
		readonly Random order = new Random(1);
		int budget, positions;

		public Solver(List<Tile> tiles)
		{
			int[][] Indices(Func<Tile, List<Tile>> neighbours) => tiles.Select(t => neighbours(t).Select(n => tiles.IndexOf(n)).ToArray()).ToArray();
			int n = tiles.Count;
			up = Indices(t => t.UpNeis);
			left = Indices(t => t.LeftNeis);
			right = Indices(t => t.RightNeis);
			face = tiles.Select(t => t.Id).ToArray();
			gone = new bool[n];
			covers = new bool[n, n];
			for (int b = 0; b < n; b++)
			{
				foreach (int a in up[b])
				{
					covers[a, b] = true;
				}
			}
			for (int k = 0; k < n; k++)
			{
				for (int a = 0; a < n; a++)
				{
					for (int b = 0; b < n; b++)
					{
						covers[a, b] |= covers[a, k] && covers[k, b];
					}
				}
			}
			weight = Enumerable.Range(0, n).Select(a => Enumerable.Range(0, n).Count(b => covers[a, b]) + left[a].Length + right[a].Length).ToArray();
		}

		public bool Solvable()
		{
			for (budget = 2000; ; budget = budget * 3 / 2)
			{
				positions = 0;
				try
				{
					return Solve(gone.Length);
				}
				catch (OperationCanceledException)
				{
					Array.Clear(gone);
				}
			}
		}

		bool AllGone(int[] tiles) => tiles.All(t => gone[t]);

		bool Solve(int remaining)
		{
			if (remaining == 0)
			{
				return true;
			}
			if (++positions > budget)
			{
				throw new OperationCanceledException();
			}
			string key = new string(gone.Select(g => g ? '1' : '0').ToArray());
			if (dead.Contains(key))
			{
				return false;
			}
			var rest = Enumerable.Range(0, gone.Length).Where(t => !gone[t]).ToList();
			if (rest.Any(t => !rest.Any(u => u != t && face[u] == face[t] && !covers[t, u] && !covers[u, t])))
			{
				dead.Add(key);
				return false;
			}
			var free = rest.Where(t => AllGone(up[t]) && (AllGone(left[t]) || AllGone(right[t]))).ToList();
			var whole = free.GroupBy(t => face[t]).FirstOrDefault(g => g.Count() == rest.Count(t => face[t] == g.Key) && g.Count() % 2 == 0);
			var moves = whole != null ? new List<int[]> { whole.ToArray() } : free.SelectMany((a, i) => free.Skip(i + 1).Where(b => face[b] == face[a]).Select(b => new[] { a, b }))
				.OrderByDescending(pair => weight[pair[0]] + weight[pair[1]] + order.Next(40)).ToList();
			foreach (int[] move in moves)
			{
				foreach (int t in move)
				{
					gone[t] = true;
				}
				if (Solve(remaining - move.Length))
				{
					return true;
				}
				foreach (int t in move)
				{
					gone[t] = false;
				}
			}
			dead.Add(key);
			return false;
		}
	}

	static bool Solvable(string layoutName, List<BoardTile> faces)
	{
		var layout = Serialization.DeSerializeFromData<Layout>(File.ReadAllText("Resources/Layouts/" + layoutName + ".json"));
		layout.CalcNeisForTiles();
		foreach (var tile in faces)
		{
			layout.Tiles[tile.Index].Id = int.Parse(tile.Face);
		}
		return new Solver(layout.Tiles).Solvable();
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
