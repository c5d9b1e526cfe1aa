/*
 * Pulses a UI element on a 3-second Timer loop. Start hides every child Image. Each frame, the
 * loop fraction t then scales the element from 0 toward MaxScale and fades the Images in and out
 * along sin(πt).
 */
using UnityEngine;
using UnityEngine.UI;

namespace AdvEffect {
	public class Heart : MonoBehaviour {
		// 発光周期
		private const float OneTime = 3f;
		// 最大拡大率
		private const float MaxScale = 1.2f;

		private Image[] images;
		private Timer timer;

		private void Start() {
			this.images = base.GetComponentsInChildren<Image>();
			this.timer = new Timer(OneTime);
			foreach (var image in this.images) {
				Utils.SetAlpha(image, 0f);
			}
		}

		private void Update() {
			float t = this.timer.Update();
			// 数値を滑らかに変化させる
			float scale = t * MaxScale;
			// Example: t = 0.5 gives alpha 1 and scale 0.6. When t wraps back to 0, the scale
			// snaps from near 1.2 to 0 while alpha is already near 0.
			float alpha = Mathf.Sin(t * Mathf.PI);
			// アニメーション
			foreach (var image in this.images) {
				Utils.SetAlpha(image, alpha);
			}
			this.transform.localScale = new Vector3(scale, scale, 1f);
		}
	}
}
