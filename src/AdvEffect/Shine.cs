/*
 * Plays one sparkle per activation. OnEnable rolls a random lifetime (0.3–1 s), a position within
 * ±320 on each axis and a peak scale (0.5–2), then starts Run. Run grows the scale from 0 to the
 * peak over the first 20% of the lifetime and shrinks it back to 0 over the remaining 80%, then
 * passes itself to SafeSetActivate(false). Because OnEnable does all of this, each activation gets
 * fresh values and a new coroutine.
 */
using System.Collections;
using UnityEngine;

namespace AdvEffect {
	public class Shine : MonoBehaviour {
		// 最小発動時間
		private const float MinLifeTime = 0.3f;
		// 最大発動時間
		private const float MaxLifeTime = 1f;
		// 表示位置の左端
		private const float MinX = -320f;
		// 表示位置の右端
		private const float MaxX = 320f;
		// 表示位置の下端
		private const float MinY = -320f;
		// 表示位置の上端
		private const float MaxY = 320f;
		// 最小表示倍率
		private const float MinScale = 0.5f;
		// 最大表示倍率
		private const float MaxScale = 2f;

		// このキラキラの発動時間
		private float lifeTime;
		// これまでの経過時間
		private float passed;
		// このキラキラの表示位置
		private Vector2 position;
		// このキラキラの最大表示倍率
		private float scale;

		public void OnEnable() {
			// パラメータを設定
			this.lifeTime = cSystem.GetRandom(MinLifeTime, MaxLifeTime);
			// passed counts fractions of lifeTime, not seconds, so 1 always marks the end whatever
			// lifeTime was rolled. Resetting it here restarts the cycle.
			this.passed = 0f;
			float x = cSystem.GetRandom(MinX, MaxX);
			float y = cSystem.GetRandom(MinY, MaxY);
			this.position = new Vector2(x, y);
			(this.transform as RectTransform).anchoredPosition = this.position;
			this.scale = cSystem.GetRandom(MinScale, MaxScale);
			// Starting at zero scale keeps the sparkle invisible until Run's first step.
			this.transform.localScale = new Vector3(0f, 0f, 0f);
			// コルーチンを開始
			base.StartCoroutine(this.Run());
		}

		/// <summary>
		/// Start runs after the first OnEnable and reapplies the position rolled there.
		/// </summary>
		public void Start() {
			(this.transform as RectTransform).anchoredPosition = this.position;
		}

		private IEnumerator Run() {
			// 20%の時間をかけて表示させる
			while (this.passed < 0.2f) {
				// Example: with lifeTime 0.5, a 0.05 s frame adds 0.1 to passed. InverseLerp(0,
				// 0.2, 0.1) then gives 0.5, which is half the peak scale.
				float t = this.UpdateTime(0f, 0.2f);
				this.UpdateStatus(t);
				yield return null;
			}

			// 残りの80%の時間をかけて非表示にさせる
			while (this.passed < 1f) {
				float t = this.UpdateTime(0.2f, 1f);
				this.UpdateStatus(1 - t);
				yield return null;
			}
			this.SafeSetActivate(false);
		}

		private float UpdateTime(float min, float max) {
			// Dividing by lifeTime normalises elapsed time. lifeTime is at least MinLifeTime, so
			// the divisor is never zero.
			this.passed += Time.deltaTime / this.lifeTime;
			return Mathf.InverseLerp(min, max, this.passed);
		}

		private void UpdateStatus(float t) {
			float scale = t * this.scale;
			this.transform.localScale = new Vector3(scale, scale, 1f);
		}
	}
}
