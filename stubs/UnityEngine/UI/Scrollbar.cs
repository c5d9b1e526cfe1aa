// Stand-in for Unity UI's Scrollbar (written fresh from Unity's documented behaviour): a value in
// 0..1 raising onValueChanged when it changes, and the handle's size; nothing is drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
		[Serializable] public class ScrollEvent : UnityEvent<float> { }

		[SerializeField] float m_Value;
		[SerializeField] float m_Size = 0.2f;
		[SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

		public float value
		{
			get { return m_Value; }
			set
			{
				float old = m_Value;
				m_Value = Mathf.Clamp01(value);
				if (old == m_Value) return;
				m_OnValueChanged.Invoke(m_Value);
			}
		}
		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
		public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
	}
}
