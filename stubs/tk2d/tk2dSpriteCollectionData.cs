// Stand-in for tk2dSpriteCollectionData (2D Toolkit): a sprite collection (atlas); here the list of its
// sprite names, a sprite's id being its index.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public List<string> spriteNames = new List<string>();

	/// <summary>Id of the named sprite, or -1.</summary>
	public int GetSpriteIdByName(string name)
	{
		return spriteNames.IndexOf(name);
	}
}
