/*
 * Models one tile of a layered board: grid position, layer, assigned id and links to neighbouring
 * tiles. Side neighbours sit 2 units apart on one axis and overlap by up to 1 on the other, and a
 * tile one layer up covers any tile within 1 unit on both axes. The neighbour lists drive
 * IsClickable and IsCreatable, pointer events go to Mahjong.Instance, and Destroy and Revive take
 * this tile out of its neighbours' lists and put it back.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Opt-in serialization writes only the JsonProperty fields, so vision and the neighbour lists keep
/// their initial values after loading.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class Tile
{
    [JsonProperty]
    int x;

    [JsonProperty]
    int y;

    [JsonProperty]
    int layer;

    /// <summary>
    /// -1 marks a tile with no assigned id, and IsCreatable tests for it on this tile and its
    /// neighbours.
    /// </summary>
    [JsonProperty]
    int id = -1;

    [JsonProperty]
    int orderInLayer = int.MaxValue;

    TileVision vision;

    /// <summary>
    /// Destroy and Revive edit the opposite list on each neighbour, so a tile in leftNeis is paired
    /// with this tile in that tile's rightNeis, and likewise for the other sides.
    /// </summary>
    List<Tile> leftNeis = new List<Tile>();

    List<Tile> rightNeis = new List<Tile>();

    List<Tile> upNeis = new List<Tile>();

    List<Tile> downNeis = new List<Tile>();

    public Tile()
    { }

    public Tile(int x, int y, int layer)
    {
        this.x = x;
        this.y = y;
        this.layer = layer;
    }

    /// <summary>
    /// Copies position, layer, id, order and Vision, but not the neighbour lists, which start
    /// empty.
    /// </summary>
    public Tile(Tile tile)
    {
        x = tile.X;
        y = tile.Y;
        layer = tile.Layer;
        Id = tile.Id;
        OrderInLayer = tile.OrderInLayer;
        vision = tile.Vision;
    }

    public TileVision Vision
    {
        get
        {
            return vision;
        }

        set
        {
            vision = value;
        }
    }

    public int X
    {
        get
        {
            return x;
        }
        set
        {
            x = value;
        }
    }

    public int Y
    {
        get
        {
            return y;
        }
        set
        {
            y = value;
        }
    }

    /// <summary>
    /// Has no setter, so the layer comes only from the constructor or deserialization.
    /// </summary>
    public int Layer
    {
        get
        {
            return layer;
        }
    }

    public int Id
    {
        set
        {
            id = value;
        }

        get
        {
            return id;
        }
    }

    public int OrderInLayer
    {
        set
        {
            orderInLayer = value;
        }

        get
        {
            return orderInLayer;
        }
    }

    /// <summary>
    /// Clickable means nothing covers the tile and at least one side is open; for example, one left
    /// neighbour and no right neighbour still counts.
    /// </summary>
    public bool IsClickable
    {
        get
        {
            return upNeis.Count == 0 && (leftNeis.Count == 0 || rightNeis.Count == 0);
        }
    }

    /// <summary>
    /// True only for an unassigned tile whose covering tiles all have ids and whose left or right
    /// neighbours all have ids, with an empty list counting as fully assigned. The right side is
    /// checked only when the left has an unassigned neighbour.
    /// </summary>
    public bool IsCreatable()
    {
        if (Id != -1)
        {
            return false;
        }

        for (int i = 0; i < upNeis.Count; i++)
        {
            if (upNeis[i].Id == -1)
            {
                return false;
            }
        }

        bool freeLeft = true;
        for (int i = 0; i < leftNeis.Count; i++)
        {
            if (leftNeis[i].Id == -1)
            {
                freeLeft = false;
                break;
            }
        }

        if (freeLeft)
        {
            return true;
        }

        bool freeRight = true;
        for (int i = 0; i < rightNeis.Count; i++)
        {
            if (rightNeis[i].Id == -1)
            {
                freeRight = false;
                break;
            }
        }

        if (freeRight)
        {
            return true;
        }

        return false;
    }

    public List<Tile> LeftNeis
    {
        get
        {
            return leftNeis;
        }
    }

    public List<Tile> RightNeis
    {
        get
        {
            return rightNeis;
        }
    }

    public List<Tile> UpNeis
    {
        get
        {
            return upNeis;
        }
    }

    public List<Tile> DownNeis
    {
        get
        {
            return downNeis;
        }
    }

    /// <summary>
    /// True when this tile is directly right of the given one on the same layer: X exactly 2
    /// greater and Y within 1, so (4,3) is right of (2,2).
    /// </summary>
    public bool IsRightTo(Tile tile)
    {
        if (tile.Layer != layer)
        {
            return false;
        }

        if (X - 2 != tile.X)
        {
            return false;
        }

        if (tile.Y - 1 > Y || tile.Y + 1 < Y)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Mirror of IsRightTo: X exactly 2 less, Y within 1.
    /// </summary>
    public bool IsLeftTo(Tile tile)
    {
        if (tile.Layer != layer)
        {
            return false;
        }

        if (X + 2 != tile.X)
        {
            return false;
        }

        if (tile.Y - 1 > Y || tile.Y + 1 < Y)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same layer, Y exactly 2 greater than the other tile's, X within 1.
    /// </summary>
    public bool IsTopTo(Tile tile)
    {
        if (tile.Layer != layer)
        {
            return false;
        }

        if (Y - 2 != tile.Y)
        {
            return false;
        }

        if (tile.X - 1 > X || tile.X + 1 < X)
        {
            return false;
        }
        return true;
    }

    public bool IsBottomTo(Tile tile)
    {
        if (tile.Layer != layer)
        {
            return false;
        }

        if (Y + 2 != tile.Y)
        {
            return false;
        }

        if (tile.X - 1 > X || tile.X + 1 < X)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True when this tile is one layer above the other and within 1 unit on both axes; for
    /// example, layer 1 at (3,3) covers layer 0 at (2,4).
    /// </summary>
    public bool IsUpTo(Tile tile)
    {
        if (layer != tile.Layer + 1)
        {
            return false;
        }

        if (tile.Y - 1 > Y || tile.Y + 1 < Y)
        {
            return false;
        }

        if (tile.X - 1 > X || tile.X + 1 < X)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Vision must be set before this call, and the result is whatever ApplySprite reports.
    /// </summary>
    public bool SetID(int tileID)
    {
        Id = tileID;
        return Vision.ApplySprite();
    }

    /// <summary>
    /// Selection happens on release and only for a clickable tile.
    /// </summary>
    public void OnUp()
    {
        if (!IsClickable)
        {
            return;
        }

        Mahjong.Instance.Select(this);
    }

    /// <summary>
    /// On press, a blocked tile is reported as a wrong selection, while a clickable tile does
    /// nothing here and waits for OnUp.
    /// </summary>
    public void OnDown()
    {
        if (IsClickable)
        {
            return;
        }

        Mahjong.Instance.WrongSelect(this);
    }

    public void Select()
    {
        vision.Select();
    }

    public void Deselect()
    {
        vision.Deselect();
    }

    /// <summary>
    /// Removes this tile from each neighbour's opposite list but keeps its own lists, so Revive can
    /// restore the same links later.
    /// </summary>
    public void Destroy(bool withVision = false)
    {
        for (int i = 0; i < leftNeis.Count; i++)
        {
            if (leftNeis[i] != null)
            {
                leftNeis[i].RightNeis.Remove(this);
            }
        }

        for (int i = 0; i < rightNeis.Count; i++)
        {
            if (rightNeis[i] != null)
            {
                rightNeis[i].LeftNeis.Remove(this);
            }
        }

        for (int i = 0; i < upNeis.Count; i++)
        {
            if (upNeis[i] != null)
            {
                upNeis[i].DownNeis.Remove(this);
            }
        }

        for (int i = 0; i < downNeis.Count; i++)
        {
            if (downNeis[i] != null)
            {
                downNeis[i].UpNeis.Remove(this);
            }
        }

        if (withVision)
        {
            vision.Delete();
        }
    }

    /// <summary>
    /// Re-adds this tile to each neighbour's opposite list from the lists Destroy kept, then
    /// revives the vision unconditionally.
    /// </summary>
    public void Revive()
    {
        for (int i = 0; i < leftNeis.Count; i++)
        {
            if (leftNeis[i] != null)
            {
                leftNeis[i].RightNeis.Add(this);
            }
        }

        for (int i = 0; i < rightNeis.Count; i++)
        {
            if (rightNeis[i] != null)
            {
                rightNeis[i].LeftNeis.Add(this);
            }
        }

        for (int i = 0; i < upNeis.Count; i++)
        {
            if (upNeis[i] != null)
            {
                upNeis[i].DownNeis.Add(this);
            }
        }

        for (int i = 0; i < downNeis.Count; i++)
        {
            if (downNeis[i] != null)
            {
                downNeis[i].UpNeis.Add(this);
            }
        }

        vision.Revive();
    }
}
