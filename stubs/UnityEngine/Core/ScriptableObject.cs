// Stand-in for Unity's ScriptableObject (written fresh from Unity's documented behaviour).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Serialization.InitSerializedFields(so);
			Engine.SendAwake(so);
			return so;
		}
	}
}
