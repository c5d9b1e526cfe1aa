// Stand-in for PlayMaker's PlayMakerFSM component (written fresh from PlayMaker's documented
// behaviour): a plain FSM. Its graph lives in scene data that is not here, so it keeps its
// variables and the active state's name (set by the host through SetState), records and prints
// every event sent to it ("[PlayMaker] <object path>: <EVENT>") and hands it to the host's
// reactions (onEvent, OnEventSent), and runs the actions a caller gives it (RunAction).
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
	// The host's reactions to an event: any FSM's, or this FSM's.
	public static Action<PlayMakerFSM, string> onEvent;

	[SerializeField] Fsm m_Fsm = new Fsm();
	readonly List<FsmStateAction> m_Running = new List<FsmStateAction>();

	// Every event sent to this FSM, oldest first.
	public List<string> SentEvents { get; } = new List<string>();

	public PlayMakerFSM() { m_Fsm.Component = this; }

	public Fsm Fsm { get { return m_Fsm; } }
	public string FsmName { get { return m_Fsm.Name; } set { m_Fsm.Name = value; } }
	public FsmVariables FsmVariables { get { return m_Fsm.Variables; } }
	public string ActiveStateName { get { return m_Fsm.ActiveStateName; } }

	public void SendEvent(string eventName)
	{
		if (string.IsNullOrEmpty(eventName)) return;
		SentEvents.Add(eventName);
		Debug.Log("[PlayMaker] " + PathOf(gameObject) + ": " + eventName);
		if (onEvent != null) onEvent(this, eventName);
	}

	// Sends the event to every active, enabled PlayMakerFSM in the scene.
	public static void BroadcastEvent(string fsmEventName)
	{
		foreach (PlayMakerFSM fsm in FindObjectsOfType<PlayMakerFSM>()) fsm.SendEvent(fsmEventName);
	}

	// Enters the named state: the actions still running exit first, as on leaving a state.
	public void SetState(string stateName)
	{
		foreach (FsmStateAction action in m_Running.ToArray()) Exit(action);
		m_Fsm.SetActiveState(stateName);
	}

	// Runs an action whose fields the caller has filled as one of the active state's: OnEnter now,
	// then OnUpdate each frame until it calls Finish; OnExit when the state is left (SetState), as
	// PlayMaker does. Running it again re-enters it (OnExit first).
	public void RunAction(FsmStateAction action)
	{
		Exit(action);
		action.Init(Fsm);
		m_Running.Add(action);
		action.OnEnter();
	}

	void Update()
	{
		foreach (FsmStateAction action in m_Running.ToArray())
		{
			if (!m_Running.Contains(action) || action.Finished) continue;
			try { action.OnUpdate(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}

	void Exit(FsmStateAction action)
	{
		if (m_Running.Remove(action)) action.OnExit();
	}

	// "Root/Child/Object" for the log.
	internal static string PathOf(GameObject go)
	{
		if (go == null) return "(none)";
		string path = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		return path;
	}
}
