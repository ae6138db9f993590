using System;
using UnityEngine;

/// <summary>
/// Object that a PoolManagerEx hands out; Push deactivates it and gives it back for reuse.
/// </summary>
public class PoolMonoBehaviourEx : MonoBehaviourEx
{
	/// <summary>
	/// Pool that created this instance; null for objects placed in the scene by hand.
	/// </summary>
	[NonSerialized]
	public PoolManagerEx Pool;

	/// <summary>
	/// Prefab this instance was made from; the pool keeps one list per prefab.
	/// </summary>
	[NonSerialized]
	public PoolMonoBehaviourEx Prefab;

	public bool IsInPool { get; internal set; }

	/// <summary>
	/// A second Push of an object already in the pool does nothing, so it is never handed out twice.
	/// </summary>
	public void Push()
	{
		if (IsInPool)
		{
			return;
		}
		if (Pool != null)
		{
			Pool.Return(this);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
