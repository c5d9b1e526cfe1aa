// Stand-in for Unity's Transform and RectTransform (written fresh from Unity's documented
// behaviour): the parent/child tree, sibling order, local and world position, rotation and scale,
// and the RectTransform layout values (anchors, pivot, sizeDelta, anchoredPosition, rect).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		public bool hasChanged { get; set; }
		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index) { return m_Children[index]; }
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this) return;
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			DetachFromParent();
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
			if (worldPositionStays) { position = pos; rotation = rot; SetLossyScale(scale); }
			hasChanged = true;
		}
		internal void DetachFromParent()
		{
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = null;
		}

		/// <summary>
		/// A root transform gives 0 in this stub, unlike Unity, which gives its index among the
		/// scene's root objects.
		/// </summary>
		public int GetSiblingIndex() { return m_Parent != null ? m_Parent.m_Children.IndexOf(this) : 0; }
		public void SetSiblingIndex(int index)
		{
			// Without a parent this does nothing in this stub, while Unity moves the object among
			// the scene's root objects.
			if (m_Parent == null) return;
			var list = m_Parent.m_Children;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		// Find takes a child's name or a path of names ("a/b/c") below this transform.
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.m_Children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string n) { return Find(n); }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; hasChanged = true; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; hasChanged = true; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }
		void SetLossyScale(Vector3 s)
		{
			Vector3 p = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
			m_LocalScale = new Vector3(Div(s.x, p.x), Div(s.y, p.y), Div(s.z, p.z));
		}
		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d);
		}

		// Adding a RectTransform to an object swaps its Transform for one, keeping place and children.
		internal Transform ReplaceWith(Type type)
		{
			Transform t = (Transform)Engine.CreateComponent(type, m_GameObject);
			t.m_LocalPosition = m_LocalPosition; t.m_LocalRotation = m_LocalRotation; t.m_LocalScale = m_LocalScale;
			t.m_Parent = m_Parent;
			if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = t;
			foreach (Transform c in m_Children) { c.m_Parent = t; t.m_Children.Add(c); }
			m_Children.Clear();
			m_Parent = null;
			m_GameObject.m_Transform = t;
			m_GameObject.m_Components[m_GameObject.m_Components.IndexOf(this)] = t;
			m_Destroyed = true;
			return t;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		Rect ParentRect { get { return m_Parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0); } }
		// The point the anchors give inside the parent's rect, in the parent's local space.
		Vector2 AnchorReference
		{
			get
			{
				Rect r = ParentRect;
				return new Vector2(r.x + r.width * Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x),
					r.y + r.height * Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
			}
		}
		public Vector2 anchoredPosition
		{
			get { Vector3 p = localPosition; return new Vector2(p.x, p.y) - AnchorReference; }
			set { Vector2 a = AnchorReference + value; localPosition = new Vector3(a.x, a.y, localPosition.z); }
		}
		public Vector3 anchoredPosition3D
		{
			get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
			set { anchoredPosition = new Vector2(value.x, value.y); localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
		}
		public Rect rect
		{
			get
			{
				Rect p = ParentRect;
				Vector2 size = sizeDelta + Vector2.Scale(anchorMax - anchorMin, new Vector2(p.width, p.height));
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}
		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set { Vector2 d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set { Vector2 d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
		}
		public void GetLocalCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = new Vector3(r.xMin, r.yMin); corners[1] = new Vector3(r.xMin, r.yMax);
			corners[2] = new Vector3(r.xMax, r.yMax); corners[3] = new Vector3(r.xMax, r.yMin);
		}
		public void GetWorldCorners(Vector3[] corners)
		{
			GetLocalCorners(corners);
			for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
		}
	}
}
