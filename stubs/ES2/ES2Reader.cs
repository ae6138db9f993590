// Stand-in for ES2Reader (Easy Save 2): reads values from a binary stream through their ES2Types.
using System;
using System.IO;

public class ES2Reader : IDisposable
{
	public BinaryReader reader;

	public ES2Reader(Stream stream)
	{
		reader = new BinaryReader(stream);
	}

	public ES2Reader(string path) : this(File.OpenRead(path))
	{
	}

	public T Read<T>()
	{
		return (T)ES2TypeManager.GetES2Type(typeof(T)).Read(this);
	}

	/// <summary>Reads an array written by ES2Writer.Write: its length, then each element.</summary>
	public T[] ReadArray<T>(ES2Type type)
	{
		int length = reader.ReadInt32();
		T[] result = new T[length];
		for (int i = 0; i < length; i++)
			result[i] = (T)type.Read(this);
		return result;
	}

	public void Dispose()
	{
		reader.Dispose();
	}
}
