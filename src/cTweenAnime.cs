/*
 * Plays a frame animation by swapping the sprite of the Image on the same object, stepping through
 * a list of sprites. When m_bPreset is set, iTween drives a float from the first frame index to
 * just below one past the last, and its whole part picks the frame; otherwise the base tweener's
 * factor goes through OnUpdate. The first Play builds a paused iTween tween through
 * ResetToBeginning and then resumes it. A non-looping tween ends by invoking m_pOnFinished and
 * disabling the component.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/*
 * @brief	    Tween Anime
 * @class	    cTweenAnime
 * @params      -
 * @return	    -
 */
[AddComponentMenu("Scripts/Behaviour/UserInterface/TweenAnime")]
[RequireComponent(typeof(Image))]
public class cTweenAnime : cUiTweener
{
	//------------------------------------------------------------.
	//  プロパティ.
	//------------------------------------------------------------.
	public Sprite[] SpriteData { get { return m_pSprite.ToArray(); } }

	[System.Obsolete("'value' を使用してください。")]
	Sprite sprites { get { return value; } set { this.value = value; } }

	public Sprite value
	{
		get
		{
			if (m_pImage == null)
			{
				m_pImage = GetComponent<Image>();
			}
			return (m_pImage) ? m_pImage.sprite : null;
		}
		set
		{
			if (m_pImage == null)
			{
				m_pImage = GetComponent<Image>();
			}
			if (m_pImage)
			{
				m_pImage.sprite = value;
			}
		}
	}

	//------------------------------------------------------------.
	//  セットアップ.
	//------------------------------------------------------------.
	// 変数.
	[SerializeField] private List<Sprite>	m_pSprite;

	[SerializeField] private bool	m_bSpriteFoldout;

	/// <summary>
	/// Range of frame indices; Awake sets it to the whole list, and leaves m_nTo at 0 when the list
	/// is null.
	/// </summary>
	private int m_nFrom;
	private int m_nTo;

	private Image m_pImage;

	// 生成処理.
	protected override void Awake()
	{
		base.Awake();

		m_nFrom = 0;
		if (m_pSprite != null)
		{
			m_nTo = m_pSprite.Count - 1;
		}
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
			// The list must hold an entry at m_nFrom for this to work.
			value = m_pSprite[m_nFrom];

			var viTween = new System.Collections.Hashtable();
			viTween.Add("from", m_nFrom);
			// +0.9999 gives the last frame an equal share: with m_nTo 3 the float runs 0 to
			// 3.9999, and its whole part passes through 0, 1, 2 and 3.
			viTween.Add("to", m_nTo + 0.9999f );
			viTween.Add("easetype", m_eEaseType);
			viTween.Add("looptype", m_eLoopType);
			viTween.Add("time", m_fDuration);
			viTween.Add("delay", m_fDelay);
			viTween.Add("ignoretimescale", true);
			viTween.Add("onupdate", "OnUpdateTween");
			viTween.Add("oncomplete", "OnCompleteTween");
			iTween.ValueTo(this.gameObject, viTween);
			iTween.Pause(this.gameObject);

			m_bStart = true;
		}
	}

	// 即時再生する.
	public static cTweenAnime Begin(GameObject go, float duration, int index, iTween.LoopType loop_type = iTween.LoopType.none, AnimationCurve curve = null)
	{
		var comp = Begin<cTweenAnime>(go, duration, loop_type, curve);

		comp.m_nFrom = 0;
		// An index out of range plays the whole list: with 5 sprites, an index of 7 gives 4.
		comp.m_nTo = (index > comp.m_pSprite.Count - 1) || (index < 0) ? comp.m_pSprite.Count - 1 : index;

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
	public override void SetStartToCurrentValue() { m_nFrom = 0; }

	// 終了状態を現在の状態で更新する.
	public override void SetEndToCurrentValue() { m_nTo = m_pSprite.Count - 1; }

	// スプライトデータを設定する.
	public void SetSpriteData(Sprite[] param)
	{
		// Reuses the list; a null argument leaves it empty.
		if (m_pSprite != null)
		{
			m_pSprite.Clear();
		}
		else
		{
			m_pSprite = new List<Sprite>();
		}

		if (param == null) { return; }
		m_pSprite.AddRange(param);
	}

	//------------------------------------------------------------.
	//  更新.
	//------------------------------------------------------------.
	// 効果を更新する.
	protected override void OnUpdate(float factor, bool is_finished)
	{
		// With m_nTo 3, factor 0.5 gives (int)1.99995 = 1 and factor 1 gives 3; indices outside
		// the list are skipped.
		var index = (int)((m_nTo - m_nFrom + 0.9999f) * factor);
		if (index < 0 || index >= m_pSprite.Count) { return; }
		value = m_pSprite[index];
	}

	// TweenLibrary用更新処理.
	protected void OnUpdateTween(float value)
	{
		// iTween sends a float; its whole part is the frame. Assumes a valid index into the list.
		this.value = m_pSprite[(int)value];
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
