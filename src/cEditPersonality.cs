/*
 * Edits the player's personality as a multi-select list on top of cEditProfileList. The stored
 * personality string is parsed into options to preselect at start. On close the selection is
 * joined back into one string, and an empty selection restores the last saved choice instead.
 */
using System;
using System.Linq;
using UnityEngine;

[DisallowMultipleComponent]
[AddComponentMenu("Scripts/VIP/Personality/EditPersonality")]
public class cEditPersonality : cEditProfileList
{
	/// <summary>
	/// Holds the last accepted joined personality string, so an empty selection can fall back to
	/// it.
	/// </summary>
	string lastValue;

	protected override string GetTitle()
	{
		return Localize.S("edit_personality_title");
	}

	protected override string[] GetListItems()
	{
		return VIP.PersonalityList;
	}

	protected override void ListOnStart(cListbox listbox)
	{
		this.lastValue = cSystem.VIPGameMgr.playerProfile.personality;
		SetEnableValues(listbox, VIP.ParsePersonality(this.lastValue));
	}

	protected override string ListOnEnd(cListbox listbox)
	{
		var selectedOptions = listbox.GetSelectedOptions();
		if (selectedOptions.Count > 0)
		{
			this.lastValue = VIP.JoinPersonality(selectedOptions.ToArray());
		}
		else
		{
			// Nothing is selected, so the previous options are selected again and the old value is
			// returned unchanged.
			SetEnableValues(listbox, VIP.ParsePersonality(this.lastValue));
		}
		return this.lastValue;
	}

	/// <summary>
	/// Selects each option whose text appears in values; options not listed keep whatever state
	/// they had.
	/// </summary>
	void SetEnableValues(cListbox listbox, string[] values)
	{
		for (int i = 0; i < listbox.options.Length; i++)
		{
			string option = listbox.options[i];
			if (values.Contains(option))
			{
				listbox.SetValue(i, false);
			}
		}
	}
}
