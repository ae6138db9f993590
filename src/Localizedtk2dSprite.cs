using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A localized picture: a sprite of a 2D Toolkit sprite collection. The collection is loaded on
/// first use and kept while sprites that use it are alive.
/// </summary>
public class Localizedtk2dSprite : LocalizedItem
{
	public string collectionName;
	public string spriteName;

	protected tk2dSpriteCollectionData collection = null;
	protected List<GameObject> users = new List<GameObject>();

	public Localizedtk2dSprite(string id, string collection, string sprite) : base(id)
	{
		collectionName = collection;
		spriteName = sprite;
	}

	public tk2dSpriteCollectionData SpriteCollection
	{
		get
		{
			if (collection == null && !string.IsNullOrEmpty(collectionName))
			{
				collection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(collectionName);
			}
			return collection;
		}
	}

	public string SpriteName
	{
		get { return spriteName; }
	}

	/// <summary>
	/// Remembers the object that shows the sprite, so CleanUp keeps the collection for it.
	/// </summary>
	public void UseSprite(GameObject go)
	{
		if (go != null && !users.Contains(go))
		{
			users.Add(go);
		}
	}

	public override void CleanUp()
	{
		users.RemoveAll(user => user == null);
		if (users.Count == 0)
		{
			collection = null;
		}
	}
}
