// Stand-in for UnityEngine.Texture2D (Unity engine): an image kept as a Color array, read from PNG/JPEG and written as PNG.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Pixels run row by row from the bottom-left corner, as in Unity. LoadImage decodes 8-bit,
	/// non-interlaced PNGs fully; other PNGs and JPEGs give their size, filled with a blank grey.
	/// </summary>
	public class Texture2D : Texture
	{
		static readonly byte[] pngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		static readonly Color blank = new Color(0.8f, 0.8f, 0.8f, 1f);
		static uint[] crcTable;

		Color[] pixels;

		public Texture2D(int width, int height)
		{
			Allocate(width, height);
		}

		void Allocate(int width, int height)
		{
			if (width <= 0 || height <= 0)
				throw new ArgumentException("Texture size out of range: " + width + "x" + height);
			texWidth = width;
			texHeight = height;
			pixels = new Color[width * height];
			Array.Fill(pixels, blank);
		}

		public Color GetPixel(int x, int y)
		{
			// Out-of-range coordinates are always clamped to the nearest edge pixel in this stub,
			// unlike Unity, where the texture's wrap mode decides and the default Repeat wraps
			// them around.
			return pixels[Math.Clamp(y, 0, texHeight - 1) * texWidth + Math.Clamp(x, 0, texWidth - 1)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && x < texWidth && y >= 0 && y < texHeight)
				pixels[y * texWidth + x] = color;
		}

		public Color[] GetPixels()
		{
			return (Color[])pixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != pixels.Length)
				throw new ArgumentException("SetPixels needs width*height (" + pixels.Length + ") colors");
			Array.Copy(colors, pixels, pixels.Length);
		}

		/// <summary>Unity uploads the pixels to the graphics card here; this texture only lives in memory, so they are already current.</summary>
		public void Apply()
		{
		}

		/// <summary>
		/// Copies the source area of the screen to destX, destY. Nothing is drawn by the stand-in, so
		/// the screen reads as black; parts outside the screen or the texture are left alone.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int sx = (int)source.x, sy = (int)source.y;
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					bool onScreen = sx + x >= 0 && sx + x < Screen.width && sy + y >= 0 && sy + y < Screen.height;
					if (onScreen)
						SetPixel(destX + x, destY + y, Color.black);
				}
			}
		}

		/// <summary>Replaces size and pixels with a PNG or JPEG image; false (texture unchanged) for anything else.</summary>
		public bool LoadImage(byte[] data)
		{
			Color[] decoded;
			int width, height;
			if (!DecodePng(data, out width, out height, out decoded) && !JpegSize(data, out width, out height))
				return false;
			Allocate(width, height);
			if (decoded != null)
				pixels = decoded;
			return true;
		}

		/// <summary>An 8-bit RGBA PNG of the pixels.</summary>
		public byte[] EncodeToPNG()
		{
			var compressed = new MemoryStream();
			using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + texWidth * 4];
				for (int y = texHeight - 1; y >= 0; y--)
				{
					for (int x = 0; x < texWidth; x++)
					{
						Color c = pixels[y * texWidth + x];
						row[1 + x * 4] = ToByte(c.r);
						row[2 + x * 4] = ToByte(c.g);
						row[3 + x * 4] = ToByte(c.b);
						row[4 + x * 4] = ToByte(c.a);
					}
					zlib.Write(row, 0, row.Length);
				}
			}
			var header = new byte[13];
			WriteInt(header, 0, texWidth);
			WriteInt(header, 4, texHeight);
			header[8] = 8;
			header[9] = 6;
			var png = new MemoryStream();
			png.Write(pngSignature, 0, pngSignature.Length);
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static bool DecodePng(byte[] d, out int width, out int height, out Color[] decoded)
		{
			width = height = 0;
			decoded = null;
			if (d == null || d.Length < 33 || !d.AsSpan(0, 8).SequenceEqual(pngSignature) || Encoding.ASCII.GetString(d, 12, 4) != "IHDR")
				return false;
			width = ReadInt(d, 16);
			height = ReadInt(d, 20);
			int depth = d[24], colourType = d[25], interlace = d[28];
			int channels = colourType == 0 || colourType == 3 ? 1 : colourType == 4 ? 2 : colourType == 2 ? 3 : colourType == 6 ? 4 : 0;
			if (width <= 0 || height <= 0 || channels == 0)
				return false;
			byte[] palette = null, alpha = null;
			var data = new MemoryStream();
			for (int pos = 8; pos + 12 <= d.Length;)
			{
				int length = ReadInt(d, pos);
				string type = Encoding.ASCII.GetString(d, pos + 4, 4);
				if (length < 0 || pos + 12 + length > d.Length || type == "IEND")
					break;
				if (type == "PLTE")
					palette = d.AsSpan(pos + 8, length).ToArray();
				else if (type == "tRNS")
					alpha = d.AsSpan(pos + 8, length).ToArray();
				else if (type == "IDAT")
					data.Write(d, pos + 8, length);
				pos += 12 + length;
			}
			if (depth != 8 || interlace != 0)
				return true;
			var raw = new MemoryStream();
			try
			{
				using (var zlib = new ZLibStream(new MemoryStream(data.ToArray()), CompressionMode.Decompress))
					zlib.CopyTo(raw);
			}
			catch (InvalidDataException)
			{
				return false;
			}
			int stride = width * channels;
			byte[] bytes = raw.GetBuffer();
			if (raw.Length < (long)(stride + 1) * height)
				return false;
			var line = new byte[stride];
			var above = new byte[stride];
			decoded = new Color[width * height];
			for (int y = 0; y < height; y++)
			{
				int start = y * (stride + 1);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? line[i - channels] : 0, b = above[i], c = i >= channels ? above[i - channels] : 0;
					int v = bytes[start + 1 + i];
					switch (bytes[start])
					{
						case 0: break;
						case 1: v += a; break;
						case 2: v += b; break;
						case 3: v += (a + b) / 2; break;
						case 4: v += Paeth(a, b, c); break;
						default: decoded = null; return false;
					}
					line[i] = (byte)v;
				}
				for (int x = 0; x < width; x++)
				{
					int p = x * channels;
					Color colour;
					if (colourType == 3)
					{
						int index = line[p];
						if (palette == null || index * 3 + 2 >= palette.Length)
						{
							decoded = null;
							return false;
						}
						colour = new Color(palette[index * 3] / 255f, palette[index * 3 + 1] / 255f, palette[index * 3 + 2] / 255f,
							alpha != null && index < alpha.Length ? alpha[index] / 255f : 1f);
					}
					else if (channels <= 2)
						colour = new Color(line[p] / 255f, line[p] / 255f, line[p] / 255f, channels == 2 ? line[p + 1] / 255f : 1f);
					else
						colour = new Color(line[p] / 255f, line[p + 1] / 255f, line[p + 2] / 255f, channels == 4 ? line[p + 3] / 255f : 1f);
					decoded[(height - 1 - y) * width + x] = colour;
				}
				byte[] swap = above;
				above = line;
				line = swap;
			}
			return true;
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}

		/// <summary>The size from a JPEG's start-of-frame segment.</summary>
		static bool JpegSize(byte[] d, out int width, out int height)
		{
			width = height = 0;
			if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
				return false;
			for (int pos = 2; pos + 9 < d.Length;)
			{
				if (d[pos] != 0xFF)
					return false;
				int marker = d[pos + 1];
				if (marker == 0xFF)
				{
					pos++;
					continue;
				}
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					height = (d[pos + 5] << 8) | d[pos + 6];
					width = (d[pos + 7] << 8) | d[pos + 8];
					return width > 0 && height > 0;
				}
				pos += 2 + ((d[pos + 2] << 8) | d[pos + 3]);
			}
			return false;
		}

		static byte ToByte(float v)
		{
			return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
		}

		static int ReadInt(byte[] d, int at)
		{
			return (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3];
		}

		static void WriteInt(byte[] d, int at, int v)
		{
			d[at] = (byte)(v >> 24);
			d[at + 1] = (byte)(v >> 16);
			d[at + 2] = (byte)(v >> 8);
			d[at + 3] = (byte)v;
		}

		static void WriteChunk(Stream png, string type, byte[] data)
		{
			var chunk = new byte[12 + data.Length];
			WriteInt(chunk, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
			data.CopyTo(chunk, 8);
			WriteInt(chunk, 8 + data.Length, (int)Crc(chunk, 4, 4 + data.Length));
			png.Write(chunk, 0, chunk.Length);
		}

		static uint Crc(byte[] bytes, int start, int count)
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
			uint crc = 0xFFFFFFFF;
			for (int i = start; i < start + count; i++)
				crc = crcTable[(crc ^ bytes[i]) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFF;
		}
	}
}
