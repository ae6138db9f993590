// Stand-in for the game room web services: the reply bodies - ASMX values and XmlSerializer-shaped objects
// in the http://tempuri.org/ namespace - and the placeholder avatar pictures made in code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace GameRoomServerStandIn
{
	internal static class Xml
	{
		private const string Head = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n";
		private const string Ns = " xmlns=\"http://tempuri.org/\"";
		private const string SchemaNs = " xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"";

		public static string Bool(bool value)
		{
			return Value("boolean", value ? "true" : "false");
		}

		public static string String(string value)
		{
			return Value("string", Escape(value));
		}

		public static string Int(int value)
		{
			return Value("int", value.ToString(CultureInfo.InvariantCulture));
		}

		public static string Long(long value)
		{
			return Value("long", value.ToString(CultureInfo.InvariantCulture));
		}

		public static string UserCard(string name, string icon)
		{
			return Object("GameUserCard", Field("Name", Escape(name)) + Field("Icon", Escape(icon)) + "\n");
		}

		/// <summary>A null row is written as xsi:nil, which XmlSerializer reads back as null.</summary>
		public static string LeaderBoardInfo(TopListRow row, GameRoomServer.Call call)
		{
			return row == null ? Nil("LeaderBoardInfo") : Object("LeaderBoardInfo", Row(row, call));
		}

		public static string LeaderBoard(List<TopListRow> rows, GameRoomServer.Call call)
		{
			var body = new StringBuilder();
			foreach (TopListRow row in rows)
				body.Append("\n  <LeaderBoardInfo>").Append(Row(row, call).Replace("\n  ", "\n    ")).Append("  </LeaderBoardInfo>");
			return Object("ArrayOfLeaderBoardInfo", body.Append('\n').ToString());
		}

		public static string Statistics(PlayerStats stats)
		{
			if (stats == null)
				return Nil("Statistics");
			return Object("Statistics", Field("WinCount", stats.WinCount.ToString(CultureInfo.InvariantCulture))
				+ Field("GameCount", stats.GameCount.ToString(CultureInfo.InvariantCulture))
				+ Field("TotalTime", stats.TotalTime.ToString(CultureInfo.InvariantCulture)) + "\n");
		}

		// The public fields of LeaderBoardInfo in declaration order; its Avatar texture is XmlIgnore.
		private static string Row(TopListRow row, GameRoomServer.Call call)
		{
			return Field("Nickname", Escape(row.Name))
				+ Field("Score", row.Time.ToString(CultureInfo.InvariantCulture))
				+ Field("AvatarUrl", Escape(call.AvatarUrl(row.UserId.ToString(CultureInfo.InvariantCulture))))
				+ Field("Position", row.Position.ToString(CultureInfo.InvariantCulture)) + "\n";
		}

		private static string Value(string type, string text)
		{
			return Head + "<" + type + Ns + ">" + text + "</" + type + ">";
		}

		private static string Object(string name, string body)
		{
			return Head + "<" + name + SchemaNs + Ns + ">" + body + "</" + name + ">";
		}

		private static string Nil(string name)
		{
			return Head + "<" + name + SchemaNs + " xsi:nil=\"true\"" + Ns + " />";
		}

		private static string Field(string name, string text)
		{
			return "\n  <" + name + ">" + text + "</" + name + ">";
		}

		// Markup characters escaped; characters XML 1.0 cannot carry are dropped.
		private static string Escape(string text)
		{
			var result = new StringBuilder();
			foreach (char c in text ?? string.Empty)
			{
				if (c == '<') result.Append("&lt;");
				else if (c == '>') result.Append("&gt;");
				else if (c == '&') result.Append("&amp;");
				else if (c >= ' ' || c == '\t' || c == '\n' || c == '\r') result.Append(c);
			}
			return result.ToString();
		}
	}

	/// <summary>A 16x16 RGBA PNG for any short ID: a square of a lighter shade on a colour picked from the ID.</summary>
	internal static class AvatarPng
	{
		private const int Size = 16;
		private static uint[] crcTable;

		/// <summary>Null for an ID that is empty, too long or not letters, digits, '-' and '_'.</summary>
		public static byte[] Make(string id)
		{
			if (id.Length == 0 || id.Length > 64)
				return null;
			uint hash = 2166136261;
			foreach (char c in id)
			{
				if (!char.IsAsciiLetterOrDigit(c) && c != '-' && c != '_')
					return null;
				hash = (hash ^ c) * 16777619;
			}
			byte[] colour = { (byte)(64 + hash % 128), (byte)(64 + (hash >> 8) % 128), (byte)(64 + (hash >> 16) % 128) };

			var raw = new MemoryStream();
			using (var zlib = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				for (int y = 0; y < Size; y++)
				{
					zlib.WriteByte(0); // no filter
					for (int x = 0; x < Size; x++)
					{
						bool inner = x >= 4 && x < 12 && y >= 4 && y < 12;
						foreach (byte b in colour)
							zlib.WriteByte(inner ? (byte)(b + 80) : b);
						zlib.WriteByte(255);
					}
				}
			}

			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var header = new byte[13];
			BigEndian(header, 0, Size);
			BigEndian(header, 4, Size);
			header[8] = 8; // bits per channel
			header[9] = 6; // RGBA
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void Chunk(Stream png, string type, byte[] data)
		{
			var word = new byte[4];
			BigEndian(word, 0, (uint)data.Length);
			png.Write(word);
			byte[] typeBytes = Encoding.ASCII.GetBytes(type);
			png.Write(typeBytes);
			png.Write(data);
			uint crc = Crc(Crc(0xFFFFFFFF, typeBytes), data) ^ 0xFFFFFFFF;
			BigEndian(word, 0, crc);
			png.Write(word);
		}

		private static uint Crc(uint crc, byte[] data)
		{
			if (crcTable == null)
			{
				var table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				crcTable = table;
			}
			foreach (byte b in data)
				crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc;
		}

		private static void BigEndian(byte[] target, int offset, uint value)
		{
			target[offset] = (byte)(value >> 24);
			target[offset + 1] = (byte)(value >> 16);
			target[offset + 2] = (byte)(value >> 8);
			target[offset + 3] = (byte)value;
		}
	}
}
