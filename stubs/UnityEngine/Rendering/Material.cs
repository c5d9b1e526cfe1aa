// Stand-in for Unity's Material (written fresh from Unity's documented behaviour): a shader and
// named properties (colours, textures with offset and scale) kept in memory.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
		// The renderer that made this material as its own copy (Renderer.material), if any.
		internal Renderer m_Owner;

		Material() { }
		public Material(Shader shader) { this.shader = shader; m_Colors["_Color"] = Color.white; }
		// A copy of the source's shader and property values.
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
			m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
		}
		internal override Object CloneAsset() { return new Material(this) { name = name + "(Clone)" }; }

		public Shader shader { get; set; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { m_Offsets["_MainTex"] = value; } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { m_Scales["_MainTex"] = value; } }


		public void SetColor(string propertyName, Color value) { m_Colors[propertyName] = value; }
		public Color GetColor(string propertyName) { return m_Colors.TryGetValue(propertyName, out Color v) ? v : Color.clear; }
		public void SetTexture(string propertyName, Texture value) { m_Textures[propertyName] = value; }
		public Texture GetTexture(string propertyName) { return m_Textures.TryGetValue(propertyName, out Texture v) ? v : null; }
		Vector2 GetTextureOffset(string propertyName) { return m_Offsets.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.zero; }
		Vector2 GetTextureScale(string propertyName) { return m_Scales.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.one; }
	}
}
