using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// Reads one asset kind of a localization from its XML file. Under the root &lt;Resources&gt;, each
/// element is an item named after its kind, with an ID attribute:
/// &lt;String ID="" Style=""&gt;text&lt;/String&gt;, &lt;Font ID="" File=""/&gt;,
/// &lt;Style ID="" Font="" Size="" FontStyle=""/&gt;, &lt;tk2dFont ID="" File=""/&gt;,
/// &lt;tk2dStyle ID="" Font="" Size=""/&gt;, &lt;tk2dSprite ID="" Collection="" Sprite=""/&gt;.
/// An element with a Platform attribute is the variant of the item with the same ID, read before it,
/// for that build platform.
/// </summary>
public class LocalizedXmlAssetLoader : LocalizedAssetBasicLoader
{
	protected static readonly Dictionary<string, Type> elementTypes = new Dictionary<string, Type>
	{
		{ "String", typeof(LocalizedString) },
		{ "Font", typeof(LocalizedFont) },
		{ "Style", typeof(LocalizedStyle) },
		{ "tk2dFont", typeof(Localizedtk2dFont) },
		{ "tk2dStyle", typeof(Localizedtk2dStyle) },
		{ "tk2dSprite", typeof(Localizedtk2dSprite) }
	};

	protected string assetType;

	/// <summary>
	/// Style given to texts that name none.
	/// </summary>
	protected string defaultStyle;

	public LocalizedXmlAssetLoader(string assetType, string defaultStyle)
	{
		this.assetType = assetType;
		this.defaultStyle = defaultStyle;
	}

	public override string GetAssetType()
	{
		return assetType;
	}

	public override Type[] GetLocalizedItemTypes()
	{
		Type[] types = new Type[elementTypes.Count];
		elementTypes.Values.CopyTo(types, 0);
		return types;
	}

	protected override Dictionary<string, LocalizedItem> OnLoad(XmlTextReader reader, string path)
	{
		var storage = new Dictionary<string, LocalizedItem>();
		while (reader.IsStartElement())
		{
			string element = reader.Name;
			string id = reader.GetAttribute("ID");
			string platform = reader.GetAttribute("Platform");
			LocalizedItem item = ReadItem(reader, element, id);
			if (item == null)
			{
				Debug.LogWarning("Localization " + path + "/" + assetType + ": skipped <" + element + "> " + id);
				continue;
			}
			if (string.IsNullOrEmpty(platform))
			{
				storage[id] = item;
			}
			else if (storage.ContainsKey(id))
			{
				storage[id][platform] = item;
			}
			else
			{
				Debug.LogWarning("Localization " + path + "/" + assetType + ": " + platform + " variant of unknown " + id);
			}
		}
		return storage;
	}

	/// <summary>
	/// Reads the element to its end; null for an unknown kind or a missing ID.
	/// </summary>
	protected LocalizedItem ReadItem(XmlTextReader reader, string element, string id)
	{
		string file = reader.GetAttribute("File");
		string font = reader.GetAttribute("Font");
		string style = reader.GetAttribute("Style");
		int size = ParseInt(reader.GetAttribute("Size"));
		string fontStyleName = reader.GetAttribute("FontStyle");
		string collection = reader.GetAttribute("Collection");
		string sprite = reader.GetAttribute("Sprite");
		string text = null;
		if (element == "String")
		{
			text = reader.ReadElementContentAsString();
		}
		else
		{
			reader.Skip();
		}
		if (string.IsNullOrEmpty(id))
		{
			return null;
		}
		switch (element)
		{
			case "String":
				return new LocalizedString(id, text, style ?? defaultStyle);
			case "Font":
				return new LocalizedFont(id, file);
			case "Style":
				FontStyle fontStyle;
				Enum.TryParse(fontStyleName, true, out fontStyle);
				return new LocalizedStyle(id, font, size, fontStyle);
			case "tk2dFont":
				return new Localizedtk2dFont(id, file);
			case "tk2dStyle":
				return new Localizedtk2dStyle(id, font, size);
			case "tk2dSprite":
				return new Localizedtk2dSprite(id, collection, sprite);
		}
		return null;
	}

	protected static int ParseInt(string value)
	{
		int result;
		return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
	}
}
