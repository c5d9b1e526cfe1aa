// Stand-in for Unity's UnityEngine.GameObject (written fresh from Unity's documented behaviour):
// the component list, active state, tags, AddComponent with RequireComponent, Find and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroy;
		internal bool m_IsAsset;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Transform = (Transform)Engine.CreateComponent(typeof(Transform), this);
			m_Components.Add(m_Transform);
			Engine.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string can be set as the tag in this stub, while Unity throws a UnityException when
		/// the tag is not defined in the tag manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error for any
		/// other value.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed) return false;
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.gameObject.m_ActiveSelf) return false;
				return true;
			}
		}
		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy) Engine.ActivationChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					// Only a concrete component can be added; an interface is just required to be there.
					if (req != null && !req.IsAbstract && typeof(Component).IsAssignableFrom(req) && GetComponent(req) == null) AddComponent(req);
			if (typeof(Transform).IsAssignableFrom(type))
				return type.IsInstanceOfType(m_Transform) ? m_Transform : m_Transform.ReplaceWith(type);
			if (type.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(type) != null) return null;
			Component c = Engine.CreateComponent(type, this);
			m_Components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components) if (!c.m_Destroyed && c.GetType().Name == type) return c;
			return null;
		}
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type, bool includeInactive) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			// The object it is called on is always searched; its children only when active.
			var list = new List<Component>(GetComponents(type));
			foreach (Transform child in m_Transform.m_Children.ToArray()) child.gameObject.CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(GetComponents(type));
			foreach (Transform child in m_Transform.m_Children.ToArray()) child.gameObject.CollectInChildren(type, includeInactive, list);
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		/// <summary>
		/// This stub also searches inactive objects in the parent chain, while Unity's
		/// GetComponentInParent without includeInactive passes over inactive GameObjects.
		/// </summary>
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		// Find looks through active objects by name, or by a path of names from a root ("A/B").
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			string path = name.TrimStart('/');
			string[] parts = path.Split('/');
			foreach (GameObject go in Engine.AllGameObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				if (parts.Length == 1 && !name.StartsWith("/")) return go;
				Transform t = go.transform;
				bool ok = true;
				for (int i = parts.Length - 1; i >= 0 && ok; i--, t = t.m_Parent)
					ok = t != null && t.name == parts[i];
				if (ok && (!name.StartsWith("/") || t == null)) return go;
			}
			return null;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_Destroyed) received |= Engine.SendTo(mb, methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			bool active = activeInHierarchy;
			foreach (Transform child in m_Transform.m_Children.ToArray()) child.gameObject.DestroyNow();
			Component[] components = m_Components.ToArray();
			foreach (Component c in components) Engine.NotifyDestroy(c, active);
			foreach (Component c in components) Engine.RemoveComponent(c);
			m_Destroyed = true;
			m_Transform.DetachFromParent();
			Engine.Unregister(this);
		}
	}
}
