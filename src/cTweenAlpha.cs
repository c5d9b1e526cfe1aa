/**
	@file	TweenAlpha.cs
	@brief	透明度によるトゥイーン
*/
using UnityEngine;
using Library.Common;

/*
 * @brief	    Tween Alpha
 * @class	    cTweenAlpha
 * @params      -
 * @return	    -
 */
[AddComponentMenu("Scripts/Behaviour/UserInterface/TweenAlpha")]
public class cTweenAlpha : cUiTweener
{
	//------------------------------------------------------------.
	//  プロパティ.
	//------------------------------------------------------------.
	[System.Obsolete("'value' を使用してください。")]
	float alpha { get { return value; } set { this.value = value; } }

	/// <summary>
	/// Reads and writes the alpha of the Graphic on this object, cached on first use; with no
	/// Graphic, reads return 0 and writes are dropped.
	/// </summary>
	public float value
	{
		get
		{
			if (m_pGraphic == null)
			{
				m_pGraphic = GetComponent<UnityEngine.UI.Graphic>();
			}
			return (m_pGraphic) ? m_pGraphic.color.a : 0f;
		}
		set
		{
			if (m_pGraphic == null)
			{
				m_pGraphic = GetComponent<UnityEngine.UI.Graphic>();
			}
			if (m_pGraphic)
			{
				// Color is a struct, so a copy is edited and assigned back.
				var color = m_pGraphic.color;
				color.a = value;
				m_pGraphic.color = color;
			}
		}
	}

	//------------------------------------------------------------.
	//  セットアップ.
	//------------------------------------------------------------.
	private	UnityEngine.UI.Graphic	m_pGraphic;

	/// <summary>
	/// Alpha at the start and end of the tween; Begin and SetStartToCurrentValue overwrite them.
	/// </summary>
	[SerializeField]
	private float		m_fFrom = 1f;
	[SerializeField]
	private float		m_fTo = 1f;

	// 生成処理.
	protected override void Awake()
	{
		base.Awake();
	}

	// 開始処理.
	protected override void Start()
	{
		base.Start();
	}

	// 毎フレーム更新処理.
	protected override void Update()
	{
		base.Update();
	}

	// 遅延更新処理.
	protected override void LateUpdate()
	{
		base.LateUpdate();
	}

	// 固定更新処理.
	protected override void FixedUpdate()
	{
		base.FixedUpdate();
	}

	//------------------------------------------------------------.
	//  再生.
	//------------------------------------------------------------.
	// 効果を再生する.
	public override void Play(bool forward = true)
	{
		base.Play(forward);
		// On the iTween path, the first Play builds the paused tween and later calls only resume
		// it.
		if (m_bPreset)
		{
			if (!m_bStart)
			{
				ResetToBeginning();
			}
			iTween.Resume(this.gameObject);
		}
	}

	// 効果を初期状態に戻す.
	public override void ResetToBeginning()
	{
		base.ResetToBeginning();

		if (m_bPreset)
		{
			// Applies the start alpha at once, so no frame shows the old value during the delay.
			value = m_fFrom;
			var viTween = new System.Collections.Hashtable();
			viTween.Add("from", m_fFrom);
			viTween.Add("to", m_fTo);
			viTween.Add("easetype", m_eEaseType);
			viTween.Add("looptype", m_eLoopType);
			viTween.Add("time", m_fDuration);
			viTween.Add("delay", m_fDelay);
			// Keeps the tween running while Time.timeScale is 0.
			viTween.Add("ignoretimescale", true);
			viTween.Add("onupdate", "OnUpdateTween");
			viTween.Add("oncomplete", "OnCompleteTween");
			iTween.ValueTo(this.gameObject, viTween);
			// Built paused; Play resumes it, and m_bStart records that it exists.
			iTween.Pause(this.gameObject);

			m_bStart = true;
		}
	}

	// 即時再生する.
	public static cTweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		var comp		= Begin<cTweenAlpha>(go, duration);
		// Starts from the current alpha; a duration of zero or less applies the end value at once
		// and disables the component.
		comp.m_fFrom	= comp.value;
		comp.m_fTo		= alpha;

		if (duration <= 0f)
		{
			comp.Animation(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	// 派生用更新処理.
	public override bool Notify(cMonoBehaviourEx subject)
	{
		return base.Notify(subject);
	}

	// 開始状態を現在の状態で更新する.
	public override void SetStartToCurrentValue() { m_fFrom = value; }

	// 終了状態を現在の状態で更新する.
	public override void SetEndToCurrentValue() { m_fTo = value; }

	//------------------------------------------------------------.
	//  更新.
	//------------------------------------------------------------.
	// 効果を更新する.
	protected override void OnUpdate(float factor, bool is_finished)
	{
		// Mathf.Lerp clamps factor to 0..1, so alpha stays between the two ends.
		value = Mathf.Lerp(m_fFrom, m_fTo, factor);
	}

	// TweenLibrary用更新処理.
	protected void OnUpdateTween(float value)
	{
		this.value = value;
	}

	// TweenLibrary用終了処理.
	protected void OnCompleteTween()
	{
		// Looping tweens never report completion or disable the component.
		if (m_eLoopType != iTween.LoopType.none) { return; }

		// 終了通知.
		if (m_pOnFinished != null)
		{
			m_pOnFinished.Invoke();
		}
		enabled = false;
	}
}
