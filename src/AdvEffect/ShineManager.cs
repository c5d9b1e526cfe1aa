/*
 * Keeps up to MaxCount children alive as a sparkle pool. Each frame it passes the first inactive
 * child to SafeSetActivate(true) and stops there. Only when every child is active and fewer than
 * 20 exist does it spawn a new shinePrefab instance under itself, at most one per CreateInterval.
 */
using UnityEngine;

namespace AdvEffect {
	public class ShineManager : MonoBehaviour {
		// キラキラの最大発生数
		private const int MaxCount = 20;
		// キラキラの発生間隔
		private const float CreateInterval = 0.5f;

		[SerializeField]
		private GameObject shinePrefab;

		/// <summary>
		/// wait starts at 0, so the first spawn happens at once. It only counts down on frames
		/// where a spawn is allowed but every child is active.
		/// </summary>
		private float wait;

		private void Update() {
			// 非表示のキラキラから1つ探す
			for (int i = 0; i < this.transform.childCount; ++i) {
				Transform t = this.transform.GetChild(i);
				if (!t.gameObject.activeSelf) {
					// At most one child is reactivated per frame, because the method returns right
					// after it.
					t.SafeSetActivate(true);
					return;
				}
			}

			// 見つからなかったら作る（表示制限あり）
			if (this.transform.childCount < MaxCount) {
				// 新しく作るのは一定の間隔ごと
				if (this.wait <= 0) {
					Utils.InstantiateWithParent(this.shinePrefab, this);
					this.wait = CreateInterval;
				} else {
					this.wait -= Time.deltaTime;
				}
			}
		}
	}
}
