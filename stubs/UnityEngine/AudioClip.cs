// Stand-in for UnityEngine.AudioClip (Unity engine): the samples of a sound, kept in memory (nothing is played).
using System;
using System.Text;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float[] data = new float[0];
		int m_Samples, m_Channels, m_Frequency;

		/// <summary>Samples per channel.</summary>
		public int samples
		{
			get { return m_Samples; }
		}

		public int channels
		{
			get { return m_Channels; }
		}

		public int frequency
		{
			get { return m_Frequency; }
		}

		/// <summary>In seconds.</summary>
		public float length
		{
			get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; }
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			if (lengthSamples <= 0 || channels <= 0 || frequency <= 0)
			{
				Debug.LogError("AudioClip.Create: length, channels and frequency must be above 0");
				return null;
			}
			return new AudioClip
			{
				name = name,
				m_Samples = lengthSamples,
				m_Channels = channels,
				m_Frequency = frequency,
				data = new float[lengthSamples * channels]
			};
		}

		/// <summary>Fills data with interleaved samples from offsetSamples on, wrapping around to the start.</summary>
		public bool GetData(float[] data, int offsetSamples)
		{
			if (data == null || this.data.Length == 0)
				return false;
			int start = offsetSamples * m_Channels;
			for (int i = 0; i < data.Length; i++)
				data[i] = this.data[(start + i) % this.data.Length];
			return true;
		}

		/// <summary>Writes interleaved samples from offsetSamples on, wrapping around to the start.</summary>
		public bool SetData(float[] data, int offsetSamples)
		{
			if (data == null || this.data.Length == 0)
				return false;
			int start = offsetSamples * m_Channels;
			for (int i = 0; i < data.Length; i++)
				this.data[(start + i) % this.data.Length] = data[i];
			return true;
		}

		/// <summary>
		/// A clip from a file's bytes: WAV with 8/16-bit PCM or 32-bit float samples is read;
		/// anything else (ogg, mp3) gives a 10 ms silent placeholder of that name.
		/// </summary>
		internal static AudioClip FromFile(string name, byte[] b)
		{
			if (b.Length >= 12 && Encoding.ASCII.GetString(b, 0, 4) == "RIFF" && Encoding.ASCII.GetString(b, 8, 4) == "WAVE")
			{
				int format = 0, channels = 0, frequency = 0, bits = 0;
				for (int pos = 12; pos + 8 <= b.Length;)
				{
					string id = Encoding.ASCII.GetString(b, pos, 4);
					int length = Math.Min(BitConverter.ToInt32(b, pos + 4), b.Length - pos - 8);
					if (length < 0)
						break;
					if (id == "fmt " && length >= 16)
					{
						format = BitConverter.ToUInt16(b, pos + 8);
						channels = BitConverter.ToUInt16(b, pos + 10);
						frequency = BitConverter.ToInt32(b, pos + 12);
						bits = BitConverter.ToUInt16(b, pos + 22);
					}
					else if (id == "data" && channels > 0 && (bits == 8 || bits == 16 || (bits == 32 && format == 3)))
					{
						int size = bits / 8, count = length / size / channels;
						AudioClip clip = Create(name, count, channels, frequency, false);
						if (clip == null)
							break;
						for (int i = 0; i < count * channels; i++)
						{
							int at = pos + 8 + i * size;
							clip.data[i] = bits == 8 ? (b[at] - 128) / 128f : bits == 16 ? BitConverter.ToInt16(b, at) / 32768f : BitConverter.ToSingle(b, at);
						}
						return clip;
					}
					pos += 8 + length + (length & 1);
				}
			}
			return Create(name, 441, 1, 44100, false);
		}
	}
}
