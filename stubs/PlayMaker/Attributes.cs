// Stand-in for PlayMaker's action attributes (written fresh from PlayMaker's documented behaviour): editor hints, kept as data only.
using System;

namespace HutongGames.PlayMaker
{
	public enum UIHint { FsmName, FsmGameObject, FsmBool, FsmFloat, Variable, Script, Method }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActionCategoryAttribute : Attribute
	{
		public string Category { get; private set; }
		public ActionCategoryAttribute(string category) { Category = category; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ActionSectionAttribute : Attribute
	{
		public string Section { get; private set; }
		public ActionSectionAttribute(string section) { Section = section; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RequiredFieldAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class UIHintAttribute : Attribute
	{
		public UIHint Hint { get; private set; }
		public UIHintAttribute(UIHint hint) { Hint = hint; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class CheckForComponentAttribute : Attribute
	{
		public Type Type0 { get; private set; }
		public CheckForComponentAttribute(Type type0) { Type0 = type0; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HasFloatSliderAttribute : Attribute
	{
		public float MinValue { get; private set; }
		public float MaxValue { get; private set; }
		public HasFloatSliderAttribute(float minValue, float maxValue) { MinValue = minValue; MaxValue = maxValue; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class CompoundArrayAttribute : Attribute
	{
		public string Name { get; private set; }
		public string FirstArrayName { get; private set; }
		public string SecondArrayName { get; private set; }
		public CompoundArrayAttribute(string name, string firstArrayName, string secondArrayName) { Name = name; FirstArrayName = firstArrayName; SecondArrayName = secondArrayName; }
	}
}

namespace HutongGames.PlayMaker.Actions
{
	// The tooltip of an action or of its field. Declared here, in the actions' own namespace, so
	// that it wins over UnityEngine.Tooltip (fields only) inside actions, while code that imports
	// both UnityEngine and HutongGames.PlayMaker still finds a single Tooltip.
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute
	{
		public string Text { get; private set; }
		public TooltipAttribute(string text) { Text = text; }
	}
}
