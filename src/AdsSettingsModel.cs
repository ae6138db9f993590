using Newtonsoft.Json;

/// <summary>
/// Advertising settings read from the static world data at "Settings.AdsSettings". The node
/// carries no values of its own yet; it exists so the path resolves to a typed model.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class AdsSettingsModel : DataNode
{
	public const string path = "Settings.AdsSettings";

	// The node name must stay "AdsSettings" to match the path constant.
	public AdsSettingsModel() : base("AdsSettings")
	{
	}

	public override bool Compare(DataNode obj)
	{
		return base.Compare(obj) && obj is AdsSettingsModel;
	}

	public override object Clone()
	{
		return InitClone(new AdsSettingsModel());
	}
}
