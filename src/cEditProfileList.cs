/*
 * Base for sub-panels that edit one profile field through a cListbox: subclasses supply the option
 * strings and the initial selection, and the chosen string is sent through onEditEnd when the
 * panel closes.
 */
using System;
using UnityEngine;

public abstract class cEditProfileList : cSubPanelBase
{
	[SerializeField]
	public EditEndEvent onEditEnd;

	cListbox listbox;

	protected override void Start()
	{
		base.Start();

		this.listbox = GetComponentInChildren<cListbox>();
		// Options must be set before ListOnStart so subclasses can select by index.
		this.listbox.options = GetListItems();

		ListOnStart(this.listbox);
	}

	protected abstract string[] GetListItems();

	protected abstract void ListOnStart(cListbox listbox);

	protected override void OnCloseHandle()
	{
		if (this.onEditEnd != null)
		{
			// ListOnEnd is only evaluated when a listener exists.
			this.onEditEnd.Invoke(ListOnEnd(this.listbox));
		}
	}

	protected virtual string ListOnEnd(cListbox listbox)
	{
		// Default result is the listbox's single selected string.
		return listbox.GetSelected();
	}

	[Serializable]
	public class EditEndEvent : UnityEngine.Events.UnityEvent<string>
	{
	}
}
