// Stand-in for PlayMaker's variables (written fresh from PlayMaker's documented behaviour): named,
// typed values an FSM holds, and the Fsm* fields of actions.
// FsmVariables.GetFsmBool/GetFsmFloat/... return the FSM's variable of that name, CREATING it on
// first use. PlayMaker returns null for a name its graph does not declare, but the graphs live in
// scene data that is not here; creating the variable is what lets the game's code read and write
// the values a graph would hold. GetVariable(name) cannot know a type and returns null when unknown.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace HutongGames.PlayMaker
{
	// A variable; with UseVariable set and no Name it is "None" (no value given).
	[Serializable]
	public abstract class NamedVariable
	{
		[SerializeField] string m_Name = "";
		[SerializeField] bool m_UseVariable;

		public string Name { get { return m_Name; } set { m_Name = value ?? ""; } }
		public bool UseVariable { get { return m_UseVariable; } set { m_UseVariable = value; } }
		public bool IsNone { get { return m_UseVariable && string.IsNullOrEmpty(m_Name); } }

		internal static string Show(object value) { return value == null || (value is Object o && o == null) ? "None" : value.ToString(); }
	}

	// The typed variables: Value holds the value; the plain values convert to them as PlayMaker's do.
	[Serializable]
	public abstract class FsmVariable<T> : NamedVariable
	{
		[SerializeField] protected T m_Value;
		public T Value { get { return m_Value; } set { m_Value = value; } }
		public override string ToString() { return Show(m_Value); }
	}

	[Serializable] public class FsmBool : FsmVariable<bool> { public static implicit operator FsmBool(bool value) { return new FsmBool { m_Value = value }; } }
	[Serializable] public class FsmFloat : FsmVariable<float> { public static implicit operator FsmFloat(float value) { return new FsmFloat { m_Value = value }; } }
	[Serializable] public class FsmInt : FsmVariable<int> { public static implicit operator FsmInt(int value) { return new FsmInt { m_Value = value }; } }
	[Serializable]
	public class FsmString : FsmVariable<string>
	{
		public FsmString() { m_Value = ""; }
		public static implicit operator FsmString(string value) { return new FsmString { m_Value = value }; }
	}
	[Serializable] public class FsmGameObject : FsmVariable<GameObject> { }
	[Serializable] public class FsmVector2 : FsmVariable<Vector2> { }
	[Serializable] public class FsmVector3 : FsmVariable<Vector3> { }
	[Serializable] public class FsmColor : FsmVariable<Color> { }
	[Serializable] public class FsmRect : FsmVariable<Rect> { }
	[Serializable] public class FsmMaterial : FsmVariable<Material> { }
	[Serializable] public class FsmTexture : FsmVariable<Texture> { }
	[Serializable] public class FsmQuaternion : FsmVariable<Quaternion> { public FsmQuaternion() { m_Value = Quaternion.identity; } }
	[Serializable] public class FsmObject : FsmVariable<Object> { }

	// The variables of one FSM, found by name.
	[Serializable]
	public class FsmVariables
	{
		[SerializeField] List<NamedVariable> m_Variables = new List<NamedVariable>();

		public FsmBool GetFsmBool(string name) { return Get<FsmBool>(name); }
		public FsmFloat GetFsmFloat(string name) { return Get<FsmFloat>(name); }
		public FsmInt GetFsmInt(string name) { return Get<FsmInt>(name); }
		public FsmString GetFsmString(string name) { return Get<FsmString>(name); }
		public FsmGameObject GetFsmGameObject(string name) { return Get<FsmGameObject>(name); }
		public FsmVector2 GetFsmVector2(string name) { return Get<FsmVector2>(name); }
		public FsmVector3 GetFsmVector3(string name) { return Get<FsmVector3>(name); }
		public FsmColor GetFsmColor(string name) { return Get<FsmColor>(name); }
		public FsmRect GetFsmRect(string name) { return Get<FsmRect>(name); }
		public FsmMaterial GetFsmMaterial(string name) { return Get<FsmMaterial>(name); }
		public FsmTexture GetFsmTexture(string name) { return Get<FsmTexture>(name); }
		public FsmQuaternion GetFsmQuaternion(string name) { return Get<FsmQuaternion>(name); }
		public FsmObject GetFsmObject(string name) { return Get<FsmObject>(name); }

		public NamedVariable GetVariable(string name) { return m_Variables.Find(v => v.Name == name); }
		public NamedVariable[] GetAllNamedVariables() { return m_Variables.ToArray(); }

		// A variable needs a name: null or "" gives null, as an undeclared name does in PlayMaker.
		T Get<T>(string name) where T : NamedVariable, new()
		{
			if (string.IsNullOrEmpty(name)) return null;
			foreach (NamedVariable v in m_Variables)
				if (v.Name == name && v is T t) return t;
			var created = new T { Name = name, UseVariable = true };
			m_Variables.Add(created);
			return created;
		}
	}
}
