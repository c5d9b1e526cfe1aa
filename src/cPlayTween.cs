/*
 * Plays a group of cUiTweener components on a target object when a chosen UI event arrives. Each
 * event handler calls Play(true) only if its event matches m_eTrigger. Play collects the tweeners
 * on the target, or its children, whose group matches m_nTweenGroup, then sets the direction,
 * starts them and counts them in m_nActive. Each tweener's finish callback counts down, and the
 * last one raises m_pOnFinished. When a disable condition is set, Update watches the collected
 * tweeners and deactivates the target once all have stopped, unless one ran opposite to the
 * configured direction.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Library.Common;

/// <summary>
/// XUI Tween クラス.
/// </summary>
[AddComponentMenu("Scripts/Behaviour/UserInterface/PlayTween")]
public class cPlayTween : cMonoBehaviourEx
											, IPointerEnterHandler
											, IPointerExitHandler
											, IPointerDownHandler
											, IPointerUpHandler
											, IPointerClickHandler
											, IMoveHandler
											, ISelectHandler
											, IDeselectHandler
											, IUpdateSelectedHandler
											, ISubmitHandler
											, ICancelHandler
											, IBeginDragHandler
											, IEndDragHandler
											, IDragHandler
											, IDropHandler
											, IScrollHandler
{

	#region private -

	[SerializeField]
	private GameObject m_pTarget = null;

	/// <summary>
	/// Only tweeners with this TweenGroup are played, reset or watched.
	/// </summary>
	[SerializeField]
	private Int32 m_nTweenGroup = 0;

	[SerializeField]
	private Library.Common.cnxDefine.eTrigger m_eTrigger = Library.Common.cnxDefine.eTrigger.Click;

	[SerializeField]
	private Library.Common.cnxDefine.eDirection m_eDirection = Library.Common.cnxDefine.eDirection.Forward;

	/// <summary>
	/// Forces each played tweener back to its start before playing; the next flag does so only for
	/// tweeners already stopped. Neither applies in Toggle mode.
	/// </summary>
	[SerializeField]
	private Boolean m_bResetOnPlay = false;

	[SerializeField]
	private Boolean m_bResetIfDisabled = false;

	[SerializeField]
	private UnityEngine.Events.UnityEvent m_pOnFinished = new UnityEngine.Events.UnityEvent();

	[SerializeField]
	private cnxDefine.eEnableCondition m_eIfDisabledOnPlay;

	[SerializeField]
	private cnxDefine.eDisableCondition m_eDisableWhenFinished = cnxDefine.eDisableCondition.DoNotDisable;

	[SerializeField]
	private Boolean m_bIncludeChildren = false;

	/// <summary>
	/// Tweeners started by the last Play that have not yet reported finishing.
	/// </summary>
	private Int32 m_nActive = 0;

	/// <summary>
	/// Tweeners collected by the last Play. Update sets it to null once all have finished, after
	/// which ResetToBegining does nothing until Play runs again.
	/// </summary>
	private cUiTweener[] m_apTween;

	#endregion

	#region MonoBehaviourオーバーライド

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

		// ターゲットが未設定の場合は自身を対象とする.
		if(null == m_pTarget)
		{
			// Play also falls back to this object if it runs before Start.
			m_pTarget = this.gameObject;
		}
	}

	/// <summary>
	/// OnEnable.
	/// </summary> 
	void OnEnable()
	{
	}
	
	/// <summary>
	/// Update.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		//─────────────────────────────────────
		// チェック：アクティブ状態.
		//─────────────────────────────────────
		if(cnxDefine.eDisableCondition.DoNotDisable != m_eDisableWhenFinished
		 	&& null != m_apTween)
		{		
			// 終了判定.
			Boolean btFinished = true;

			// アクティブ方向判定演算子.
			Boolean btForward = true;

			// 演算.
			foreach(cUiTweener tween in m_apTween)
			{
				// 所属グループ番号が異なる場合はスルーする.
				if(tween.TweenGroup != m_nTweenGroup)
				{
					continue;
				}

				// 処理中は以下の処理を行わない.
				if(tween.enabled)
				{
					// A tweener that is still enabled counts as running, so the target stays
					// active and the check repeats next frame.
					btFinished = false;
					break;
				}

				// 設定方向と逆ならば無効化処理の方向をリバースする.
				if(tween.Direction != m_eDirection)
				{
					// Any tweener whose direction differs from m_eDirection marks the run as
					// reverse, and the target is then kept active.
					btForward = false;
				}
			}
			
			// 終了状態であれば.
			if(btFinished)
			{
				// 非アクティブ化指示.
				if(btForward && null != m_pTarget)
				{
					// Two stopped group tweeners, both with the configured direction, give
					// btForward true and the target is deactivated; if one had the other direction
					// it would stay active. Either way the watch list is cleared, so this runs
					// once per Play.
					m_pTarget.SetActive(false);
				}
				// 監視中のtweenをリセット.
				m_apTween = null;
			}
		}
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
	#endregion

	#region public -

	/// <summary>
	/// Tween状態を初期化する.
	/// @note 方向の変更に用いる.
	/// </summary>
	public void ResetToBegining()
	{

		// tween未設定状態の場合は処理しない.
		if(null == m_apTween)
		{
			return;
		}

		// tween演算.
		foreach(cUiTweener tween in m_apTween)
		{
			// 所属グループ番号が異なる場合はスルーする.
			if(tween.TweenGroup != m_nTweenGroup)
			{
				continue;
			}
			
			// tweenの状態初期化.
			tween.ResetToBeginning();
		}	

	}

	/// <summary>
	/// 指定方向にTweenを開始する.
	/// </summary>
	/// <param name="forward">Forward.</param>
	public void Play(Boolean forward)
	{

		// active数を0で初期化.
		m_nActive = 0;

		// ターゲット設定後または自身.
		GameObject goTarget_ = (null != m_pTarget) ? m_pTarget : this.gameObject;

		// 非アクティブの場合ここで有効化する.
		if(null != goTarget_ && !goTarget_.activeSelf)
		{
			// A hidden target is activated only under EnableThenPlay; otherwise Play returns here
			// without starting anything.
			if(cnxDefine.eEnableCondition.EnableThenPlay != m_eIfDisabledOnPlay)
			{
				return;
			}
			
			goTarget_.SetActive(true);
		}

		// Tweenを取得.
		m_apTween = m_bIncludeChildren ? goTarget_.GetComponentsInChildren<cUiTweener>() : goTarget_.GetComponents<cUiTweener>();

		// player不在の場合は実行しない.
		if(null == m_apTween)
		{
			return;
		}
		// With no tweeners at all, the target is hidden at once when a disable condition is set,
		// since no finish will ever be reported.
		if(0 == m_apTween.Length)
		{
			// 非アクティブ化する状態であれば.
			if(cnxDefine.eDisableCondition.DoNotDisable != m_eDisableWhenFinished)
			{
				// 非アクティブ化する.
				m_pTarget.SetActive(false);
			}
			
			return;
		}
		

		// ターゲット有効化済みフラグ.
		Boolean btEnable = false;

		// 再生方向指定.
		if(cnxDefine.eDirection.Reverse == m_eDirection)
		{
			// Reverse flips the requested direction, so PlayForward then plays backward; Toggle
			// leaves it unchanged and uses Switch instead.
			forward = !forward;
		}

		// tween演算.
		foreach(cUiTweener tween in m_apTween)
		{
			// 所属グループ番号が異なる場合はスルーする.
			if(tween.TweenGroup != m_nTweenGroup)
			{
				continue;
			}
			
			// ターゲットが非アクティブの場合.
			if(!btEnable && null != goTarget_ && !goTarget_.activeSelf)
			{
				btEnable = true;

				// activeかする.
				goTarget_.SetActive(true);
			}
			
			// アクティブ数の加減算.
			++m_nActive;

			// 変化の方向を確認する.
			if(cnxDefine.eDirection.Toggle == m_eDirection)
			{
				// アクションを登録する (once, however often Play is called).
				tween.RemoveOnFinished(OnFinished);
				tween.AddOnFinished(OnFinished);

				// 状態閲覧(スイッチング)する.
				tween.Switch();
			}
			else
			{
				// A tweener is reset first when m_bResetOnPlay is set, or when m_bResetIfDisabled
				// is set and the tweener is not currently running.
				if(m_bResetOnPlay || (m_bResetIfDisabled && !tween.enabled))
				{
					tween.ResetToBeginning();
				}
				
				// アクションを登録する (once, however often Play is called).
				tween.RemoveOnFinished(OnFinished);
				tween.AddOnFinished(OnFinished);
				
				// 再生する.
				tween.Play(forward);
			}
		}
	}
	
	/// <summary>
	/// Play Forward.
	/// </summary>
	public void PlayForward()
	{
		Play(true);
	}
	
	/// <summary>
	/// Play reverse.
	/// </summary>
	public void PlayReverse()
	{
		Play(false);
	}
	
	/// <summary>
	/// 任意の通知を処理する.
	/// </summary>
	/// <param name="subject">Subject.</param>
	/// <returns>基底クラスの処理結果</returns>
	public override Boolean Notify(cMonoBehaviourEx subject)
	{
		return (base.Notify(subject));
	}
	#endregion

	#region private -
	/// <summary>
	/// 終了した際に処理.
	/// </summary>
	private void OnFinished()
	{
		// Counts down once per finished tweener. With three tweeners started, the third finish
		// brings m_nActive from 1 to 0 and raises m_pOnFinished. Calling Play again before then
		// restarts the count from 0.
		if(--m_nActive == 0)
		{
			// 終了時にデリゲートを呼び出す.
			m_pOnFinished.Invoke();

		}
	}
	#endregion

	#region interface -

	///////////////////////////////////////////////
	// ポインター系インターフェース                  //
	///////////////////////////////////////////////
	public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData e)
	{
		// Every handler passes true, so the actual direction comes from m_eDirection inside Play.
		if(cnxDefine.eTrigger.HoverEnter == m_eTrigger)
		{
			Play(true);
		}
	}

	public void OnPointerExit(UnityEngine.EventSystems.PointerEventData e)
	{
		if(cnxDefine.eTrigger.HoverLeave == m_eTrigger)
		{
			Play(true);
		}
	}

	public void OnPointerDown(UnityEngine.EventSystems.PointerEventData e)
	{
		if(cnxDefine.eTrigger.PressDown == m_eTrigger)
		{
			Play(true);
		}
	}

	public void OnPointerUp(UnityEngine.EventSystems.PointerEventData e)
	{
		if(cnxDefine.eTrigger.PressUp == m_eTrigger)
		{
			Play(true);
		}
	}

	public void OnPointerClick(UnityEngine.EventSystems.PointerEventData e)
	{
		if(cnxDefine.eTrigger.Click == m_eTrigger)
		{
			Play(true);
		}
	}

	public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData e)
	{

		if(cnxDefine.eTrigger.DragEnter == m_eTrigger)
		{
			Play(true);
		}
	}

	public void OnEndDrag(UnityEngine.EventSystems.PointerEventData e)
	{
		if(cnxDefine.eTrigger.DragLeave == m_eTrigger)
		{
			Play(true);
		}
	}

	public void OnDrag(UnityEngine.EventSystems.PointerEventData e)
	{
		// Fires on every drag event while DragOver is selected, calling Play again each time.
		if(cnxDefine.eTrigger.DragOver == m_eTrigger)
		{
			Play(true);
		}
	}

	public void OnDrop(UnityEngine.EventSystems.PointerEventData e)
	{
		if(cnxDefine.eTrigger.DragDrop == m_eTrigger)
		{
			Play(true);
		}
	}

	public void OnScroll(UnityEngine.EventSystems.PointerEventData e)
	{
		if(cnxDefine.eTrigger.Scroll == m_eTrigger)
		{
			Play(true);
		}
	}
	
	///////////////////////////////////////////////
	// モーション系インターフェース                  //
	///////////////////////////////////////////////
	public void OnMove(UnityEngine.EventSystems.AxisEventData e)
	{
		if(cnxDefine.eTrigger.Move == m_eTrigger)
		{
			Play(true);
		}
	}

	///////////////////////////////////////////////
	// セレクト系インターフェース                    //
	///////////////////////////////////////////////
	public void OnSelect(UnityEngine.EventSystems.BaseEventData e)
	{
		if(cnxDefine.eTrigger.SelectEnter == m_eTrigger)
		{
			Play(true);
		}
	}

	public void OnDeselect(UnityEngine.EventSystems.BaseEventData e)
	{
		if(cnxDefine.eTrigger.SelectLeave == m_eTrigger)
		{
			Play(true);
		}
	}

	public void OnUpdateSelected(UnityEngine.EventSystems.BaseEventData e)
	{
		// The event system sends OnUpdateSelected every frame while this object is selected, so
		// the Select trigger calls Play repeatedly.
		if(cnxDefine.eTrigger.Select == m_eTrigger)
		{
			Play(true);
		}
	}

	///////////////////////////////////////////////
	// サブミット系インターフェース                  //
	///////////////////////////////////////////////
	public void OnSubmit(UnityEngine.EventSystems.BaseEventData e)
	{
		if(cnxDefine.eTrigger.Submit == m_eTrigger)
		{
			Play(true);
		}
	}

	public void OnCancel(UnityEngine.EventSystems.BaseEventData e)
	{
		if(cnxDefine.eTrigger.Cancel == m_eTrigger)
		{
			Play(true);
		}
	}
	#endregion

}
