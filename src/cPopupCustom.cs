/*
 * Drives the cPopup on the same object, opened either dynamically with IsAutoDestroy set or
 * statically, in which case it stays alive and is deactivated on close. Both paths run OpenCommon,
 * which resets any cScrollRectScaleFix below it and switches to the SoftScaleFade pop type. It
 * then notifies IOnOpenPopup components on this object, registers onClosed for the Closed action,
 * moves the popup to its last sibling slot and opens it. SoftScaleFadeIn and SoftScaleFadeOut
 * animate the direct children named BackGround and Frame, then send TRANSITION to the
 * PlayMakerFSM.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[DisallowMultipleComponent, RequireComponent(typeof(cPopup)), AddComponentMenu("Scripts/VIP/PopupCustom")]
public class cPopupCustom : cMonoBehaviourEx {
	private const float SSF_Time = 0.15f;
	private const float SSF_Scale = 0.9f;
	private const float SSF_BGAlpha = 0.5f;

	// Popupが閉じられたときのEvent定義
	[SerializeField]
	public UnityEvent onClosed;

	public interface IOnOpenPopup : IEventSystemHandler {
		void OnOpenPopup();
	}

	private cPopup _popup;

	public cText scrollableText;

	public cPopup popup {
		get {
			if(_popup == null) {
				_popup = GetComponent<cPopup>();
			}
			return _popup;
		}
	}


	protected override void Update() {
		base.Update();

		// エスケープキーで閉じれるように調整
		if(Input.GetKeyDown(KeyCode.Escape)) {
			// A popup without a visible close button ignores Escape.
			if(popup.IsVisibleCloseButton()) {
				Close();
			}
		}
	}

	/// <summary>
	/// Popupの共通初期化処理
	/// </summary>
	void OpenCommon() {
		// CustomPopupごとの処理
		OnOpen_ScrollRectText();

		// ここを使わないとRectTransferが正常に動作しない
		popup.PopType = cPopup.ePopType.SoftScaleFade;
		popup.IsManualHeightChange = true;

		// ポップアップOnOpenイベント
		ExecuteEvents.Execute<IOnOpenPopup>(
			gameObject,
			null,
			(receiver, eventData) => { receiver.OnOpenPopup(); }
		);

		// Closedタイミングのイベント設定
		popup.AddActionEvent(
			cPopup.eActionEventType.Closed,
			() => { onClosed.Invoke(); }
		);

		// いつでもこのPopupを一番手前に出すための処理
		transform.SetSiblingIndex(transform.parent.childCount - 1);

		popup.Open();
	}

	/// <summary>
	/// カスタムフレーム用Popupオープン
	/// </summary>
	public void OpenDynamic() {
		popup.gameObject.SafeSetActivate();
		popup.IsAutoDestroy = true;
		OpenCommon();
	}

	public void OpenStatic() {
		popup.gameObject.SafeSetActivate();
		popup.DisableClosedOfInit = true;
		popup.IsAutoDestroy = false;
		popup.AddActionEvent(
			cPopup.eActionEventType.Closed,
			() => { popup.gameObject.SafeSetActivate(false); }
		);
		OpenCommon();
	}

	public void Close() {
		popup.Close();
	}

	public void CloseImmediate() {
		popup.CloseImmediate();
	}

	public void SetScrollableText(string source) {
		scrollableText.SetMessage(source);
		// The parent rect's height is then set to the text's preferred height, so the scroll area
		// fits all of the text.
		var height = scrollableText.GetComponent<Text>().preferredHeight;
		(scrollableText.transform.parent as RectTransform).SetSizeDeltaY(height);
	}

	private void OnOpen_ScrollRectText() {
		var sr = GetComponentInChildren<cScrollRectScaleFix>();
		if(sr != null) {
			sr.ResetValue();
		}
	}


	public void SoftScaleFadeIn() {
		var bg = transform.Find("BackGround").GetComponent<Image>();
		var frame = transform.Find("Frame");
		var cg = frame.GetComponent<CanvasGroup>();
		var tf = frame.transform;

		bg.SetAlpha(0);
		cg.alpha = 0.0f;

		tf.SetLocalScale(SSF_Scale);

		StartCoroutine(
			Utils.UpdateForSecond(
				SSF_Time,
				(t) => {
					var a = Tween.EaseOutQuad(t);
					// Background alpha follows raw t, capped at 0.5: at t = 0.3 it is 0.3, and
					// from t = 0.5 on it stays 0.5. On fade out, 1 - t holds it at 0.5 until t =
					// 0.5, then it falls to 0.
					bg.SetAlpha(Mathf.Clamp(t, 0.0f, SSF_BGAlpha));
					cg.alpha = a;
					tf.SetLocalScale(Mathf.Lerp(SSF_Scale, 1.0f, a));
				}, () => {
					// アニメ終了。
					GetComponent<PlayMakerFSM>().SendEvent("TRANSITION");
				}
			)
		);
	}

	public void SoftScaleFadeOut() {
		var bg = transform.Find("BackGround").GetComponent<Image>();
		var frame = transform.Find("Frame");
		var cg = frame.GetComponent<CanvasGroup>();
		var tf = frame.transform;

		StartCoroutine(
			Utils.UpdateForSecond(
				SSF_Time,
				(t) => {
					var a = Tween.EaseInQuad(t);
					bg.SetAlpha(Mathf.Clamp(1.0f - t, 0.0f, SSF_BGAlpha));
					cg.alpha = 1.0f - a;
					tf.SetLocalScale(Mathf.Lerp(1.0f, SSF_Scale, a));
				}, () => {
					tf.SetLocalScale(0.0f);
					// アニメ終了。
					GetComponent<PlayMakerFSM>().SendEvent("TRANSITION");
				}
			)
		);
	}
}
