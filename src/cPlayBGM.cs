/*
 * Starts background music through the shared audio manager, by name or from a sound data asset,
 * with the configured fade-in and delay, then copies pitch and volume and raises the play event.
 */
using System;
using UnityEngine;

/// <summary>
/// サウンドの再生を行います.
/// </summary>
[DisallowMultipleComponent]
[AddComponentMenu("Scripts/Behaviour/Common/PlayBGM")]
public sealed class cPlayBGM : cUiSound
{

	#region -

	/// <summary>
	/// フェードイン時間.
	/// </summary>
	[SerializeField][Range(0f, 10f)]
	Single m_FadeTime = 0.5f;

	#endregion

	#region

	/// <summary>
	/// フェードイン時間.
	/// </summary>
	public Single FadeTime { get{return m_FadeTime;} set{m_FadeTime = Mathf.Max(0f, value);} }

	/// <summary>
	/// サウンドを開始します.
	/// </summary>
	public override void Play()
	{
		if(!m_UseData)
		{
			m_SoundId = cSystem.AudioMgr.PlayBGM(m_SoundName, m_FadeTime, m_Delay);
		}
		else
		{
			m_SoundId = cSystem.AudioMgr.PlayBGM(cSystem.PrefabFty.Create<AudioSource>(m_SoundData), m_FadeTime, m_Delay);
		}

		// 設定をトレース.
		cSystem.AudioMgr.SetPitch(m_SoundId, m_Pitch);
		// Looping is forced on for music, whatever the inspector settings.
		cSystem.AudioMgr.SetLoop(m_SoundId, true);
		cSystem.AudioMgr.SetVolume(m_SoundId, m_Volume);

		// エンドオブ.
		CallPlayEvent();
	}

	#endregion

}
