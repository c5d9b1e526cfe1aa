/*
 * A PlayMaker action that reads a bool variable from an FSM on a target GameObject and sends
 * isTrue or isFalse to match, optionally inverting the variable first. ProcValue does the work.
 * OnEnter runs it once, and if no event was sent and everyFrame is off, it finishes the state;
 * otherwise OnUpdate keeps polling each frame. The FSM found for a GameObject is cached in
 * goLastFrame and fsm.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("DORRELOR Unique")]
	public sealed class DORRELOR_TestFsmBool : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault gameObject;

		[UIHint( UIHint.FsmName )]
		[Tooltip("Optional name of FSM on Game Object")]
		public FsmString fsmName;

		[UIHint(UIHint.FsmBool)]
		[RequiredField]
		public FsmString variableName;

		[Tooltip("Event to send if the Bool variable is True.")]
		public FsmEvent isTrue;

		[Tooltip("Event to send if the Bool variable is False.")]
		public FsmEvent isFalse;

		[Tooltip("Repeat every frame while the state is active.")]
		public bool everyFrame;

		[Tooltip("遷移時に値を反転する")]
		public bool reverseValue;
		
		private GameObject goLastFrame;
		private PlayMakerFSM fsm;

		public override void Reset()
		{
			gameObject = null;
			fsmName = string.Empty;
			isTrue = null;
			isFalse = null;
			everyFrame = true;
            reverseValue = true;
		}

		public override void OnEnter()
		{
			// ProcValue already calls Finish when it sends an event, so this only ends the action
			// when nothing was sent.
			if ( ProcValue() == false )
			{
				if ( everyFrame == false )
				{
					Finish();
				}
			}
			return;
		}

		public override void OnUpdate()
		{
			ProcValue();
		}

		private bool ProcValue()
		{
			// refresh value each frame in case it is being modified by another object
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if ( go == null )
			{
				return false;
			}

			// The FSM lookup runs again only when the target GameObject changes.
			if ( go != goLastFrame )
			{
				goLastFrame = go;
				fsm = ActionHelpers.GetGameObjectFsm( go, fsmName.Value );
			}

			if ( fsm == null )
			{
				return false;
			}

			var variable = fsm.FsmVariables.GetFsmBool( variableName.Value );
			if ( variable == null )
			{
				return false;
			}


			if ( variable.Value == true )
			{
				// If the event for the current value is unset, nothing is sent and false is
				// returned, so polling continues.
				if (isTrue != null)
				{
                    // The variable is flipped before the event, so the next state reads the
                    // inverted value; for example, true becomes false.
                    if ( reverseValue == true )
                    {
                        variable.Value = !variable.Value;
                    }

					Fsm.Event(isTrue);
                    Finish();
					return true;
				}
			}
			else
			{
				if (isFalse != null)
				{
                    if ( reverseValue == true )
                    {
                        variable.Value = !variable.Value;
                    }

					Fsm.Event(isFalse);
                    Finish();
					return true;
				}
			}

			return false;

		}
	}
}
