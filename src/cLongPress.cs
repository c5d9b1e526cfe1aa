/*
 * Detects a press held for m_Time seconds and raises callbacks set in the inspector along the way.
 * OnPointerDown records the start and target times and fires Start. Each Update while pressed adds
 * frame time and fires Update; once the total passes the target, it fires Complete and ends the
 * press. OnPointerUp ends the press and fires Release whether or not Complete already fired. The
 * Add, Set, Remove and Clear methods route an eCallBackType to one of four callback holders, which
 * ignore every call when their event is unset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[AddComponentMenu("Scripts/Behaviour/Common/LongPress")]

//=====================================================================
// 長押し判定
//=====================================================================
public class cLongPress : cMonoBehaviourEx,
                          IEventSystemHandler,
                          IPointerDownHandler,
                          IPointerUpHandler
{
    //=====================================================================
    // public
    //=====================================================================
    public bool IsPressed { get; private set; }
    /// <summary>
    /// Seconds held since the press. Example: with m_Time 1 and a press at time 10, m_TargetTime is
    /// 11; after 0.4 s of deltas m_DurationTime is 10.4, so this returns 10.4 - 10 = 0.4, capped at
    /// 1.
    /// </summary>
    public float DurationTime
    {
        get
        {
            // The time held so far, capped at m_Time. m_DurationTime starts at the press time
            // (m_TargetTime - m_Time) and grows by delta.
            var time = Mathf.Min(m_DurationTime - (m_TargetTime - m_Time), m_Time);
            return time;
        }
    }

    //=====================================================================
    // public
    //=====================================================================
    public enum eCallBackType
    {
        Start,
        Update,
        Complete,
        Release,
    }

    //=====================================================================
    // private
    //=====================================================================
    [HeaderAttribute("コールバック")]
    [SerializeField] private cCallBackInfo       m_OnStart;
    [SerializeField] private cCallBackInfo       m_OnUpdate;
    [SerializeField] private cCallBackInfo       m_OnComplete;
    [SerializeField] private cCallBackInfo       m_OnRelease;

    // 長押し時間
    private float                                m_DurationTime;
    private float                                m_TargetTime;

    //=====================================================================
    // パラメータ
    //=====================================================================
    [SerializeField] private float               m_Time     = 1.0f;
    /// <summary>
    /// Chooses cRealTime over Unity's Time for both the press start and the per-frame deltas;
    /// toggling it during a press mixes the two clocks.
    /// </summary>
    [SerializeField] private bool                m_RealTime = true;

    protected override void Update()
    {
        base.Update();

        if (IsPressed)
        {
            var currentTime = m_RealTime ? cRealTime.Time : Time.time;
            var deltaTime = m_RealTime ? cRealTime.DeltaTime : Time.deltaTime;
            // Elapsed time is built from summed deltas rather than reread from the clock, starting
            // from the clock value taken at press time.
            m_DurationTime += deltaTime;

            m_OnUpdate.Invoke();

            // 押下完遂 or 押下解除
            if (m_DurationTime > m_TargetTime)
            {
                // 完遂
                m_OnComplete.Invoke();
                // Completion needs the sum to strictly exceed the target, so with m_Time 1 it
                // fires on the first frame after more than one second; clearing IsPressed stops
                // further Update callbacks, but Release still follows on pointer up.
                IsPressed = false;
            }
        }
    }

    public void ClearEvent(eCallBackType type)
    {
        var info = GetCallBackInfo(type);

        if (info == null) return;

        info.Clear();
    }

    public void AddEvent(eCallBackType type, UnityAction call)
    {
        var info = GetCallBackInfo(type);

        if (info == null) return;

        info.Add(call);
    }

    public void SetEvent(eCallBackType type, UnityAction call)
    {
        var info = GetCallBackInfo(type);

        if (info == null) return;

        info.Set(call);
    }

    public void RemoveEvent(eCallBackType type, UnityAction call)
    {
        var info = GetCallBackInfo(type);

        if (info == null) return;

        info.Remove(call);
    }

    /// <summary>
    /// An unlisted type value gives null, which makes the public event methods do nothing.
    /// </summary>
    private cCallBackInfo GetCallBackInfo(eCallBackType type)
    {
        switch (type)
        {
        case eCallBackType.Start:   return   m_OnStart;
        case eCallBackType.Update:  return   m_OnUpdate;
        case eCallBackType.Complete: return   m_OnComplete;
        case eCallBackType.Release: return   m_OnRelease;
        default:                    return null;
        }
    }

    public void OnPointerDown(PointerEventData e)
    {
        IsPressed = true;
        var startTime = m_RealTime ? cRealTime.Time : Time.time;
        m_DurationTime = startTime;
        // Both times come from the same clock reading, so DurationTime starts at zero.
        m_TargetTime = startTime + m_Time;

        if (m_OnStart != null)
        {
            m_OnStart.Invoke();
        }
    }

    public void OnPointerUp(PointerEventData e)
    {
        // Release fires on every pointer up, including one that comes after Complete.
        IsPressed = false;

        if (m_OnRelease != null)
        {
            m_OnRelease.Invoke();
        }
    }

    private void OnValidate()
    {
        // Negative durations are clamped to zero, so Complete fires on the first pressed frame
        // with a positive delta.
        if (m_Time < 0.0f)
        {
            m_Time = 0.0f;
        }
    }

    [System.Serializable]
    private sealed class cCallBackInfo
    {
        [SerializeField] private UnityEvent m_Event;

        public void Invoke()
        {
            if (m_Event != null)
            {
                m_Event.Invoke();
            }
        }

        public void Add(UnityAction call)
        {
            if (m_Event != null)
            {
                m_Event.AddListener(call);
            }
        }

        /// <summary>
        /// Replaces only listeners added at runtime; RemoveAllListeners leaves persistent ones
        /// wired in the inspector.
        /// </summary>
        public void Set(UnityAction call)
        {
            Clear();
            Add(call);
        }

        public void Clear()
        {
            if (m_Event != null)
            {
                m_Event.RemoveAllListeners();
            }
        }

        public void Remove(UnityAction call)
        {
            if (m_Event != null)
            {
                m_Event.RemoveListener(call);
            }
        }
    }
}
