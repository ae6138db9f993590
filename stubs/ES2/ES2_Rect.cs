// Stand-in for ES2_Rect (Easy Save 2): the built-in ES2Type of UnityEngine.Rect.
using UnityEngine;

public sealed class ES2_Rect : ES2Type
{
	public ES2_Rect() : base(typeof(Rect))
	{
		key = 23;
	}

	public override void Write(object data, ES2Writer writer)
	{
		Rect r = (Rect)data;
		writer.writer.Write(r.x);
		writer.writer.Write(r.y);
		writer.writer.Write(r.width);
		writer.writer.Write(r.height);
	}

	public override object Read(ES2Reader reader)
	{
		return new Rect(reader.reader.ReadSingle(), reader.reader.ReadSingle(), reader.reader.ReadSingle(), reader.reader.ReadSingle());
	}
}
