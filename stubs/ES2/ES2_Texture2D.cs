// Stand-in for ES2_Texture2D (Easy Save 2): the built-in ES2Type of UnityEngine.Texture2D, stored as PNG bytes.
using UnityEngine;

public sealed class ES2_Texture2D : ES2Type
{
	public ES2_Texture2D() : base(typeof(Texture2D))
	{
		key = 27;
	}

	public override void Write(object data, ES2Writer writer)
	{
		byte[] png = ((Texture2D)data).EncodeToPNG();
		writer.writer.Write(png.Length);
		writer.writer.Write(png);
	}

	public override object Read(ES2Reader reader)
	{
		Texture2D texture = new Texture2D(1, 1);
		texture.LoadImage(reader.reader.ReadBytes(reader.reader.ReadInt32()));
		return texture;
	}
}
