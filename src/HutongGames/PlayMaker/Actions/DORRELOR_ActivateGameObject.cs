/*
 * Sets the active state of a GameObject read from the FsmGameObject variable named by
 * variableName, on an FSM found on the owner target and optionally picked by fsmName. OnEnter
 * applies it once and finishes, unless everyFrame makes OnUpdate reapply it each frame. The last
 * object handled is kept so OnExit can set it to the inverse of activate when resetOnExit is on.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("DORRELOR Unique")]
	public sealed class DORRELOR_ActivateGameObject : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault gameObject;
		[Tooltip("Optional name of FSM on Game Object")]
		[UIHint(UIHint.FsmName)]
		public FsmString fsmName;
		[RequiredField]
		[UIHint(UIHint.FsmGameObject)]
		public FsmString variableName;
		
		[Tooltip("GameObjectのActive状態を指定の値に変更する")]
		[RequiredField]
		public FsmBool activate;
		[Tooltip("指定のGameObjectの子階層のオブジェクトもActiveを変更する")]
		public FsmBool recursive;
		
		[Tooltip("PlayMakerの遷移変更時にGameObjectのアクティブ状態を変更する")]
		public bool resetOnExit;
		[Tooltip("毎フレーム実行する?")]
		public bool everyFrame;
		[Tooltip("遷移変更時に更新を終了する?")]
		public bool exitFinish;

		
		/// <summary>
		/// Set only after a target object was found, and kept across state entries, so OnExit acts
		/// on the latest one even if a later lookup failed.
		/// </summary>
		private GameObject activatedGameObject;
		
		GameObject goLastFrame; // cache for optimization, used to check against the game object in the variable this frame.
		private PlayMakerFSM fsm;
		
		public override void Reset()
		{
			gameObject = null;
			activate = true;
			recursive = false;
			resetOnExit = false;
			everyFrame = false;
			
			exitFinish = true;
		}
		
		public override void OnEnter()
		{
			DoActivateGameObject();
			
			if (!everyFrame)
			{
				Finish();
			}
		}
		
		public override void OnUpdate()
		{
			DoActivateGameObject();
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
					// The reset writes the inverse of activate, not the state the object had
					// before entry: with activate true, the object ends inactive even if it was
					// already inactive before.
					SetActiveRecursively(activatedGameObject, !activate.Value);
				}
				else
				{
					activatedGameObject.SetActive(!activate.Value);
				}
			}
			
			// With everyFrame on, OnEnter never finished the action, so it is finished here when
			// exitFinish is set.
			if ( everyFrame && exitFinish ) Finish();
		}
		
		void DoActivateGameObject()
		{
			var go = GetGameObject();
			if (go == null) return;
			
			var goActivate = go.Value;
			
			if (goActivate == null)
			{
				return;
			}
			
			if (recursive.Value)
			{
				SetActiveRecursively(goActivate, activate.Value);
			}
			else
			{
				// Only this path skips SetActive when activeSelf already matches; the recursive
				// path calls SetActive on every object in the tree.
				if (goActivate.activeSelf != activate.Value)
					goActivate.SetActive(activate.Value);
			}

			activatedGameObject = goActivate;
		}

		public void SetActiveRecursively(GameObject go, bool state)
		{
			go.SetActive( state );
			foreach (Transform child in go.transform)
			{
				SetActiveRecursively(child.gameObject, state);
			}
		}
		
		private FsmGameObject GetGameObject()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
				return null;
			
			// The FSM lookup is redone only when the owner object changes; changing fsmName on the
			// same owner keeps the cached fsm.
			if (go != goLastFrame)
			{
				goLastFrame = go;
				fsm = ActionHelpers.GetGameObjectFsm(go, fsmName.Value);
			}
			
			if (fsm == null)
				return null;
			
			return fsm.FsmVariables.GetFsmGameObject(variableName.Value);
		}
	}
}
