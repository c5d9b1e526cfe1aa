/*
 * Links a list of tab buttons to content objects so one pair at a time is shown as selected.
 * Initialize runs from Awake: it hooks each button's click and selects tab 0 without raising
 * onSelected. A click plays the click sound, then either switches at once or, when willSelect is
 * set, hands that delegate the index and a callback that switches. SetActiveTab marks the chosen
 * button, shows only its target, then raises onSelected.
 */
using UnityEngine;
using UnityEngine.UI;
using Library.Common;
using System;
using System.Collections.Generic;

/// <summary>
/// タブ制御
/// </summary>
[DisallowMultipleComponent]
[AddComponentMenu("Scripts/VIP/TabBar")]
public class cTabBar : cMonoBehaviourEx
{
	/// <summary>
	/// タブボタン
	/// </summary>
	public class TabItemBase : cMonoBehaviourEx
	{
		public virtual Button GetButton()
		{
			return GetComponentInChildren<Button>();
		}
		
		public virtual void SetSelected( bool s )
		{
			this.GetComponentInChildren<Button>().interactable = !s;
		}

		
	}

	/// <summary>
	/// タブ切り替えイベント
	/// </summary>
	[Serializable]
	public class TabEvent : UnityEngine.Events.UnityEvent<int>{ }

	[Serializable]
	public struct TabPair{
		public TabItemBase tab;
		public GameObject target;
	}

	[SerializeField]
	public System.Action<int,System.Action> willSelect;

	[SerializeField]
	public TabEvent onSelected;
	
	[SerializeField]
	public List<TabPair> tabItems = new List<TabPair>();
		
	protected override void Awake()
	{
		base.Awake();
		Initialize();
	}

	public void Initialize()
	{
		if (this.tabItems != null)
		{
			for (int i = 0; i < this.tabItems.Count; i++)
			{
				TabPair tab = this.tabItems [i];
				var button = tab.tab.GetButton();
				// Each handler needs its own copy of i; the loop variable is shared by all the
				// closures.
				int index = i;
				// Clearing listeners first lets Initialize run again without stacking duplicate
				// handlers.
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(
					() => { 
						CommonResource.PlayClick();
						if(willSelect != null)
						{
							// The delegate decides whether and when to switch by invoking the
							// callback; if it never does, the current tab stays.
							willSelect(index,()=>SetActiveTab(index));
						}
						else
						{
							SetActiveTab(index);
						}
					}
				);
			}

			if (this.tabItems.Count > 0) {
				this.SetActiveTab (0, false);
			}
		}
	}

	/// <summary>
	/// An index outside the list leaves every tab unselected and every target hidden, yet
	/// onSelected still fires with that index.
	/// </summary>
	public void SetActiveTab(int index, bool fireEvent = true)
	{
		for (int i = 0; i < this.tabItems.Count; i++)
		{
			TabPair tab = this.tabItems [i];
			bool selected = (index == i);
			tab.tab.SetSelected( selected );
			if (tab.target != null) {
				tab.target.SafeSetActivate( selected );
			}
		}

		if (fireEvent && this.onSelected != null) {
			this.onSelected.Invoke (index);
		}
	}
}
