using System.Collections.Generic;

/// <summary>
/// A text, with an optional style (by ID) for scene texts that take their font from the
/// localization.
/// </summary>
public class LocalizedString : LocalizedItem
{
	public string text;
	public string styleName;
	public LocalizedBaseStyle style = null;

	public LocalizedString(string id, string text, string styleName) : base(id)
	{
		this.text = text;
		this.styleName = styleName;
	}

	/// <summary>
	/// A text without a style always loads; one naming a missing style fails.
	/// </summary>
	protected override bool Load(Dictionary<string, LocalizedItem> storage)
	{
		if (string.IsNullOrEmpty(styleName))
		{
			style = null;
			return true;
		}
		LocalizedItem item;
		style = storage.TryGetValue(styleName, out item) ? item.Instance as LocalizedBaseStyle : null;
		return style != null;
	}
}
