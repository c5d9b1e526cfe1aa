// Stand-in for Unity's scene data and for what a person, a PlayMaker graph and the device do on
// Unity's player: the typed commands, and the scene files (Scenes/<name>.txt, the same wiring
// commands) applied to a scene's root when it is built, before it wakes. Used by the player and by
// the tests.
//   call <object path> <method> [arguments]   a click, or the call a PlayMaker graph would make;
//                                             arguments space-separated and converted to the
//                                             parameters (an object path for a GameObject or
//                                             Component, x,y[,z] for a vector; a PointerEventData
//                                             parameter is a touch on the object and takes no
//                                             argument); optional ones left out take their
//                                             defaults; a return value is printed ("= ...")
//   action <object path> <action> [field=value ...]  one PlayMaker action (DORRELOR_*...) run in
//                                             the object's FSM as a state of its graph runs it
//                                             (objects by path, events by name)
//   push received|clicked [key=value ...]     a push notification with its user data
//   text <object path> [text]                 an InputField's text (nothing: emptied)
//   toggle <object path> on|off               a Toggle
//   state <object path> <state>               the active state of the object's FSM
//   child <object path> <field> [types]       a blank child named <field> with the components
//                                             (comma-separated; its component of the field's type,
//                                             or itself, goes in the field; "a.b": field b of the
//                                             object in a,
//                                             "a.0": element 0 of array a;
//                                             with no such field, a child no field holds)
//   set <object path> <field> <value>         an existing object (by path, or its component) in a
//                                             field that holds objects; else text, a number, a
//                                             boolean, an enum, a vector or a comma-separated
//                                             array (a property with a setter too)
//   link <object path> <event> <object path> <method>  the event calls the method on the other
//                                             object with the event's arguments (a persistent
//                                             listener of scene data)
//   add <object path> <types>                 components added to an existing object
//   active <object path> on|off               an object shown or hidden (as the scene data has it)
//   wake <object path>                        an object of the new scene woken before its root
//                                             (scene data whose scripts run first)
//   frames <n> / wait <seconds>               let time pass
//   quit
// Lines starting with # are comments. An object path is a root's name, then child names:
// "SceneTitle/termPopup".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UTNotifications;

public static class Commands
{
	const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	static readonly HashSet<string> Wiring = new HashSet<string> { "child", "set", "add", "link", "active", "wake", "text", "toggle", "state" };

	// A scene root built and not yet woken.
	public static GameObject Pending;

	// A wiring command (or a comment): the new scene's root waits for the ones typed after it.
	public static bool IsWiring(string command)
	{
		command = command.Trim();
		return command.StartsWith("#") || Wiring.Contains(command.Split(' ')[0]);
	}

	// The scene's root object (its cScene class and a PlayMaker FSM), wired from its scene file
	// as the scene data would create it; it wakes with Wake.
	public static void BuildScene(string name)
	{
		Type type = typeof(cScene).Assembly.GetType("cScene" + name);
		if (type == null) { Debug.LogError("No scene class for " + name); return; }
		Pending = new GameObject("Scene" + name);
		Pending.SetActive(false);
		Pending.AddComponent<PlayMakerFSM>();
		Pending.AddComponent(type);
		string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scenes", name + ".txt");
		string[] lines = File.Exists(file) ? File.ReadAllLines(file) : new string[0];
		for (int i = 0; i < lines.Length; i++)
		{
			try { Run(lines[i].Trim()); }
			catch (Exception e) { Debug.LogError("[Player] Scenes/" + name + ".txt:" + (i + 1) + ": " + (e.InnerException ?? e).Message); }
		}
		Debug.Log("[Player] scene " + name + " opened");
	}

	// The new scene's root wakes (Awake, OnEnable), its wiring done.
	public static void Wake()
	{
		GameObject root = Pending;
		Pending = null;
		if (root != null) root.SetActive(true);
	}

	// Runs one command; returns the frames to let pass before the next one.
	public static int Run(string command)
	{
		string[] parts = command.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0 || command.StartsWith("#")) return 0;
		switch (parts[0])
		{
			case "quit": Application.Quit(); return 0;
			case "frames": return int.Parse(parts[1]);
			case "wait": return (int)(float.Parse(parts[1], CultureInfo.InvariantCulture) * 60);
			case "call": Call(Find(parts[1]), parts[2], Words(command, 3)); return 1;
			case "action": RunAction(Find(parts[1]), parts[2], Words(command, 3)); return 1;
			case "push": Push(parts[1], Words(command, 2)); return 1;
			// Wiring and inputs take no frame, so a new scene's fields can all be set before its Start.
			case "text": Find(parts[1]).GetComponent<InputField>().text = parts.Length > 2 ? command.Split(new[] { ' ' }, 3)[2] : ""; return 0;
			case "toggle": Find(parts[1]).GetComponent<Toggle>().isOn = parts[2] == "on"; return 0;
			case "state": Find(parts[1]).GetComponent<PlayMakerFSM>().SetState(parts[2]); return 0;
			case "child": Child(Find(parts[1]), parts[2], parts.Length > 3 ? parts[3] : null); return 0;
			case "set": Set(Find(parts[1]), parts[2], parts.Length > 3 ? parts[3] : ""); return 0;
			case "link": Link(Find(parts[1]), parts[2], Words(command, 3)); return 0;
			case "active": Find(parts[1]).SetActive(parts[2] == "on"); return 0;
			case "add": foreach (string t in parts[2].Split(',')) Find(parts[1]).AddComponent(FindType(t)); return 0;
			case "wake": WakeFirst(Find(parts[1])); return 0;
		}
		throw new ArgumentException("unknown command " + parts[0]);
	}

	static string[] Words(string command, int skip)
	{
		return command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(skip).ToArray();
	}

	static GameObject Find(string path)
	{
		string[] names = path.Split('/');
		GameObject root = Pending != null && Pending.name == names[0] ? Pending
			: UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.root.gameObject).FirstOrDefault(g => g.name == names[0]);
		Transform found = root == null ? null : names.Length == 1 ? root.transform : root.transform.Find(string.Join("/", names.Skip(1)));
		if (found == null) throw new ArgumentException("no object " + path);
		return found.gameObject;
	}

	// Calls the first method of that name (a component's, or the object's own, e.g. SetActive) whose
	// parameters the words fit.
	static void Call(GameObject go, string method, string[] words)
	{
		Exception misfit = null;
		foreach (object target in go.GetComponents<Component>().Concat(new object[] { go }))
			foreach (MethodInfo m in target.GetType().GetMethods(Members).Where(x => x.Name == method))
			{
				object[] args;
				try { args = Arguments(m.GetParameters(), words, go); }
				catch (Exception e) { misfit = e; continue; }
				if (args == null) continue;
				object result = m.Invoke(target, args);
				if (m.ReturnType != typeof(void)) Console.WriteLine("= " + (result ?? "null"));
				return;
			}
		throw misfit ?? new ArgumentException("no method " + method + " on " + go.name);
	}

	// The words converted to the parameters: the last string parameter takes the rest of the words,
	// an event data one is a touch on the object, optional ones left out take their defaults; null
	// when the count does not fit.
	static object[] Arguments(ParameterInfo[] ps, string[] words, GameObject go)
	{
		var args = new object[ps.Length];
		int w = 0;
		for (int i = 0; i < ps.Length; i++)
		{
			Type t = ps[i].ParameterType;
			if (t != typeof(object) && t.IsAssignableFrom(typeof(PointerEventData))) args[i] = new PointerEventData(null) { position = go.transform.position };
			else if (w < words.Length && i == ps.Length - 1 && t == typeof(string)) { args[i] = string.Join(" ", words.Skip(w)); w = words.Length; }
			else if (w < words.Length) args[i] = Parse(words[w++], t);
			else if (ps[i].IsOptional) args[i] = ps[i].DefaultValue;
			else return null;
		}
		return w == words.Length ? args : null;
	}

	// The text as a value of the type: an object by path, a vector "x,y[,z]", a colour "r,g,b[,a]",
	// an array or list of comma-separated items, a PlayMaker event (by name), variable or owner, an
	// enum or a plain value.
	static object Parse(string text, Type type)
	{
		if (type == typeof(string)) return text;
		if (type.IsEnum) return Enum.Parse(type, text);
		if (type == typeof(GameObject)) return Find(text);
		if (typeof(Component).IsAssignableFrom(type)) return Find(text).GetComponent(type) ?? throw new ArgumentException("no " + type.Name + " on " + text);
		if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color))
		{
			float[] v = text.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
			if (type == typeof(Color)) return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1f);
			var p = new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0f);
			return type == typeof(Vector2) ? (object)(Vector2)p : p;
		}
		Type element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
		if (element != null)
		{
			object[] items = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => Parse(x, element)).ToArray();
			var array = Array.CreateInstance(element, items.Length);
			Array.Copy(items, array, items.Length);
			return type.IsArray ? array : Activator.CreateInstance(type, array);
		}
		if (type == typeof(FsmEvent)) return FsmEvent.GetFsmEvent(text);
		if (type == typeof(FsmOwnerDefault)) return new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = new FsmGameObject { Value = Find(text) } };
		if (typeof(NamedVariable).IsAssignableFrom(type))
		{
			object variable = Activator.CreateInstance(type);
			PropertyInfo value = type.GetProperty("Value");
			value.SetValue(variable, Parse(text, value.PropertyType));
			return variable;
		}
		return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	// A new action with its fields given, run in the object's FSM.
	static void RunAction(GameObject go, string name, string[] fields)
	{
		var action = (FsmStateAction)Activator.CreateInstance(FindType("HutongGames.PlayMaker.Actions." + name));
		action.Reset();
		foreach (string[] pair in fields.Select(f => f.Split(new[] { '=' }, 2)))
		{
			FieldInfo f = FindField(action, pair[0]) ?? throw new ArgumentException("no field " + pair[0] + " on " + name);
			f.SetValue(action, Parse(pair[1], f.FieldType));
		}
		go.GetComponent<PlayMakerFSM>().RunAction(action);
	}

	// A push delivered through the notification stand-in, as the device would.
	static void Push(string kind, string[] data)
	{
		var push = new ReceivedNotification("", "", 0, data.Select(d => d.Split(new[] { '=' }, 2)).ToDictionary(d => d[0], d => d[1]));
		if (kind == "received") Manager.Instance.SimulateReceived(push);
		else if (kind == "clicked") Manager.Instance.SimulateClicked(push);
		else throw new ArgumentException("push received or clicked");
	}

	// An object of a new scene woken on its own before its root, then put back in its place.
	static void WakeFirst(GameObject go)
	{
		Transform parent = go.transform.parent;
		int index = go.transform.GetSiblingIndex();
		go.transform.SetParent(null, false);
		go.SetActive(false);
		go.SetActive(true);
		go.transform.SetParent(parent, false);
		go.transform.SetSiblingIndex(index);
	}

	// A slot a field path names: its type, and how to read and write it.
	class Slot { public Type Type; public Func<object> Get; public Action<object> Set; }

	// The field (or else the property with a setter) of the object's component that declares it;
	// "a.b" is field b of the serialized object in field a, "a.0" element 0 of the array in field a
	// (grown as needed). Null when no component has field a.
	static Slot FindSlot(GameObject go, string field)
	{
		string[] path = field.Split('.');
		foreach (Component c in go.GetComponents<Component>())
		{
			FieldInfo f = FindField(c, path[0]);
			PropertyInfo p = f == null ? c.GetType().GetProperty(path[0], Members) : null;
			if (f == null && (p == null || !p.CanWrite)) continue;
			object owner = c;
			var slot = f != null ? new Slot { Type = f.FieldType, Get = () => f.GetValue(owner), Set = v => f.SetValue(owner, v) }
				: new Slot { Type = p.PropertyType, Get = () => p.GetValue(owner), Set = v => p.SetValue(owner, v) };
			for (int i = 1; i < path.Length; i++)
			{
				Slot outer = slot;
				if (outer.Type.IsArray && int.TryParse(path[i], out int index))
				{
					var array = (Array)outer.Get() ?? Array.CreateInstance(outer.Type.GetElementType(), 0);
					if (array.Length <= index)
					{
						var grown = Array.CreateInstance(outer.Type.GetElementType(), index + 1);
						Array.Copy(array, grown, array.Length);
						outer.Set(array = grown);
					}
					var a = array;
					slot = new Slot { Type = outer.Type.GetElementType(), Get = () => a.GetValue(index), Set = v => a.SetValue(v, index) };
					continue;
				}
				// A serialized object not made yet (an array's new element) is made, as Unity's serializer does.
				object next = outer.Get();
				if (next == null && !typeof(UnityEngine.Object).IsAssignableFrom(outer.Type)) outer.Set(next = Activator.CreateInstance(outer.Type, true));
				FieldInfo nf = FindField(next, path[i]);
				if (nf == null) throw new ArgumentException("no field " + field + " on " + go.name);
				slot = new Slot { Type = nf.FieldType, Get = () => nf.GetValue(next), Set = v => nf.SetValue(next, v) };
			}
			return slot;
		}
		return null;
	}

	// A blank child named after the field, with the field's component (or the given types), put in
	// the field; with no such field, a child that no field holds (a list's template row, a tab).
	static void Child(GameObject go, string field, string typeNames)
	{
		Slot slot = FindSlot(go, field);
		if (slot == null && field.Contains(".")) throw new ArgumentException("no field " + field + " on " + go.name);
		var child = new GameObject(field);
		child.transform.SetParent(go.transform, false);
		foreach (string name in (typeNames ?? slot?.Type.FullName ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			Type type = FindType(name);
			if (typeof(Component).IsAssignableFrom(type) && child.GetComponent(type) == null) child.AddComponent(type);
		}
		if (slot != null) slot.Set((object)child.GetComponent(slot.Type) ?? child);
	}

	// An existing object (or its component) in a field that holds objects, else a plain value.
	static void Set(GameObject go, string field, string value)
	{
		Slot slot = FindSlot(go, field) ?? throw new ArgumentException("no field " + field + " on " + go.name);
		slot.Set(Parse(value, slot.Type));
	}

	// The event in the field calls the method of a component of the target (a persistent listener).
	static void Link(GameObject go, string field, string[] target)
	{
		Slot slot = FindSlot(go, field) ?? throw new ArgumentException("no field " + field + " on " + go.name);
		var e = (UnityEventBase)slot.Get();
		Type action = e.GetType().GetMethod("AddListener").GetParameters()[0].ParameterType;
		Type[] parameters = action.GetMethod("Invoke").GetParameters().Select(p => p.ParameterType).ToArray();
		foreach (Component c in Find(target[0]).GetComponents<Component>())
		{
			MethodInfo m = c.GetType().GetMethod(target[1], Members, null, parameters, null);
			if (m != null) { e.AddPersistentListener(Delegate.CreateDelegate(action, c, m)); return; }
		}
		throw new ArgumentException("no method " + target[1] + " for " + field + " on " + target[0]);
	}

	static FieldInfo FindField(object owner, string name)
	{
		for (Type t = owner.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
			if (f != null) return f;
		}
		return null;
	}

	// A type of the game or of the libraries it uses (loaded on first use).
	static Type FindType(string name)
	{
		Assembly game = typeof(cScene).Assembly;
		return new[] { game }.Concat(game.GetReferencedAssemblies().Select(Assembly.Load)).Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
			?? throw new ArgumentException("no type " + name);
	}
}
