// Stand-in for ES2_Vector2 (Easy Save 2): the built-in ES2Type of UnityEngine.Vector2.
using UnityEngine;

public sealed class ES2_Vector2 : ES2Type
{
	public ES2_Vector2() : base(typeof(Vector2))
	{
		key = 18;
	}

	public override void Write(object data, ES2Writer writer)
	{
		Vector2 v = (Vector2)data;
		writer.writer.Write(v.x);
		writer.writer.Write(v.y);
	}

	public override object Read(ES2Reader reader)
	{
		return new Vector2(reader.reader.ReadSingle(), reader.reader.ReadSingle());
	}
}
