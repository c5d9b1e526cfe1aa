/**
	@file	TweenCameraValue.cs
	@brief	カメラの値によるトゥイーン (cTweenFOV, cTweenOrthoSize の共通部)
*/
using UnityEngine;

/*
 * @brief	    Tween of one value of the camera; the subclass names which (field of view,
 *              orthographic size).
 * @class	    cTweenCameraValue
 */
[RequireComponent(typeof(Camera))]
public abstract class cTweenCameraValue<T> : cUiTweener where T : cTweenCameraValue<T>
{
	public float value
	{
		get
		{
			if (m_pCamera == null)
			{
				m_pCamera = GetComponent<Camera>();
			}
			return (m_pCamera) ? GetValue(m_pCamera) : 0f;
		}
		set
		{
			if (m_pCamera == null)
			{
				m_pCamera = GetComponent<Camera>();
			}
			if (m_pCamera)
			{
				SetValue(m_pCamera, value);
			}
		}
	}

	private	Camera	m_pCamera;

	[SerializeField]
	private float		m_fFrom;
	[SerializeField]
	private float		m_fTo;

	// The camera's value this tween animates.
	protected abstract float GetValue(Camera camera);
	protected abstract void SetValue(Camera camera, float value);

	// 即時再生する.
	public static T Begin(GameObject go, float duration, float target)
	{
		var comp		= Begin<T>(go, duration);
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
