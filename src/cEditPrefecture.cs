/*
 * Edits the player's prefecture as a single-choice list built from VIP.PrefectureList,
 * preselecting the profile's current prefecture at start.
 */
using UnityEngine;

[AddComponentMenu("Scripts/VIP/Profile/EditPrefecture")]
[DisallowMultipleComponent]
public class cEditPrefecture : cEditProfileList
{
	protected override string GetTitle()
	{
		return Localize.S("edit_prefecture_title");
	}

	protected override string[] GetListItems()
	{
		return VIP.PrefectureList;
	}

	protected override void ListOnStart(cListbox listbox)
	{
		// The index comes from VIP.GetIndex, which also receives 0 and
		// VIP.PrefectureListOtherIndex.
		var index = VIP.GetIndex(cSystem.VIPGameMgr.playerProfile.prefecture, VIP.PrefectureList, 0, VIP.PrefectureListOtherIndex);
		listbox.SetValue(index, false);
	}
}
