using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The list of playable layouts, read from "Layers.LayerListModel". The four lists run in
/// parallel: entry i is the layout file Resources/Layouts/layerNames[i] (also the Layout's own
/// Name), its three-character ID used in game codes and on the server, its localization ID and the
/// NGUI sprite of its preview picture.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class LayerListModel : DataNode
{
	public const string path = "Layers.LayerListModel";

	[JsonProperty]
	public List<string> layerNames = new List<string>();

	[JsonProperty]
	public List<string> layerIDs = new List<string>();

	[JsonProperty]
	public List<string> layerLocalizationIDs = new List<string>();

	[JsonProperty]
	public List<string> spriteNames = new List<string>();

	public LayerListModel() : base("LayerListModel")
	{
	}

	public bool IsIDExist(string id)
	{
		return layerIDs.Contains(id);
	}

	// Index of the layout with this ID, or -1.
	public int GetCurnumFromID(string id)
	{
		return layerIDs.IndexOf(id);
	}

	// Index of the layout with this name, or -1.
	public int GetCurnumFromName(string name)
	{
		return layerNames.IndexOf(name);
	}

	// ID of the named layout, or null when the name is unknown.
	public string GetIDFromName(string name)
	{
		return ItemAt(layerIDs, GetCurnumFromName(name));
	}

	// Localization ID of the named layout, or null when the name is unknown.
	public string GetLocIDFromName(string name)
	{
		return ItemAt(layerLocalizationIDs, GetCurnumFromName(name));
	}

	// Layout (file) name of the ID, or null when the ID is unknown.
	public string GetNameFromID(string id)
	{
		return ItemAt(layerNames, GetCurnumFromID(id));
	}

	private static string ItemAt(List<string> list, int index)
	{
		if (index < 0 || index >= list.Count)
		{
			return null;
		}
		return list[index];
	}

	public override bool Compare(DataNode obj)
	{
		if (!base.Compare(obj))
		{
			return false;
		}

		var model = obj as LayerListModel;
		if (model == null)
		{
			return false;
		}

		return layerNames.ListEqual(model.layerNames) &&
			layerIDs.ListEqual(model.layerIDs) &&
			layerLocalizationIDs.ListEqual(model.layerLocalizationIDs) &&
			spriteNames.ListEqual(model.spriteNames);
	}

	public override object Clone()
	{
		return InitClone(new LayerListModel()
		{
			layerNames = layerNames.CloneList(),
			layerIDs = layerIDs.CloneList(),
			layerLocalizationIDs = layerLocalizationIDs.CloneList(),
			spriteNames = spriteNames.CloneList()
		});
	}
}
