// Stand-in for ES2Type (Easy Save 2): base of a type's binary writer/reader, registered by System.Type.
using System;

public abstract class ES2Type
{
	/// <summary>Identifies the type in a saved stream.</summary>
	public byte key;
	public Type type;

	public ES2Type(Type type)
	{
		this.type = type;
	}

	public abstract void Write(object data, ES2Writer writer);

	public abstract object Read(ES2Reader reader);
}
