using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps pushed PoolMonoBehaviourEx objects, one stack per prefab, under its own transform so they
/// survive the objects they were attached to.
/// </summary>
public class PoolManagerEx : MonoBehaviour
{
	private readonly Dictionary<PoolMonoBehaviourEx, Stack<PoolMonoBehaviourEx>> pools = new Dictionary<PoolMonoBehaviourEx, Stack<PoolMonoBehaviourEx>>();

	/// <summary>
	/// Reuses a pushed instance of the prefab, active again, or instantiates a new one. The caller
	/// sets the parent and position.
	/// </summary>
	public T PopOrCreate<T>(T prefab) where T : PoolMonoBehaviourEx
	{
		Stack<PoolMonoBehaviourEx> stack;
		if (pools.TryGetValue(prefab, out stack))
		{
			while (stack.Count > 0)
			{
				PoolMonoBehaviourEx pooled = stack.Pop();
				// An instance destroyed together with a former parent is skipped.
				if (pooled == null)
				{
					continue;
				}
				pooled.IsInPool = false;
				pooled.gameObject.SetActive(true);
				return pooled as T;
			}
		}

		GameObject go = Instantiate(prefab.gameObject, transform);
		T created = go.GetComponent<T>();
		created.Pool = this;
		created.Prefab = prefab;
		created.IsInPool = false;
		return created;
	}

	/// <summary>
	/// Called by PoolMonoBehaviourEx.Push: deactivates the object and parks it under the pool.
	/// </summary>
	public void Return(PoolMonoBehaviourEx item)
	{
		item.gameObject.SetActive(false);
		item.transform.parent = transform;
		item.IsInPool = true;

		PoolMonoBehaviourEx key = item.Prefab != null ? item.Prefab : item;
		Stack<PoolMonoBehaviourEx> stack;
		if (!pools.TryGetValue(key, out stack))
		{
			stack = new Stack<PoolMonoBehaviourEx>();
			pools.Add(key, stack);
		}
		stack.Push(item);
	}
}
