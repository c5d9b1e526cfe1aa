/*
 * Runs a popup's open and close animation, tracking a four-value State so that Escape only closes
 * the popup after the open fade has finished. Open activates the object and, if a title is given,
 * sets it. It then calls OnOpenPopup on components of this GameObject that implement
 * cPopupCustom.IOnOpenPopup, and fades the frame in. Close plays the click sound, fades the frame
 * out and deactivates the object at the end. The four UnityEvents fire at the start and end of
 * each fade, and the frame needs a CanvasGroup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[DisallowMultipleComponent, AddComponentMenu("Scripts/VIP/LargePopup")]
public class cLargePopup : cMonoBehaviourEx {
	private enum State {
		Closed,
		Opening,
		Opened,
		Closing,
	}
	/// <summary>
	/// Both fades last 0.3 s and scale the frame between 0.95 and 1; at eased progress 0.5 the
	/// scale is Lerp(0.95, 1, 0.5) = 0.975.
	/// </summary>
	private const float FadeTime = 0.3f;
	private const float FadeScale = 0.95f;

	public GameObject frame;
	public cText titleText;
	public Button closeButton;
	public UnityEvent onOpen;
	public UnityEvent onOpened;
	public UnityEvent onClose;
	public UnityEvent onClosed;

	private State status;

	protected override void Awake() {
		base.Awake();
		status = State.Closed;

		closeButton.onClick.AddListener(Close);

	}

	protected override void Update() {
		base.Update();

		// エスケープキーで閉じれるように調整
		if(Input.GetKeyDown(KeyCode.Escape) && status == State.Opened) {
			Close();
		}
	}

	public void Open(string title = null) {
		status = State.Opening;

		onOpen.Invoke();

		// ポップアップOnOpenイベント
		gameObject.SafeSetActivate();
		if(title != null) {
			titleText.SetMessage(title);
		}
		ExecuteEvents.Execute<cPopupCustom.IOnOpenPopup>(
			gameObject,
			null,
			(receiver, eventData) => { receiver.OnOpenPopup(); }
		);

		var tf = frame.transform as RectTransform;
		var cg = frame.GetComponent<CanvasGroup>();

		// よくわからないがOpenイベントを拾えないのでここで初期化
		tf.SetLocalScale(0.0f);

		StartCoroutine(
			Utils.UpdateForSecond(
				FadeTime,
				(f) => {
					// ここでフェードする
					var a = Tween.EaseOutQuad(f);

					cg.alpha = a;
					tf.SetLocalScale(Mathf.Lerp(FadeScale, 1.0f, a));
				}, () => {

					// ポップアップOpendイベント
					status = State.Opened;
					onOpened.Invoke();
				}
			)
		);
	}

	public void Close() {
		// 閉じるときにも音を鳴らす
		CommonResource.PlayClick();

		status = State.Closing;
		onClose.Invoke();

		var tf = frame.transform as RectTransform;
		var cg = frame.GetComponent<CanvasGroup>();

		StartCoroutine(
			Utils.UpdateForSecond(
				FadeTime,
				(f) => {
					// ここでフェードする
					var a = Tween.EaseInQuad(f);

					cg.alpha = 1.0f - a;
					tf.SetLocalScale(Mathf.Lerp(1.0f, FadeScale, a));
				}, () => {
					gameObject.SafeSetActivate(false);
					status = State.Closed;
					onClosed.Invoke();
				}
			)
		);
	}

}
