// Stand-in for Unity's AudioSource (written fresh from Unity's documented behaviour): keeps the clip and settings, and a play position that runs in unscaled time while playing; nothing is heard.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] AudioMixerGroup m_OutputAudioMixerGroup;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] float m_Pitch = 1f;
		[SerializeField] bool m_Loop;
		[SerializeField] bool m_PlayOnAwake = true;

		// Playback state. The position is worked out from the clock when asked, so no per-frame work
		// is needed: while playing, the sound is at m_Position at unscaled time m_Clock (a later
		// m_Clock is a pending delay); while paused, m_Clock is the delay still left. Instantiate
		// copies every field of engine types, so the state belongs to the instance m_Owner names and
		// a copy starts stopped.
		[NonSerialized] bool m_Active;     // started and not yet ended or stopped (paused or not)
		[NonSerialized] bool m_Paused;
		[NonSerialized] float m_Position;  // seconds into the clip (the start position while stopped)
		[NonSerialized] float m_Clock;

		AudioSource() { }

		public AudioClip clip
		{
			get { return m_Clip; }
			set
			{
				if (ReferenceEquals(m_Clip, value)) return;
				// A new clip stops the old one; it does not start by itself.
				Stop();
				m_Clip = value;
			}
		}
		public AudioMixerGroup outputAudioMixerGroup { get { return m_OutputAudioMixerGroup; } set { m_OutputAudioMixerGroup = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { Settle(); m_Pitch = value; } }
		public bool loop { get { return m_Loop; } set { Settle(); m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

		// True while playing, and while a PlayDelayed delay is pending; false when paused or stopped.
		public bool isPlaying { get { Settle(); return m_Active && !m_Paused; } }

		// Play position in seconds; setting it seeks (or sets where the next Play starts).
		public float time
		{
			get { Settle(); return m_Position; }
			set
			{
				Settle();
				if (m_Clip == null) return;
				m_Position = Mathf.Clamp(value, 0f, m_Clip.length);
			}
		}

		public void Play() { Begin(0f); }
		public void PlayDelayed(float delay) { Begin(delay); }

		public void Stop()
		{
			Settle();
			m_Active = m_Paused = false;
			m_Position = 0f;
		}

		public void Pause()
		{
			Settle();
			if (!m_Active || m_Paused) return;
			m_Paused = true;
			m_Clock = Mathf.Max(0f, m_Clock - Time.unscaledTime);
		}

		// Resumes a paused sound where it was; does nothing otherwise.
		public void UnPause()
		{
			Settle();
			if (!m_Paused) return;
			m_Paused = false;
			m_Clock = Time.unscaledTime + m_Clock;
		}

		void Begin(float delay)
		{
			Settle();
			if (m_Clip == null) return;
			if (!isActiveAndEnabled || m_GameObject.m_IsAsset)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			// Playing again (also from a pause) starts from the beginning.
			if (m_Active) m_Position = 0f;
			m_Active = true;
			m_Paused = false;
			m_Clock = Time.unscaledTime + Mathf.Max(0f, delay);
		}

		// Brings the state up to now: the position moves by the unscaled time passed × pitch; at the
		// clip's end the sound stops (position back to 0) unless it loops, where it wraps.
		void Settle()
		{
			if (!m_Active || m_Paused) return;
			float now = Time.unscaledTime;
			if (now <= m_Clock) return;
			float length = m_Clip != null ? m_Clip.length : 0f;
			float pos = m_Position + (now - m_Clock) * m_Pitch;
			m_Clock = now;
			if (pos >= length || pos < 0f)
			{
				if (!m_Loop || length <= 0f) { m_Active = false; m_Position = 0f; return; }
				pos %= length;
				if (pos < 0f) pos += length;
			}
			m_Position = pos;
		}

		// A source that gets enabled (added, instantiated or activated) plays its clip when
		// playOnAwake is set; disabling or deactivating it stops it.
		void OnEnable()
		{
			Settle();
			if (m_PlayOnAwake && m_Clip != null) Play();
		}
		void OnDisable() { Stop(); }
	}
}
