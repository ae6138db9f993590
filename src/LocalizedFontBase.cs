using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A font referenced by styles. The font asset is loaded from Resources on first use and kept while
/// objects that use it are alive.
/// </summary>
public class LocalizedFontBase : LocalizedItem
{
	/// <summary>Resources path of the font asset.</summary>
	public string fileName;

	protected List<GameObject> users = new List<GameObject>();

	public LocalizedFontBase(string id, string file) : base(id)
	{
		fileName = file;
	}

	protected void AddUser(GameObject go)
	{
		if (go != null && !users.Contains(go))
		{
			users.Add(go);
		}
	}

	/// <summary>
	/// Forgets destroyed users; true when a live one remains.
	/// </summary>
	protected bool HasLiveUsers()
	{
		users.RemoveAll(user => user == null);
		return users.Count > 0;
	}
}
