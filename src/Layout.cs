/*
 * Turns a tile map into a flat list of tiles and prepares that list for play. Each non-empty cell
 * becomes a tile, and the coordinates are shifted so that the bounding box sits around the origin.
 * Cook then links neighbours within each layer and to the layer directly below, and numbers every
 * tile by a fixed draw order. Only the fields marked for JSON are serialized, so neighbour links
 * must be rebuilt after loading or copying, as the copy constructor does.
 */
using UnityEngine;
using System.Collections.Generic;

[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
public class Layout
{
    [Newtonsoft.Json.JsonProperty]
    int layersCount;
    [Newtonsoft.Json.JsonProperty]
    List<Tile> tiles;
    [Newtonsoft.Json.JsonProperty]
    string name;

    [Newtonsoft.Json.JsonProperty]
    int randomSeed = 42;

    /// <summary>
    /// Builds a new Tile from each source tile, then recomputes all neighbour links among the new
    /// list. The tile order is kept as it is, because OrderTilesInLayers is not called here.
    /// </summary>
    public Layout(Layout layout)
    {
        this.name = layout.name;
        this.layersCount = layout.LayersCount;
        this.randomSeed = layout.RandomSeed;
        this.tiles = new List<Tile>();
        for (int i = 0; i < layout.tiles.Count; i++)
        {
            this.tiles.Add(new Tile(layout.tiles[i]));
        }
        CalcNeisForTiles();
    }

    public Layout()
    {
        this.tiles = new List<Tile>();
    }

    public List<Tile> Tiles
    {
        get
        {
            return tiles;
        }
    }

    public int LayersCount
    {
        get
        {
            return layersCount;
        }

        set
        {
            layersCount = value;
        }
    }

    public string Name
    {
        get
        {
            return name;
        }

        set
        {
            name = value;
        }
    }

    public int RandomSeed
    {
        get
        {
            return randomSeed;
        }

        set
        {
            randomSeed = value;
        }
    }

    /// <summary>
    /// Cell coordinates come from a width × height × layer scan. The prefab count only sets the
    /// initial list capacity, so more tiles than that can still be added.
    /// </summary>
    public static Layout CreateLayoutFromTilemap(tk2dTileMap tileMap, string name)
    {
        Layout result = new Layout() {
            name = name,
            layersCount = tileMap.Layers.Length
        };
        int w = tileMap.width;
        int h = tileMap.height;
        int tileCount = tileMap.GetTilePrefabsListCount();
        Debug.Log("Tile num: " + tileCount);
        result.tiles = new List<Tile>(tileCount);

        for (int l = 0; l < result.layersCount; l++)
        {
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                {
                    // A value of -1 marks an empty cell, which gets no tile.
                    if (tileMap.GetTile(x, y, l) == -1)
                        continue;
                    Tile tile = new Tile(x, y, l);
                    result.tiles.Add(tile);
                }
            }
        }
       
        result.Centralize();

        result.Cook();

        return result;
    }

    /// <summary>
    /// Neighbour lists are rebuilt first, and then the list is sorted and OrderInLayer is
    /// reassigned. Call this again after adding, removing or moving tiles.
    /// </summary>
    public void Cook()
    {
        CalcNeisForTiles();
        OrderTilesInLayers();
    }

    public void Centralize()
    {
        int minx = int.MaxValue;
        int miny = int.MaxValue;
        int maxx = int.MinValue;
        int maxy = int.MinValue;
        for (int i = 0; i < tiles.Count; ++i)
        {
            minx = System.Math.Min(minx, tiles[i].X);
            maxx = System.Math.Max(maxx, tiles[i].X);
            miny = System.Math.Min(miny, tiles[i].Y);
            maxy = System.Math.Max(maxy, tiles[i].Y);
        }

        // The midpoint is computed from the span and rounded down, for example X from 0 to 5 gives
        // 5/2 + 0 = 2, so the tiles end up spanning -2..3. With no tiles the second loop does not
        // run, so nothing is shifted.
        int centerX = (maxx - minx) / 2 + minx;
        int centerY = (maxy - miny) / 2 + miny;
        for (int i = 0; i < tiles.Count; ++i)
        {
            tiles[i].X -= centerX;
            tiles[i].Y -= centerY;
        }
    }

    /// <summary>
    /// OrderInLayer is the index in the whole sorted list and is not restarted per layer. For
    /// example, two tiles on layer 0 get 0 and 1, and the first tile on layer 1 gets 2.
    /// </summary>
    void OrderTilesInLayers()
    {
        tiles.Sort(OrderTileComparer);
        for (int i = 0; i < tiles.Count; ++i)
        {
            tiles[i].OrderInLayer = i;
        }
    }

    /// <summary>
    /// Sorts by ascending layer, then puts first the tile with the larger X − Y. For example,
    /// a(3,0) against b(0,0) gives x=3 and y=0, so it returns -1 and a comes first. Tiles with
    /// equal X − Y compare as 0, and List.Sort is not stable, so their relative order is not fixed.
    /// </summary>
    int OrderTileComparer(Tile a, Tile b)
    {
        int layer = a.Layer - b.Layer;
        if (layer != 0)
            return layer;

        int x = a.X - b.X;
        int y = a.Y - b.Y;

        if (x > y)
            return -1;
        if (x < y)
            return 1;
        return 0;
    }

    public void CalcNeisForTiles()
    {
        List<Tile>[] layers = new List<Tile>[layersCount];
        for (int i = 0; i < layersCount; ++i)
        {
            layers[i] = new List<Tile>();
        }

        for (int i = 0; i < tiles.Count; ++i)
        {
            // Every tile's Layer must lie in 0..layersCount-1, or indexing the bucket throws.
            layers[Tiles[i].Layer].Add(Tiles[i]);
                
            // Neighbour lists are rebuilt from scratch, so they are cleared before any pair is
            // linked.
            Tiles[i].RightNeis.Clear();
            Tiles[i].LeftNeis.Clear(); 
            Tiles[i].UpNeis.Clear();
            Tiles[i].DownNeis.Clear();
        }

        for (int l = 0; l < layersCount; l++)
        {
            // Each unordered pair in a layer is visited once (k > j). Each link is written to both
            // tiles, so the reverse pair is never needed.
            for (int j = 0; j < layers[l].Count - 1; j++)
            {
                for (int k = j + 1; k < layers[l].Count; k++)
                {
                    Tile t = layers[l][j];
                    Tile t2 = layers[l][k];
                    //Check left nei
                    if (t.IsLeftTo(t2))
                    {
                        t.RightNeis.Add(t2);
                        t2.LeftNeis.Add(t);
                    }
                    else
                    if (t.IsRightTo(t2))
                    {
                        t.LeftNeis.Add(t2);
                        t2.RightNeis.Add(t);
                    }
                    else
                    {
                        //this is no neis tiles
                    }
                }
            }
        }
       
        // Starts at layer 1 because layer 0 has no layer below it. A tile is only compared with
        // the layer directly beneath it.
        for (int l = 1; l < layersCount; l++)
        {
            for (int j = 0; j < layers[l].Count; j++)
            {
                for (int k = 0; k < layers[l - 1].Count; k++)
                {
                    Tile t = layers[l][j];
                    Tile t2 = layers[l - 1][k];
                    if (t.IsUpTo(t2))
                    {
                        t.DownNeis.Add(t2);
                        t2.UpNeis.Add(t);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A cell is occupied if any tile on the same layer lies within one step in X and Y, which is
    /// the 3×3 block around it. For example, a tile at (4,5) makes (5,6) not free.
    /// </summary>
    public bool IsFreeCell(int x, int y, int layer)
    {
        for (int i = 0 ; i < tiles.Count; ++i)
        {
            if (tiles[i].Layer != layer)
                continue;
            if (x - 1 <= tiles[i].X && tiles[i].X <= x + 1 && y - 1 <= tiles[i].Y && tiles[i].Y <= y + 1)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Linear search for an exact coordinate match on the given layer. It returns the first match,
    /// or null if none.
    /// </summary>
    public Tile GetTile(int x, int y, int layer)
    {
        for (int i = 0; i < tiles.Count; ++i)
        {
            if (tiles[i].Layer == layer)
            {
                if (x == tiles[i].X && y == tiles[i].Y)
                    return tiles[i];
            }
        }
        return null;
    }
}
