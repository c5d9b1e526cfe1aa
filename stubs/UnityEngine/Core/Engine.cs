// The engine stand-in's frame loop (what Unity's player does between the scripts): the list of
// live objects, the messages Awake/OnEnable/Start/Update/LateUpdate/FixedUpdate/OnDisable/OnDestroy
// found by name through reflection (private ones too), coroutines, Invoke, deferred Destroy and
// work posted to the main thread. The player stand-in and the tests call Frame() once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		[ThreadStatic] internal static GameObject s_Constructing;
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Component> s_Behaviours = new List<Component>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly Queue<Action> s_Posted = new Queue<Action>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly Dictionary<Type, int> s_Orders = new Dictionary<Type, int>();
		static bool s_InFixedUpdate;

		class InvokeEntry { public MonoBehaviour Target; public string Method; public float Time; }

		// Seconds of game time one frame takes (the player runs about 60 frames a second).
		public static float FrameTime = 1f / 60f;
		public static bool InFixedUpdate { get { return s_InFixedUpdate; } }

		// Runs an action on the main thread at the start of the next frame (used by stand-ins whose
		// work ends on another thread).
		public static void Post(Action action) { lock (s_Posted) s_Posted.Enqueue(action); }

		internal static IEnumerable<GameObject> AllGameObjects() { return s_Objects.Where(g => !g.m_Destroyed && !g.m_IsAsset).ToArray(); }
		internal static void Register(GameObject go) { s_Objects.Add(go); }
		internal static void Unregister(GameObject go) { s_Objects.Remove(go); }

		// Destroys every object of the scenes (DontDestroyOnLoad ones too) and clears the loop; tests
		// call it between runs.
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray()) if (go.transform.m_Parent == null) go.DestroyNow();
			s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_DestroyQueue.Clear(); s_Invokes.Clear();
			AssetBundle.UnloadAll();
			lock (s_Posted) s_Posted.Clear();
			Time.Reset();
		}

		// Runs frames until the condition holds or the frame count runs out; true when it held.
		public static bool RunUntil(Func<bool> condition, int maxFrames = 6000, bool realTime = false)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Frame();
				if (realTime) Thread.Sleep(1);
			}
			return condition();
		}
		public static void RunFrames(int count) { for (int i = 0; i < count; i++) Frame(); }

		public static void Frame()
		{
			Time.BeginFrame(FrameTime);
			Input.BeginFrame();
			while (true)
			{
				Action a;
				lock (s_Posted) { if (s_Posted.Count == 0) break; a = s_Posted.Dequeue(); }
				Guard(a);
			}
			Component[] list = s_Behaviours.ToArray();
			foreach (Component c in list)
				if (c is MonoBehaviour mb && !mb.m_Started && mb.isActiveAndEnabled)
				{
					mb.m_Started = true;
					object r = Call(mb, "Start");
					if (r is IEnumerator e) StartCoroutine(mb, e);
				}
			s_InFixedUpdate = true;
			try { Each(list, "FixedUpdate"); } finally { s_InFixedUpdate = false; }
			Each(list, "Update");
			foreach (InvokeEntry inv in s_Invokes.ToArray())
			{
				if (inv.Time > Time.time) continue;
				s_Invokes.Remove(inv);
				if (inv.Target) SendTo(inv.Target, inv.Method, null, false);
			}
			StepCoroutines(false);
			Each(list, "LateUpdate");
			StepCoroutines(true);
			foreach (var d in s_DestroyQueue.ToArray())
				if (d.Value <= Time.time) { s_DestroyQueue.Remove(d); Object.DestroyImmediate(d.Key); }
			SceneManagement.SceneManager.EndOfFrame();
		}

		static void Each(Component[] list, string message)
		{
			foreach (Component c in list)
				if (c is MonoBehaviour mb && mb.m_Started && mb.isActiveAndEnabled) Call(mb, message);
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static Component CreateComponent(Type type, GameObject go)
		{
			GameObject prev = s_Constructing;
			s_Constructing = go;
			try
			{
				var c = (Component)Activator.CreateInstance(type, true);
				c.m_GameObject = go;
				Serialization.InitSerializedFields(c);
				return c;
			}
			catch (TargetInvocationException e) { throw e.InnerException; }
			finally { s_Constructing = prev; }
		}

		// Unity's script execution order: a class's DefaultExecutionOrder, 0 without one; the frame's
		// messages (Start, Update, ...) go to lower ones first, then in creation order.
		static int Order(Component c)
		{
			Type t = c.GetType();
			if (!s_Orders.TryGetValue(t, out int order)) s_Orders[t] = order = t.GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0;
			return order;
		}

		// A new component on an active object gets Awake and, when enabled, OnEnable at once.
		internal static void ComponentAdded(Component c)
		{
			if (c.m_GameObject.m_IsAsset || !(c is Behaviour b) || !c.m_GameObject.activeInHierarchy) return;
			Awaken(b);
			if (b.m_Enabled && !b.m_Destroyed) Call(b, "OnEnable");
		}
		// A script joins the frame loop when it wakes, so Start and Update run in the order the
		// scripts woke (within their execution order).
		static void Awaken(Behaviour b)
		{
			if (b.m_Awoken) return;
			b.m_Awoken = true;
			s_Behaviours.Insert(s_Behaviours.FindLastIndex(x => Order(x) <= Order(b)) + 1, b);
			Call(b, "Awake");
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (go.m_IsAsset) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is Behaviour b) || b.m_Destroyed) continue;
				if (active)
				{
					Awaken(b);
					if (b.m_Enabled && !b.m_Destroyed && go.activeInHierarchy) Call(b, "OnEnable");
				}
				else
				{
					if (b.m_Enabled && b.m_Awoken) Call(b, "OnDisable");
					if (b is MonoBehaviour mb) mb.StopAllCoroutines();
				}
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
				if (child.gameObject.m_ActiveSelf) ActivationChanged(child.gameObject, active);
		}

		internal static void EnabledChanged(Behaviour b, bool enabled)
		{
			if (b.m_GameObject.m_IsAsset) return;
			if (enabled) { Awaken(b); Call(b, "OnEnable"); }
			else if (b.m_Awoken) Call(b, "OnDisable");
		}

		internal static void DestroyComponent(Component c, bool active)
		{
			NotifyDestroy(c, active);
			RemoveComponent(c);
		}
		// A whole object sends every script OnDisable/OnDestroy before any component goes, so
		// the scripts still find their siblings (as in Unity).
		internal static void NotifyDestroy(Component c, bool active)
		{
			if (c.m_Destroyed || c.m_DestroySent) return;
			c.m_DestroySent = true;
			if (c is Behaviour b && b.m_Awoken && !c.m_GameObject.m_IsAsset)
			{
				if (active && b.m_Enabled) Call(b, "OnDisable");
				Call(b, "OnDestroy");
			}
		}
		internal static void RemoveComponent(Component c)
		{
			if (c.m_Destroyed) return;
			if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); CancelInvoke(mb); }
			c.m_Destroyed = true;
			c.m_GameObject.m_Components.Remove(c);
			s_Behaviours.Remove(c);
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			if (s_DestroyQueue.Any(d => ReferenceEquals(d.Key, obj))) return;
			s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		// Sends an application event (OnApplicationPause, OnApplicationQuit, ...) to every script.
		public static void Broadcast(string message, object value = null)
		{
			foreach (Component c in s_Behaviours.ToArray())
				if (c is MonoBehaviour mb && mb.isActiveAndEnabled) SendTo(mb, message, value, false);
		}

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			var key = (type, name, args);
			lock (s_Methods)
			{
				if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
						.OrderBy(m => Math.Abs(m.GetParameters().Length - args)).FirstOrDefault();
					if (found != null) break;
				}
				s_Methods[key] = found;
				return found;
			}
		}

		static object Call(object target, string name) { return Invoke(target, FindMethod(target.GetType(), name, 0), null); }
		static object Invoke(object target, MethodInfo m, object value)
		{
			if (m == null) return null;
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		internal static void SendAwake(ScriptableObject so) { Call(so, "Awake"); Call(so, "OnEnable"); }

		// SendMessage: calls the method by name with the value when it takes one; true when found.
		internal static bool SendTo(MonoBehaviour target, string name, object value, bool message)
		{
			MethodInfo m = FindMethod(target.GetType(), name, value == null ? 0 : 1);
			if (m == null) return false;
			object r = Invoke(target, m, value);
			if (r is IEnumerator e && target.isActiveAndEnabled) StartCoroutine(target, e);
			return true;
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float time)
		{
			s_Invokes.Add(new InvokeEntry { Target = target, Method = method, Time = Time.time + time });
		}
		internal static void CancelInvoke(MonoBehaviour target) { s_Invokes.RemoveAll(i => ReferenceEquals(i.Target, target)); }

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { m_Owner = owner };
			c.m_Stack.Push(routine);
			owner.m_Coroutines.Add(c);
			s_Coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) { s_Coroutines.Remove(c); continue; }
				if ((c.m_Wait is WaitForEndOfFrame) != endOfFrame || !Ready(c)) continue;
				if (!endOfFrame && c.m_Frame == Time.frameCount) continue;
				Advance(c);
			}
		}

		static bool Ready(Coroutine c)
		{
			switch (c.m_Wait)
			{
				case WaitForSeconds w: return Time.time >= c.m_ResumeAt;
				case CustomYieldInstruction y: return !y.keepWaiting;
				case Coroutine other: return other.m_Done;
				case AsyncOperation op: return op.isDone;
				default: return true;
			}
		}

		static void Advance(Coroutine c)
		{
			while (!c.m_Done)
			{
				if (c.m_Stack.Count == 0) { c.Stop(); return; }
				IEnumerator top = c.m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.Stop(); return; }
				if (c.m_Done) return;
				if (!moved) { c.m_Stack.Pop(); c.m_Wait = null; continue; }
				object cur = top.Current;
				if (cur is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
				c.m_Wait = cur;
				c.m_Frame = Time.frameCount;
				if (cur is WaitForSeconds w) c.m_ResumeAt = Time.time + w.m_Seconds;
				if (cur is Coroutine other && other.m_Done) continue;
				return;
			}
		}
	}
}
