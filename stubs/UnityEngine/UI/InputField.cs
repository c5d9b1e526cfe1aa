// Stand-in for Unity UI's InputField (written fresh from Unity's documented behaviour): the text
// with onValueChanged on a change, the character limit, and focus: ActivateInputField focuses the
// field at the next frame's LateUpdate; losing focus (DeactivateInputField, or the field being
// deselected) raises onEndEdit with the text. No keyboard is read.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected string m_Text = "";
		[SerializeField] int m_CharacterLimit;
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		bool m_HasFocus, m_ShouldActivateNextUpdate;
		int m_CaretPosition;

		// Longer text is cut at the character limit; onValueChanged is raised when the text set differs.
		public string text
		{
			get { return m_Text; }
			set
			{
				if (m_Text == value) return;
				if (value == null) value = "";
				value = value.Replace("\0", string.Empty);
				if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
				m_Text = value;
				if (m_CaretPosition > m_Text.Length) m_CaretPosition = m_Text.Length;
				m_OnValueChanged.Invoke(m_Text);
			}
		}
		// 0 means no limit.
		public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable()) return;
			if (m_HasFocus) return;
			m_ShouldActivateNextUpdate = true;
		}
		public void DeactivateInputField()
		{
			m_ShouldActivateNextUpdate = false;
			if (!m_HasFocus) return;
			m_HasFocus = false;
			m_OnEndEdit.Invoke(m_Text);
		}
		public void MoveTextEnd(bool shift) { m_CaretPosition = m_Text.Length; }

		protected virtual void LateUpdate()
		{
			if (!m_ShouldActivateNextUpdate) return;
			m_ShouldActivateNextUpdate = false;
			m_HasFocus = true;
			m_CaretPosition = m_Text.Length;
			EventSystem es = EventSystem.current;
			if (es != null && es.currentSelectedGameObject != gameObject) es.SetSelectedGameObject(gameObject);
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
			base.OnDisable();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			ActivateInputField();
		}
		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			if (!m_HasFocus) m_ShouldActivateNextUpdate = true;
		}
	}
}
