// Stand-in for Unity UI's mesh effects (written fresh from Unity's documented behaviour):
// BaseMeshEffect lets a component change its Graphic's vertices; Shadow adds a copy of the
// vertices offset by effectDistance in effectColor beneath them; Outline does so in four directions.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class BaseMeshEffect : UIBehaviour
	{
		Graphic m_Graphic;
		protected Graphic graphic { get { if (m_Graphic == null) m_Graphic = GetComponent<Graphic>(); return m_Graphic; } }

		protected override void OnEnable() { base.OnEnable(); if (graphic != null) graphic.SetVerticesDirty(); }
		protected override void OnDisable() { if (graphic != null) graphic.SetVerticesDirty(); base.OnDisable(); }

		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Shadow : BaseMeshEffect
	{
		[SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		[SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);
		[SerializeField] bool m_UseGraphicAlpha = true;

		public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; if (graphic != null) graphic.SetVerticesDirty(); } }
		public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; if (graphic != null) graphic.SetVerticesDirty(); } }

		// Copies verts[start..end) to the end of the list and turns the originals into the shadow,
		// so the shadow comes first and is drawn beneath.
		protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			for (int i = start; i < end; i++)
			{
				UIVertex v = verts[i];
				verts.Add(v);
				v.position = new Vector3(v.position.x + x, v.position.y + y, v.position.z);
				Color32 c = color;
				if (m_UseGraphicAlpha) c.a = (byte)(c.a * verts[i].color.a / 255);
				v.color = c;
				verts[i] = v;
			}
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive()) return;
			var output = new List<UIVertex>();
			vh.GetUIVertexStream(output);
			ApplyShadow(output, effectColor, 0, output.Count, effectDistance.x, effectDistance.y);
			vh.AddUIVertexTriangleStream(output);
		}
	}

	public class Outline : Shadow
	{
		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive()) return;
			var verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);
			int start = 0, end = verts.Count;
			ApplyShadow(verts, effectColor, start, end, effectDistance.x, effectDistance.y);
			start = end; end = verts.Count;
			ApplyShadow(verts, effectColor, start, end, effectDistance.x, -effectDistance.y);
			start = end; end = verts.Count;
			ApplyShadow(verts, effectColor, start, end, -effectDistance.x, effectDistance.y);
			start = end; end = verts.Count;
			ApplyShadow(verts, effectColor, start, end, -effectDistance.x, -effectDistance.y);
			vh.AddUIVertexTriangleStream(verts);
		}
	}
}
