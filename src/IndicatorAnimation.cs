/*
 * Spins the element about Z at −360° per second of game time. Example: Time.time 1.25 gives −450 %
 * 360 = −90°.
 */
using UnityEngine;

/// <summary>
/// インジケータアニメーション
/// </summary>
public class IndicatorAnimation : cMonoBehaviourEx
{
	private RectTransform _tf;

	/// <summary>
	/// 対象トランスフォーム
	/// </summary>
	private RectTransform tf
	{
		get
		{
			if (_tf == null) {
				_tf = transform as RectTransform;
			}
			return _tf;
		}
	}
	
	protected override void Update()
	{
		base.Update();

		float t = (float) (Time.time * -360d % 360d);
		tf.SetAngleZ(t);
	}
}
