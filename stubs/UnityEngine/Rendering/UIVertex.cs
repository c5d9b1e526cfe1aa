// Stand-in for Unity's UIVertex (written fresh from Unity's documented behaviour): one vertex of
// a UI mesh, as mesh effects read and write it.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Vector4 tangent;
		public Color32 color;
		public Vector2 uv0;
		public Vector2 uv1;

		// A white vertex at the origin facing the camera.
		public static UIVertex simpleVert = new UIVertex
		{
			position = Vector3.zero,
			normal = new Vector3(0f, 0f, -1f),
			tangent = new Vector4(1f, 0f, 0f, -1f),
			color = new Color32(255, 255, 255, 255),
			uv0 = Vector2.zero,
			uv1 = Vector2.zero,
		};
	}
}
