// Stand-in for PlayMaker's Fsm and events (written fresh from PlayMaker's documented behaviour): the
// state machine behind a PlayMakerFSM (name, variables, active state), events and their targets.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	[Serializable]
	public class Fsm
	{
		[SerializeField] string m_Name = "FSM";
		[SerializeField] PlayMakerFSM m_Owner;
		[SerializeField] FsmVariables m_Variables = new FsmVariables();
		string m_ActiveStateName = "";   // runtime state: a copy starts with none

		public string Name { get { return m_Name; } set { m_Name = value; } }
		public GameObject GameObject { get { return m_Owner ? m_Owner.gameObject : null; } }
		public FsmVariables Variables { get { return m_Variables; } }
		public string ActiveStateName { get { return m_ActiveStateName; } }

		internal PlayMakerFSM Component { get { return m_Owner; } set { m_Owner = value; } }
		internal void SetActiveState(string name) { m_ActiveStateName = name ?? ""; }

		// Sends the event to this FSM; a null event is ignored, as PlayMaker does.
		public void Event(FsmEvent fsmEvent)
		{
			if (fsmEvent != null && m_Owner) m_Owner.SendEvent(fsmEvent.Name);
		}

		// Sends the event to the FSMs the target names (no target: this FSM).
		public void Event(FsmEventTarget eventTarget, FsmEvent fsmEvent)
		{
			if (fsmEvent == null) return;
			if (eventTarget == null) { Event(fsmEvent); return; }
			foreach (PlayMakerFSM fsm in Targets(eventTarget)) fsm.SendEvent(fsmEvent.Name);
		}

		IEnumerable<PlayMakerFSM> Targets(FsmEventTarget t)
		{
			switch (t.target)
			{
				case FsmEventTarget.EventTarget.Self:
					if (m_Owner) yield return m_Owner;
					break;
				case FsmEventTarget.EventTarget.GameObject:
				{
					GameObject go = GetOwnerDefaultTarget(t.gameObject);
					if (go == null) break;
					bool children = t.sendToChildren != null && t.sendToChildren.Value;
					foreach (PlayMakerFSM fsm in children ? go.GetComponentsInChildren<PlayMakerFSM>() : go.GetComponents<PlayMakerFSM>()) yield return fsm;
					break;
				}
				case FsmEventTarget.EventTarget.GameObjectFSM:
				{
					GameObject go = GetOwnerDefaultTarget(t.gameObject);
					PlayMakerFSM fsm = go != null ? go.GetGameObjectFsm(t.fsmName != null ? t.fsmName.Value : null) : null;
					if (fsm != null) yield return fsm;
					break;
				}
				case FsmEventTarget.EventTarget.FSMComponent:
					if (t.fsmComponent) yield return t.fsmComponent;
					break;
				case FsmEventTarget.EventTarget.BroadcastAll:
					bool excludeSelf = t.excludeSelf != null && t.excludeSelf.Value;
					foreach (PlayMakerFSM fsm in UnityEngine.Object.FindObjectsOfType<PlayMakerFSM>())
						if (!excludeSelf || fsm != m_Owner) yield return fsm;
					break;
			}
		}

		// The owner's GameObject for UseOwner (or no setting), else the variable's object.
		public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
		{
			if (ownerDefault == null) return null;
			if (ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner) return GameObject;
			return ownerDefault.GameObject != null ? ownerDefault.GameObject.Value : null;
		}
	}

	// An event, known by its name.
	[Serializable]
	public class FsmEvent
	{
		static readonly Dictionary<string, FsmEvent> s_Events = new Dictionary<string, FsmEvent>();
		[SerializeField] string m_Name;

		public FsmEvent(string name) { m_Name = name; }
		public string Name { get { return m_Name; } }
		public override string ToString() { return m_Name; }

		// The event of that name, made on first use.
		public static FsmEvent GetFsmEvent(string eventName)
		{
			lock (s_Events)
			{
				if (!s_Events.TryGetValue(eventName, out FsmEvent e)) s_Events[eventName] = e = new FsmEvent(eventName);
				return e;
			}
		}
	}

	// Where an event goes.
	[Serializable]
	public class FsmEventTarget
	{
		public enum EventTarget { Self, GameObject, GameObjectFSM, FSMComponent, BroadcastAll }

		public EventTarget target;
		public FsmBool excludeSelf = new FsmBool();
		public FsmOwnerDefault gameObject = new FsmOwnerDefault();
		public FsmString fsmName = new FsmString();
		public FsmBool sendToChildren = new FsmBool();
		public PlayMakerFSM fsmComponent;
	}

	public enum OwnerDefaultOption { UseOwner, SpecifyGameObject }

	// A GameObject field that defaults to the FSM's owner.
	[Serializable]
	public class FsmOwnerDefault
	{
		[SerializeField] OwnerDefaultOption m_OwnerOption;
		[SerializeField] FsmGameObject m_GameObject = new FsmGameObject();

		public OwnerDefaultOption OwnerOption { get { return m_OwnerOption; } set { m_OwnerOption = value; } }
		public FsmGameObject GameObject { get { return m_GameObject; } set { m_GameObject = value; } }
	}

	// An event sent after a delay. Kept as a type only: the game's actions declare fields of it and
	// never start one.
	public class DelayedEvent { }

	public static class ActionHelpers
	{
		// The PlayMakerFSM named fsmName on the object; with no name, or none of that name, its
		// first PlayMakerFSM.
		public static PlayMakerFSM GetGameObjectFsm(this GameObject go, string fsmName)
		{
			if (go == null) return null;
			if (!string.IsNullOrEmpty(fsmName))
				foreach (PlayMakerFSM fsm in go.GetComponents<PlayMakerFSM>())
					if (fsm.FsmName == fsmName) return fsm;
			return go.GetComponent<PlayMakerFSM>();
		}
	}
}
