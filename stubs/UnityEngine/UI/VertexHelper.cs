// Stand-in for Unity UI's VertexHelper (written fresh from Unity's documented behaviour): the
// vertices and triangles of a UI mesh being built, readable as a triangle stream (one vertex per
// triangle corner); AddUIVertexTriangleStream replaces the mesh with the stream.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class VertexHelper : IDisposable
	{
		readonly List<UIVertex> m_Verts = new List<UIVertex>();
		readonly List<int> m_Indices = new List<int>();

		public VertexHelper() { }


		public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
		public void Dispose() { Clear(); }


		public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
		{
			UIVertex v = UIVertex.simpleVert;
			v.position = position; v.color = color; v.uv0 = uv0;
			m_Verts.Add(v);
		}
		public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }

		public void GetUIVertexStream(List<UIVertex> stream)
		{
			if (stream == null) return;
			stream.Clear();
			foreach (int i in m_Indices) stream.Add(m_Verts[i]);
		}

		// Every three vertices of the stream make one triangle.
		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			if (verts == null) return;
			Clear();
			m_Verts.AddRange(verts);
			for (int i = 0; i + 2 < verts.Count; i += 3) AddTriangle(i, i + 1, i + 2);
		}
	}
}
