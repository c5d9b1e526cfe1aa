/*
 * Starts a fade-in on the cFade component of a chosen object, passing colour, duration, delay and
 * easing. finishEvent is sent from the fade's completion callback. The action finishes right after
 * starting the fade, so the event comes later from that callback.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// cFade.FadeIn()の操作をFSMから操作できるようにアクションにする
	/// </summary>
	[ActionCategory("DORRELOR Unique")]
	public sealed class DORRELOR_FadeIn : ComponentAction<cFade>
	{
		[CheckForComponent(typeof(cFade))]
		public FsmGameObject gameObject;
		[RequiredField]
		public FsmColor fadeColor;
		[RequiredField]
		[HasFloatSlider( 0f, 10f )]
		public FsmFloat time;
		[RequiredField]
		[HasFloatSlider( 0f, 10f )]
		public FsmFloat delay;
		public FsmEvent finishEvent;
		public iTween.EaseType easeType = iTween.EaseType.linear;
		
		public override void Reset()
		{
			fadeColor	= null;
			time		= 0.5f;
			delay		= 0f;
			finishEvent	= null;
		}
		
		public override void OnEnter()
		{
			// If the object or its cFade is missing, Finish is never called and the action stays
			// active.
			if (gameObject != null) {
				GameObject	owner	= gameObject.Value;
				if (owner != null) {
					cFade	fade	= owner.GetComponent<cFade>();
					if (fade != null) {
						fade.FadeColor	= fadeColor.Value;
						fade._fTime		= time.Value;
						fade.Delay		= delay.Value;
						fade.EaseType	= easeType;
						
						// Clearing first removes completion handlers attached by earlier runs, so
						// each fade-in sends the event once.
						fade.ClearFadeInCompleteEvent();
						fade.AttachFadeInCompleteEvent (
							() => {
								Fsm.Event(finishEvent);
							}
						);
						fade.FadeIn();
						Finish();
					}
				}
			}
		}
	}
}
