using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Assets loaded by path while a level runs. They are kept for reuse until CleanUp, which runs when
/// a level ends.
/// </summary>
public class DynamicResourcesManager
{
	protected static DynamicResourcesManager instance = null;

	protected Dictionary<string, Object> loaded = new Dictionary<string, Object>();

	public static DynamicResourcesManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new DynamicResourcesManager();
			}
			return instance;
		}
	}

	public int LoadedCount
	{
		get { return loaded.Count; }
	}

	public T Load<T>(string path) where T : Object
	{
		Object asset;
		if (loaded.TryGetValue(path, out asset) && asset != null)
		{
			return asset as T;
		}
		T result = Resources.Load<T>(path);
		if (result != null)
		{
			loaded[path] = result;
		}
		return result;
	}

	/// <summary>
	/// Drops every reference, so the next Resources.UnloadUnusedAssets can free the assets.
	/// </summary>
	public void CleanUp()
	{
		loaded.Clear();
	}
}
