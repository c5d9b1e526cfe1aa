/*
 * Activates or deactivates gameObject only while the active state of eventTarget's FSM passes a
 * test against the judgeState names, chosen by checkType. With everyFrame off, it tests once on
 * entry and finishes whatever the result. Otherwise OnEnter and then OnUpdate retry each frame,
 * and the first success finishes the action when changeFinish is set. DoActivateGameObject returns
 * true only when the state test passes and gameObject holds an object.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// 指定のステートにいるとき指定の処理を開始,終了
	/// </summary>
	[ActionCategory("DORRELOR Unique")]
	public sealed class DORRELOR_ActivateGameObjectByFsmState : FsmStateAction
	{
		/// <summary>
		/// All passes only when every entry equals the current state name, Any when at least one
		/// does, Not when none does; an empty judgeState passes All and Not and fails Any.
		/// </summary>
		public enum eCheckType
		{
			All,	//! すべて
			Any,	//! どれか
			Not,
		}

		[RequiredField]
		public FsmGameObject gameObject;
		
		[Tooltip("Check to activate, uncheck to deactivate Game Object.")]
		[RequiredField]
		public FsmBool activate;
		
		[Tooltip("Recursively activate/deactivate all children.")]
		public FsmBool recursive;
		
		[Tooltip("Repeat this action every frame. Useful if Activate changes over time.")]
		public bool everyFrame;
		
		[Tooltip("アクティブ設定時に更新を終了する")]
		public bool changeFinish;
		
		// -------------------
		[Tooltip("The GameObject to activate/deactivate.")]
		[ActionSection("State")]
		[RequiredField]
		public FsmEventTarget eventTarget;
		
		[Tooltip("Chose judge state type.")]
		public eCheckType checkType;

		[Tooltip("State name.")]
		[UIHint(UIHint.FsmName)]
		public FsmString[] judgeState;
		
		private GameObject activatedGameObject;
		DelayedEvent delayedEvent = null;

		public override void Reset()
		{
			gameObject = null;
			activate = true;
			recursive = false;
			everyFrame = true;
			
			changeFinish = true;
			
			eventTarget = null;
			checkType = eCheckType.All;
			judgeState = new FsmString[1];
		}

		public override void OnEnter()
		{
			// When everyFrame is off, the action checks once and then finishes.
			if (!everyFrame)
			{
				DoActivateGameObject();
				Finish();
				return;
			}

			if (DoActivateGameObject())
			{
				if (changeFinish) Finish();
			}
		}
		
		public override void OnUpdate()
		{
			if (DoActivateGameObject())
			{
				if (changeFinish) Finish();
			}
		}
		
		bool DoActivateGameObject()
		{
			// ステート検査
			switch (checkType)
			{
			case eCheckType.All:
				foreach(FsmString jst in judgeState)
				{
					if (!eventTarget.fsmComponent.ActiveStateName.Equals(jst.Value))
					{
						return false;
					}
				}
				break;
				
			// Example: with judgeState {"Idle","Run"} and current state "Run", the loop skips
			// "Idle", matches at "Run" and the object is then set.
			case eCheckType.Any:
			{
				bool flg = false;
				foreach(FsmString jst in judgeState)
				{
					if (!eventTarget.fsmComponent.ActiveStateName.Equals(jst.Value))
					{
						continue;
					}
					
					flg = true;
					break;
				}
				if (!flg)
				{
					return false;
				}
			}
				break;
				
			case eCheckType.Not:
				foreach(FsmString jst in judgeState)
				{
					if (eventTarget.fsmComponent.ActiveStateName.Equals(jst.Value))
					{
						return false;
					}
				}
				break;
			}
		
			var go = gameObject.Value;
			if (go == null)
			{
				return false;
			}
			
			if (recursive.Value)
			{
				SetActiveRecursively(go, activate.Value);
			}
			else
			{				
				if (go.activeSelf != activate.Value)
					go.SetActive(activate.Value);
			}

			activatedGameObject = go;
			return true;
		}
		
		public void SetActiveRecursively(GameObject go, bool state)
		{
			// SetActive is called on every object in the tree, even on those already in the
			// requested state.
			go.SetActive( state );
			foreach (Transform child in go.transform)
			{
				SetActiveRecursively(child.gameObject, state);
			}
		}
	}
}
