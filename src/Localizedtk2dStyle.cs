/*
 * A localized text style whose font must be a Localizedtk2dFont: loading fails for any other font
 * type. InstanciateFont builds a new GameObject with a tk2dTextMesh in that font, sized for the
 * given text and given a name no other object in the scene has.
 */
using System.Collections.Generic;

using UnityEngine;

public class Localizedtk2dStyle : LocalizedBaseStyle
{
	public Localizedtk2dStyle(string id, string font, int fsize) : base(id, font, fsize)
	{}

	public Localizedtk2dFont LocFont
	{
		get
		{
			return locFont as Localizedtk2dFont;
		}
	}

	protected override bool Load(Dictionary<string, LocalizedItem> storage)
	{
		if (base.Load(storage))
		{
			return locFont is Localizedtk2dFont;
		}

		return false;
	}

	public GameObject InstanciateFont(string name, string text)
	{
		if (locFont is Localizedtk2dFont)
		{
			var font = (locFont as Localizedtk2dFont).LoadFont();
			if (font != null)
			{
				GameObject go = new GameObject();

				tk2dTextMesh tm = go.AddComponent<tk2dTextMesh>();
				tm.font = font.data;
				tm.maxChars = text.Length;
				tm.text = text;
				tm.Commit();
				var uniqueName = name;
				var idx = 0;
				// Appends 0, 1, 2… to the name until no other object has it; the new object is
				// named only after the check.
				while (GameObject.Find(uniqueName) != null)
				{
					uniqueName = name + (idx++);
				}
				go.name = uniqueName;
				return go;
			}
			// Both null returns mean no tk2d font is available: either the style's font is of
			// another type or LoadFont gave nothing.
			return null;
		}
		return null;
	}

	public GameObject InstanciateFont(string name)
	{
		return InstanciateFont(name, "Template");
	}
}
