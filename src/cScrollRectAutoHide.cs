/*
 * On every scroll change, marks each child of the ScrollRect content as inside or outside the
 * visible band and applies the chosen HideMode to it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[DisallowMultipleComponent, RequireComponent(typeof(ScrollRect)), AddComponentMenu("Scripts/VIP/ScrollRectAutoHide")]
public class cScrollRectAutoHide : MonoBehaviour {

	public enum HideMode {
		Transparent,
		Inactivate,
		Destroy,
	}

	public HideMode hideMode;

	private ScrollRect _scrollRect;
	private ScrollRect scrollRect { get { if(_scrollRect == null) { _scrollRect = GetComponent<ScrollRect>(); } return _scrollRect; } }

	void Awake() {
		scrollRect.onValueChanged.AddListener(Exec);
	}

	void Exec(Vector2 v) {
		var content = scrollRect.content;
		var region = scrollRect.viewport;

		var upper = content.anchoredPosition.y;
		var lower = upper + region.rect.height;

		Action<GameObject, bool> action = GetAction(hideMode);

		foreach(RectTransform child in content.transform) {
			var height = child.rect.height;
			// A child counts as inside when its downward offset lies within the viewport widened
			// by the child's own height. With content at 500, a viewport 800 tall and a child 100
			// tall at y -1350, 1350 falls within 400 to 1400.
			var isIn = Utils.IsBetween(-child.anchoredPosition.y, upper - height, lower + height);
			action.Invoke(child.gameObject, isIn);
		}
	}

	static Action<GameObject, bool> GetAction(HideMode mode) {
		switch(mode) {
		case HideMode.Transparent: return ApplyTransparent;
		case HideMode.Inactivate: return ApplyInactivate;
		case HideMode.Destroy: return ApplyDestroy;
		default: return null;
		}
	}

	static void ApplyTransparent(GameObject go, bool s) {
		go.GetComponent<CanvasGroup>().alpha = s ? 1.0f : 0.0f;
	}

	static void ApplyInactivate(GameObject go, bool s) {
		go.SafeSetActivate(s);
	}

	static void ApplyDestroy(GameObject go, bool s) {
		if(!s) {
			// A destroyed child stays gone, unlike in the other two modes, which switch a child
			// back when it scrolls into view.
			Destroy(go);
		}
	}

}
