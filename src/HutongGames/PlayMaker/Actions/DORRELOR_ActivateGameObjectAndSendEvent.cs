/*
 * Sets the owner target's active state, sends sendEvent to eventTarget and finishes, all within
 * OnEnter. While it sets the state, it records in duplicateActive whether any object it touched
 * was already in the requested state. When nonDuplicateEvent is set, that case suppresses the
 * event. OnExit can set the last object to the inverse of activate when resetOnExit is on.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("DORRELOR Unique")]
	public sealed class DORRELOR_ActivateGameObjectAndSendEvent : FsmStateAction
	{
		[Tooltip("The GameObject to activate/deactivate.")]
		[RequiredField]
		public FsmOwnerDefault gameObject;
		
		[Tooltip("Check to activate, uncheck to deactivate Game Object.")]
		[RequiredField]
		public FsmBool activate;
		
		[Tooltip("Recursively activate/deactivate all children.")]
		public FsmBool recursive;
		
		[Tooltip("Reset the game objects when exiting this state. Useful if you want an object to be active only while this state is active.\nNote: Only applies to the last Game Object activated/deactivated (won't work if Game Object changes).")]
		public bool resetOnExit;
		
		[Tooltip("Where to send the event.")]
		public FsmEventTarget eventTarget;
		
		[RequiredField]
		[Tooltip("The event to send. NOTE: Events must be marked Global to send between FSMs.")]
		public FsmEvent sendEvent;
		
		// ----------------------------------------
		[Tooltip("アクティブ状態重複時のイベント発行")]
		public bool nonDuplicateEvent;
		
		
		// ----------------------------------------
		GameObject activatedGameObject;
		private DelayedEvent delayedEvent = null;
		
		private bool duplicateActive;
		
		public override void Reset()
		{
			gameObject = null;
			eventTarget = null;
			activate = true;
			recursive = false;
			resetOnExit = false;
			sendEvent = null;
			
			nonDuplicateEvent = false;
		}
		
		public override void OnEnter()
		{
			DoActivateGameObject();
			
			// Send event
			if (!this.duplicateActive || !nonDuplicateEvent) Fsm.Event(eventTarget, sendEvent);
			
			// Cleared after the send decision so each entry starts from false; with no target
			// object the flag stays false and the event is always sent.
			duplicateActive = false;
			
			Finish();
		}


		public override void OnExit()
		{
			if (activatedGameObject == null)
			{
				return;
			}
			
			if (resetOnExit)
			{
				if (recursive.Value)
				{
					SetActiveRecursively(activatedGameObject, !activate.Value);
				}
				else
				{
					activatedGameObject.SetActive(!activate.Value);
				}
			}
		}
		
		void DoActivateGameObject()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
			{
				return;
			}
			
			if (recursive.Value)
			{
				SetActiveRecursively(go, activate.Value);
			}
			else
			{
				if (go.activeSelf != activate.Value)
				{
					go.SetActive(activate.Value);
				} else
				{
					this.duplicateActive = true;
				}
			}
			
			activatedGameObject = go;
		}
		
		public void SetActiveRecursively(GameObject go, bool state)
		{
			// Example: activating a tree whose root is inactive but one child is already active
			// sets duplicateActive. With nonDuplicateEvent on, no event is sent even though the
			// root changed.
			if ( go.activeSelf != state )
			{
				go.SetActive( state );
			} else
			{
				this.duplicateActive = true;
			}
			
			foreach (Transform child in go.transform)
			{
				SetActiveRecursively(child.gameObject, state);
			}
		}
	}
}
