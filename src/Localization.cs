using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The items (texts, styles, fonts, pictures) of one language, read from
/// Resources/&lt;path&gt;/&lt;asset type&gt;/localization. Items may refer to items of a shared
/// localization, which is also searched by GetItem.
/// </summary>
public class Localization
{
	protected string name;
	protected Dictionary<string, LocalizedItem> items = new Dictionary<string, LocalizedItem>();
	protected Dictionary<string, LocalizedItem> sharedItems = null;

	public Localization(string name)
	{
		this.name = name;
	}

	public string Name
	{
		get { return name; }
	}

	public Dictionary<string, LocalizedItem> Items
	{
		get { return items; }
	}

	public int Count
	{
		get { return items.Count; }
	}

	/// <summary>
	/// Reads every asset kind, then lets each item resolve its references (a text's style, a style's
	/// font) in this localization or the shared one. A later asset kind overrides an ID read before.
	/// </summary>
	public void Load(string path, List<ILocalizedAssetLoader> loaders, Dictionary<string, LocalizedItem> shared)
	{
		sharedItems = shared;
		for (int i = 0; i < loaders.Count; i++)
		{
			foreach (KeyValuePair<string, LocalizedItem> pair in loaders[i].LoadAssets(path))
			{
				if (items.ContainsKey(pair.Key))
				{
					Debug.LogWarning("Localization " + name + ": " + pair.Key + " is defined twice");
				}
				items[pair.Key] = pair.Value;
			}
		}
		foreach (LocalizedItem item in items.Values)
		{
			if (!item.Load(items, sharedItems))
			{
				Debug.LogWarning("Localization " + name + ": " + item.ID + " refers to a missing style or font");
			}
		}
	}

	/// <summary>
	/// The item, in its variant for the current platform; null when neither this nor the shared
	/// localization has the ID.
	/// </summary>
	public LocalizedItem GetItem(string id)
	{
		if (string.IsNullOrEmpty(id))
		{
			return null;
		}
		LocalizedItem item;
		if (items.TryGetValue(id, out item) || (sharedItems != null && sharedItems.TryGetValue(id, out item)))
		{
			return item.Instance;
		}
		return null;
	}

	public T GetItem<T>(string id) where T : LocalizedItem
	{
		return GetItem(id) as T;
	}

	/// <summary>
	/// Lets every item, platform variants included, release the assets it loaded.
	/// </summary>
	public void CleanUp()
	{
		foreach (LocalizedItem item in items.Values)
		{
			item.CleanUp();
			foreach (LocalizedItem variant in item.PlatformStyles.Values)
			{
				variant.CleanUp();
			}
		}
	}
}
