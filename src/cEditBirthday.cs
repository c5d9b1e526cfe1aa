/*
 * Edits the player's birthday in a sub-panel: the cBirthday component on the same object is loaded
 * with the stored profile date and mask on start, and its date is handed to onEditEnd when the
 * panel closes.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/VIP/Profile/EditBirthday")]
[DisallowMultipleComponent]
public class cEditBirthday : cSubPanelBase
{
	[SerializeField]
	public EditEndEvent onEditEnd;

	cBirthday birthday;

	protected override void Awake()
	{
		base.Awake();
		// Fetched in Awake so it exists before Start and OnCloseHandle use it.
		this.birthday = GetComponent<cBirthday>();
	}

	protected override void Start()
	{
		base.Start();

		var playerProfile = cSystem.VIPGameMgr.playerProfile;
		this.birthday.SetDate(playerProfile.birthday, playerProfile.birthdayMask);
	}

	protected override string GetTitle()
	{
		return Localize.S("edit_birthday_title");
	}

	protected override void OnCloseHandle()
	{
		// The date is read even with no listener, but only sent when onEditEnd is assigned.
		var date = this.birthday.GetDate();

		if (this.onEditEnd != null)
		{
			this.onEditEnd.Invoke(date);
		}
	}

	[Serializable]
	public class EditEndEvent : UnityEngine.Events.UnityEvent<cBirthday.ValueTuple>
	{
	}
}
