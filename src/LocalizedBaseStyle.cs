using System.Collections.Generic;

/// <summary>
/// A text style: a font, referenced by ID, and a size. The font is resolved when the localization
/// loads.
/// </summary>
public class LocalizedBaseStyle : LocalizedItem
{
	public string fontName;
	public int fontSize;

	protected LocalizedFontBase locFont = null;

	public LocalizedBaseStyle(string id, string font, int fsize) : base(id)
	{
		fontName = font;
		fontSize = fsize;
	}

	/// <summary>
	/// Fails when the storage has no font with the style's font ID.
	/// </summary>
	protected override bool Load(Dictionary<string, LocalizedItem> storage)
	{
		LocalizedItem item;
		locFont = !string.IsNullOrEmpty(fontName) && storage.TryGetValue(fontName, out item) ? item.Instance as LocalizedFontBase : null;
		return locFont != null;
	}
}
