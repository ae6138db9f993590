using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A style for Unity TextMesh texts: a LocalizedFont, a size and a font style.
/// </summary>
public class LocalizedStyle : LocalizedBaseStyle
{
	public FontStyle fontStyle;
	public float size;

	public LocalizedStyle(string id, string font, int fsize, FontStyle style) : base(id, font, fsize)
	{
		size = fsize;
		fontStyle = style;
	}

	public LocalizedFont LocFont
	{
		get { return locFont as LocalizedFont; }
	}

	protected override bool Load(Dictionary<string, LocalizedItem> storage)
	{
		// A tk2d font does not fit a TextMesh style.
		return base.Load(storage) && locFont is LocalizedFont;
	}
}
