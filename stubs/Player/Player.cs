// Stand-in for Unity's player: it builds the scenes the game loads (only each scene's root object,
// "Scene" + name with its cScene class and the PlayMaker FSM its graph would run on, since scene
// data is not here), runs frames at about 60 a second and prints the log. Typed commands stand in
// for what a person and the scene data would do:
//   call <object path> <method> [argument]   a click, or the call a PlayMaker graph would make
//   text <object path> <text>                 an InputField's text
//   toggle <object path> on|off               a Toggle
//   state <object path> <state>               the active state of the object's FSM
//   set <object path> <field> <object path>   an existing object (or its component) in a field
//   add <object path> <types>                 components added to an existing object
//   active <object path> on|off               an object shown or hidden (as the scene data has it)
//   child <object path> <field> [types]       a blank child named <field> with the components
//                                             (comma-separated; the last one, or the object, goes
//                                             in the field; "a.b": field b of the object in a,
//                                             "a.0": element 0 of array a;
//                                             with no such field, a child no field holds)
//   frames <n> / wait <seconds>               let time pass
//   quit
// An object path is a root's name, then child names: "SceneTitle/popup". A new scene's root wakes
// (Awake) once the wiring commands typed after it (child, set, add, active, text, toggle, state) are done,
// as scene data is in place before Awake.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
	const string FirstScene = "Caution";
	static readonly ConcurrentQueue<string> s_Commands = new ConcurrentQueue<string>();
	static readonly HashSet<string> Wiring = new HashSet<string> { "child", "set", "add", "active", "text", "toggle", "state" };
	// A scene root built and not yet woken.
	static GameObject s_Pending;

	public static int Main(string[] args)
	{
		SceneManager.sceneBuilder = BuildScene;
		var reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) s_Commands.Enqueue(line);
			s_Commands.Enqueue("quit");
		}) { IsBackground = true };
		reader.Start();

		SceneManager.LoadScene(FirstScene);
		Engine.Frame();
		var clock = System.Diagnostics.Stopwatch.StartNew();
		long frame = 0;
		int waitFrames = 0;
		while (!Application.isQuitting)
		{
			if (s_Pending != null && !(s_Commands.TryPeek(out string next) && Wiring.Contains(next.Trim().Split(' ')[0])))
			{
				s_Pending.SetActive(true);
				s_Pending = null;
			}
			if (waitFrames == 0 && s_Commands.TryDequeue(out string command))
			{
				Console.WriteLine("> " + command);
				try { waitFrames = Run(command.Trim()); }
				catch (Exception e) { Console.WriteLine("! " + (e.InnerException ?? e).Message); }
				continue;
			}
			if (waitFrames > 0) waitFrames--;
			Engine.Frame();
			frame++;
			// About 60 frames a second, as the game's target frame rate asks of a phone.
			int ahead = (int)(frame * 1000 / 60 - clock.ElapsedMilliseconds);
			if (ahead > 0) Thread.Sleep(ahead);
		}
		return 0;
	}

	// The scene's root object, as the scene data would create it.
	static void BuildScene(string name)
	{
		Type type = typeof(cScene).Assembly.GetType("cScene" + name);
		if (type == null) { Debug.LogError("No scene class for " + name); return; }
		var root = new GameObject("Scene" + name);
		root.SetActive(false);
		root.AddComponent<PlayMakerFSM>();
		root.AddComponent(type);
		s_Pending = root;
		Debug.Log("[Player] scene " + name + " opened");
	}

	// Runs one command; returns the frames to let pass before the next one.
	static int Run(string command)
	{
		string[] parts = command.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) return 0;
		switch (parts[0])
		{
			case "quit": Application.Quit(); return 0;
			case "frames": return int.Parse(parts[1]);
			case "wait": return (int)(float.Parse(parts[1], CultureInfo.InvariantCulture) * 60);
			case "call": Call(Find(parts[1]), parts[2], parts.Length > 3 ? parts[3] : null); return 1;
			// Wiring and inputs take no frame, so a new scene's fields can all be set before its Start.
			case "text": Find(parts[1]).GetComponent<InputField>().text = command.Split(new[] { ' ' }, 3)[2]; return 0;
			case "toggle": Find(parts[1]).GetComponent<Toggle>().isOn = parts[2] == "on"; return 0;
			case "state": Find(parts[1]).GetComponent<PlayMakerFSM>().SetState(parts[2]); return 0;
			case "child": Wire(Find(parts[1]), parts[2], parts.Length > 3 ? parts[3] : null); return 0;
			case "set": Wire(Find(parts[1]), parts[2], null, Find(parts[3])); return 0;
			case "active": Find(parts[1]).SetActive(parts[2] == "on"); return 0;
			case "add": foreach (string t in parts[2].Split(',')) Find(parts[1]).AddComponent(FindType(t)); return 0;
		}
		throw new ArgumentException("unknown command " + parts[0]);
	}

	static GameObject Find(string path)
	{
		string[] names = path.Split('/');
		GameObject root = s_Pending != null && s_Pending.name == names[0] ? s_Pending
			: UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.root.gameObject).FirstOrDefault(g => g.name == names[0]);
		Transform found = root == null ? null : names.Length == 1 ? root.transform : root.transform.Find(string.Join("/", names.Skip(1)));
		if (found == null) throw new ArgumentException("no object " + path);
		return found.gameObject;
	}

	// Calls the first component's method of that name (or the object's own, e.g. SetActive),
// converting the argument to its parameter.
	static void Call(GameObject go, string method, string argument)
	{
		foreach (object c in go.GetComponents<Component>().Concat(new object[] { go }))
		{
			MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (argument == null ? 0 : 1));
			if (m == null) continue;
			object[] args = argument == null ? null : new[] { Convert(argument, m.GetParameters()[0].ParameterType) };
			object result = m.Invoke(c, args);
			if (result != null) Console.WriteLine("= " + result);
			return;
		}
		throw new ArgumentException("no method " + method + " on " + go.name);
	}

	static object Convert(string text, Type type)
	{
		if (type.IsEnum) return Enum.Parse(type, text);
		return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	// A blank child named after the field, with the field's component (or the given type), put in
	// the field of the object's component that declares it. "a.b" is field b of the serialized
	// object in field a.
	static void Wire(GameObject go, string field, string typeName, GameObject existing = null)
	{
		string[] path = field.Split('.');
		foreach (Component c in go.GetComponents<Component>())
		{
			// The slot the path names: a field, or an element of an array field ("a.0").
			FieldInfo f = FindField(c, path[0]);
			if (f == null) continue;
			object owner = c;
			Type slot = f.FieldType;
			Func<object> get = () => f.GetValue(owner);
			Action<object> set = v => f.SetValue(owner, v);
			for (int i = 1; i < path.Length; i++)
			{
				if (slot.IsArray && int.TryParse(path[i], out int index))
				{
					var array = (Array)get() ?? Array.CreateInstance(slot.GetElementType(), 0);
					if (array.Length <= index)
					{
						var grown = Array.CreateInstance(slot.GetElementType(), index + 1);
						Array.Copy(array, grown, array.Length);
						set(array = grown);
					}
					var a = array;
					get = () => a.GetValue(index);
					set = v => a.SetValue(v, index);
					slot = slot.GetElementType();
					continue;
				}
				object next = get();
				FieldInfo nf = next == null ? null : FindField(next, path[i]);
				if (nf == null) throw new ArgumentException("no field " + field + " on " + go.name);
				get = () => nf.GetValue(next);
				set = v => nf.SetValue(next, v);
				slot = nf.FieldType;
			}
			GameObject child = existing;
			Component added = null;
			if (child != null) added = typeof(Component).IsAssignableFrom(slot) ? child.GetComponent(slot) : null;
			else
			{
				child = new GameObject(field);
				child.transform.SetParent(go.transform, false);
				foreach (string name in (typeName ?? slot.FullName).Split(','))
				{
					Type type = FindType(name);
					if (typeof(Component).IsAssignableFrom(type)) added = child.GetComponent(type) ?? child.AddComponent(type);
				}
			}
			set(slot.IsInstanceOfType(added) ? (object)added : child);
			return;
		}
		if (existing != null || field.Contains(".")) throw new ArgumentException("no field " + field + " on " + go.name);
		// No field of that name: a child that no field holds (a list's template row, a tab).
		var plain = new GameObject(field);
		plain.transform.SetParent(go.transform, false);
		foreach (string name in (typeName ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) plain.AddComponent(FindType(name));
	}

	static FieldInfo FindField(object owner, string name)
	{
		for (Type t = owner.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null) return f;
		}
		return null;
	}

	static Type FindType(string name)
	{
		return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
			?? throw new ArgumentException("no type " + name);
	}
}
