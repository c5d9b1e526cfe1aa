/*
 * Jitters a UI element: Start stores its anchored position, and every Update moves it to that
 * origin plus a new random offset within ±MaxDiff on each axis.
 */
using UnityEngine;

namespace AdvEffect {
	public class Angry : MonoBehaviour {
		// 最大移動可能量
		private const float MaxDiff = 10f;

		private Vector2 origin;

		private void Start() {
			this.origin = (this.transform as RectTransform).anchoredPosition;
		}

		private void Update() {
			float diffX = cSystem.GetRandom(-MaxDiff, MaxDiff);
			float diffY = cSystem.GetRandom(-MaxDiff, MaxDiff);
			(this.transform as RectTransform).anchoredPosition = this.origin + new Vector2(diffX, diffY);
		}
	}
}
