// Stand-in for Unity's AudioMixer, AudioMixerGroup and AudioMixerSnapshot (written fresh from Unity's documented behaviour): exposed float parameters, groups and snapshots kept in memory, described by serialized fields; nothing is heard.
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		// One exposed parameter and its value in the mixer's data (the default ClearFloat goes back to).
		[Serializable]
		internal sealed class ExposedParameter
		{
			public string name;
			public float value;
		}

		// The mixer's data, as its JSON file holds it:
		// {"exposedParameters":[{"name":"BGM","value":0}],"groups":["Master","Master/BGM",...],"snapshots":["Main",...]}
		// Groups are paths from the master group; the first snapshot is the start snapshot.
		[SerializeField] List<ExposedParameter> exposedParameters = new List<ExposedParameter>();
		[SerializeField] List<string> groups = new List<string>();
		[SerializeField] List<string> snapshots = new List<string>();

		// Built from the data on first use, for this instance (a copy builds its own).
		[NonSerialized] Dictionary<string, float> m_Defaults;
		[NonSerialized] Dictionary<string, float> m_Values;
		[NonSerialized] AudioMixerGroup[] m_Groups;
		[NonSerialized] AudioMixerSnapshot[] m_Snapshots;
		[NonSerialized] AudioMixerSnapshot m_Snapshot;

		internal AudioMixer() { }

		void Build()
		{
			if (m_Defaults != null) return;
			m_Defaults = new Dictionary<string, float>();
			m_Values = new Dictionary<string, float>();
			if (exposedParameters != null)
				foreach (ExposedParameter p in exposedParameters)
					if (p != null && !string.IsNullOrEmpty(p.name)) m_Defaults[p.name] = p.value;
			var gs = new List<AudioMixerGroup>();
			if (groups != null)
				foreach (string path in groups)
					if (!string.IsNullOrEmpty(path)) gs.Add(new AudioMixerGroup(path));
			m_Groups = gs.ToArray();
			var ss = new List<AudioMixerSnapshot>();
			if (snapshots != null)
				foreach (string n in snapshots)
					if (!string.IsNullOrEmpty(n)) ss.Add(new AudioMixerSnapshot(this, n));
			m_Snapshots = ss.ToArray();
			m_Snapshot = m_Snapshots.Length > 0 ? m_Snapshots[0] : null;
		}

		// The snapshot the mixer was last moved to (the start snapshot at first).
		internal AudioMixerSnapshot activeSnapshot { get { Build(); return m_Snapshot; } }

		// Sets an exposed parameter; false when no parameter of that name is exposed.
		public bool SetFloat(string name, float value)
		{
			Build();
			if (name == null || !m_Defaults.ContainsKey(name)) return false;
			m_Values[name] = value;
			return true;
		}

		// Reads an exposed parameter (the value set, else its default); false for an unknown name.
		public bool GetFloat(string name, out float value)
		{
			Build();
			value = 0f;
			if (name == null || !m_Defaults.TryGetValue(name, out float def)) return false;
			value = m_Values.TryGetValue(name, out float set) ? set : def;
			return true;
		}

		// Puts an exposed parameter back to its default; false for an unknown name.
		public bool ClearFloat(string name)
		{
			Build();
			if (name == null || !m_Defaults.ContainsKey(name)) return false;
			m_Values.Remove(name);
			return true;
		}

		// The groups whose path ("Master/BGM/MainMusic") contains subPath, in data order.
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			Build();
			if (subPath == null) throw new ArgumentNullException(nameof(subPath));
			return Array.FindAll(m_Groups, g => g.m_Path.IndexOf(subPath, StringComparison.Ordinal) >= 0);
		}

		// The snapshot of that name, or null.
		public AudioMixerSnapshot FindSnapshot(string name)
		{
			Build();
			return Array.Find(m_Snapshots, s => s.name == name);
		}

		// Blends the snapshots by weight; the mixer ends on the most weighted one.
		public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
		{
			if (snapshots == null) throw new ArgumentNullException(nameof(snapshots));
			if (weights == null) throw new ArgumentNullException(nameof(weights));
			if (snapshots.Length != weights.Length) throw new ArgumentException("Snapshots and weights arrays must be of the same length.");
			AudioMixerSnapshot best = null;
			float bestWeight = float.NegativeInfinity;
			for (int i = 0; i < snapshots.Length; i++)
			{
				if (snapshots[i] == null) throw new ArgumentNullException(nameof(snapshots), "A snapshot in the array is null.");
				if (weights[i] > bestWeight) { best = snapshots[i]; bestWeight = weights[i]; }
			}
			if (best != null) SetSnapshot(best);
		}

		internal void SetSnapshot(AudioMixerSnapshot snapshot)
		{
			Build();
			m_Snapshot = snapshot;
		}
	}

	public class AudioMixerGroup : Object
	{
		internal readonly string m_Path;

		internal AudioMixerGroup(string path)
		{
			m_Path = path;
			name = path.Substring(path.LastIndexOf('/') + 1);
		}
	}

	public class AudioMixerSnapshot : Object
	{
		internal readonly AudioMixer m_Mixer;

		internal AudioMixerSnapshot(AudioMixer mixer, string name)
		{
			m_Mixer = mixer;
			this.name = name;
		}

		// Moves the mixer to this snapshot (over timeToReach seconds in Unity; at once here).
		public void TransitionTo(float timeToReach) { m_Mixer.SetSnapshot(this); }
	}
}
