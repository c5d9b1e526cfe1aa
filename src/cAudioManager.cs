/*
 * Plays and tracks sounds through a keyed pool inherited from cFlyweight. Each Play or PlayBGM
 * call hands an AudioSource to PlayCore, which registers it under the string form of a rising
 * integer counter and returns that integer as the handle for Stop, Pause, SetPitch and the other
 * per-ID methods. Update acts on the state those calls leave behind. It applies the BGM fade set
 * by FadeBGM and the crossfade PlayBGM starts between two alternating music slots, and it removes
 * sources that have stopped, firing the finish event and notifying the observers registered for
 * that ID. Category volumes go to exposed parameters of the mixer loaded in Awake, so Awake must
 * run before any volume or BGM call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.Events;
using System.IO;
using System.Collections.Generic;
using System;
using Library.Common;

/// <summary>
/// オーディオマネージャ.
/// </summary>
[AddComponentMenu("Scripts/Manager/AudioManager")]
public class cAudioManager : Library.DesignPattern.cFlyweight<AudioSource, string, cAudioManager>
{
    /// <summary>
    /// オーディオスナップショット種類.
    /// </summary>
    public enum eSnapshot
    {
        /// <summary>
        /// Each label is the name passed to AudioMixer.FindSnapshot by ChangeSnapshot.
        /// </summary>
        [LabeledEnum("Main")] Main = 0,
        [LabeledEnum("Transition")] Transition,
    }

    /// <summary>
    /// オーディオグループ種類.
    /// </summary>
    enum eBgmGroup
    {
        /// <summary>
        /// The labels name the mixer groups that PlayBGM routes each music slot to. The two slots
        /// alternate, so one can fade in while the other fades out.
        /// </summary>
        [LabeledEnum("MainMusic")] Main = 0,
        [LabeledEnum("SubMusic")] Sub,
    }

    /// <summary>
    /// オーディオ種類.
    /// </summary>
    public enum eSoundType
    {
        /// <summary>
        /// Each label is the name of an exposed mixer parameter read and written by SetVolume,
        /// GetVolume and ResetVolume. ResetVolume casts 0 to 4 back to this enum, so the values
        /// must stay consecutive from 0.
        /// </summary>
        [LabeledEnum("Master")] Master = 0,
        [LabeledEnum("BGM")] BGM,
        [LabeledEnum("SE")] SE,
        [LabeledEnum("Voice")] Voice,
        [LabeledEnum("Jingle")] Jingle,
    }
    #region 定数
    /// <summary>
    /// Returned by PlayCore when nothing was started, and stored in unused BGM slots. Every per-ID
    /// method returns early on it.
    /// </summary>
    public const int ID_NONE = -1;  //フラグ
    /// <summary>
    /// A 0 to 1 volume v maps to the mixer value v*80-80, a range of -80 to 0. For example, 0.5
    /// gives -40, and GetVolume turns -40 back into (−40+80)/80 = 0.5.
    /// </summary>
    private readonly float VOLUME_OFFSET = 80.0f;   //音量調節オフセット.
    /// <summary>
    /// PlayCore refuses a new sound once this many entries are in mInfos.
    /// </summary>
    private readonly int COUNT_MAX = 30;    //再生数.
    /// <summary>
    /// Marks an m_MuteVolume slot that holds no saved volume, so ResumeMute has nothing to restore.
    /// </summary>
    private readonly float MUTE_NONE = -1.0f;   //ミュートされていない時の数値.
    #endregion

    #region 変数
    private AudioMixer m_Mixer = null; //オーディオミキサー.
    private AudioListener m_Listener = null;  //リスナー.
    private AudioMixerSnapshot m_NowSnapshot = null;   //今のスナップショット.
    /// <summary>
    /// Supplies the next handle. PlayCore only increments it after a successful registration, and
    /// handles are never reused.
    /// </summary>
    private int m_IdCounter = 0;  //ID登録用カウンター.
    /// <summary>
    /// Keyed by AudioSource.name. Creator falls back to these when no Resources prefab exists at
    /// the requested path.
    /// </summary>
    private Dictionary<string, AudioSource> m_RegisterSources = new Dictionary<string, AudioSource>();  //登録しているオーディオソース.
    private float m_CrossFadeValue = 0.0f;    //クロスフェード用現在数値.
    private float m_CrossFadeTime = 0.0f; //クロスフェード時間.
    /// <summary>
    /// Starts as Sub, so the first PlayBGM call flips to Main and uses slot 0.
    /// </summary>
    private eBgmGroup m_BgmGroup = eBgmGroup.Sub;  //今のグループ.
    /// <summary>
    /// One handle per music slot, indexed by the eBgmGroup value. An unused slot holds ID_NONE, and
    /// its string "-1" never matches a key issued by PlayCore.
    /// </summary>
    private int[] m_BgmID = new int[System.Enum.GetNames(typeof(eBgmGroup)).Length];    //BGM管理用ID.
    /// <summary>
    /// Shared by every sound: it fires once for each source that Update removes after it stops
    /// playing.
    /// </summary>
    private UnityEvent m_pPlayFinish = new UnityEvent();    //再生終了時イベント.
    private float m_FadeValue = 0.0f; //フェード現在数値.
    private float m_FadeStartVolume = 0.0f;   //フェード開始時音量.
    /// <summary>
    /// A fade multiplier applied on top of m_fBGMVolume. Awake sets it to 1, and FadeBGM fades
    /// start from its current value.
    /// </summary>
    private float m_FadeNowVolume = 0.0f; //フェード中の現在音量.
    private float m_FadeEndVolume = 0.0f; //フェード終了時音量.
    private float m_FadeTime = 0.0f;  //フェード時間.
    private float[] m_MuteVolume = new float[System.Enum.GetNames(typeof(eSoundType)).Length];    //ミュート前ボリューム保存用.
    /// <summary>
    /// Paused sources also report isPlaying as false. Their keys are listed here so Update does not
    /// remove them.
    /// </summary>
    private HashSet<string> m_Paused = new HashSet<string>();    //一時停止中のID.
    #endregion

    #region 実装
    /// <summary>
    /// The BGM category level last set through SetVolume. Update and PlayBGM multiply it into the
    /// source volume of each music slot.
    /// </summary>
    private float m_fBGMVolume = 1.0f;
    private float m_fSEVolume = 1.0f;
    private float m_fVoiceVolume = 1.0f;
    /// <summary>
    /// Maps a handle string to the objects given to Play. A null entry is added when no object was
    /// passed.
    /// </summary>
    private Dictionary<string, List<cMonoBehaviourEx>> m_NotifyList = new Dictionary<string, List<cMonoBehaviourEx>>();

    /// <summary>
    /// A wake up after called constructor.
    /// </summary>
    protected override void Awake()
    {
        // The base Awake runs first, because m_pInfo is used right after it.
        base.Awake();
        m_pInfo.RegisterScript<AudioListener>();
        m_Listener = m_pInfo.GetScript<AudioListener>();
        // Every mixer call below depends on this asset. If it is missing, ChangeSnapshot returns
        // early, but the volume and BGM methods would dereference null.
        m_Mixer = Resources.Load<AudioMixer>("Audio/Master");

        //値初期化.
        m_fBGMVolume = 1.0f;
        m_fSEVolume = 1.0f;
        m_fVoiceVolume = 1.0f;
        // BGM plays at full fade level until FadeBGM changes it.
        m_FadeNowVolume = 1.0f;
        for(int i=0; i<m_BgmID.Length; i++)
        {
            m_BgmID[i] = ID_NONE;
        }
        for(int i=0; i<m_MuteVolume.Length; i++)
        {
            m_MuteVolume[i] = MUTE_NONE;
        }
    }

    /// <summary>
    /// A main update of monobehaviour.
    /// </summary>
    protected override void Update()
    {
        // The branch is entered only while m_FadeValue is below m_FadeTime. Because m_FadeValue
        // starts at zero or more, m_FadeTime is then positive and the division cannot be by zero.
        base.Update();

        //フェード処理中.
        if (m_FadeValue < m_FadeTime)
        {
            //フェード処理.
            m_FadeValue += Time.deltaTime;
            if (m_FadeValue > m_FadeTime)
            {
                // Clamping makes the last step land exactly on m_FadeEndVolume. For example, with
                // a 2 s fade from 1 to 0, after 1 s work is 0.5 and the slot volume is
                // 0.5*m_fBGMVolume.
                m_FadeValue = m_FadeTime;
            }

            //現在音量取得.
            float work = m_FadeValue / m_FadeTime;
            m_FadeNowVolume = Mathf.Lerp(m_FadeStartVolume, m_FadeEndVolume, work);

            //BGM音量に反映.
            string key = m_BgmID[(byte)(int)m_BgmGroup].ToString();
            if (mInfos.ContainsKey(key))
            {
                var v = mInfos[key];
                if (v.Object != null)
                {
                    v.Object.volume = m_FadeNowVolume * m_fBGMVolume;
                }
            }
        }

        //クロスフェード処理中.
        if (m_CrossFadeValue < m_CrossFadeTime)
        {
            //クロスフェード処理.
            m_CrossFadeValue += Time.deltaTime;
            // Same guard as the fade branch: entering requires m_CrossFadeTime to be positive.
            if (m_CrossFadeValue > m_CrossFadeTime)
            {
                m_CrossFadeValue = m_CrossFadeTime;
            }

            //現在音量取得.
            float work = m_CrossFadeValue / m_CrossFadeTime;

            //前に流されていたオーディオの音量下げる.
            eBgmGroup prev_group = (eBgmGroup)(((int)m_BgmGroup == 0)? 1 : 0);
            // The slot that was current before the last PlayBGM.
            string old_key = m_BgmID[(byte)(int)prev_group].ToString();
            if (mInfos.ContainsKey(old_key))
            {
                var old_info = mInfos[old_key];
                if (old_info.Object != null)
                {
                    // Both slots scale by the BGM level and the fade multiplier. For example, with
                    // a 2 s crossfade after 0.5 s, work is 0.25: the old slot is at 0.75 and the
                    // new one at 0.25, times m_fBGMVolume*m_FadeNowVolume.
                    old_info.Object.volume = (1.0f - work) * m_fBGMVolume * m_FadeNowVolume;
                }
            }

            //今流しているオーディオの音量上げる.
            string new_key = m_BgmID[(byte)(int)m_BgmGroup].ToString();
            if (mInfos.ContainsKey(new_key))
            {
                var new_info = mInfos[new_key];
                if (new_info.Object != null)
                {
                    new_info.Object.volume = work * m_fBGMVolume * m_FadeNowVolume;
                }
            }
        }

        //再生が終了しているものを削除する.
        while (true)
        {
            // Every removal breaks out of the foreach, because changing mInfos while enumerating
            // it would invalidate the enumerator. The outer loop then rescans until a full pass
            // removes nothing.
            bool isFinish = true;
            foreach (var v in mInfos)
            {
                //削除.
                if (v.Value.Object == null)
                {
                    Release(ref v.Value.Object, true);
                    isFinish = false;
                    // Notifies only the observers listed for this handle, then drops that list so
                    // it does not outlive the handle.
                    SendNotifyMessage(cnxDefine.eSendType.ReleaseSound, v.Key);
                    m_NotifyList.Remove(v.Key);
                    break;
                }

                //再生が終了していたら削除.
                var src = v.Value.Object.GetComponent<AudioSource>();
                // A paused source also reports isPlaying as false; it stays until resumed or stopped.
                if (src && !src.isPlaying && !m_Paused.Contains(v.Key))
                {
                    Release(ref v.Value.Object, true);
                    isFinish = false;

                    //イベント実行.
                    if (m_pPlayFinish != null)
                    {
                        // Fires for any sound that ended, BGM or not, with no argument saying
                        // which one.
                        m_pPlayFinish.Invoke();
                    }

                    SendNotifyMessage(cnxDefine.eSendType.ReleaseSound, v.Key);
                    m_NotifyList.Remove(v.Key);
                    break;
                }
            }

            //削除が無かったら終了、あればもう一度確認.
            if (isFinish)
            {
                break;
            }
        }
    }

    /// <summary>
    /// リスナーの有効,無効切り替え.
    /// </summary>
    /// <param name="flag">有効にするなら同フラグ.</param>
    public void ActiveListener(bool flag)
    {
        // AudioListener.volume is global, so this silences or restores all audio output, whatever
        // the mixer settings.
        AudioListener.volume = flag ? 1 : 0;
    }

    /// <summary>
    /// オーディオスナップショット変更.
    /// </summary>
    /// <param name="type">変更先.</param>
    /// <param name="time">変更完了までの時間.デフォは0</param>
    public void ChangeSnapshot(eSnapshot type, float time = 0f)
    {
        // Converts the enum to its label and passes it to the name-based overload.
        ChangeSnapshot(type.GetLabel(), time);
    }

    /// <summary>
    /// オーディオスナップショット変更.
    /// </summary>
    /// <param name="name">名前.</param>
    /// <param name="time">変更完了までの時間.デフォは0</param>
    public void ChangeSnapshot(string name, float time = 0f)
    {
        if (!m_Mixer) return;
        // The first change jumps straight to the target snapshot. Later changes blend from the
        // remembered snapshot with weights 0 and 1, so the mix moves fully to the target over time
        // seconds.
        AudioMixerSnapshot snap = m_Mixer.FindSnapshot(name);
        if (m_NowSnapshot == null)
        {
            snap.TransitionTo(time);
        }
        else
        {
            m_Mixer.TransitionToSnapshots(new AudioMixerSnapshot[] { m_NowSnapshot, snap }, new float[] { 0, 1.0f }, time);
        }
        m_NowSnapshot = snap;
    }

    /// <summary>
    /// 全ての参照,情報を削除する.
    /// </summary>
    public override void DisposeAll()
    {
        // Only the directly registered sources are forgotten; the base DisposeAll is not called.
        m_RegisterSources.Clear();
    }


    /// <summary>
    /// オーディオソースの直接登録.
    /// </summary>
    /// <param name="source">登録情報.</param>
    public void RegisterDirect(AudioSource source)
    {
        // A source with the same name replaces the earlier one, so the latest registration wins.
        if(m_RegisterSources.ContainsKey(source.name))
        {
            m_RegisterSources.Remove(source.name);
        }

        m_RegisterSources.Add(source.name, source);
    }

    /// <summary>
    /// 通知メッセージの送信.
    /// </summary>
    /// <param name="notify_type">通知タイプ.</param>
    /// <param name="key">対象キー.</param>
    /// <param name="args">通知時に送る引数.</param>
    private void SendNotifyMessage(cnxDefine.eSendType notify_type, string key, params object[] args)
    {
        // Handles without a listener list send nothing.
        if (!m_NotifyList.ContainsKey(key))
        {
            return;
        }

        // The observer set is rebuilt for each message and cleared afterwards, so observers of one
        // handle never receive another handle's notifications.
        ClearObserver();
        foreach (var b in m_NotifyList[key])
        {
            AttachObserver(b);
        }
        m_pSubjectData.Add(notify_type, args);
        SendSubject();
        ClearObserver();
    }

    /// <summary>
    /// 生成.
    /// </summary>
    /// <param name="rtti">生成情報.</param>
    protected override AudioSource Creator(string rtti)
    {
        //通常の生成.
        var dat = Resources.Load<GameObject>(rtti);

        //直接指定の生成.
        var assetbundle_name = string.Empty;
        if (!dat)
        {
            foreach(var v in m_RegisterSources)
            {
                if (v.Key != rtti) continue;
                if (v.Value == null) continue;
                dat = v.Value.gameObject;
                // assetbundle_name is read here, but nothing after this uses it.
                var setting = v.Value.gameObject.GetComponent<cAutoBind>();
                if (setting)
                {
                    assetbundle_name = setting.AssetBundleName;
                }
                break;
            }
        }

        //生成処理.
        if (dat)
        {
            // The template (a loaded prefab or a registered source's GameObject) goes to
            // cSystem.PrefabFty.Create, and the returned object is parented under this manager. If
            // cAutoBind is present, it is marked as already loaded.
            dat = cSystem.PrefabFty.Create(dat);
            dat.SafeSetParent(this);
            var component = dat.GetComponent<cAutoBind>();
            if (component)
            {
                component.IsLoadFinished = true;
            }
        }
        else
        {
            // Neither a Resources prefab nor a registered source matched, so the caller receives
            // null.
            return null;
        }

        return dat.GetComponent<AudioSource>();
    }

    /// <summary>
    /// 削除処理.
    /// </summary>
    /// <param name="obj">削除対象.</param>
    protected override void Deletor(ref AudioSource obj)
    {
        // Null is tolerated, so callers can pass whatever GetValue returned. The reference is
        // cleared after destruction.
        if (obj == null)
        {
            return;
        }

        cSystem.PrefabFty.Destroy<AudioSource>(obj);
        obj = null;
    }

    /// <summary>
    /// 削除要求処理.
    /// </summary>
    /// <param name="obj">削除対象.</param>
    public override void Dispose(ref AudioSource obj)
    {
        // A source this pool does not hold is destroyed outright. A held one goes through Release
        // with false, which is the counterpart of each GetValue in the per-ID methods below.
        if (!IsContains(ref obj))
        {
            //要求対象ではなかったら削除.
            Deletor(ref obj);
            return;
        }

        Release(ref obj, false);
    }

    /// <summary>
    /// 強制削除処理.
    /// </summary>
    /// <param name="obj">削除対象.</param>
    public override void ForceDispose(ref AudioSource obj)
    {
        // Like Dispose, but passes true to Release. Update uses the same flag for finished sounds.
        if (!IsContains(ref obj))
        {
            //要求対象ではなかったら削除.
            Deletor(ref obj);
            return;
        }

        Release(ref obj, true);
    }

    /// <summary>
    /// 等価チェック.
    /// </summary>
    /// <param name="obj1">省略前.</param>
    /// <param name="obj2">省略後.</param>
    /// <returns>等しいオブジェクトか否か.</returns>
    protected override bool Checker(ref AudioSource obj1, ref AudioSource obj2)
    {
        // Plain Equals, so two sources match only when they are the same object.
        return obj1.Equals(obj2);
    }

    /// <summary>
    /// キーの等価チェック.
    /// </summary>
    /// <param name="rtti1">省略前のキー.</param>
    /// <param name="rtti2">省略後のキー.</param>
    protected override bool EqualKey(string rtti1, string rtti2)
    {
        // Ordinal string comparison of the handle keys.
        return rtti1.Equals(rtti2);
    }

    /// <summary>
    /// 登録済みのオーディオかどうか.
    /// </summary>
    /// <param name="source_name">オーディオソースの名前.</param>
    /// <returns>登録済みなら真.</returns>
    public bool IsRegister(string source_name)
    {
        // Looks only at the direct registrations, not at the sounds currently playing.
        return m_RegisterSources.ContainsKey(source_name);
    }

    /// <summary>
    /// ピッチの調整.
    /// </summary>
    /// <param name="id">対象.</param>
    /// <param name="value">ピッチ.</param>
    public void SetPitch(int id, float value)
    {
        // The per-ID setters and getters share one pattern: return early on ID_NONE, fetch with
        // GetValue, act only if a source came back, then always hand it back through Dispose.
        if (id == ID_NONE)
        {
            return;
        }

        AudioSource src = GetValue(id.ToString());
        if (src)
        {
            src.pitch = value;
        }
        Dispose(ref src);
    }

    /// <summary>
    /// ループフラグの調整.
    /// </summary>
    /// <param name="id">対象.</param>
    /// <param name="flag">ループフラグ true=ループ, false=ノンループ.</param>
    public void SetLoop(int id, bool flag)
    {
        if (id == ID_NONE)
        {
            return;
        }

        AudioSource src = GetValue(id.ToString());
        if (src)
        {
            src.loop = flag;
        }
        Dispose(ref src);
    }

    /// <summary>
    /// 再生終了時間.
    /// </summary>
    /// <param name="id">対象.</param>
    /// <returns>再生終了時間.</returns>
    public float GetSoundEndTime(int id)
    {
        float time = 0.0f;
        if (id == ID_NONE)
        {
            return time;
        }

        AudioSource src = GetValue(id.ToString());
        if (src)
        {
            // This is the clip's full length in seconds, not the time left. It ignores the current
            // position and pitch.
            time = src.clip.length;
        }
        Dispose(ref src);

        return time;
    }

    /// <summary>
    /// 再生時間.
    /// </summary>
    /// <param name="id">対象.</param>
    /// <returns>再生時間.</returns>
    public float GetPlayTime(int id)
    {
        float time = 0.0f;
        if (id == ID_NONE)
        {
            return time;
        }

        AudioSource src = GetValue(id.ToString());
        if (src)
        {
            // The playback position in seconds within the clip.
            time = src.time;
        }
        Dispose(ref src);

        return time;
    }

    /// <summary>
    /// 再生中かどうか.
    /// </summary>
    /// <param name="id">オーディオソースid.</param>
    /// <returns>再生中なら真.</returns>
    public bool IsPlaying(int id)
    {
        if (id == ID_NONE)
        {
            return false;
        }

        // Reads mInfos directly instead of through GetValue and Dispose, so it never touches the
        // pool. A paused sound reports false.
        if (mInfos == null)
        {
            return false;
        }

        if (!mInfos.ContainsKey(id.ToString()) || mInfos[id.ToString()].Object == null)
        {
            return false;
        }

        return mInfos[id.ToString()].Object.isPlaying;
    }

    /// <summary>
    /// 再生終了時のイベントを削除.
    /// </summary>
    public void ClearPlayFinishEvent()
    {
        if (m_pPlayFinish != null)
        {
            m_pPlayFinish.RemoveAllListeners();
        }
    }

    /// <summary>
    /// 再生終了時のイベントを追加.
    /// </summary>
    /// <param name="call">呼び出し関数.</param>
    public void AddPlayFinishEvent(UnityAction call)
    {
        if (m_pPlayFinish != null)
        {
            m_pPlayFinish.AddListener(call);
        }
    }

    /// <summary>
    /// 再生終了時のイベントを削除して再登録.
    /// </summary>
    /// <param name="call">呼び出し関数.</param>
    public void SetPlayFinishEvent(UnityAction call)
    {
        // Replaces every listener, including ones other callers added, with just this one.
        ClearPlayFinishEvent();
        AddPlayFinishEvent(call);
    }

    /// <summary>
    /// 再生終了時のイベントを削除.
    /// </summary>
    /// <param name="call">削除対象.</param>
    public void RemovePlayFinishEvent(UnityAction call)
    {
        if (m_pPlayFinish != null)
        {
            m_pPlayFinish.RemoveListener(call);
        }
    }

    /// <summary>
    /// 音量変更.
    /// </summary>
    /// <param name="type">変更先のタイプ.</param>
    /// <param name="volume">変更先の音量(0～1).</param>
    public void SetVolume(eSoundType type, float volume)
    {
        if (type == eSoundType.BGM)
        {
            // Besides the mixer value, the current music slot's source volume is set directly. The
            // stored level then becomes the base for later fades and crossfades.
            string key = m_BgmID[(byte)(int)m_BgmGroup].ToString();
            if(mInfos.ContainsKey(key))
            {
                if(mInfos[key].Object != null)
                {
                    mInfos[key].Object.volume = volume;
                }
            }
            m_fBGMVolume = volume;
        }

        if(type == eSoundType.SE)
        {
            // SE only stores the level for the SEVolume property; like every type, the mixer
            // receives it below.
            m_fSEVolume = volume;
        }

        // The volume is clamped to 0 to 1 before mapping, so values outside that range become -80
        // or 0.
        volume = Mathf.Clamp01(volume) * VOLUME_OFFSET - VOLUME_OFFSET;
        m_Mixer.SetFloat(type.GetLabel(), volume);
    }

    /// <summary>
    /// 音量変更.
    /// </summary>
    /// <param name="id">オーディオソースid.</param>
    /// <param name="volume">変更先の音量(0～1).</param>
    public void SetVolume(int id, float volume)
    {
        if (id == ID_NONE)
        {
            return;
        }

        AudioSource src = GetValue(id.ToString());
        if (src)
        {
            src.volume = volume;
        }
        Dispose(ref src);
    }

    /// <summary>
    /// 音量取得.
    /// </summary>
    /// <param name="type">種類.</param>
    /// <returns>現在の音量.</returns>
    public float GetVolume(eSoundType type)
    {
        float volume = 0f;
        // Inverts the mapping in SetVolume. If the mixer does not have the parameter, the result
        // is 0.
        return m_Mixer.GetFloat(type.GetLabel(), out volume) ? (volume + VOLUME_OFFSET) / VOLUME_OFFSET : 0.0f;
    }

    /// <summary>
    /// 音量取得.
    /// </summary>
    /// <param name="id">オーディオソースid.</param>
    /// <returns>現在の音量.</returns>
    public float GetVolume(int id)
    {
        float volume = 0f;
        if (id == ID_NONE)
        {
            return volume;
        }

        AudioSource src = GetValue(id.ToString());
        volume = src ? src.volume : 0.0f;
        Dispose(ref src);

        return volume;
    }

    /// <summary>
    /// 音量をリセットする.
    /// </summary>
    public void ResetVolume()
    {
        // Counts the enum names and resets each value from 0 up, which relies on the values being
        // consecutive.
        var soundTypeCount = System.Enum.GetNames(typeof(eSoundType)).Length;
        for (var i = 0; i < soundTypeCount; i++)
        {
            ResetVolume((eSoundType)i);
        }
    }

    /// <summary>
    /// 音量をリセットする.
    /// </summary>
    /// <param name="type">オーディオ種類.</param>
    public void ResetVolume(eSoundType type)
    {
        // ClearFloat returns the parameter to snapshot control instead of setting a value.
        m_Mixer.ClearFloat(type.GetLabel());
    }

    /// <summary>
    /// ミュート.
    /// </summary>
    /// <param name="type">対象オーディオ種類.</param>
    public void SetMute(eSoundType type)
    {
        //現在音量保存.
        m_MuteVolume[(int)type] = GetVolume(type);

        //ミュート.
        SetVolume(type, 0.0f);
    }

    /// <summary>
    /// ミュート解除.
    /// </summary>
    /// <param name="type">ミュートを解除するオーディオ種類.</param>
    public void ResumeMute(eSoundType type)
    {
        // Without a saved level (no SetMute since the last resume), the current volume is left
        // untouched. A second call is therefore a no-op.
        if (m_MuteVolume[(int)type] == MUTE_NONE)
        {
            return;
        }

        //保存したオーディオ設定値に変更.
        SetVolume(type, m_MuteVolume[(int)type]);
        m_MuteVolume[(int)type] = MUTE_NONE;
    }

    /// <summary>
    /// BGM開始.
    /// </summary>
    /// <param name="filename">オーディオファイル名.</param>
    /// <param name="fade_time">クロスフェード時間.</param>
    /// <param name="delay">再生開始までのディレイ.</param>
    public int PlayBGM(string filename, float fade_time = 0f, float delay = 0f)
    {
        //クロスフェード時間が正しくない.
        if (fade_time < 0f)
        {
            // A negative time is treated as zero, meaning no crossfade.
            fade_time = 0f;
        }

        //引いておいたBGMフラグ初期化.
        if ((int)m_BgmGroup == 0)
        {
            // Flip to the other slot. The music now playing stays in the old slot so it can be
            // faded out.
            m_BgmGroup = eBgmGroup.Sub;
        }
        else
        {
            m_BgmGroup = eBgmGroup.Main;
        }

        //またBGM呼ばれているので停止させてから再生.
        if (mInfos.ContainsKey(m_BgmID[(byte)(int)m_BgmGroup].ToString()) && mInfos[m_BgmID[(byte)(int)m_BgmGroup].ToString()].Object != null)
        {
            // The slot being reused may still hold the sound from two PlayBGM calls ago, for
            // example if a crossfade ended at volume 0. It is stopped so its handle is not lost.
            Stop(m_BgmID[(byte)(int)m_BgmGroup]);
        }

        //BGM再生
        AudioSource src = CreateValue(filename);
        // BGM starts at volume 0: the crossfade in Update or the else-branch below raises it.
        m_BgmID[(byte)(int)m_BgmGroup] = PlayCore(null, src, delay, 0f);

        //グループ変更
        if (mInfos.ContainsKey(m_BgmID[(byte)(int)m_BgmGroup].ToString()) && mInfos[m_BgmID[(byte)(int)m_BgmGroup].ToString()].Object != null)
        {
            // Routes the source to the mixer group labelled for this slot, MainMusic or SubMusic;
            // the first match is used.
            var group = m_Mixer.FindMatchingGroups(m_BgmGroup.GetLabel());
            if (group.Length > 0)
            {
                mInfos[m_BgmID[(byte)(int)m_BgmGroup].ToString()].Object.outputAudioMixerGroup = group[0];
            }
        }

        //クロスフェードするフラグが立っていたらを処理開始させる
        if (fade_time > 0.0f)
        {
            // Update now runs the crossfade from the previous slot to this one over fade_time
            // seconds.
            m_CrossFadeValue = 0.0f;
            m_CrossFadeTime = fade_time;
        }
        else
        {
            // With no crossfade the other group's BGM is stopped at once, and a crossfade still
            // running ends. Stop ignores ID_NONE, so the first PlayBGM call passes through safely.
            Stop(m_BgmID[(byte)(((int)m_BgmGroup == 0) ? 1 : 0)]);
            m_CrossFadeValue = m_CrossFadeTime = 0.0f;
            // PlayCore gives ID_NONE (30 sounds already playing or a missing asset): no volume to set.
            if (mInfos.ContainsKey(m_BgmID[(byte)(int)m_BgmGroup].ToString()))
                mInfos[m_BgmID[(byte)(int)m_BgmGroup].ToString()].Object.volume = m_fBGMVolume * m_FadeNowVolume;
        }

        // The returned handle can also be passed to Stop, Pause or SetVolume. ID_NONE means
        // nothing started.
        return m_BgmID[(byte)(int)m_BgmGroup];
    }

    /// <summary>
    /// BGM開始.
    /// </summary>
    /// <param name="src">オーディオソース直接.</param>
    /// <param name="fade_time">クロスフェード時間.</param>
    /// <param name="delay">再生開始までのディレイ.</param>
    public int PlayBGM(AudioSource src, float fade_time = 0f, float delay = 0f)
    {
        //クロスフェード時間が正しくない.
        if (fade_time < 0f)
        {
            // Same flow as the filename overload, but takes an existing source instead of loading
            // one by name.
            fade_time = 0f;
        }

        //引いておいたBGMフラグ初期化.
        if ((int)m_BgmGroup == 0)
        {
            m_BgmGroup = eBgmGroup.Sub;
        }
        else
        {
            m_BgmGroup = eBgmGroup.Main;
        }

        //またBGM呼ばれているので停止させてから再生.
        if (mInfos.ContainsKey(m_BgmID[(byte)(int)m_BgmGroup].ToString()) && mInfos[m_BgmID[(byte)(int)m_BgmGroup].ToString()].Object != null)
        {
            Stop(m_BgmID[(byte)(int)m_BgmGroup]);
        }

        //BGM再生
        m_BgmID[(byte)(int)m_BgmGroup] = PlayCore(null, src, delay, 0f);

        //グループ変更
        if (mInfos.ContainsKey(m_BgmID[(byte)(int)m_BgmGroup].ToString()) && mInfos[m_BgmID[(byte)(int)m_BgmGroup].ToString()].Object != null)
        {
            var group = m_Mixer.FindMatchingGroups(m_BgmGroup.GetLabel());
            if (group.Length > 0)
            {
                mInfos[m_BgmID[(byte)(int)m_BgmGroup].ToString()].Object.outputAudioMixerGroup = group[0];
            }
        }

        //クロスフェードするフラグが立っていたらを処理開始させる
        if (fade_time > 0.0f)
        {
            m_CrossFadeValue = 0.0f;
            m_CrossFadeTime = fade_time;
        }
        else
        {
            Stop(m_BgmID[(byte)(((int)m_BgmGroup == 0) ? 1 : 0)]);
            m_CrossFadeValue = m_CrossFadeTime = 0.0f;
            if (mInfos.ContainsKey(m_BgmID[(byte)(int)m_BgmGroup].ToString()))
                mInfos[m_BgmID[(byte)(int)m_BgmGroup].ToString()].Object.volume = m_fBGMVolume * m_FadeNowVolume;
        }

        return m_BgmID[(byte)(int)m_BgmGroup];
    }

    /// <summary>
    /// オーディオ開始.
    /// </summary>
    /// <param name="filename">オーディオファイル名.</param>
    /// <param name="delay">再生開始までのディレイ.生成されて一瞬で消える可能性があるので再生時点で有効だよっていうのを時間で保証したい時に使うといい.</param>
    /// <returns>オーディオを操作するためのID.終了したら初期化される.</returns>
    public int Play(string filename, float delay = 0f)
    {
        //オーディオ生成.
        AudioSource src = CreateValue(filename);

        //再生.
        return PlayCore(null, src, delay);
    }

    /// <summary>
    /// オーディオ開始.
    /// </summary>
    /// <param name="obj">通知を受け取るオブジェクト.</param>
    /// <param name="filename">オーディオファイル名.</param>
    /// <param name="delay">再生開始までのディレイ.生成されて一瞬で消える可能性があるので再生時点で有効だよっていうのを時間で保証したい時に使うといい.</param>
    /// <returns>オーディオを操作するためのID.終了したら初期化される.</returns>
    public int Play(cMonoBehaviourEx obj, string filename, float delay = 0f)
    {
        //オーディオ生成.
        AudioSource src = CreateValue(filename);

        //再生.
        return PlayCore(obj, src, delay);
    }

    /// <summary>
    /// オーディオ開始.
    /// </summary>
    /// <param name="src">オーディオ直接.</param>
    /// <param name="delay">再生開始までのディレイ.生成されて一瞬で消える可能性があるので再生時点で有効だよっていうのを時間で保証したい時に使うといい.</param>
    /// <returns>オーディオを操作するためのID.終了したら初期化される.</returns>
    public int Play(AudioSource src, float delay = 0f)
    {
        //再生.
        return PlayCore(null, src, delay);
    }

    /// <summary>
    /// オーディオ開始.
    /// </summary>
    /// <param name="obj">通知を受け取るオブジェクト.</param>
    /// <param name="src">オーディオ直接.</param>
    /// <param name="delay">再生開始までのディレイ.生成されて一瞬で消える可能性があるので再生時点で有効だよっていうのを時間で保証したい時に使うといい.</param>
    /// <returns>オーディオを操作するためのID.終了したら初期化される.</returns>
    public int Play(cMonoBehaviourEx obj, AudioSource src, float delay = 0f)
    {
        //再生.
        return PlayCore(obj, src, delay);
    }

    /// <summary>
    /// オーディオ開始処理.
    /// </summary>
    /// <param name="obj">通知を受け取るオブジェクト.</param>
    /// <param name="src">オーディオ直接.</param>
    /// <param name="delay">再生開始までのディレイ.生成されて一瞬で消える可能性があるので再生時点で有効だよっていうのを時間で保証したい時に使うといい.</param>
    /// <param name="initialVolume">初期ボリューム.</param>
    /// <returns>オーディオを制御するためのID.終了したら初期化される.</returns>
    private int PlayCore(cMonoBehaviourEx obj, AudioSource src, float delay, float initialVolume = 1.0f)
    {
        //最大数登録しているので再生できない.
        if (mInfos.Count >= COUNT_MAX)
        {
            // The refused source is not kept (a copy made by Creator would otherwise be left over).
            Deletor(ref src);
            return ID_NONE;
        }

        //ID登録処理.
        string id = m_IdCounter.ToString();
        RegisterValue(ref src, id);
        // A null source (for example, a failed load) leaves an empty entry. It is removed and
        // ID_NONE returned without advancing the counter.
        mInfos[id].Object = src;
        if (mInfos[id].Object == null)
        {
            mInfos.Remove(id);
            return ID_NONE;
        }
        src.SafeSetParent(this);
        // The default 1 is used for ordinary sounds; PlayBGM passes 0 so fading can bring the
        // level up.
        mInfos[id].Object.volume = initialVolume;

        //遅らせて再生させるかどうか.
        if (delay != 0.0f)
        {
            // Any non-zero delay uses PlayDelayed, in seconds.
            mInfos[id].Object.PlayDelayed(delay);
        }
        else
        {
            mInfos[id].Object.Play();
        }
		
        //グループ変更.
		if (mInfos.ContainsKey(m_IdCounter.ToString()) && mInfos[m_IdCounter.ToString()].Object != null)
        {
			// The group is looked up by name in the manager's mixer; a source with no group keeps none.
			var current = mInfos[m_IdCounter.ToString()].Object.outputAudioMixerGroup;
			var group = current ? m_Mixer.FindMatchingGroups(current.name) : new AudioMixerGroup[0];
			if (group.Length > 0)
            {
				mInfos[m_IdCounter.ToString()].Object.outputAudioMixerGroup = group[0];
			}
		}

        // A handle keeps at most one entry per object, so repeated registrations do not cause
        // duplicate notifications.
        if (!m_NotifyList.ContainsKey(id))
        {
            m_NotifyList.Add(id, new List<cMonoBehaviourEx>());
        }
        if (!m_NotifyList[id].Contains(obj))
        {
            m_NotifyList[id].Add(obj);
        }
        // Returns the counter value used as this sound's key, then advances it. For example, the
        // first successful call returns 0 and the next one 1.
        return m_IdCounter++;
    }

    /// <summary>
    /// オーディオ終了.
    /// </summary>
    /// <param name="id">PlayCoreで返されたオーディオを操作するためのID.</param>
    public void Stop(int id)
    {
        // Unknown or already removed handles are ignored, so calling Stop twice is harmless.
        if (id == ID_NONE || !IsContains(id.ToString()))
        {
            return;
        }

        AudioSource src = GetValue(id.ToString());
        if (src)
        {
            src.Stop();
        }
        // Removing the handle from m_Paused lets Update remove a source that was paused and then
        // stopped.
        m_Paused.Remove(id.ToString());
        Dispose(ref src);
    }

    /// <summary>
    /// オーディオ一時停止.
    /// </summary>
    /// <param name="id">PlayCoreで返されたオーディオを操作するためのID.</param>
    public void Pause(int id)
    {
        if (id == ID_NONE || !IsContains(id.ToString()))
        {
            return;
        }

        AudioSource src = GetValue(id.ToString());
        if (src)
        {
            src.Pause();
            // The handle is added to m_Paused only when a source exists, so Update keeps this
            // silent source rather than removing it as finished.
            m_Paused.Add(id.ToString());
        }
        Dispose(ref src);
    }

    /// <summary>
    /// オーディオ一時停止解除.
    /// </summary>
    /// <param name="id">PlayCoreで返されたオーディオを操作するためのID.</param>
    public void Resume(int id)
    {
        if (id == ID_NONE || !IsContains(id.ToString()))
        {
            return;
        }

        AudioSource src = GetValue(id.ToString());
        if (src)
        {
            src.UnPause();
        }
        // After resuming, isPlaying is true again; Update removes the source once it ends.
        m_Paused.Remove(id.ToString());
        Dispose(ref src);
    }

    /// <summary>
    /// BGMをフェードをさせる.
    /// </summary>
    /// <param name="fade_time">フェードにかかる時間.</param>
    /// <param name="fade_volume">フェード最終音量.</param>
    public void FadeBGM(float fade_time, float fade_volume)
    {
        // The fade starts from the current multiplier, so interrupting a fade continues from where
        // it stopped instead of jumping.
        m_FadeStartVolume = m_FadeNowVolume;
        m_FadeEndVolume = fade_volume;
        m_FadeValue = 0.0f;
        m_FadeTime = fade_time;
    }

    /// <summary>
    /// BGMを止める.
    /// </summary>
    public void StopBgm()
    {
        // Only the current slot is stopped; a slot still fading out from a crossfade keeps
        // playing.
        Stop(m_BgmID[(byte)(int)m_BgmGroup]);
    }
    #endregion

    #region プロパティ
    /// <summary>
    /// SEの音量を取得.
    /// </summary>
    public float SEVolume { get { return m_fSEVolume; } }
    #endregion
}
