/*
 * Animates a sweeping shadow on a loading graphic: a Shadow is added in Awake, and each frame its
 * horizontal offset and alpha follow a cosine over a three-second cycle.
 */
using UnityEngine;
using UnityEngine.UI;

public class cLoadingAnimation : cMonoBehaviourEx
{
	const float CycleTime = 3f;
	const float XDistance = 20f;
	const float MaxAlpha = 0.2f;

	Shadow shadow;
	float timeOffset;

	protected override void Awake()
	{
		base.Awake();
		this.shadow = gameObject.AddComponent<Shadow>();
		this.shadow.effectDistance = new Vector2(0f, -10f);
		this.shadow.effectColor = new Color(0.6f, 0.6f, 0.6f, 0f);
		// Cycle time is measured from when the component woke.
		this.timeOffset = Time.time;
	}

	protected override void Update()
	{
		base.Update();

		// 時間経過によるx位置
		var x = Mathf.Cos((Time.time - this.timeOffset) / CycleTime % 1f * Mathf.PI);

		// 位置
		this.shadow.effectDistance = new Vector2(x * XDistance, this.shadow.effectDistance.y);

		// 透明度
		var alpha = 1f - Mathf.Abs(x);
		this.shadow.effectColor = this.shadow.effectColor.NewColorWithAlpha(alpha * MaxAlpha);
	}
}
