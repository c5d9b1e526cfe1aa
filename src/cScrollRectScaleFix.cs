/*
 * Pins the required ScrollRect at its top, with inertia off, until a pointer press starts a
 * possible drag. ResetValue restores the pin, and cPopupCustom calls it when opening.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// HtmlTextの高さが動的に変わるときにScrollRectのスケーリングが目障りなので、
/// ListView
/// ListViewポップアップ
/// ScrollRect
/// の時に内部的にスクロールが効く設定を無くして初期位置に固定する為の処理
/// 
/// ドラッグを起動するマウス情報が必要になるので、
/// </summary>
[DisallowMultipleComponent, AddComponentMenu("Scripts/VIP/ScrollRectScaleFix"), RequireComponent(typeof(ScrollRect))]
public class cScrollRectScaleFix : MonoBehaviour, IInitializePotentialDragHandler {

	private ScrollRect _scrollRect;

	private bool allowScroll;

	private ScrollRect scrollRect {
		get {
			if(_scrollRect == null) {
				_scrollRect = GetComponent<ScrollRect>();
				// Removing the handler before adding it keeps it from being registered twice. The
				// handler is attached only when this getter first runs, which Start triggers
				// through ResetValue.
				_scrollRect.onValueChanged.RemoveListener(OnChangedScrollPosition);
				_scrollRect.onValueChanged.AddListener(OnChangedScrollPosition);
			}
			return _scrollRect;
		}
	}

	void Start() {
		ResetValue();
	}

	void OnChangedScrollPosition(Vector2 position) {
		if(!allowScroll) {
			scrollRect.verticalNormalizedPosition = 1;
		}
	}

	public void OnInitializePotentialDrag(PointerEventData eventData) {
		allowScroll = true;
		scrollRect.inertia = true;
	}

	public void ResetValue() {
		allowScroll = false;
		scrollRect.inertia = false;
		scrollRect.verticalNormalizedPosition = 1;
	}
}
