/**
	@file	TweenFOV.cs
	@brief	カメラの視野角によるトゥイーン
*/
using UnityEngine;

/*
 * @brief	    Tween FOV: the camera's field of view
 * @class	    cTweenFOV
 */
[AddComponentMenu("Scripts/Behaviour/UserInterface/TweenFOV")]
[RequireComponent(typeof(Camera))]
public class cTweenFOV : cUiTweener
{
	public float value
	{
		get
		{
			if (m_pCamera == null)
			{
				m_pCamera = GetComponent<Camera>();
			}
			return (m_pCamera) ? m_pCamera.fieldOfView : 0f;
		}
		set
		{
			if (m_pCamera == null)
			{
				m_pCamera = GetComponent<Camera>();
			}
			if (m_pCamera)
			{
				m_pCamera.fieldOfView = value;
			}
		}
	}

	private	Camera	m_pCamera;

	[SerializeField]
	private float		m_fFrom;
	[SerializeField]
	private float		m_fTo;

	// 即時再生する.
	public static cTweenFOV Begin(GameObject go, float duration, float target)
	{
		var comp		= Begin<cTweenFOV>(go, duration);
		// Animates from the current value to the target.
		comp.m_fFrom	= comp.value;
		comp.m_fTo		= target;

		// A zero or negative duration applies the end value at once and disables the component.
		if (duration <= 0f)
		{
			comp.Animation(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	// 開始状態を現在の状態で更新する.
	public override void SetStartToCurrentValue() { m_fFrom = value; }

	// 終了状態を現在の状態で更新する.
	public override void SetEndToCurrentValue() { m_fTo = value; }

	// 効果を更新する.
	protected override void OnUpdate(float factor, bool is_finished)
	{
		value = Mathf.Lerp(m_fFrom, m_fTo, factor);
	}
}
