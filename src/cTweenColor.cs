/*
 * Tweens the color of the UI Graphic on the same GameObject between a start and an end color. When
 * m_bPreset is set, ResetToBeginning builds a paused iTween value tween whose per-frame and
 * completion callbacks are OnUpdateTween and OnCompleteTween, and Play resumes it, building it
 * first if m_bStart shows none exists yet. Otherwise the base tweener drives OnUpdate with a 0..1
 * factor.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Behaviour/UserInterface/TweenColor")]
public class cTweenColor : cUiTweener
{
	//! Graphic.
	private UnityEngine.UI.Graphic m_pGraphic = null;

	//! 開始色
	[SerializeField] private Color m_pFrom = Color.white;

	//! 終了色
	[SerializeField] private Color m_pTo = Color.white;

	//! Graphic.
	[System.Obsolete("'value' を使用してください。")]
	private Color alpha
	{
		get { return this.value; }
		set { this.value = value; }
	}

	/// <summary>
	/// 色.
	/// </summary>
	public Color value
	{
		// 入力.
		get
		{
			// The Graphic is looked up once and cached; without one, the getter reports white.
			if (m_pGraphic == null)
				m_pGraphic = GetComponent<UnityEngine.UI.Graphic>();
			return (m_pGraphic != null) ? m_pGraphic.color : Color.white;
		}

		// 出力.
		set
		{
			if (m_pGraphic == null)
				m_pGraphic = GetComponent<UnityEngine.UI.Graphic>();
			if (m_pGraphic != null)
				m_pGraphic.color = value;
		}
	}

	/// <summary>
	/// Awake.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// Start.
	/// </summary>
	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Update.
	/// </summary>
	protected override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// LateUpdate.
	/// </summary>
	protected override void LateUpdate()
	{
		base.LateUpdate();
	}

	/// <summary>
	/// FixedUpdate.
	/// </summary>
	protected override void FixedUpdate()
	{
		base.FixedUpdate();
	}

	/// <summary>
	/// このTweenを再生開始.
	/// </summary>
	public override void Play(bool forward = true)
	{
		base.Play (forward);

		if (m_bPreset == true)
		{
			if (m_bStart == false)
				ResetToBeginning();
			iTween.Resume(gameObject);
		}
	}

	/// <summary>
	/// キャッシュデータの初期化.
	/// </summary>
	public override void ResetToBeginning ()
	{
		base.ResetToBeginning();

		if (m_bPreset == true)
		{
			// The start color is applied at once, so the object shows it before the paused tween
			// runs.
			value = m_pFrom;
	
			Hashtable args = new Hashtable();
			args.Add("from", m_pFrom);
			args.Add("to", m_pTo);
			args.Add("easetype", m_eEaseType);
			args.Add("looptype", m_eLoopType);
			args.Add("time", m_fDuration);
			args.Add("delay", m_fDelay);
			args.Add("ignoretimescale", true);
			// iTween calls these callbacks by method name, so renaming OnUpdateTween or
			// OnCompleteTween breaks the tween silently.
			args.Add("onupdate", "OnUpdateTween");
			args.Add("oncomplete", "OnCompleteTween");
		
			iTween.ValueTo(gameObject, args);
			// Left paused so it advances only after Play calls Resume; m_bStart stops Play from
			// rebuilding it.
			iTween.Pause(gameObject);
			m_bStart = true;
		}
	}

	/// <summary>
	/// 指定の色へ現在の色を変化させる.
	/// </summary>
	static public cTweenColor Begin(GameObject go, float duration, Color color)
	{
		cTweenColor alpha = cUiTweener.Begin<cTweenColor>(go, duration);
		// The tween starts from whatever color the Graphic has now.
		alpha.m_pFrom = alpha.value;
		alpha.m_pTo = color;

		// With zero or negative duration, Animation is called with factor 1 and the component is
		// disabled straight away.
		if (duration <= 0.0f)
		{
			alpha.Animation(1.0f, true);
			alpha.enabled = false;
		}
		return alpha;
	}

	/// <summary>
	/// 通知（通知自体は通知した側のインスタンス）.
	/// </summary>
	public override bool Notify (cMonoBehaviourEx subject)
	{
		return(base.Notify(subject));
	}

	/// <summary>
	/// Tween の初期値を現在の値にする.
	/// </summary>
	public override void SetStartToCurrentValue ()
	{
		m_pFrom = value;
	}

	/// <summary>
	/// Tween の終了値を現在の値にする.
	/// </summary>
	public override void SetEndToCurrentValue ()
	{
		m_pTo = value;
	}

	/// <summary>
	///  Tween の計算.
	/// </summary>
	protected override void OnUpdate (float factor, bool is_finished)
	{
		// 現在の色.
		Color clObject = value;

		// 各成分.
		clObject.a = Mathf.Lerp(m_pFrom.a, m_pTo.a, factor);
		// Each channel, alpha included, lerps on its own; from white to black at factor 0.25, r, g
		// and b are 0.75.
		clObject.r = Mathf.Lerp(m_pFrom.r, m_pTo.r, factor);
		clObject.g = Mathf.Lerp(m_pFrom.g, m_pTo.g, factor);
		clObject.b = Mathf.Lerp(m_pFrom.b, m_pTo.b, factor);

		// 算出した値を色へ.
		value = clObject;
	}

	protected void OnUpdateTween(Color value)
	{
		this.value = value;
	}

	/// <summary>
	/// Tween 終了.
	/// </summary>
	protected void OnCompleteTween()
	{
		// A looping tween never counts as finished, so the finished callback and disabling happen
		// only for LoopType.none.
		if (m_eLoopType != iTween.LoopType.none)
			return;
		if (m_pOnFinished != null)
			m_pOnFinished.Invoke();
		enabled = false;
	}
}
