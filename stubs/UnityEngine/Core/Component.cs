// Stand-in for Unity's Component, Behaviour and MonoBehaviour (written fresh from Unity's
// documented behaviour): lookups through the owning GameObject, enabled state, coroutines,
// Invoke and messages.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;
		// OnDisable/OnDestroy already sent (a destroyed object sends them before removing anything).
		internal bool m_DestroySent;

		public Component() { m_GameObject = Engine.s_Constructing; }

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject?.transform; } }
		internal override string GetName() { return m_GameObject != null ? m_GameObject.name : base.GetName(); }
		internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else base.SetName(value); }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public bool CompareTag(string t) { return m_GameObject.CompareTag(t); }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			// Destroying a Transform here destroys its whole GameObject. Unity refuses instead and
			// logs an error asking for the GameObject to be destroyed.
			if (this is Transform) { m_GameObject.DestroyNow(); return; }
			Engine.DestroyComponent(this, m_GameObject.activeInHierarchy);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		internal bool m_Awoken;
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (!m_Destroyed && m_GameObject.activeInHierarchy) Engine.EnabledChanged(this, value);
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && !m_Destroyed && m_GameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
		internal bool m_Started;


		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!isActiveAndEnabled && m_GameObject != null && !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartCoroutine(this, routine);
		}
		public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines.ToArray()) c.Stop(); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }
	}
}
