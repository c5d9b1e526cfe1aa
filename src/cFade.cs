/*
 * Fades a UI Graphic's alpha with an iTween value tween and passes each stage to UnityEvents.
 * FadeIn, FadeOut and Fade set the start and end alpha and name private callbacks that iTween
 * calls on the GameObject. Those callbacks store the tweened value in m_fNow, fire the matching
 * events and set the finish flags. Update writes m_fNow, with the RGB of FadeColor, into the
 * Graphic every frame. FadeIn runs alpha from 1 to 0 and FadeOut from 0 to 1, and the graphic
 * takes raycasts from the start of a FadeOut until a FadeIn completes.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// UnityUI用Fade
/// </summary>
[RequireComponent(typeof(UnityEngine.UI.Graphic))]
[DisallowMultipleComponent]
[AddComponentMenu("Scripts/Library/System/Fade")]
public class cFade : cMonoBehaviourEx
{
    /// <summary>
    /// Alpha shown from the first Update until a fade starts; Awake copies it into m_fNow.
    /// </summary>
    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float m_AwakeAlpha  = 1.0f;
    [SerializeField]
    private float m_Delay    = 0.0f;
    [SerializeField]
    private iTween.EaseType m_EaseType  = iTween.EaseType.linear;
    [SerializeField]
    private float m_Time     = 0.5f;
    [SerializeField]
    private UnityEngine.Events.UnityEvent m_OnFadeInStart;
    [SerializeField]
    private UnityEngine.Events.UnityEvent m_OnFadeOutStart;
    [SerializeField]
    private UnityEngine.Events.UnityEvent m_OnFadeInUpdate;
    [SerializeField]
    private UnityEngine.Events.UnityEvent m_OnFadeOutUpdate;
    [SerializeField]
    private UnityEngine.Events.UnityEvent m_OnFadeInComplete;
    [SerializeField]
    private UnityEngine.Events.UnityEvent m_OnFadeOutComplete;

    /// <summary>
    /// Alpha that Update writes every frame; set by the start methods and by each tween step.
    /// </summary>
    private float m_fNow	 = 0.0f;
    /// <summary>
    /// End alpha of the current fade; the complete callbacks snap m_fNow to it.
    /// </summary>
    private float m_fTo     = 0.0f;

    private UnityEngine.UI.Graphic m_pGraphic = null;

    //--------------------------------------------------
    //  アクセサ
    //--------------------------------------------------
    public bool IsFadeInFinish { get; private set; }
    public bool IsFadeOutFinish { get; private set; }
    /// <summary>
    /// Direction of the last started fade, read by ForceFadeFinish. Before any fade it is FadeIn,
    /// the enum's first value.
    /// </summary>
    public eFadeMode FadeMode { get; private set; }

    /// <summary>
	/// 1.0fから0.0fへのフェードに掛かる時間（秒単位）
	/// </summary>
    public float _fTime { set { this.m_Time = value; } }

    /// <summary>
	/// Fade開始までの遅延時間（秒単位）
	/// </summary>
    public float Delay { set { this.m_Delay = value; } }
	/// <summary>
	/// Source of the RGB that Update applies. As a default Color it is black until set, and its
	/// alpha is always replaced by m_fNow.
	/// </summary>
	public Color FadeColor {get; set;}

    public iTween.EaseType EaseType { set { this.m_EaseType = value; } }
    /// <summary>
    /// Reads the Graphic's actual color, so it can differ from m_fNow until the next Update; 0 when
    /// there is no Graphic.
    /// </summary>
    public float Alpha { get { return (this.m_pGraphic == null) ? 0.0f : this.m_pGraphic.color.a; } }

    //--------------------------------------------------
    //  MonoBehaviour
    //--------------------------------------------------
    protected override void Awake()
    {
        base.Awake();
        // Without this the first Update would write alpha 0, the field's default, instead of the
        // inspector value.
        this.m_fNow = this.m_AwakeAlpha;
		this.m_pGraphic = base.GetComponent<UnityEngine.UI.Graphic>();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
		if( this.m_pGraphic != null )
		{
			Color col = this.m_pGraphic.color;
			// The whole color is replaced by FadeColor, so a tint set on the Graphic elsewhere is
			// overwritten every frame.
			col			= FadeColor;
			col.a = this.m_fNow;
			this.m_pGraphic.color = col;
		}
	}

    //--------------------------------------------------
    //  Functions
    //--------------------------------------------------

    /// <summary>
    /// Fadeの中止
    /// </summary>
    public void StopFadeAnimation()
    {
        // Stops every iTween on m_pInfo.GameObject, not only fades.
        iTween.Stop(this.m_pInfo.GameObject);
    }

    /// <summary>
    /// フェードイン開始
    /// </summary>
    public void FadeIn()
    {
        // On an inactive object nothing happens: no tween, no callback, and FadeMode and the flags
        // keep their values.
        if (!this.gameObject.activeInHierarchy) return;
        // Alpha jumps to 1 at once, so during m_Delay the graphic is fully opaque before it eases
        // down to 0.
        this.m_fNow = 1.0f;
        this.m_fTo = 0.0f;

        System.Collections.Hashtable param = new System.Collections.Hashtable();
        param.Add("from", this.m_fNow);
        param.Add("to", this.m_fTo);
        param.Add("onstarttarget", this.m_pInfo.GameObject);
        // Callbacks are found by name, so these strings must match the private methods below
        // exactly.
        param.Add("onstart", "FadeIn_OnStart");
        param.Add("onupdatetarget", this.m_pInfo.GameObject);
        param.Add("onupdate", "FadeIn_OnUpdate");
        param.Add("oncompletetarget", this.m_pInfo.GameObject);
        param.Add("oncomplete", "FadeIn_OnComplete");
        this.FadeAnimation(param);
        this.FadeMode = cFade.eFadeMode.FadeIn;

        this.IsFadeInFinish = false;
    }

    /// <summary>
    /// フェードアウト開始
    /// </summary>
    public void FadeOut()
    {
        if (!this.gameObject.activeInHierarchy) return;
        // Alpha drops to 0 at once and rises to 1 over m_Time after m_Delay.
        this.m_fNow = 0.0f;
        this.m_fTo = 1.0f;

        System.Collections.Hashtable param = new System.Collections.Hashtable();
        param.Add("from", this.m_fNow);
        param.Add("to", this.m_fTo);
        param.Add("onstarttarget", this.m_pInfo.GameObject);
        param.Add("onstart", "FadeOut_OnStart");
        param.Add("onupdatetarget", this.m_pInfo.GameObject);
        param.Add("onupdate", "FadeOut_OnUpdate");
        param.Add("oncompletetarget", this.m_pInfo.GameObject);
        param.Add("oncomplete", "FadeOut_OnComplete");
        this.FadeAnimation(param);
        this.FadeMode = cFade.eFadeMode.FadeOut;

        this.IsFadeOutFinish = false;
    }

    /// <summary>
    /// Tweens alpha by a relative step from the Graphic's current alpha, clamped to 0..1. A
    /// positive step uses the FadeOut callbacks and a negative one the FadeIn callbacks. Example:
    /// alpha 0.3 with value 0.5 tweens 0.3 to 0.8 as a FadeOut; value -0.5 tweens 0.3 to 0 as a
    /// FadeIn, since Clamp01(-0.2) is 0.
    /// </summary>
    public void Fade(float value)
    {
        // A zero step, a missing Graphic or an inactive object starts nothing.
        if (!this.gameObject.activeInHierarchy || value == 0.0f || this.m_pGraphic == null) return;
        this.m_fNow = this.m_pGraphic.color.a;
        // The clamp can make from and to equal, as with alpha 1 and value 0.2, yet a tween of
        // m_Time still starts.
        this.m_fTo  = Mathf.Clamp01(this.m_pGraphic.color.a + value);

        System.Collections.Hashtable param = new System.Collections.Hashtable();
        param.Add("from", this.m_fNow);
        param.Add("to", this.m_fTo);
        param.Add("onstarttarget", this.m_pInfo.GameObject);
        param.Add("onupdatetarget", this.m_pInfo.GameObject);
        param.Add("oncompletetarget", this.m_pInfo.GameObject);
        if (value > 0.0f)
        {
            param.Add("onstart", "FadeOut_OnStart");
            param.Add("onupdate", "FadeOut_OnUpdate");
            param.Add("oncomplete", "FadeOut_OnComplete");
            this.FadeAnimation(param);
            this.FadeMode = cFade.eFadeMode.FadeOut;

            this.IsFadeOutFinish = false;
        }
        else
        {
            param.Add("onstart", "FadeIn_OnStart");
            param.Add("onupdate", "FadeIn_OnUpdate");
            param.Add("oncomplete", "FadeIn_OnComplete");
            this.FadeAnimation(param);
            this.FadeMode = cFade.eFadeMode.FadeIn;

            this.IsFadeInFinish = false;
        }
    }

    /// <summary>
    /// Adds the shared timing keys and starts the tween. Hashtable.Add throws on a duplicate key,
    /// so callers must not set time, delay or easetype themselves.
    /// </summary>
    private void FadeAnimation(System.Collections.Hashtable param)
    {
        param.Add("time", this.m_Time);
        param.Add("delay", this.m_Delay);
        param.Add("easetype", this.m_EaseType);

        // Stopped first so that a new fade replaces a running one rather than competing with it
        // for m_fNow.
        this.StopFadeAnimation();
        iTween.ValueTo(this.gameObject, param);
    }

    //--------------------------------------------------
    /// InspectorSetting
    //--------------------------------------------------
    public void ClearFadeInStartEvent()
    {
        // RemoveAllListeners drops only listeners added at runtime, such as those from the Attach
        // methods; listeners set in the Inspector stay.
        if (this.m_OnFadeInStart != null) this.m_OnFadeInStart.RemoveAllListeners();

    }
    public void ClearFadeInUpdateEvent()
    {
        if (this.m_OnFadeInUpdate != null) this.m_OnFadeInUpdate.RemoveAllListeners();
    }
    public void ClearFadeInCompleteEvent()
    {
        if (this.m_OnFadeInComplete != null) this.m_OnFadeInComplete.RemoveAllListeners();
    }
    public void ClearFadeOutStartEvent()
    {
        if (this.m_OnFadeOutStart != null) this.m_OnFadeOutStart.RemoveAllListeners();
    }
    public void ClearFadeOutUpdateEvent()
    {
        if (this.m_OnFadeOutUpdate != null) this.m_OnFadeOutUpdate.RemoveAllListeners();
    }
    public void ClearFadeOutCompleteEvent()
    {
        if (this.m_OnFadeOutComplete != null) this.m_OnFadeOutComplete.RemoveAllListeners();
    }

    public void AttachFadeInStartEvent(MonoBehaviour target, string methodName)
    {
        this.AttachEvent( this.m_OnFadeInStart, target, methodName );
    }

    public void AttachFadeInUpdateEvent(MonoBehaviour target, string methodName)
    {
        this.AttachEvent(this.m_OnFadeInUpdate , target, methodName );
    }

    public void AttachFadeInCompleteEvent(MonoBehaviour target, string methodName)
    {
        this.AttachEvent( this.m_OnFadeInComplete, target, methodName );
    }

    public void AttachFadeOutStartEvent(MonoBehaviour target, string methodName)
    {
        this.AttachEvent( this.m_OnFadeOutStart, target, methodName );
    }

    public void AttachFadeOutUpdateEvent(MonoBehaviour target, string methodName)
    {
        this.AttachEvent( this.m_OnFadeOutUpdate, target, methodName );
    }

    public void AttachFadeOutCompleteEvent(MonoBehaviour target, string methodName)
    {
        this.AttachEvent( this.m_OnFadeOutComplete, target, methodName );
    }

    /// <summary>
    /// The listener sends methodName to target each time the event fires, so the method is looked
    /// up by name then, not when attached.
    /// </summary>
    void AttachEvent(UnityEngine.Events.UnityEvent call, MonoBehaviour target, string methodName)
    {
        call.AddListener(() => target.SendMessage(methodName));
    }

    public void AttachFadeInStartEvent(UnityEngine.Events.UnityAction call)
    {
        this.AttachEvent(this.m_OnFadeInStart, call);
    }

    public void AttachFadeInUpdateEvent(UnityEngine.Events.UnityAction call)
    {
        this.AttachEvent(this.m_OnFadeInUpdate, call);
    }

    public void AttachFadeInCompleteEvent(UnityEngine.Events.UnityAction call)
    {
        this.AttachEvent(this.m_OnFadeInComplete, call);
    }

    public void AttachFadeOutStartEvent(UnityEngine.Events.UnityAction call)
    {
        this.AttachEvent(this.m_OnFadeOutStart, call);
    }

    public void AttachFadeOutUpdateEvent(UnityEngine.Events.UnityAction call)
    {
        this.AttachEvent(this.m_OnFadeOutUpdate, call);
    }

    public void AttachFadeOutCompleteEvent(UnityEngine.Events.UnityAction call)
    {
        this.AttachEvent(this.m_OnFadeOutComplete, call);
    }

    /// <summary>
    /// Wraps the action in a new delegate, so RemoveListener with the original action cannot detach
    /// it; only the Clear methods remove it.
    /// </summary>
    void AttachEvent(UnityEngine.Events.UnityEvent call, UnityEngine.Events.UnityAction tunc)
    {
        call.AddListener(() => tunc());
    }

    //--------------------------------------------------
    /// イベント
    //--------------------------------------------------
    /// <summary>
    /// 現在実行中のフェード完了時の処理を強制実行
    /// </summary>
    public void ForceFadeFinish()
    {
        this.StopFadeAnimation();
        // Stops the tween, then runs the completion handler of the last started fade. If no fade
        // was ever started, FadeMode is FadeIn, so alpha snaps to m_fTo (0 by default) and
        // raycasts are turned off.
        switch (this.FadeMode)
        {
            case eFadeMode.FadeIn: this.FadeIn_OnComplete(); break;
            case eFadeMode.FadeOut: this.FadeOut_OnComplete(); break;
        }
    }
    private void FadeIn_OnStart()
    {
        this.m_OnFadeInStart.Invoke();
    }

    /// <summary>
    /// Receives the eased value between from and to on each tween step; listeners run before m_fNow
    /// is updated.
    /// </summary>
    private void FadeIn_OnUpdate(float value)
    {
        this.m_OnFadeInUpdate.Invoke();
        this.m_fNow = value;
    }

    private void FadeIn_OnComplete()
    {
        this.IsFadeInFinish = true;
        this.m_fNow = this.m_fTo;
        // The graphic stops taking raycasts only once a FadeIn completes, not while it is still
        // fading.
        this.m_pGraphic.raycastTarget = false;

        this.m_OnFadeInComplete.Invoke();
    }

    private void FadeOut_OnStart()
    {
        this.m_OnFadeOutStart.Invoke();
        // Raycasts are taken from the moment a FadeOut starts, before the alpha has risen.
        this.m_pGraphic.raycastTarget = true;
    }

    private void FadeOut_OnUpdate(float value)
    {
        this.m_OnFadeOutUpdate.Invoke();
        this.m_fNow = value;
    }

    private void FadeOut_OnComplete()
    {
        this.IsFadeOutFinish = true;
        // Snaps to the end value; ForceFadeFinish relies on this when the tween was stopped early.
        this.m_fNow = this.m_fTo;
        this.m_OnFadeOutComplete.Invoke();
    }
    //--------------------------------------------------
    /// enum
    //--------------------------------------------------
    public enum eFadeMode { FadeIn, FadeOut };
}
