// Stand-in for Unity UI's Dropdown (written fresh from Unity's documented behaviour): the options
// list, value (clamped to the options, raising onValueChanged when it changes) shown in the caption
// text; Show builds the list from the template (one clone of the template's Toggle item per option)
// and picking an item sets value and hides the list.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Shows the selected option's text in the caption and builds a pick list from the template
	/// when Show is called. Unlike Unity, Show here makes no blocker behind the list, and it
	/// neither places the list nor fades it in.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField] string m_Text;

			public OptionData() { }
			public OptionData(string text) { m_Text = text; }

			public string text { get { return m_Text; } set { m_Text = value; } }
		}

		[Serializable] public class DropdownEvent : UnityEvent<int> { }

		[SerializeField] RectTransform m_Template;
		[SerializeField] Text m_CaptionText;
		[SerializeField] int m_Value;
		[SerializeField] List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
		GameObject m_Dropdown;
		readonly List<Toggle> m_Items = new List<Toggle>();

		public RectTransform template { get { return m_Template; } set { m_Template = value; } }
		public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
		public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
		public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public int value
		{
			get { return m_Value; }
			set
			{
				if (value == m_Value || options.Count == 0) return;
				m_Value = Mathf.Clamp(value, 0, options.Count - 1);
				RefreshShownValue();
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		protected override void Awake()
		{
			base.Awake();
			if (m_Template) m_Template.gameObject.SetActive(false);
		}
		protected override void Start()
		{
			base.Start();
			RefreshShownValue();
		}
		protected override void OnDisable()
		{
			ImmediateDestroyDropdownList();
			base.OnDisable();
		}

		// Puts the current option's text in the caption ("" without options).
		public void RefreshShownValue()
		{
			OptionData data = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : null;
			if (m_CaptionText) m_CaptionText.text = data != null && data.text != null ? data.text : "";
		}

		public void Show()
		{
			if (!IsActive() || !IsInteractable() || m_Dropdown != null) return;
			Toggle itemTemplate = m_Template ? m_Template.GetComponentInChildren<Toggle>(true) : null;
			if (itemTemplate == null) { Debug.LogError("The dropdown template is not valid. The template must have a child GameObject with a Toggle component serving as the item.", this); return; }

			m_Template.gameObject.SetActive(true);
			m_Dropdown = CreateDropdownList(m_Template.gameObject);
			m_Dropdown.name = "Dropdown List";
			m_Dropdown.transform.SetParent(m_Template.transform.parent, false);
			m_Dropdown.SetActive(true);
			m_Template.gameObject.SetActive(false);

			Toggle listItem = m_Dropdown.GetComponentInChildren<Toggle>(true);
			m_Items.Clear();
			for (int i = 0; i < options.Count; i++)
			{
				var item = (Toggle)Instantiate(listItem, listItem.transform.parent, false);
				item.gameObject.name = "Item " + i + (options[i].text != null ? ": " + options[i].text : "");
				item.gameObject.SetActive(true);
				Text label = item.GetComponentInChildren<Text>(true);
				if (label != null) label.text = options[i].text;
				item.isOn = i == value;
				Toggle captured = item;
				item.onValueChanged.AddListener(x => OnSelectItem(captured));
				m_Items.Add(item);
			}
			listItem.gameObject.SetActive(false);
		}

		/// <summary>
		/// Here the list is passed to Destroy straight away. Unity first fades it out and destroys
		/// it only after the fade.
		/// </summary>
		public void Hide()
		{
			if (m_Dropdown == null) return;
			DestroyDropdownList(m_Dropdown);
			m_Dropdown = null;
			m_Items.Clear();
			if (IsActive()) Select();
		}
		void ImmediateDestroyDropdownList()
		{
			if (m_Dropdown != null) DestroyImmediate(m_Dropdown);
			m_Dropdown = null;
			m_Items.Clear();
		}

		protected virtual GameObject CreateDropdownList(GameObject template) { return Instantiate(template); }
		protected virtual void DestroyDropdownList(GameObject dropdownList) { Destroy(dropdownList); }

		void OnSelectItem(Toggle toggle)
		{
			if (!toggle.isOn) toggle.isOn = true;
			int index = m_Items.IndexOf(toggle);
			if (index < 0) return;
			value = index;
			Hide();
		}

		public virtual void OnPointerClick(PointerEventData eventData) { Show(); }
		public virtual void OnSubmit(BaseEventData eventData) { Show(); }
		public virtual void OnCancel(BaseEventData eventData) { Hide(); }
	}
}
