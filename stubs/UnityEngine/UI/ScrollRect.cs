// Stand-in for Unity UI's ScrollRect (written fresh from Unity's documented behaviour): the
// content moves inside the viewport by drags and scroll events, keeps moving by its velocity with
// inertia, springs back (Elastic) or stops (Clamped) at the edges; normalizedPosition is computed
// from the content's and viewport's rects (0 = left/bottom, 1 = right/top); onValueChanged is raised
// in LateUpdate when the content or view moved or changed size.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
	{
		public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		// An axis-aligned box in the view's local space.
		struct Box
		{
			public Vector2 min, max;
			public Vector2 size { get { return max - min; } }
			public bool Same(Box o) { return min == o.min && max == o.max; }
		}

		[SerializeField] RectTransform m_Content;
		[SerializeField] bool m_Horizontal = true;
		[SerializeField] bool m_Vertical = true;
		[SerializeField] MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] float m_Elasticity = 0.1f;
		[SerializeField] bool m_Inertia = true;
		[SerializeField] float m_DecelerationRate = 0.135f;
		[SerializeField] float m_ScrollSensitivity = 1f;
		[SerializeField] RectTransform m_Viewport;
		/// <summary>
		/// Unlike Unity, whose scrollbars can auto-hide and shrink the viewport through their
		/// visibility and spacing settings, this stub only writes each scrollbar's size and value.
		/// </summary>
		[SerializeField] Scrollbar m_HorizontalScrollbar;
		[SerializeField] Scrollbar m_VerticalScrollbar;
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		Vector2 m_PointerStartLocalCursor, m_ContentStartPosition, m_Velocity, m_PrevPosition;
		bool m_Dragging;
		Box m_ViewBounds, m_ContentBounds, m_PrevViewBounds, m_PrevContentBounds;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
		public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
		public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		/// <summary>
		/// This property is read-only here, while Unity's also has a setter that moves the value
		/// listener to the new scrollbar.
		/// </summary>
		public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

		// The viewport, or this object's own rect when none is set.
		protected RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
		}
		public float horizontalNormalizedPosition
		{
			get { return GetNormalizedPosition(0); }
			set { SetNormalizedPosition(value, 0); }
		}
		public float verticalNormalizedPosition
		{
			get { return GetNormalizedPosition(1); }
			set { SetNormalizedPosition(value, 1); }
		}
		void SetHorizontalNormalizedPosition(float value) { SetNormalizedPosition(value, 0); }
		void SetVerticalNormalizedPosition(float value) { SetNormalizedPosition(value, 1); }

		public override bool IsActive() { return base.IsActive() && m_Content != null; }

		/// <summary>
		/// Unlike Unity, this does not register the component for canvas layout rebuilds or mark
		/// its layout dirty; it only hooks the scrollbar listeners.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_HorizontalScrollbar) m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
			if (m_VerticalScrollbar) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
		}
		protected override void OnDisable()
		{
			if (m_HorizontalScrollbar) m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
			if (m_VerticalScrollbar) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
			m_Dragging = false;
			m_Velocity = Vector2.zero;
			base.OnDisable();
		}

		public virtual void StopMovement() { m_Velocity = Vector2.zero; }

		public virtual void OnScroll(PointerEventData data)
		{
			if (!IsActive()) return;
			// Unity's ScrollRect first rebuilds any pending layout here, and likewise in
			// LateUpdate and SetNormalizedPosition. This stub reads the rects as they stand, so
			// content resized this frame by a layout component can give stale bounds.
			UpdateBounds();
			Vector2 delta = data.scrollDelta;
			// Scrolling down moves the content up.
			delta.y *= -1f;
			if (vertical && !horizontal) { if (Math.Abs(delta.x) > Math.Abs(delta.y)) delta.y = delta.x; delta.x = 0f; }
			if (horizontal && !vertical) { if (Math.Abs(delta.y) > Math.Abs(delta.x)) delta.x = delta.y; delta.y = 0f; }
			Vector2 position = m_Content.anchoredPosition + delta * m_ScrollSensitivity;
			if (m_MovementType == MovementType.Clamped) position += CalculateOffset(position - m_Content.anchoredPosition);
			SetContentAnchoredPosition(position);
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			m_Velocity = Vector2.zero;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			UpdateBounds();
			m_PointerStartLocalCursor = Vector2.zero;
			// Passes a null camera, unlike Unity, which passes eventData.pressEventCamera. The
			// conversion is therefore right only for a canvas drawn without a camera (screen-space
			// overlay).
			RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out m_PointerStartLocalCursor);
			m_ContentStartPosition = m_Content.anchoredPosition;
			m_Dragging = true;
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			m_Dragging = false;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			// This also uses a null camera in place of the press camera, as in OnBeginDrag.
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out Vector2 localCursor)) return;
			UpdateBounds();
			Vector2 position = m_ContentStartPosition + (localCursor - m_PointerStartLocalCursor);
			// Past an edge the content follows the pointer only partly (Elastic) or not at all.
			Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
			position += offset;
			if (m_MovementType == MovementType.Elastic)
			{
				if (offset.x != 0f) position.x -= RubberDelta(offset.x, m_ViewBounds.size.x);
				if (offset.y != 0f) position.y -= RubberDelta(offset.y, m_ViewBounds.size.y);
			}
			SetContentAnchoredPosition(position);
		}

		protected virtual void SetContentAnchoredPosition(Vector2 position)
		{
			if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
			if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
			if (position != m_Content.anchoredPosition)
			{
				m_Content.anchoredPosition = position;
				UpdateBounds();
			}
		}

		protected virtual void LateUpdate()
		{
			if (!m_Content) return;
			UpdateBounds();
			float deltaTime = Time.unscaledDeltaTime;
			Vector2 offset = CalculateOffset(Vector2.zero);
			if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
			{
				Vector2 position = m_Content.anchoredPosition;
				for (int axis = 0; axis < 2; axis++)
				{
					float pos = Get(position, axis), speed = Get(m_Velocity, axis), off = Get(offset, axis);
					if (m_MovementType == MovementType.Elastic && off != 0f)
					{
						pos = SmoothDamp(pos, pos + off, ref speed, m_Elasticity, deltaTime);
						if (Math.Abs(speed) < 1f) speed = 0f;
					}
					else if (m_Inertia)
					{
						speed *= (float)Math.Pow(m_DecelerationRate, deltaTime);
						if (Math.Abs(speed) < 1f) speed = 0f;
						pos += speed * deltaTime;
					}
					else speed = 0f;
					position = With(position, axis, pos);
					m_Velocity = With(m_Velocity, axis, speed);
				}
				if (m_MovementType == MovementType.Clamped)
				{
					offset = CalculateOffset(position - m_Content.anchoredPosition);
					position += offset;
				}
				SetContentAnchoredPosition(position);
			}
			if (m_Dragging && m_Inertia && deltaTime > 0f)
			{
				Vector2 newVelocity = (m_Content.anchoredPosition - m_PrevPosition) / deltaTime;
				m_Velocity = Vector2.Lerp(m_Velocity, newVelocity, deltaTime * 10f);
			}
			if (!m_ViewBounds.Same(m_PrevViewBounds) || !m_ContentBounds.Same(m_PrevContentBounds) || m_Content.anchoredPosition != m_PrevPosition)
			{
				UpdateScrollbars(offset);
				m_OnValueChanged.Invoke(normalizedPosition);
				m_PrevPosition = m_Content.anchoredPosition;
				m_PrevViewBounds = m_ViewBounds;
				m_PrevContentBounds = m_ContentBounds;
			}
		}

		void UpdateScrollbars(Vector2 offset)
		{
			if (m_HorizontalScrollbar)
			{
				m_HorizontalScrollbar.size = m_ContentBounds.size.x > 0f ? Mathf.Clamp01((m_ViewBounds.size.x - Math.Abs(offset.x)) / m_ContentBounds.size.x) : 1f;
				m_HorizontalScrollbar.value = horizontalNormalizedPosition;
			}
			if (m_VerticalScrollbar)
			{
				m_VerticalScrollbar.size = m_ContentBounds.size.y > 0f ? Mathf.Clamp01((m_ViewBounds.size.y - Math.Abs(offset.y)) / m_ContentBounds.size.y) : 1f;
				m_VerticalScrollbar.value = verticalNormalizedPosition;
			}
		}

		float GetNormalizedPosition(int axis)
		{
			UpdateBounds();
			float contentSize = Get(m_ContentBounds.size, axis), viewSize = Get(m_ViewBounds.size, axis);
			float viewMin = Get(m_ViewBounds.min, axis), contentMin = Get(m_ContentBounds.min, axis);
			if (contentSize <= viewSize) return viewMin > contentMin ? 1f : 0f;
			return (viewMin - contentMin) / (contentSize - viewSize);
		}

		void SetNormalizedPosition(float value, int axis)
		{
			if (m_Content == null) return;
			UpdateBounds();
			float hidden = Get(m_ContentBounds.size, axis) - Get(m_ViewBounds.size, axis);
			float contentMinPosition = Get(m_ViewBounds.min, axis) - value * hidden;
			Vector3 local = m_Content.localPosition;
			float current = axis == 0 ? local.x : local.y;
			float target = current + contentMinPosition - Get(m_ContentBounds.min, axis);
			if (Math.Abs(current - target) > 0.01f)
			{
				if (axis == 0) local.x = target; else local.y = target;
				m_Content.localPosition = local;
				m_Velocity = With(m_Velocity, axis, 0f);
				UpdateBounds();
			}
		}

		// The view's rect, and the content's rect in the view's space; content smaller than the view
		// counts as the view's size, placed by the content's pivot.
		void UpdateBounds()
		{
			Rect vr = viewRect.rect;
			m_ViewBounds = new Box { min = new Vector2(vr.xMin, vr.yMin), max = new Vector2(vr.xMax, vr.yMax) };
			if (m_Content == null) { m_ContentBounds = new Box(); return; }
			var corners = new Vector3[4];
			m_Content.GetWorldCorners(corners);
			RectTransform view = viewRect;
			Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
			foreach (Vector3 c in corners)
			{
				Vector3 p = view.InverseTransformPoint(c);
				min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
				max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
			}
			Vector2 size = max - min, center = (min + max) * 0.5f, excess = m_ViewBounds.size - size;
			if (excess.x > 0f) { center.x -= excess.x * (m_Content.pivot.x - 0.5f); size.x = m_ViewBounds.size.x; }
			if (excess.y > 0f) { center.y -= excess.y * (m_Content.pivot.y - 0.5f); size.y = m_ViewBounds.size.y; }
			m_ContentBounds = new Box { min = center - size * 0.5f, max = center + size * 0.5f };
		}

		// How far the content, moved by delta, would have to move back to cover the view.
		Vector2 CalculateOffset(Vector2 delta)
		{
			Vector2 offset = Vector2.zero;
			if (m_MovementType == MovementType.Unrestricted) return offset;
			Vector2 min = m_ContentBounds.min + delta, max = m_ContentBounds.max + delta;
			if (m_Horizontal)
			{
				if (min.x > m_ViewBounds.min.x) offset.x = m_ViewBounds.min.x - min.x;
				else if (max.x < m_ViewBounds.max.x) offset.x = m_ViewBounds.max.x - max.x;
			}
			if (m_Vertical)
			{
				if (max.y < m_ViewBounds.max.y) offset.y = m_ViewBounds.max.y - max.y;
				else if (min.y > m_ViewBounds.min.y) offset.y = m_ViewBounds.min.y - min.y;
			}
			return offset;
		}

		static float RubberDelta(float overStretching, float viewSize)
		{
			return (1f - 1f / (Math.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Math.Sign(overStretching);
		}

		// A critically damped spring towards the target (the smoothing Unity's SmoothDamp does).
		static float SmoothDamp(float current, float target, ref float velocity, float smoothTime, float deltaTime)
		{
			smoothTime = Math.Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime;
			float x = omega * deltaTime;
			float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = current - target;
			float temp = (velocity + omega * change) * deltaTime;
			velocity = (velocity - omega * temp) * exp;
			float output = target + (change + temp) * exp;
			if ((target - current > 0f) == (output > target)) { output = target; velocity = deltaTime > 0f ? (output - target) / deltaTime : 0f; }
			return output;
		}

		static float Get(Vector2 v, int axis) { return axis == 0 ? v.x : v.y; }
		static Vector2 With(Vector2 v, int axis, float value) { if (axis == 0) v.x = value; else v.y = value; return v; }
	}
}
