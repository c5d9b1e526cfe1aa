/*
 * Reads a set of named bool variables from one FSM and sends sendEvent when every one of them is
 * true. The combined result is also written to storeResult. The target FSM is looked up only when
 * the owner object changes, and the check repeats on each update when everyFrame is set.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	///<summary>
	/// FSMから指定されたFsmBool変数がすべてtrueだったらイベントを送る
	///</summary>
	[ActionCategory("DORRELOR Unique")]
	public sealed class DORRELOR_BoolAllTrue : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault gameObject;
		[UIHint(UIHint.FsmName)]
		[Tooltip("Optional name of FSM on Game Object")]
		public FsmString fsmName;
		[UIHint(UIHint.FsmBool)]
		[RequiredField]
		[Tooltip( "判定する変数" )]
		public FsmString[] variableName; //悩んだが遷移可能か、でFsmBoolをパースするよりFsmString -> FsmBoolにパースするほうが楽
		[Tooltip( "条件を満たした時に送信するイベントを選択する" )]
		public FsmEvent sendEvent;
		[UIHint(UIHint.Variable)]
		[Tooltip( "条件結果を格納する変数を選択する" )]
		public FsmBool storeResult;

		[Tooltip( "毎フレーム実行する?" )]
		public bool everyFrame;
		[Tooltip( "遷移変更時に更新を終了する?" )]
		public bool exitFinish;

		/// <summary>
		/// Cache of the last resolved owner and its FSM; the lookup by fsmName runs again only when
		/// the target object differs.
		/// </summary>
		GameObject goLastFrame;
		PlayMakerFSM fsm;

		public override void Reset()
		{
			gameObject = null;
			fsmName = string.Empty;
			variableName = null;
			sendEvent = null;
			storeResult = null;
			everyFrame = false;
			exitFinish = true;
		}

		public override void OnEnter()
		{
			DoAllTrue();
			
			if (!this.everyFrame)
				Finish();
		}

		public override void OnUpdate()
		{
			DoAllTrue();
		}

		void DoAllTrue()
		{
			// An empty list leaves storeResult untouched and sends nothing.
			if( variableName.Length == 0 )
				return;

			bool v = true;
			for( int i = 0; i < variableName.Length; ++i )
			{
				var fb = GetBoolValue(i);
				// A null result counts as false, and the loop stops at the first false. For
				// example, with values true, false, true only two lookups run and the result is
				// false.
				if( fb == null || !fb.Value )
				{
					v = false;
					break;
				}
			}

			if( v )	
				Fsm.Event( sendEvent );

			if( storeResult != null )
				storeResult.Value = v;
		}

		FsmBool GetBoolValue( int idx )
		{
			// DoAllTrue only passes indices inside the array, so this branch is not reached from
			// there.
			if( variableName.Length <= idx )
				return (FsmBool)false;

			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null) return null;

			if( go != goLastFrame )
			{
				goLastFrame = go;
				fsm = go.GetGameObjectFsm(fsmName.Value);
			}

			if (fsm == null)
				return null;

			// A null result here, like a missing owner or FSM above, is treated as false by
			// DoAllTrue.
			return fsm.FsmVariables.GetFsmBool(variableName[idx].Value);
		}
	}
}
