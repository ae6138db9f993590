// Stand-in for UnityEngine.TextAsset (Unity engine): the contents of a text or binary file from Resources.
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset() : this(string.Empty)
		{
		}

		public TextAsset(string text)
		{
			data = Encoding.UTF8.GetBytes(text ?? string.Empty);
		}

		internal TextAsset(byte[] bytes)
		{
			data = bytes ?? new byte[0];
		}

		/// <summary>The file's bytes, as a fresh copy.</summary>
		public byte[] bytes
		{
			get { return (byte[])data.Clone(); }
		}

		/// <summary>The file decoded as UTF-8, or as the encoding its byte order mark names; the mark is dropped.</summary>
		public string text
		{
			get
			{
				using (var reader = new StreamReader(new MemoryStream(data), Encoding.UTF8, true))
					return reader.ReadToEnd();
			}
		}

		public override string ToString()
		{
			return text;
		}
	}
}
