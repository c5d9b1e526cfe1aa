/*
 * Shows a paged list of contact messages together with an input pane for writing a new one.
 * Opening the popup and a confirmed submission both clear the shown ids, re-enable the more button
 * and request the first page; the more button requests the next page. Each request also asks for
 * the unread contact count. Each list reply adds only entries whose ids are not yet shown, and the
 * whole reply is then passed on to the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

[DisallowMultipleComponent]
public class cContactPopup : cMonoBehaviourEx, cPopupCustom.IOnOpenPopup
{
	[SerializeField]
	private ScrollRect contactEntryPane;

	[SerializeField]
	private Button moreButton;

	[SerializeField]
	private cContactPopupNew newContact;

	/// <summary>
	/// Ids of entries already placed in the list; their count is the offset of the next page.
	/// </summary>
	private List<long> contactIds = new List<long>();

	public void OnOpenPopup()
	{
		contactIds.Clear();
		moreButton.interactable = true;
		newContact.Init();
		contactEntryPane.SafeSetActivate(false);
		newContact.OpenInput(false);
		StartListRequest();
	}

	public void OnMore()
	{
		CommonResource.PlayClick();
		StartListRequest();
	}

	public void OnSubmitted()
	{
		newContact.OpenInput(false);
		newContact.Init();
		contactIds.Clear();
		moreButton.interactable = true;
		StartListRequest();
	}

	private void StartListRequest()
	{
		var api1 = new VIPNetworkAPI.GetContacts();
		api1.limit = 10;
		// Pages are 10 long, so after two full pages the next request starts at offset 20.
		api1.offset = contactIds.Count;

		var api2 = new VIPNetworkAPI.GetGameData();
		api2.requests.Add("unreadContactCount");

		cSystem.VIPServerMgr.Post(this, VIPNetworkHelper.APIs(api1, api2));
	}

	public override bool Notify(cMonoBehaviourEx subject)
	{
		VIPNetworkHelper.EachConnectFinishSubject(subject, responses => {

			var ses1 = VIPNetworkHelper.GetAPI<VIPNetworkAPI.ResGetContacts>(responses);
			if (ses1 != null) {

				// An empty page disables the more button until OnOpenPopup or OnSubmitted turns it
				// back on.
				if (ses1.items.Count == 0) {
					CommonStyle.DisableMoreButton(moreButton);
				}

				// Entries already shown are filtered out, so a page that overlaps the list adds no
				// repeated rows.
				var items = ses1.items.FindAll(n => !contactIds.Contains(n.contactId));
				Utils.SetContentItems(items, contactEntryPane.content.gameObject, (n, go, index) => {
					var item = go.GetComponent<cContactPopupItem>();
					item.SetContact(n);
					contactIds.Add(n.contactId);
				}, 1 + contactIds.Count, 1);

				contactEntryPane.SafeSetActivate(true);
				// With no entries shown at all, the new-message input opens right away.
				if (contactIds.Count == 0) {
					newContact.OpenInput(true);
				}
			}
		});

		// The scene gets the whole reply, errors and the unreadContactCount asked for with the list.
		cSystem.SceneCtrl.Scene.Notify(subject);

		return base.Notify(subject);
	}
}
