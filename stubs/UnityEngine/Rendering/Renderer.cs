// Stand-in for Unity's Renderer, MeshRenderer and ParticleSystemRenderer (written fresh from
// Unity's documented behaviour): the shared materials, and the renderer's own copies made on first
// access to material/materials; nothing is drawn.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];


		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// Reading material (or materials) replaces each shared material with a copy owned by this
		// renderer, once; later reads give the same copy.
		public Material material
		{
			get { return m_Materials.Length > 0 ? Own(0) : null; }
			set { sharedMaterial = value; if (value != null) value.m_Owner = this; }
		}
		public Material[] materials
		{
			get { for (int i = 0; i < m_Materials.Length; i++) Own(i); return (Material[])m_Materials.Clone(); }
			set
			{
				sharedMaterials = value;
				foreach (Material m in m_Materials) if (m != null) m.m_Owner = this;
			}
		}
		Material Own(int i)
		{
			Material m = m_Materials[i];
			if (m == null || ReferenceEquals(m.m_Owner, this)) return m;
			m = new Material(m) { name = m.name + " (Instance)", m_Owner = this };
			m_Materials[i] = m;
			return m;
		}
	}

	public class MeshRenderer : Renderer { }

	public sealed class ParticleSystemRenderer : Renderer
	{
		public Mesh mesh { get; set; }
	}
}
