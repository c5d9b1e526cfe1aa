/*
 * Recolors a UI graphic's mesh with a two-color gradient along one of four directions. ModifyMesh
 * pulls the vertex stream and hands it to ModifyVertices, which multiplies each vertex color by
 * the gradient color at its position within the mesh bounds while keeping its alpha; the stream is
 * then written back. The From, To and Direction setters only store values, and Reflesh marks the
 * Graphic's vertices dirty so the mesh is rebuilt with them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


[AddComponentMenu("Scripts/Library/System/Gradient")]
[RequireComponent(typeof(Graphic))]
public class cGradient : BaseMeshEffect {

	/// <summary>
	/// 方向
	/// </summary>
	public enum eDirectionType {
		TopToBottom,
		BottomToTop,
		LeftToRight,
		RightToLeft,
	}


	[SerializeField]
	private eDirectionType		m_Direction				;
	[SerializeField]
	private Color				m_From					= Color.white;
	[SerializeField]
	private Color				m_To					= Color.gray;

	private Graphic				m_Graphic				;


	public Color From { set { m_From = value; } }
	public Color To	{ set { m_To = value; } }
	public eDirectionType Direction { set { m_Direction = value; } }


	//! メッシュ更新
	public override void ModifyMesh(VertexHelper vh)
	{
		if (!IsActive()) {
			return;
		}

		List<UIVertex> _vertexs = new List<UIVertex>();
		vh.GetUIVertexStream(_vertexs);

		ModifyVertices(_vertexs);
		
		vh.AddUIVertexTriangleStream(_vertexs);
	}


	//! 頂点の色を設定
	public void ModifyVertices(List<UIVertex> verts)
	{
		if (!IsActive() || verts == null || verts.Count == 0) {
			return;
		}

		// Both bounds start at zero, so the box always includes the local origin: x from 10 to 50
		// gives a width of 50 and a t of 0.2 at x 10.
		Vector2 _graphicSize = Vector2.zero;
		Vector2 _meshPos = Vector2.zero;

		foreach (UIVertex vertex in verts) {
			_graphicSize.x = Mathf.Max(_graphicSize.x, vertex.position.x);
			_graphicSize.y = Mathf.Max(_graphicSize.y, vertex.position.y);

			_meshPos.x = Mathf.Min(_meshPos.x, vertex.position.x);
			_meshPos.y = Mathf.Min(_meshPos.y, vertex.position.y);
		}

		Library.Common.SizeF _meshSize = new Library.Common.SizeF(_graphicSize.x - _meshPos.x, _graphicSize.y - _meshPos.y);

		for (int i = 0; i < verts.Count; i++) {
			var _vertex = verts[i];
			var _color = _vertex.color;
			var _alpha = _vertex.color.a;

			// From sits at the low end for BottomToTop and LeftToRight and at the top or right for
			// the reversed cases; Color.Lerp clamps t to 0..1.
			switch (m_Direction) {
				case eDirectionType.BottomToTop:
					_vertex.color = _color * Color.Lerp(m_From, m_To, (_vertex.position.y - _meshPos.y) / _meshSize.h);
					break;
				case eDirectionType.TopToBottom:
					_vertex.color = _color * Color.Lerp(m_To, m_From, (_vertex.position.y - _meshPos.y) / _meshSize.h);
					break;
				case eDirectionType.LeftToRight:
					_vertex.color = _color * Color.Lerp(m_From, m_To, (_vertex.position.x - _meshPos.x) / _meshSize.w);
					break;
				case eDirectionType.RightToLeft:
					_vertex.color = _color * Color.Lerp(m_To, m_From, (_vertex.position.x - _meshPos.x) / _meshSize.w);
					break;
			}

			// Restores the original alpha, so the gradient tints only the color channels.
			_vertex.color.a = _alpha;
			verts[i] = _vertex;
		}

	}


	public void Reflesh()
	{
		if (m_Graphic == null) {
			m_Graphic = GetComponent<Graphic>();
		}

		if (m_Graphic != null) {
			m_Graphic.SetVerticesDirty();
		}
	}
}
