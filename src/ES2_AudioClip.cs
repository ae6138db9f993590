/*
 * Saves an AudioClip as a field count, then its name, sample count, channel count, frequency and
 * all float sample data. Read takes the fields back in that same order and rebuilds the clip once
 * the fourth field is in.
 */
using System;
using UnityEngine;
using System.ComponentModel;

[EditorBrowsable(EditorBrowsableState.Never)]
public sealed class ES2_AudioClip : ES2Type
{
	public ES2_AudioClip() : base(typeof(AudioClip)){key = 25;}
	
	public override void Write(object data, ES2Writer writer)
	{
		AudioClip data_AudioClip = (AudioClip)data;
		
		// Read treats this byte as the number of fields that follow, so it must stay in step with
		// its cases 0 to 4.
		writer.writer.Write((byte)5);
		// The buffer holds one value per sample per channel: 1000 samples in stereo give 2000
		// floats.
		float[] data_float = new float[data_AudioClip.samples*data_AudioClip.channels];
		data_AudioClip.GetData(data_float, 0);
		
		writer.writer.Write(data_AudioClip.name);
		writer.writer.Write(data_AudioClip.samples);
		writer.writer.Write(data_AudioClip.channels);
		writer.writer.Write(data_AudioClip.frequency);
		writer.Write(data_float);
	}
	
	public override object Read(ES2Reader reader)
	{
		AudioClip audioClip = null;
		string name = String.Empty;
		int samples = 0;
		int channels = 0;
		int frequency = 0;
		int settings = reader.reader.ReadByte();
		// With a count below five, no clip is created and null is returned.
		for(int s = 0; s < settings; ++s)
		{
			switch(s)
			{
				case 0:
					name = reader.reader.ReadString();
					break;
				case 1:
					samples = reader.reader.ReadInt32();
					break;
				case 2:
					channels = reader.reader.ReadInt32();
					break;
				case 3:
					frequency = reader.reader.ReadInt32();
					break;
				case 4:
					audioClip = AudioClip.Create(name, samples, channels, frequency, false);
					audioClip.SetData(reader.ReadArray<float>(new ES2_float()), 0); break;
				default: return audioClip; 					
			}
		}
		
		return audioClip;
	}
}
