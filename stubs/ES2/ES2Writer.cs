// Stand-in for ES2Writer (Easy Save 2): writes values to a binary stream through their registered ES2Types.
using System;
using System.IO;

public class ES2Writer : IDisposable
{
	public BinaryWriter writer;

	public ES2Writer(Stream stream)
	{
		writer = new BinaryWriter(stream);
	}

	public ES2Writer(string path) : this(File.Create(path))
	{
	}

	/// <summary>Writes one value; an array is written as its length followed by its elements.</summary>
	public void Write<T>(T param)
	{
		Type type = typeof(T);
		if (type.IsArray)
		{
			Array array = (Array)(object)param;
			ES2Type elementType = ES2TypeManager.GetES2Type(type.GetElementType());
			writer.Write(array.Length);
			foreach (object element in array)
				elementType.Write(element, this);
			return;
		}
		ES2TypeManager.GetES2Type(type).Write(param, this);
	}

	public void Dispose()
	{
		writer.Flush();
		writer.Dispose();
	}
}
