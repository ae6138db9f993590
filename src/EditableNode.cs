using System;

[Serializable]
public class EditableNode {
	/// <summary> Used in editor </summary>
	[NonSerialized]
	public bool selected;
	/// <summary>
	/// Also skipped by serialization, so expansion state resets whenever data reloads.
	/// </summary>
	[NonSerialized]
	public bool opened;
}
