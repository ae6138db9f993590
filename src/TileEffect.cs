/*
 * A pooled behaviour that adds no members to PoolMonoBehaviourEx.
 */
using UnityEngine;

public class TileEffect : PoolMonoBehaviourEx 
{

}
