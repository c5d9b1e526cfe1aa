/*
 * Turns elapsed game time since construction into a looping fraction in [0, 1) of period oneTime.
 * Example: oneTime 3 and 7.5 s elapsed give 1.5 / 3 = 0.5.
 */
using UnityEngine;

namespace AdvEffect {
	public class Timer {
		private float oneTime;
		private float originTime;

		public Timer(float oneTime) {
			this.oneTime = oneTime;
			this.originTime = Time.time;
		}

		public float proportion {
			get;
			private set;
		}

		public float Update() {
			// oneTime must be positive; with 0, the float remainder and division yield NaN.
			this.proportion = (Time.time - this.originTime) % this.oneTime / this.oneTime;
			return this.proportion;
		}
	}
}
