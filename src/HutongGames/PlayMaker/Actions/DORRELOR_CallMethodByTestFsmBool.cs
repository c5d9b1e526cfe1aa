/*
 * Watches one bool variable on another FSM. Whenever it equals isTrue, a named method on a
 * behaviour of the target object is scheduled through MonoBehaviour.Invoke with the configured
 * delay. When the call was scheduled and reverseValue is set, the bool is flipped. With the
 * defaults (isTrue true, reverseValue true), each true value triggers one call and is then set to
 * false. OnEnter checks once; OnUpdate repeats the check each frame while everyFrame keeps the
 * action alive.
 */
using UnityEngine;
using System;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// BoolをTrueで比較にするように修正
	/// </summary>
	[ActionCategory("DORRELOR Unique")]
	public sealed class DORRELOR_CallMethodByTestFsmBool : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault gameObject;
		[Tooltip("Optional name of FSM on Game Object")]
		[UIHint( UIHint.FsmName )]
		public FsmString	fsmName;
		[RequiredField]
		[UIHint( UIHint.FsmBool )]
		public FsmString variableName; //悩んだが遷移可能か、でFsmBoolをパースするよりFsmString -> FsmBoolにパースするほうが楽
		[ActionSection("Function")]
		public bool isTrue;
		[RequiredField]
		public FsmOwnerDefault target;
		[UIHint( UIHint.Script )]
		[RequiredField]
		public FsmString behaviour;
		[RequiredField]
		[UIHint( UIHint.Method )]
		public FsmString methodName;
		[ActionSection("Option")]
		[HasFloatSlider( 0f, 10f )]
		public FsmFloat delay;
		[Tooltip("Repeat every frame while the state is active.")]
		public bool everyFrame;
		[Tooltip( "遷移時に値を反転する" )]
		public bool reverseValue;


		/// <summary>
		/// FSM lookup cache, refreshed only when the resolved owner object changes.
		/// </summary>
		GameObject goLastFrame;
		PlayMakerFSM fsm;
		MonoBehaviour component;

		public override void Reset()
		{
			gameObject = null;
			fsmName = string.Empty;
			variableName = string.Empty;
			isTrue = true;
			target = null;
			behaviour = string.Empty;
			methodName = string.Empty;
			delay = null;
			everyFrame = false;
			reverseValue = true;
		}

		public override void OnEnter()
		{
			var fv = GetBoolValue();
			// The && chain stops at the first false term. The method is invoked only after the
			// bool matched, and the flip happens only when the target and behaviour were found.
			if( fv != null && fv.Value == isTrue && DoInvokeMethod( Fsm.GetOwnerDefaultTarget(target), behaviour.Value, methodName.Value ) && reverseValue ) {
				fv.Value = !fv.Value;
			}

			if (!everyFrame) {
				Finish();
			}
		}

		public override void OnUpdate()
		{
			var fv = GetBoolValue();
			if( fv != null && fv.Value == isTrue && DoInvokeMethod( Fsm.GetOwnerDefaultTarget(target), behaviour.Value, methodName.Value ) && reverseValue ) {
				fv.Value = !fv.Value;
			}
		}

		FsmBool GetBoolValue()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null) return null;
			
			if( go != goLastFrame )
			{
				goLastFrame = go;
				fsm = go.GetGameObjectFsm(fsmName.Value);
			}
			
			if (fsm == null)
				return null;
			
			return fsm.FsmVariables.GetFsmBool(variableName.Value);
		}

		bool DoInvokeMethod( GameObject go, string behaviour, string method )
		{
			if( go == null )
				return false;

			// The string overload of GetComponent looks the behaviour up by type name; a result
			// that is not a MonoBehaviour becomes null and is reported as missing.
			component = go.GetComponent(behaviour) as MonoBehaviour;
			if( component == null )
			{
				LogWarning("CallMethodByTestFsmBool: " + go.name + " missing behaviour: " + behaviour);
				return false;
			}

			// Invoke schedules the method by name to run after delay seconds. The bool flip in the
			// caller happens right away, not when the method runs.
			component.Invoke (method, delay.Value);
			return true;
		}
	}
}
