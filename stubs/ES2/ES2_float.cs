// Stand-in for ES2_float (Easy Save 2): the built-in ES2Type of float.
public sealed class ES2_float : ES2Type
{
	public ES2_float() : base(typeof(float))
	{
		key = 9;
	}

	public override void Write(object data, ES2Writer writer)
	{
		writer.writer.Write((float)data);
	}

	public override object Read(ES2Reader reader)
	{
		return reader.reader.ReadSingle();
	}
}
