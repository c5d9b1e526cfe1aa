/*
 * Rocks the element about Z on a 1-second Timer loop: while the fraction t is below 0.5 it passes
 * +R (50) to SetLocalAngleZ, otherwise −R.
 */
using UnityEngine;

namespace AdvEffect {
	public class Laugh : MonoBehaviour {
		// 回転周期
		private const float OneTime = 1f;
		// 回転距離
		private const float R = 50f;

		private Timer timer;

		private void Start() {
			this.timer = new Timer(OneTime);
		}

		private void Update() {
			float t = this.timer.Update();
			// アニメーション
			this.transform.SetLocalAngleZ(t < 0.5f ? R : -R);
		}
	}
}
