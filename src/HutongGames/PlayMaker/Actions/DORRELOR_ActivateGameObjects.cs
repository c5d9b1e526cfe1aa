/*
 * Turns a list of GameObjects on or off in one action. Each entry can switch the object alone or
 * the object with its whole child hierarchy. DoActivateGameObject runs on enter, and on every
 * update when everyFrame is set. It records each object it touched in activatedGameObject. When
 * resetOnExit is set, OnExit walks that record and applies the opposite state.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// ApplyBasedDORRELOR.Inspectorからの呼び出しに対応したActivateGameObject
	/// Inspector上からの呼び出しに対応([RequireField][Tooltip])
	/// </summary>
	[ActionCategory("DORRELOR Unique")]
	[Tooltip("Activates/deactivates a Game Object. Use this to hide/show areas, or enable/disable many Behaviours at once.")]
	public class DORRELOR_ActivateGameObjects : FsmStateAction
	{
		/// <summary>
		/// gameObject and recursive are paired by index through the compound array, so recursive[i]
		/// decides how gameObject[i] is switched; the code reads recursive at every index of
		/// gameObject.
		/// </summary>
		[RequiredField]
		[CompoundArray("Object Count", "Game Object", "Recursive")]
		public FsmGameObject[] gameObject;
		public FsmBool[] recursive;

		[Tooltip("Check to activate, uncheck to deactivate Game Object.")]
		[RequiredField]
		public FsmBool activate;

		[Tooltip("Reset the game objects when exiting this state. Useful if you want an object to be active only while this state is active.\nNote: Only applies to the last Game Object activated/deactivated (won't work if Game Object changes).")]
		public bool resetOnExit;

		[Tooltip("Repeat this action every frame. Useful if Activate changes over time.")]
		public bool everyFrame;

		/// <summary>
		/// Holds the objects last switched, indexed like gameObject, and is what OnExit reverses.
		/// It is allocated once, on first use, with gameObject's length at that moment.
		/// </summary>
		private GameObject[] activatedGameObject;

		public override void Reset()
		{
			gameObject = new FsmGameObject[1];
			activate = true;
			recursive = new FsmBool[1];

			resetOnExit = false;
			everyFrame = false;
		}

		public override void OnEnter()
		{
			DoActivateGameObject();

			if(!everyFrame)
				Finish();
		}

		public override void OnUpdate()
		{
			DoActivateGameObject();
		}

		public override void OnExit()
		{
			if(activatedGameObject == null)
				return;

			for(int i = 0; i < activatedGameObject.Length; ++i)
			{
				if(resetOnExit && activatedGameObject[i] != null)
				{
					// The restore state comes from activate's value at exit time, not at entry.
					// For example, if activate is true when the state exits, each recorded object
					// is set inactive.
					if(recursive[i].Value)
					{
						SetActiveRecursively(activatedGameObject[i], !activate.Value);
					}
					else
					{
						activatedGameObject[i].SafeSetActivate(!activate.Value, false);
					}
				}
			}
		}

		void DoActivateGameObject()
		{
			if(activatedGameObject == null)
			{
				activatedGameObject = new GameObject[gameObject.Length];
			}

			for(int i = 0; i < gameObject.Length; ++i)
			{
				var go = gameObject[i].Value;
				if(go == null)
					return;

				if(recursive[i].Value)
				{
					SetActiveRecursively(go, activate.Value);
				}
				else
				{
					// Skips SafeSetActivate when activeSelf already matches, so repeated
					// every-frame calls do no work for single objects; the recursive branch has no
					// such check.
					if(go.activeSelf != activate.Value)
					{
						go.SafeSetActivate(activate.Value, false);
					}
				}

				activatedGameObject[i] = go;
			}
		}

		public void SetActiveRecursively(GameObject go, bool state)
		{
			go.SafeSetActivate(state, false);

			// Iterating a Transform visits its direct children, and the recursion then walks their
			// children. The whole subtree gets the same state, parent before children.
			foreach (Transform tr in go.transform)
			{
				SetActiveRecursively(tr.gameObject, state);
			}
		}
	}
}
