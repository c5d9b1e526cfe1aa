// Stand-in for Unity's Shader (written fresh from Unity's documented behaviour): Shader.Find gives
// the one shader of a name; nothing is compiled or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		Shader() { }

		// Every name is known here: the same Shader object comes back for the same name.
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			lock (s_Shaders)
			{
				if (!s_Shaders.TryGetValue(name, out Shader s) || s == null) s_Shaders[name] = s = new Shader { name = name };
				return s;
			}
		}
	}
}
