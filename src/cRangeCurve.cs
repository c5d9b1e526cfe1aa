/*
 * Serializable curve wrapper whose output is the curve value at a time clamped to 0..1, multiplied
 * by a scale.
 */
using UnityEngine;
using System;


/// <summary>
/// MinMaxが0.0～1.0の範囲でしか設定できないAnimationCurve
/// </summary>
[Serializable]
public class cRangeCurve {

	[SerializeField]
	private float				m_Scale					= 1.0f;
	[SerializeField]
	private AnimationCurve		m_Curve					= AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);


	public cRangeCurve()
		: this(1.0f, AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f)) {
	}
	
	
	public cRangeCurve(float scale, AnimationCurve curve) {
		this.m_Scale = scale;
		this.m_Curve = curve;
	}
	
	
	public float Scale {
		get { return m_Scale; }
		// Only this setter clamps the scale to 0..1; the constructor stores it unchecked.
		set {
			m_Scale = value;
			m_Scale = m_Scale > 1.0f	? 1.0f :
				m_Scale < 0.0f ? 0.0f :
				m_Scale;
		}
	}
	
	
	public AnimationCurve Curve {
		get { return m_Curve; }
		set { m_Curve = value; }
	}
	
	
	/// <summary>
	/// For example, with scale 0.5 and the linear curve, t 1.4 is clamped to 1 and the result is
	/// 0.5.
	/// </summary>
	public float GetValue(float t) {
		t = Mathf.Clamp01(t);
		return m_Curve.Evaluate(t) * m_Scale;
	}
}
