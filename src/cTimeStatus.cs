/*
 * Shows the remaining date time as mm:ss, held at zero once it runs out, and redraws only when the
 * whole-second value changes.
 */
using System;

/// <summary>
/// 時刻ステータス
/// </summary>
public class cTimeStatus : cMonoBehaviourEx
{
	/// <summary>
	/// 値
	/// </summary>
	public cText valueText;

	private int prevSecond = 0;

	/// <summary>
	/// フレーム更新
	/// </summary>
	protected override void Update()
	{
		base.Update();

		TimeSpan span = VIP.GetDateRemainTime();
		if( span.TotalSeconds < 0 ) {
			span = new TimeSpan( 0 );
		}

		int second = (int)span.TotalSeconds;
		if( second != prevSecond ) {
			prevSecond = second;

			// Minutes wrap after 59: 3725 seconds shows 02:05.
			valueText.SetMessage( new DateTime( 0 ).Add( span ).ToString( "mm:ss" ), true );
		}
	}
}
