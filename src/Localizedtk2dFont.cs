using UnityEngine;

/// <summary>
/// A 2D Toolkit font (a prefab holding a tk2dFont) for tk2dTextMesh texts.
/// </summary>
public class Localizedtk2dFont : LocalizedFontBase
{
	protected tk2dFont font = null;

	public Localizedtk2dFont(string id, string file) : base(id, file)
	{
	}

	/// <summary>
	/// Null when the prefab or its tk2dFont does not exist.
	/// </summary>
	public tk2dFont LoadFont()
	{
		if (font == null)
		{
			GameObject prefab = Resources.Load(fileName, typeof(GameObject)) as GameObject;
			if (prefab != null)
			{
				font = prefab.GetComponent<tk2dFont>();
			}
		}
		return font;
	}

	public override void CleanUp()
	{
		font = null;
	}
}
