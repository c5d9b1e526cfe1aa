// What Unity's serializer does for a new component and for Instantiate (written fresh from Unity's
// documented behaviour): serialized fields (public, or [SerializeField]) of a UnityEvent, a
// [Serializable] class, an array or a List get an empty instance; Instantiate copies the
// serialized values, pointing references inside the copied hierarchy at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class Serialization
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly s_Engine = typeof(Object).Assembly;

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) yield return f;
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
				&& !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
				&& (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
		}

		internal static void InitSerializedFields(object target) { Init(target, 0); }
		static void Init(object target, int depth)
		{
			// This stub fills nested serializable classes only down to depth 7, while Unity's
			// serializer goes down to a depth limit of 10.
			if (depth > 7) return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null) continue;
				Type t = f.FieldType;
				object value = null;
				if (t.IsArray && t.GetArrayRank() == 1) value = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
				else if (typeof(UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract) value = Activator.CreateInstance(t, true);
				else if (IsSerializableClass(t)) { value = Activator.CreateInstance(t, true); Init(value, depth + 1); }
				if (value != null) f.SetValue(target, value);
			}
		}

		// Copies field values from one object to another of the same type. Engine types copy all
		// their fields; the game's own types copy their serialized fields, as Unity does.
		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				bool all = t.Assembly == s_Engine;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsNotSerialized) continue;
					if (!all && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
					if (all && (f.DeclaringType == typeof(Object) || f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(Transform)
						|| f.DeclaringType == typeof(Behaviour) || f.DeclaringType == typeof(MonoBehaviour))) continue;
					if (!all && !IsCopyable(f.FieldType)) continue;
					f.SetValue(to, Copy(f.GetValue(from), map, all, 0));
				}
			}
		}
		static bool IsCopyable(Type t)
		{
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray
				|| (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || typeof(UnityEventBase).IsAssignableFrom(t) || IsSerializableClass(t);
		}
		static object Copy(object v, Dictionary<Object, Object> map, bool all, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType || v is Delegate) return v;
			if (v is Object o) return map != null && map.TryGetValue(o, out Object m) ? m : o;
			if (v is UnityEventBase e)
			{
				// A copy keeps the persistent listeners, pointed at the copies of their targets.
				var copy = (UnityEventBase)Activator.CreateInstance(v.GetType(), true);
				foreach (Delegate d in e.m_Persistent)
					copy.m_Persistent.Add(map != null && d.Target is Object target && map.TryGetValue(target, out Object copied) ? Delegate.CreateDelegate(d.GetType(), copied, d.Method) : d);
				return copy;
			}
			// This stub does not copy arrays, lists and serializable classes nested deeper than 7,
			// so the copy shares the original's instance, while Unity's serializer limit is a
			// depth of 10.
			if (depth > 7) return v;
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), map, all, depth + 1), i);
				return copy;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v) list.Add(Copy(item, map, all, depth + 1));
				return list;
			}
			if (IsSerializableClass(t))
			{
				object copy = Activator.CreateInstance(t, true);
				CopyFields(v, copy, map);
				return copy;
			}
			return all ? v : null;
		}
	}

	// Instantiate of a GameObject: the hierarchy with its components and their values.
	internal static class Cloner
	{
		internal static GameObject CloneGameObject(GameObject original, Transform parent, bool worldStays)
		{
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject copy = Build(original, map, pairs);
			copy.name = original.name + "(Clone)";
			foreach (var p in pairs) CopyComponent(p.Key, p.Value, map);
			if (parent != null)
			{
				if (worldStays) copy.transform.SetParent(parent, true);
				else { copy.transform.m_Parent = parent; parent.m_Children.Add(copy.transform); }
			}
			if (copy.activeInHierarchy) Engine.ActivationChanged(copy, true);
			return copy;
		}

		static GameObject Build(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name);
			go.tag = src.tag; go.layer = src.layer; go.m_ActiveSelf = src.m_ActiveSelf;
			if (src.transform.GetType() != typeof(Transform)) go.transform.ReplaceWith(src.transform.GetType());
			map[src] = go;
			foreach (Component c in src.m_Components)
			{
				if (c.m_Destroyed) continue;
				Component n = c is Transform ? go.transform : Engine.CreateComponent(c.GetType(), go);
				if (!(c is Transform)) go.m_Components.Add(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in src.transform.m_Children)
			{
				GameObject cc = Build(child.gameObject, map, pairs);
				cc.transform.m_Parent = go.transform;
				go.transform.m_Children.Add(cc.transform);
			}
			return go;
		}

		static void CopyComponent(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Transform ft)
			{
				var tt = (Transform)to;
				tt.localPosition = ft.localPosition; tt.localRotation = ft.localRotation; tt.localScale = ft.localScale;
				if (ft is RectTransform fr && tt is RectTransform tr)
				{ tr.anchorMin = fr.anchorMin; tr.anchorMax = fr.anchorMax; tr.pivot = fr.pivot; tr.sizeDelta = fr.sizeDelta; }
				return;
			}
			Serialization.CopyFields(from, to, map);
			if (from is Behaviour fb) ((Behaviour)to).m_Enabled = fb.m_Enabled;
		}
	}
}
