/*
 * Poolable tile highlight holding the sprite that TileVision tints.
 */
using UnityEngine;

public class TileSelection : PoolMonoBehaviourEx
{
    public tk2dBaseSprite SelectionSprite;
}
