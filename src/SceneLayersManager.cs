using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene layers (camera groups) that input is cast through. Layers register themselves when
/// they wake up, so a scene's cameras are known even before the core managers exist.
/// </summary>
public class SceneLayersManager
{
	protected static readonly List<SceneLayer> layers = new List<SceneLayer>();

	public List<SceneLayer> Layers
	{
		get { return layers; }
	}

	/// <summary>
	/// Picks up layers that woke up while no manager existed and drops destroyed ones after each
	/// level load.
	/// </summary>
	public void Init()
	{
		layers.RemoveAll(layer => layer == null);
		SceneLayer[] existing = Object.FindObjectsOfType<SceneLayer>();
		for (int i = 0; i < existing.Length; i++)
		{
			Register(existing[i]);
		}
		LevelsManager.OnLevelLoaded += OnLevelLoaded;
	}

	public static void Register(SceneLayer layer)
	{
		if (layer != null && !layers.Contains(layer))
		{
			layers.Add(layer);
		}
	}

	public static void Unregister(SceneLayer layer)
	{
		layers.Remove(layer);
	}

	private void OnLevelLoaded(LevelsManager.Level level)
	{
		layers.RemoveAll(layer => layer == null);
	}
}
