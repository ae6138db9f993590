// Stand-in for tk2dTileMap (2D Toolkit): tile map data for the editor-side layout converter; each layer
// holds width x height tile indices (row by row from y = 0), -1 for an empty cell.
using UnityEngine;

public class tk2dTileMap : MonoBehaviour
{
	public int width = 128;
	public int height = 128;
	public int[][] Layers = new int[0][];

	public int GetTile(int x, int y, int layer)
	{
		if (layer < 0 || layer >= Layers.Length || x < 0 || x >= width || y < 0 || y >= height) return -1;
		int[] cells = Layers[layer];
		int i = y * width + x;
		return cells != null && i < cells.Length ? cells[i] : -1;
	}

	/// <summary>Number of tiles placed on the map (non-empty cells of all layers).</summary>
	public int GetTilePrefabsListCount()
	{
		int count = 0;
		for (int l = 0; l < Layers.Length; l++)
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					if (GetTile(x, y, l) != -1) count++;
		return count;
	}
}
