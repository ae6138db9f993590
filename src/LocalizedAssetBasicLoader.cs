/*
 * Reads a localization XML text asset from Unity Resources at path/assetType/localization, enters
 * its Resources root element and passes the reader to the overridable OnLoad, whose dictionary of
 * items by key becomes the result. Subclasses supply the asset type and the parsing; a missing
 * asset yields an empty dictionary, and exceptions are logged instead of thrown.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class LocalizedAssetBasicLoader : ILocalizedAssetLoader, ILocalizedAsset
{
	public LocalizedAssetBasicLoader()
	{
	}

	public virtual string GetAssetType() { return string.Empty; }
	public virtual Type[] GetLocalizedItemTypes() { return null; }

	public virtual Dictionary<string, LocalizedItem> LoadAssets(string path)
	{
		var storage = new Dictionary<string, LocalizedItem>();

		var assetname = path+"/" + GetAssetType() + "/localization";
		var textAsset = Resources.Load(assetname, typeof(TextAsset)) as TextAsset;
		if (textAsset != null)
		{
			try
			{
				var memStream = new MemoryStream(textAsset.bytes);
				var reader = new XmlTextReader(memStream);
				reader.XmlResolver = null;
				reader.ReadStartElement("Resources");

				storage = OnLoad(reader, path);

				reader.ReadEndElement();
				reader.Close();
				memStream.Close();
			}
			catch (Exception ex)
			{
				Debug.Log("Error loading localization " + assetname + ": " + ex.Message);
			}
		}
		return storage;
	}

	protected virtual Dictionary<string, LocalizedItem> OnLoad(XmlTextReader reader, string path) { return new Dictionary<string, LocalizedItem>(); }
}
