/*
 * Builds one row per entry of VIP.PersonalityList and reads the selection back from the toggles.
 * GetPersonality maps each toggle that is on to the entry at the same index and joins the results.
 * CheckSelect marks the list for attention when nothing is chosen.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

public class cProloguePersonalityList : cMonoBehaviourEx
{
	protected override void Start()
	{
		base.Start();

		Utils.SetContentItems(VIP.PersonalityList, gameObject, (n, go, index) => {
			var text = go.GetComponentInChildren<UnityEngine.UI.Text>();
			text.text = n;
		});
	}

	public string GetPersonality()
	{
		var ps = new List<string>();
		var items = GetItems<Toggle>();
		for (int i = 0; i < items.Count; ++i) {
			if (items[i].isOn) {
				// The indices only line up if each child row holds one toggle, in list order; the
				// third toggle being on picks PersonalityList[2].
				ps.Add(VIP.PersonalityList[i]);
			}
		}
		return VIP.JoinPersonality(ps.ToArray());
	}

	public bool CheckSelect()
	{
		var items = GetItems<Toggle>();
		var satisfyOne = items.Any(n => n.isOn);
		CommonStyle.SetAttensionMode(gameObject, !satisfyOne);
		return satisfyOne;
	}

	/// <summary>
	/// Takes the first T found under each direct child and skips children that have none.
	/// </summary>
	private List<T> GetItems<T>()
	{
		var list = new List<T>();
		var count = transform.childCount;
		for (int i = 0; i < count; ++i) {
			var toggle = transform.GetChild(i).GetComponentInChildren<T>();
			if (toggle != null) {
				list.Add(toggle);
			}
		}
		return list;
	}
}
