using UnityEngine;

/// <summary>
/// A Unity font for TextMesh texts.
/// </summary>
public class LocalizedFont : LocalizedFontBase
{
	protected Font font = null;
	protected bool loadFailed = false;

	public LocalizedFont(string id, string file) : base(id, file)
	{
	}

	/// <summary>
	/// Returns the font for the object's text and remembers the object as a user; null (with one
	/// warning) when the asset does not exist.
	/// </summary>
	public Font UseFont(GameObject go)
	{
		if (font == null && !loadFailed)
		{
			font = Resources.Load(fileName, typeof(Font)) as Font;
			if (font == null)
			{
				loadFailed = true;
				Debug.LogWarning("Font " + fileName + " of " + ID + " is not in Resources");
			}
		}
		AddUser(go);
		return font;
	}

	/// <summary>
	/// Releases the font once no object uses it.
	/// </summary>
	public override void CleanUp()
	{
		if (!HasLiveUsers())
		{
			font = null;
			loadFailed = false;
		}
	}
}
