/*
 * Tests several bool variables, each on its own FSM, against a per-entry expected value. When all
 * match, it can schedule a method on a target behaviour, send an event and flip every tested bool.
 * fsmTarget[i] pairs with variableName[i] by index: GetAllTrue walks fsmTarget's length and reads
 * variableName at the same index. FSM components are cached per GameObject for the action's
 * lifetime. OnEnter checks once, OnUpdate repeats the check while everyFrame keeps the action
 * running, and OnExit finishes it when exitFinish is set.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// FSMからコールする関数
	/// ターゲット複数に対応した実装に変更
	/// </summary>
	[ActionCategory("DORRELOR Unique")]
	public sealed class DORRELOR_CallMethodByTestFsmBoolAllTrue : FsmStateAction
	{
		/// <summary>
		/// One FSM to read from: the owner object and an optional FSM name on it.
		/// </summary>
		[System.Serializable]
		public class FsmTarget
		{
			[RequiredField]
			public FsmOwnerDefault gameObject;
			public FsmString	fsmName;
		}
		
		/// <summary>
		/// Expected value and variable name for the entry at the same index in fsmTarget; an entry
		/// matches when the variable's value equals isTrue.
		/// </summary>
		public class Variable
		{
			public bool isTrue;
			[RequiredField]
			public FsmString	Name;
		}
		
		[ActionSection("判定する条件")]
		[CompoundArray("Object Count", "Fsm System", "Variable Name")]
		[UIHint( UIHint.FsmName )]
		[Tooltip( "操作するFSM" )]
		[RequiredField]
		public FsmTarget[] fsmTarget;
		[RequiredField]
		[Tooltip( "判定する変数" )]
		[UIHint( UIHint.FsmBool )]
		public Variable[] variableName;
		
		[RequiredField]
		[ActionSection("条件達成時に呼ぶ関数(任意)")]
		public FsmOwnerDefault target;
		[UIHint( UIHint.Script )]
		public FsmString behaviour;
		[UIHint( UIHint.Method )]
		public FsmString methodName;
		
		[Tooltip("Where to send the event.")]
		[ActionSection("条件達成時に呼ぶイベント(任意)")]
		public FsmEventTarget eventTarget;
		[Tooltip("The event to send. NOTE: Events must be marked Global to send between FSMs.")]
		public FsmEvent sendEvent;

		[HasFloatSlider( 0f, 10f )]
		[ActionSection("オプション")]
		public FsmFloat delay;
		[Tooltip("Repeat every frame while the state is active.")]
		public bool everyFrame;
		[Tooltip( "遷移時に値を反転する" )]
		public bool reverseValue;
		[Tooltip( "遷移変更時に更新を終了する?" )]
		public bool exitFinish;


		/// <summary>
		/// Maps each resolved GameObject to its FSM. An entry is added on the first lookup and
		/// never removed, so an object's fsmName is read only the first time that object is seen,
		/// and a null lookup result is cached too.
		/// </summary>
		Dictionary<GameObject, PlayMakerFSM> fsm = new Dictionary<GameObject, PlayMakerFSM>();
		MonoBehaviour component;

		public override void Reset()
		{
			fsmTarget = null;
			variableName = null;
			target = null;
			behaviour = string.Empty;
			methodName = string.Empty;
			eventTarget	= null;
			sendEvent	= null;
			delay = null;
			everyFrame = false;
			reverseValue = true;
			exitFinish		= true;
		}

		public override void OnEnter()
		{
			DoAllTrue();

			if( !this.everyFrame )
				Finish();
		}

		public override void OnExit()
		{
			if( everyFrame && exitFinish )
				Finish();
		}

		public override void OnUpdate()
		{
			DoAllTrue();
		}

		void DoAllTrue()
		{
			if( !GetAllTrue() )
				return;

			// The method call is optional and runs only when both the behaviour and method names
			// are non-empty.
			if( !string.IsNullOrEmpty( behaviour.Value ) && !string.IsNullOrEmpty( methodName.Value ) )
				DoInvokeMethod( Fsm.GetOwnerDefaultTarget(target), behaviour.Value, methodName.Value );

			if( eventTarget != null && sendEvent != null )
				this.Fsm.Event(eventTarget, sendEvent);

			// Flipping after a match stops it from firing again on the next check. With all
			// expected values true and reverseValue on, the next check sees them false and nothing
			// fires until they are set back.
			if (fsmTarget != null && reverseValue == true) {
				for (int i =0; i < fsmTarget.Length; ++i) {
					var fv = GetBoolValue(i);
					fv.Value = !fv.Value;
				}
			}
		}

		bool GetAllTrue()
		{
			bool result = true;

			// With no targets or no variables configured the result is true, so every action in
			// DoAllTrue runs on each check.
			if( fsmTarget == null || fsmTarget.Length == 0 )
				return result;

			if( variableName == null || variableName.Length == 0 )
				return result;
			
			for (int i = 0; i < fsmTarget.Length; ++i) {
				var fv = GetBoolValue(i);
				// For example, expected (true, false) against values (true, false) passes, while
				// values (true, true) fails at the second entry and stops the loop.
				if( fv == null || fv.Value != variableName[i].isTrue ) {
					result = false;
					break;
				}
			}

			return result;
		}

		FsmBool GetBoolValue( int idx )
		{
			if( fsmTarget == null || fsmTarget.Length <= idx )
				return (FsmBool)false;

			if( variableName == null || variableName.Length <= idx )
				return (FsmBool)false;

			GameObject go = Fsm.GetOwnerDefaultTarget(fsmTarget[idx].gameObject);
			if (go == null) return null;

			if( !fsm.ContainsKey(go) ) {
				fsm [go] = go.GetGameObjectFsm (fsmTarget [idx].fsmName.Value);
			}

			if( fsm == null || fsm[go] == null )
				return null;

			return fsm[go].FsmVariables.GetFsmBool(variableName[idx].Name.Value);
		}

		bool DoInvokeMethod( GameObject go, string behaviour, string method )
		{
			if( go == null )
				return false;

			component = go.GetComponent(behaviour) as MonoBehaviour;
			if( component == null )
			{
				LogWarning("CallMethodByTestFsmBool: " + go.name + " missing behaviour: " + behaviour);
				return false;
			}

			component.Invoke (method, delay.Value);
			return true;
		}
	}
}
