// Stand-in for tk2dBaseSprite (2D Toolkit): a sprite drawn from a sprite collection, picked by id or
// name, with a tint colour and a scale.
using System.Collections.Generic;
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
	/// <summary>The enabled sprites of the scene (for the stand-in screen dump).</summary>
	internal static readonly List<tk2dBaseSprite> live = new List<tk2dBaseSprite>();

	[SerializeField] tk2dSpriteCollectionData collection;
	/// <summary>Index of the sprite in the collection's spriteNames.</summary>
	public int spriteId;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
		set { collection = value; }
	}

	/// <summary>Name of the current sprite; null without a collection or with an id it does not have.</summary>
	public string spriteName
	{
		get
		{
			if (collection == null || spriteId < 0 || spriteId >= collection.spriteNames.Count) return null;
			return collection.spriteNames[spriteId];
		}
	}

	/// <summary>Switches to the named sprite of the current collection.</summary>
	public bool SetSprite(string spriteName)
	{
		return SetSprite(collection, spriteName);
	}

	/// <summary>Switches to the named sprite of newCollection; keeps the current sprite when the name is unknown.</summary>
	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		int id = newCollection != null ? newCollection.GetSpriteIdByName(spriteName) : -1;
		if (id < 0)
		{
			Debug.LogError("SetSprite - sprite not found in collection: " + spriteName);
			return false;
		}
		collection = newCollection;
		spriteId = id;
		return true;
	}

	/// <summary>Sets the scale to the one that draws a texel as one pixel (1 unit = 1 pixel under the
	/// game's orthographic camera), keeping any mirroring.</summary>
	public void MakePixelPerfect()
	{
		scale = new Vector3(Mathf.Sign(scale.x), Mathf.Sign(scale.y), Mathf.Sign(scale.z));
	}

	void OnEnable()
	{
		live.Add(this);
	}

	void OnDisable()
	{
		live.Remove(this);
	}
}
