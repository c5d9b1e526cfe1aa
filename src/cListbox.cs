/*
 * Shows a string list as toggles inside the required ScrollRect's content and keeps one selected
 * index. Assigning options rebuilds the items. A toggle that turns on passes its item index to
 * OnSelected, which stores it and raises onValueChanged. GetValues reads each active toggle's
 * state directly instead of using the stored index.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[DisallowMultipleComponent, RequireComponent(typeof(ScrollRect)), AddComponentMenu("Scripts/VIP/ListBox")]
public class cListbox : cMonoBehaviourEx {
	[System.Serializable]
	public class ListboxEvent : UnityEvent<int> {
	}
	[SerializeField]
	public ListboxEvent onValueChanged;
	private int value;

	private string[] _options;
	private ScrollRect _scrollRect;

	public string[] options {
		get { return _options; }
		set {
			_options = value;
			SetupItems();
		}
	}

	private ScrollRect scrollRect {
		get {
			if(_scrollRect == null) {
				_scrollRect = GetComponent<ScrollRect>();
			}
			return _scrollRect;
		}
	}

	private void SetupItems() {
		options.SetContentItems(scrollRect.content.gameObject, (name, go, i) => {
			var text = go.GetComponentInChildren<Text>();
			var toggle = go.GetComponent<Toggle>();

			text.text = name;
			toggle.isOn = false;
			// Clearing the listeners first stops a repeated setup from adding a second handler to
			// the same toggle.
			toggle.onValueChanged.RemoveAllListeners();
			toggle.onValueChanged.AddListener(s => { CommonResource.PlayClick(); if(s) { OnSelected(i); } });
		}, 0, 0);
	}

	private void OnSelected(int index) {
		value = index;
		if(onValueChanged != null) {
			onValueChanged.Invoke(value);
		}
	}

	public int GetValue() {
		return value;
	}

	public void SetValue(int index, bool fireEvent = true) {
		// Out-of-range indices are clamped: with three options, 5 becomes 2 and -1 becomes 0.
		// Turning on a toggle that was off also runs the listener added in SetupItems, which plays
		// the click and calls OnSelected, whatever fireEvent says.
		value = Mathf.Clamp(index, 0, options.Length - 1);

		var toggle = scrollRect.content.GetChild(value).GetComponent<Toggle>();
		toggle.isOn = true;

		if(fireEvent && onValueChanged != null) {
			onValueChanged.Invoke(value);
		}
	}

	public string GetSelected() {
		if(value < 0 || value >= options.Length) {
			return null;
		}
		return options[value];
	}

	public void UnsetValue(int index) {
		value = Mathf.Clamp(index, 0, options.Length - 1);

		var toggle = scrollRect.content.GetChild(value).GetComponent<Toggle>();
		toggle.isOn = false;
	}

	public List<int> GetValues() {
		var result = new List<int>();
		var numOptions = scrollRect.content.childCount;

		for(var i = 0; i < numOptions; i++) {
			var tf = scrollRect.content.GetChild(i);

			// Inactive children are skipped, so only items currently shown are counted; the
			// results are child positions, which GetSelectedOptions uses to index options.
			if(!tf.gameObject.activeSelf) {
				continue;
			}

			var toggle = tf.GetComponent<Toggle>();

			if(toggle.isOn) {
				result.Add(i);
			}
		}

		return result;
	}

	public List<string> GetSelectedOptions() {
		return GetValues().Select(n => { return options[n]; }).ToList();
	}
}
