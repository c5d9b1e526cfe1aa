// Stand-in for Unity's AudioClip and AudioDataLoadState (written fresh from Unity's documented behaviour): a clip's name and length; no sample data is kept and nothing is heard.
using System;

namespace UnityEngine
{
	public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

	public sealed class AudioClip : Object
	{
		// Sample frames per channel, channel count and sample rate, as given to Create.
		internal int m_Samples;
		internal int m_Channels;
		internal int m_Frequency;
		// Engine stand-ins (WWW) may mark a clip Loading or Failed.
		internal AudioDataLoadState m_LoadState = AudioDataLoadState.Loaded;

		AudioClip() { }

		// Length in seconds: sample frames / sample rate.
		public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }
		public AudioDataLoadState loadState { get { return m_LoadState; } }

		// Makes an empty clip of lengthSamples sample frames; stream makes no difference here.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0.");
			if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0.");
			if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0.");
			return new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency };
		}
	}
}
