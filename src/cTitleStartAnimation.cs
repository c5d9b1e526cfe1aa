/*
 * Pulses the alpha of this object's cOutline between 0 and 0.3 on a 2-second cycle, timed in real
 * time from Awake, so timeScale does not affect it.
 */
using UnityEngine;

/// <summary>
/// タイトル：スタートの文字に対するアニメーション
/// </summary>
public class cTitleStartAnimation : cMonoBehaviourEx {

	private const float UnitSecond = 1f;

	private cOutline outline;

	private float timeOffset;

	/// <summary>
	/// 覚醒した直後
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		outline = GetComponent<cOutline>();

		this.timeOffset = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// フレーム更新
	/// </summary>
	protected override void Update()
	{
		base.Update();
		// 2秒周期の円を基にした角度
		float radA = (Time.realtimeSinceStartup - this.timeOffset) * Mathf.PI / cTitleStartAnimation.UnitSecond;
		// 0 ～ 1 に正規化 -π/2 オフセットで 0 から開始させる
		float dist = (Mathf.Sin( radA - 0.5f*Mathf.PI ) + 1f) / 2f;
		// 幅を減らしておく
		dist *= 0.3f;

		// Example: 1 second after Awake, radA is π, the sine is 1 and alpha is 0.3; at 0 and 2
		// seconds it is 0.
		outline.effectColor = Utils.NewColorWithAlpha( outline.effectColor, dist );
	}
}
