using UnityEngine;
using System.Collections;

[RequireComponent(typeof(UnityEngine.UI.RawImage))]
[AddComponentMenu("Scripts/Behaviour/UserInterface/TweenAnimeUV")]
public class cTweenAnimeUV : cUiTweener
{
	//! UV基準
	[SerializeField] private bool m_ReverseReferenceX = false;
	[SerializeField] private bool m_ReverseReferenceY = false;

	//! 開始座標
	private int m_nFrom = 0;

	//! 分割数
	[Compact][SerializeField] private Library.Common.Point m_Partition = new Library.Common.Point();

	//! Mesh.
	private MeshRenderer m_pMesh = null;
	//! Image.
	private UnityEngine.UI.RawImage m_pImage = null;

	[System.Obsolete("'value' を使用してください。")]
	private int alpha
	{
		get { return this.value; }
		set { this.value = value; }
	}

	/// <summary>
	/// 現在のコマ番号.
	/// </summary>
	public int value
	{
		// 入力.
		get
		{
			if (m_pMesh == null)
				m_pMesh = GetComponent<MeshRenderer>();
			// MeshRenerer.
			if (m_pMesh == null)
			{
				if (m_pImage == null)
					m_pImage = GetComponent<UnityEngine.UI.RawImage>();
				if (m_pImage == null)
					return 0;

				// Reads the frame back from uvRect, undoing the setter's flips, as row * columns + column.
				Rect uv = m_pImage.uvRect;
				Vector2 sPoint = new Vector2();
				sPoint.x = (m_ReverseReferenceX ? 1.0f - uv.x - uv.width : uv.x) * m_Partition.x;
				sPoint.y = (m_ReverseReferenceY ? uv.y : 1.0f - uv.y - uv.height) * m_Partition.y;
				return m_Partition.x * Mathf.RoundToInt(sPoint.y) + Mathf.RoundToInt(sPoint.x);
			}
			// Mesh.
			if (m_pMesh.materials != null)
			{
				Vector2 sPoint = new Vector2();
				sPoint.x = m_pMesh.material.mainTextureOffset.x * m_Partition.x;
				sPoint.y = m_pMesh.material.mainTextureOffset.y * m_Partition.y;
				return m_Partition.x * Mathf.FloorToInt(sPoint.y) + Mathf.FloorToInt(sPoint.x);
			}
			return 0;
		}

		// 出力.
		set
		{
			if (m_pMesh == null)
				m_pMesh = GetComponent<MeshRenderer>();
			// MeshRenerer.
			if (m_pMesh == null)
			{
				if (m_pImage == null)
					m_pImage = GetComponent<UnityEngine.UI.RawImage>();
				if (m_pImage != null)
				{
					// For a RawImage, frame n maps to column n % x and row n / x; with 4x2
					// partitions, frame 5 gives x = 0.25, y = 0.5 before the flip (0 after it).
					float x = m_Partition.x != 0 ? (value % m_Partition.x) / (float)m_Partition.x : 0.0f;
					float y = (m_Partition.x != 0 && m_Partition.y != 0) ? ((value / m_Partition.x) / (float)m_Partition.y) : 0.0f;
					if (m_ReverseReferenceX == true)
						x = 1.0f - x - 1.0f / m_Partition.x;
					// RawImage uvRect has its origin at the bottom, so the row is flipped (row 0 is
					// the top cell) unless the Y reference is reversed; this flip is not applied on
					// the MeshRenderer path.
					if (m_ReverseReferenceY == false)
						y = 1.0f - y - 1.0f / m_Partition.y;
					m_pImage.uvRect = new Rect(
						x, 
						y, 
						1.0f / (float)m_Partition.x, 
						1.0f / (float)m_Partition.y);
				}
				return;
			}
			// Mesh.
			if (m_pMesh.materials != null)
			{
				for (int i = 0; i < m_pMesh.materials.Length; i++)
				{
					// The MeshRenderer path has no zero guard, so the partition counts must be at
					// least 1, which OnValidate enforces for editor-set values.
					float x = (value % m_Partition.x) / (float)m_Partition.x;
					float y = ((value / m_Partition.x) / (float)m_Partition.y);
					m_pMesh.materials[i].mainTextureOffset = new Vector2(x, y);
					m_pMesh.materials[i].mainTextureScale = new Vector2(1.0f/ (float)m_Partition.x, 1.0f / (float)m_Partition.y);
				}
			}
		}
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
			value = m_nFrom;
	
			Hashtable args = new Hashtable();
			args.Add("from", m_nFrom);
			// Ends at last frame + 0.9999 so that truncating to int still reaches the last frame;
			// a 4x2 sheet tweens 0 to 7.9999.
			args.Add("to", (m_Partition.x * m_Partition.y - 1) + 0.9999f);
			args.Add("easetype", m_eEaseType);
			args.Add("looptype", m_eLoopType);
			args.Add("time", m_fDuration);
			args.Add("delay", m_fDelay);
			args.Add("ignoretimescale", true);
			args.Add("onupdate", "OnUpdateTween");
			args.Add("oncomplete", "OnCompleteTween");
		
			// The tween is created and then paused at once, so a preset tween only advances after
			// Play calls iTween.Resume.
			iTween.ValueTo(gameObject, args);
			iTween.Pause(gameObject);
			m_bStart = true;
		}
	}

	/// <summary>
	/// 現在のコマからUVアニメーションを開始する.
	/// </summary>
    static public cTweenAnimeUV Begin(GameObject go, float duration, int coordinate)
	{
		cTweenAnimeUV alpha = cUiTweener.Begin<cTweenAnimeUV>(go, duration);
		// The start frame comes from the current texture offset, so the animation resumes from the
		// frame now shown.
		alpha.m_nFrom = (int)alpha.value;

		// A zero or negative duration applies the final frame right away and disables the
		// component.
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
		m_nFrom = (int)value;
	}

	/// <summary>
	/// Tween の終了値を現在の値にする.
	/// </summary>
	public override void SetEndToCurrentValue ()
	{

	}

	/// <summary>
	/// Tween の計算.
	/// </summary>
	protected override void OnUpdate (float factor, bool is_finished)
	{
		// The factor 0..1 spans the frames from the start frame to the last; truncation keeps the
		// result at or below the last index, for example 7 on a 4x2 sheet.
		value = m_nFrom + (int)(((m_Partition.x * m_Partition.y - 1 - m_nFrom) + 0.9999f) * factor);
	}

	/// <summary>
	/// Called by iTween through the "onupdate" name, so renaming this method breaks the preset
	/// tween.
	/// </summary>
	protected void OnUpdateTween(float value)
	{
		this.value = (int)value;
	}

	/// <summary>
	/// Tween 終了.
	/// </summary>
	protected void OnCompleteTween()
	{
		// Looping tweens never raise the finished callback or disable the component here.
		if (m_eLoopType != iTween.LoopType.none)
			return;
		if (m_pOnFinished != null)
			m_pOnFinished.Invoke();
		enabled = false;
	}

	/// <summary>
	/// エディター上での値の変更処理（ここに来るタイミングは、色々）.
	/// </summary>
	void OnValidate()
	{
		// Clamping to 1 keeps the frame division and modulo off zero.
		if (m_Partition.x < 1)
			m_Partition.x = 1;
		if (m_Partition.y < 1)
			m_Partition.y = 1;
	}
}
