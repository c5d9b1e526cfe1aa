using System;

namespace Library.Common
{
	/// <summary>
	/// Gives an enum member a label (a scene path, an FSM event name, a mixer parameter).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class LabeledEnumAttribute : Attribute
	{
		public string Label { get; private set; }

		public LabeledEnumAttribute(string label)
		{
			Label = label;
		}

		/// <summary>
		/// The member's label, or its name when it has none.
		/// </summary>
		public static string GetLabel(Enum value)
		{
			var field = value.GetType().GetField(value.ToString());
			var attribute = field == null ? null : (LabeledEnumAttribute)GetCustomAttribute(field, typeof(LabeledEnumAttribute));
			return attribute != null ? attribute.Label : value.ToString();
		}
	}

	public static class LabeledEnumExtensions
	{
		public static string GetLabel(this Enum value)
		{
			return LabeledEnumAttribute.GetLabel(value);
		}
	}
}
