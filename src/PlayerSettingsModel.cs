/*
 * A data node named "PlayerSettings" holding one JSON-serialized integer, with equality and
 * cloning that include that field.
 */
using Newtonsoft.Json;

public class PlayerSettingsModel: DataNode
{
	[JsonProperty]
	public int FirstFBLogReward;

	public PlayerSettingsModel():base("PlayerSettings")
	{

	}

	public override bool Compare(DataNode obj)
	{
		if (!base.Compare(obj)) {
			return false;
		} 
		// A node of another type fails here even when the base comparison has passed.
		var n = obj as PlayerSettingsModel;
		if (n == null) {
			return false;
		}
		return FirstFBLogReward == n.FirstFBLogReward;
	}

	public override object Clone()
	{
		return InitClone(new PlayerSettingsModel{
			FirstFBLogReward=FirstFBLogReward
		});
	}
}
