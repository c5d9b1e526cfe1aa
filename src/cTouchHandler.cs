/*
 * Raises OnClicked when a press of the primary mouse button or first touch is followed by its
 * release, anywhere on screen. A release with no earlier press seen by this component does
 * nothing.
 */
using UnityEngine;
using UnityEngine.Events;

public class cTouchHandler : cMonoBehaviourEx
{
	public UnityEvent OnClicked;

	bool touching;

	protected override void Update()
	{
		base.Update();
		if(Input.GetMouseButtonDown(0) || IsTouchPhase(TouchPhase.Began))
		{
			touching = true;
		}

		if(Input.GetMouseButtonUp(0) || IsTouchPhase(TouchPhase.Ended))
		{
			if(touching)
			{
				OnClicked.Invoke();
			}
			touching = false;
		}
	}
	
	private static bool IsTouchPhase(TouchPhase phase)
	{
		// Only the first touch is examined, and the touchCount check keeps GetTouch(0) from being
		// called when nothing touches the screen.
		return Input.touchCount > 0 && Input.GetTouch(0).phase == phase;
	}
}
