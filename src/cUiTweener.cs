/*
 * Base for tweens driven by a progress factor between 0 and 1. Update waits until a start time
 * derived from m_fDelay, then moves m_fFactor by AmountPerDelta times the real frame time (the
 * sign gives the direction), and wraps, bounces or ends it according to m_eLoopType. Animation
 * clamps the factor, maps it through m_pAnimationCurve and passes it to the subclass's OnUpdate
 * along with a flag telling whether the tween ended. Play, Reset and Switch steer the direction
 * and factor, and Begin sets up a component on a GameObject from code. OnStarted listeners fire at
 * the scheduled start; OnFinished listeners fire at the end of a non-looping tween.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using Library.Common;

[AddComponentMenu("Scripts/Behaviour/Base/UITweener")]
public abstract class cUiTweener : cMonoBehaviourEx
{
    [SerializeField]
    protected iTween.LoopType m_eLoopType = iTween.LoopType.none;
    [SerializeField]
    protected iTween.EaseType m_eEaseType = iTween.EaseType.linear;
    /// <summary>
    /// The default keys go from (0,0) to (1,1) with slope 1 at both ends, which is a straight line,
    /// so Evaluate(0.4) gives 0.4 and the factor passes through unchanged.
    /// </summary>
    [SerializeField]
    private AnimationCurve m_pAnimationCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 1.0f), new Keyframe(1.0f, 1.0f, 1.0f, 0.0f));
    [SerializeField]
    protected float m_fDuration = 1.0f;
    [SerializeField]
    protected float m_fDelay;
    [SerializeField]
    protected UnityEvent m_pOnStarted = new UnityEvent();
    [SerializeField]
    protected UnityEvent m_pOnFinished = new UnityEvent();
    /// <summary>
    /// Begin reuses only components whose group is 0; tweens in any other group are left untouched
    /// by it.
    /// </summary>
    [SerializeField]
    private int m_nTweenGroup;
    /// <summary>
    /// When true, Update, Play, Reset and ResetToBeginning return before changing the factor.
    /// </summary>
    [SerializeField]
    protected bool m_bPreset = false;

    /// <summary>
    /// False means the next Update schedules the start time and fires OnStarted; OnDisable and the
    /// reset methods clear it.
    /// </summary>
    protected bool m_bStart = false;
    private float m_fStartTime = 0.0f;

    /// <summary>
    /// The m_fDuration value that the cached rate was last computed for.
    /// </summary>
    private float m_fDurationTime = 0.0f;

    private float m_fFactor = 0.0f;
    /// <summary>
    /// Signed progress per second; its sign is the play direction, and Direction reads it directly.
    /// </summary>
    private float m_fAmountPerDelta = 1000f;
    protected bool  m_bForwardPlay = true;

    /// <summary>
    /// Receives the curve-mapped factor; is_finished is true only from the end branch of a
    /// non-looping tween and from Begin with a duration of 0 or less.
    /// </summary>
    protected abstract void OnUpdate(float factor, bool is_finished);

    /// <summary>
    /// Recomputed only when m_fDuration differs from the value last seen, and the result is always
    /// positive, so changing the duration while playing in reverse turns the tween forward.
    /// Example: a duration of 0.5 gives 2 per second, so a 0.016 s frame adds 0.032; a duration of
    /// 0 or less gives 1000, which finishes in one frame.
    /// </summary>
    public float AmountPerDelta
    {
      get
      {
        if (m_fDuration != m_fDurationTime)
        {
            m_fDurationTime = m_fDuration;
            m_fAmountPerDelta = Mathf.Abs(m_fDuration <= 0.0f ? 1000f : 1f / m_fDuration);
        }
        return m_fAmountPerDelta;
      }
    }

    public int TweenGroup { get { return m_nTweenGroup; } set { m_nTweenGroup = value; } }

    public cnxDefine.eDirection Direction { get { return (m_fAmountPerDelta >= 0.0f ? cnxDefine.eDirection.Forward : cnxDefine.eDirection.Reverse); } }

    public float Delay { set { m_fDelay = value; } }

    protected override void Awake()
    {
        base.Awake();
    }

    // ----------------------------------------------------
    // Function : Start
    // Description : Use this for initialization
    // ----------------------------------------------------
    protected override void Start()
    {
        base.Start();

        // Runs one update at once so the start is scheduled, and with no delay the first step is
        // taken, in the same frame as Start.
        Update();

        // プリセット表示する
        if (m_bPreset == true)
        {
            Play(true);
        }
    }


    private void OnDisable()
    {
        // Enabling again later reschedules the delay and fires OnStarted again, while m_fFactor
        // keeps its value.
        m_bStart = false;
    }

    protected override void Update()
    {
        base.Update();

        if (m_bPreset == true)
            return;

        var deltaTime = cRealTime.DeltaTime;
        var time = cRealTime.Time;

        // ----------------------------------------------------
        // Check : Animation
        // ----------------------------------------------------
        if (m_bStart == false)
        {
            // The delay is scaled by 60 over the scene frame rate: an m_fDelay of 1 waits 1 second
            // at 60 fps and 2 seconds at 30 fps; without a scene controller, 60 is used.
            float fps = cSystem.SceneCtrl != null ? cSystem.SceneCtrl.Fps : 60;

            m_bStart = true;
            m_fStartTime = time + m_fDelay * 60.0f / fps;

            if (m_pOnStarted != null)
                m_pOnStarted.Invoke();
        }

        if (time < m_fStartTime)
            return;

        // AmountPerDelta is read here, so a duration change takes effect in this frame.
        m_fFactor += AmountPerDelta * deltaTime;
        
        switch (m_eLoopType)
        {
            case iTween.LoopType.loop:
            {
                // Wraps back into 0..1 keeping the fraction: 1.2 becomes 0.2 and -0.3 becomes 0.7;
                // exactly 1 or 0 is kept as it is.
                if (m_fFactor > 1.0f || m_fFactor < 0.0f)
                {
                    m_fFactor -= Mathf.Floor(m_fFactor);
                }

                Animation(m_fFactor, false);
                break;
            }

            case iTween.LoopType.pingPong:
            {
                // Reflects the overshoot and flips the direction: 1.2 becomes 0.8 heading back,
                // and -0.3 becomes 0.3 heading forward.
                if (m_fFactor > 1.0f)
                {
                    m_fFactor = 1.0f - (m_fFactor - Mathf.Floor(m_fFactor));
                    m_fAmountPerDelta = -m_fAmountPerDelta;
                }
                else if (m_fFactor < 0.0f)
                {
                    m_fFactor = -m_fFactor;
                    m_fFactor = m_fFactor - Mathf.Floor(m_fFactor);
                    m_fAmountPerDelta = -m_fAmountPerDelta;
                }

                Animation(m_fFactor, false);
                break;
            }

            // ping-ponベースに拡張
            case iTween.LoopType.none:
            {  
                // for instant set.
                if (m_fDuration == 0.0f || m_fFactor > 1.0f || m_fFactor < 0.0f)
                {
                    // Clamped so the end pose is exact, e.g. 1.03 becomes 1, before the final
                    // Animation call with is_finished set to true.
                    m_fFactor = Mathf.Clamp01(m_fFactor);
                    Animation(m_fFactor, true);

                    // The component disables itself only at the end it was heading for, or at once
                    // for a zero duration; OnFinished is invoked below in either case.
                    if (m_fDuration == 0.0f ||
                       (m_fFactor == 1.0f && m_fAmountPerDelta > 0f) ||
                       (m_fFactor == 0.0f && m_fAmountPerDelta < 0f))
                    {
                        enabled = false;
                    }

                    if (m_pOnFinished != null)
                        m_pOnFinished.Invoke();
                }
                else
                {
                    Animation(m_fFactor, false);
                }
                break;
            }
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }

    /// <summary>
    /// Input outside 0..1 is clamped before the curve, so the curve is only sampled over 0..1; a
    /// null curve passes the clamped factor straight through.
    /// </summary>
    public void Animation(float factor, bool is_finished)
    {
        var factor_c = Mathf.Clamp01(factor);
        OnUpdate((m_pAnimationCurve != null) ? m_pAnimationCurve.Evaluate(factor_c) : factor_c, is_finished);
    }

    // 再生
    public virtual void Play(bool forward = true)
    {
        if (m_bPreset == true)
            return;

        // Only the direction comes from forward; the factor and m_bStart are kept, so playing
        // again continues from the current position.
        m_fAmountPerDelta = Mathf.Abs(AmountPerDelta);

        if (forward == false)
            m_fAmountPerDelta = -m_fAmountPerDelta;

        m_bForwardPlay = forward;
        enabled = true;

        // Steps once right away; if m_bStart is false, this also schedules the start and fires
        // OnStarted.
        Update();
    }

    // 順再生
    public virtual void ForwardPlay()
    {
        Play(true);
    }

    // 逆再生
    public virtual void ReversePlay()
    {
        Play(false);
    }

    public virtual void ResetToBeginning()
    {
        m_bStart = false;

        if (m_bPreset == true)
            return;

        // Goes back to the end that the current direction starts from (1 when reversing, 0
        // otherwise) and applies that pose at once.
        m_fFactor = (m_fAmountPerDelta < 0f) ? 1f : 0f;
        Animation(m_fFactor, false);
    }


    public virtual void Reset(bool forward = true)
    {
        m_bStart = false;

        if (m_bPreset == true)
            return;

        m_bForwardPlay = forward;
        m_fFactor = (forward == false) ? 1f : 0f;
        Animation(m_fFactor, false);
    }

    /// <summary>
    /// Reverses a tween that has moved past 0 and makes one sitting at 0 run forward; e.g. a factor
    /// of 0.4 with a rate of 2 gives a rate of -2. The factor is not changed, and the tween is
    /// enabled again.
    /// </summary>
    public void Switch()
    {
        if (m_fFactor > 0f)
        {
            m_fAmountPerDelta = -AmountPerDelta;
        }
        else
        {
            m_fAmountPerDelta = Mathf.Abs(AmountPerDelta);
        }

        enabled = true;
    }

    // ----------------------------------------------------
    // Function : ClearOnStarted
    // Description : 開始時のイベント登録を全て削除する
    // ----------------------------------------------------
    public void ClearOnStarted()
    {
        if (m_pOnStarted != null)
            m_pOnStarted.RemoveAllListeners();
    }

    // ----------------------------------------------------
    // Function : ClearOnFinished
    // Description : 終了時のイベント登録を全て削除する
    // ----------------------------------------------------
    public void ClearOnFinished()
    {
        if (m_pOnFinished != null)
            m_pOnFinished.RemoveAllListeners();
    }

    // ----------------------------------------------------
    // Function : SetOnStarted
    // Description : 開始時のイベント登録を上書きする
    // ----------------------------------------------------
    public void SetOnStarted(params UnityAction[] call)
    {
        ClearOnStarted();

        // call must not be null, since its Length is read; each element goes through AddOnStarted.
        for (int i = 0; i < call.Length; ++i)
        {
            AddOnStarted(call[i]);
        }
    }

    // ----------------------------------------------------
    // Function : SetOnStarted
    // Description : 開始時のイベント登録を上書きする
    // ----------------------------------------------------
    public void SetOnStarted(UnityEvent call)
    {
        ClearOnStarted();
        // Listeners are removed from the old event before it is replaced; passing null makes later
        // adding, removing, clearing and invoking of started listeners do nothing.
        m_pOnStarted = call;
    }
    
    // ----------------------------------------------------
    // Function : AddOnStarted
    // Description : 開始時のイベントを追加する
    // ----------------------------------------------------
    public void AddOnStarted(UnityAction call)
    {
        if (m_pOnStarted != null)
            m_pOnStarted.AddListener(call);
    }

    // ----------------------------------------------------
    // Function : RemoveOnStarted
    // Description : 開始時のイベントを削除する
    // ----------------------------------------------------
    public void RemoveOnStarted(UnityAction call)
    {
        if (m_pOnStarted != null)
            m_pOnStarted.RemoveListener(call);
    }

    // ----------------------------------------------------
    // Function : SetOnFinished
    // Description : 終了時のイベント登録を上書きする
    // ----------------------------------------------------
    public void SetOnFinished(params UnityAction[] call)
    {
        ClearOnFinished();

        for (int i = 0; i < call.Length; ++i)
        {
            AddOnFinished(call[i]);
        }
    }

    // ----------------------------------------------------
    // Function : SetOnFinished
    // Description : 終了時のイベント登録を上書きする
    // ----------------------------------------------------
    public void SetOnFinished(UnityEvent call)
    {
        ClearOnFinished();
        // As with SetOnStarted, the old event is cleared first, and null turns off all finished
        // listeners.
        m_pOnFinished = call;
    }
    
    // ----------------------------------------------------
    // Function : AddOnFinished
    // Description : 終了時のイベントを追加する
    // ----------------------------------------------------
    public void AddOnFinished(UnityAction call)
    {
        if (m_pOnFinished != null)
            m_pOnFinished.AddListener(call);
    }

    // ----------------------------------------------------
    // Function : RemoveOnFinished
    // Description : 終了時のイベントを削除する
    // ----------------------------------------------------
    public void RemoveOnFinished(UnityAction call)
    {
        if (m_pOnFinished != null)
            m_pOnFinished.RemoveListener(call);
    }

    // ----------------------------------------------------
    // Function : Begin
    // Description : 初期化
    // ----------------------------------------------------
    public static T Begin<T>(GameObject go, float duration, iTween.LoopType loop_type = iTween.LoopType.none, AnimationCurve curve = null) where T : cUiTweener
    {
        // Prefers the first T if its group is 0; otherwise scans all T components for one in group
        // 0, and adds a new component when none qualifies.
        T w = go.GetComponent<T>();

        if (w != null && w.m_nTweenGroup != 0)
        {
            w = null;
            var comps = go.GetComponents<T>();

            for (int i = 0, why = comps.Length; i < why; ++i)
            {
                w = comps[i];

                if (w != null && w.m_nTweenGroup == 0)
                    break;

                w = null;
            }
        }

        if (w == null)
        {
            w = go.AddComponent<T>();
        }

        // Resets progress to 0 going forward; AmountPerDelta picks up the new duration on its next
        // read, e.g. 0.25 gives 4 per second.
        w.m_bStart = false;
        w.m_fDuration = duration;
        w.m_fFactor = 0.0f;
        w.m_fAmountPerDelta = Mathf.Abs(w.m_fAmountPerDelta);
        w.m_eLoopType = loop_type;
        if (curve == null)
        {
            w.m_pAnimationCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 1.0f), new Keyframe(1.0f, 1.0f, 1.0f, 0.0f));
        }
        else
        {
            w.m_pAnimationCurve = curve;
        }
        
        w.enabled = true;

        // A duration of 0 or less applies the final pose at once and leaves the component
        // disabled.
        if (duration <= 0f)
        {
            w.Animation(1f, true);
            w.enabled = false;
        }
        return w;
    }

    public virtual void SetStartToCurrentValue() { }

    public virtual void SetEndToCurrentValue() { }

    // ----------------------------------------------------
    // Function : Notify
    // Description : 通知さん
    // ----------------------------------------------------
    public override bool Notify(cMonoBehaviourEx subject)
    {
        return base.Notify(subject);
    }
}
