// Stand-in for ES2_string (Easy Save 2): the built-in ES2Type of string.
public sealed class ES2_string : ES2Type
{
	public ES2_string() : base(typeof(string))
	{
		key = 14;
	}

	public override void Write(object data, ES2Writer writer)
	{
		writer.writer.Write((string)data ?? string.Empty);
	}

	public override object Read(ES2Reader reader)
	{
		return reader.reader.ReadString();
	}
}
