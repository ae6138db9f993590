using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The board backgrounds, read from "Layers.BackgroundModel". Entry i is sprite SpriteNames[i] of
/// the tk2d collection AtlasNames[i]; PlayerInfoModel.CurrentBackground is the index in use.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class BackgroundModel : DataNode
{
	public const string path = "Layers.BackgroundModel";

	[JsonProperty]
	protected List<string> atlasNames = new List<string>();

	[JsonProperty]
	protected List<string> spriteNames = new List<string>();

	public BackgroundModel() : base("BackgroundModel")
	{
	}

	// Names of the tk2d sprite collections, loaded with tk2dSystem.LoadResourceByName.
	public List<string> AtlasNames
	{
		get
		{
			return atlasNames;
		}
	}

	// Sprite names inside the collection of the same index.
	public List<string> SpriteNames
	{
		get
		{
			return spriteNames;
		}
	}

	public override bool Compare(DataNode obj)
	{
		if (!base.Compare(obj))
		{
			return false;
		}

		var model = obj as BackgroundModel;
		if (model == null)
		{
			return false;
		}

		return atlasNames.ListEqual(model.atlasNames) && spriteNames.ListEqual(model.spriteNames);
	}

	public override object Clone()
	{
		return InitClone(new BackgroundModel()
		{
			atlasNames = atlasNames.CloneList(),
			spriteNames = spriteNames.CloneList()
		});
	}
}
