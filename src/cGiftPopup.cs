/*
 * Gift inbox popup that loads gifts from the server in pages, shows each as a row with its own
 * receive button, and claims one gift or all loaded gifts. Opening clears the local list and
 * requests the first page. Each list or claim request also asks for the server's gift count, which
 * SyncView compares with the number loaded to decide whether to show the More button. Claims are
 * first filtered against the heart and item stock caps. Server responses arrive through Notify,
 * which either appends a new page or drops gifts that were received or have expired. The hadMany
 * flag carries whether the filter skipped any gift from the claim to its response.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class cGiftPopup : cMonoBehaviourEx, cPopupCustom.IOnOpenPopup
{
	public ScrollRect giftEntryPane;
	public Button moreButton;
	public cText noGift;
	public Button allReceiveButton;
	List<VIPNetworkAPI.Gift> gifts = new List<VIPNetworkAPI.Gift>();
	bool hadMany;

	public void OnOpenPopup()
	{
		gifts.Clear();
		giftEntryPane.SafeSetActivate(false);
		noGift.SafeSetActivate(false);
		allReceiveButton.SafeSetActivate(false);
		StartListRequest();
	}

	public void OnMore()
	{
		CommonResource.PlayClick();
		StartListRequest();
	}

	void StartListRequest()
	{
		var request = new VIPNetworkAPI.GetGifts();
		request.limit = 50;
		// The offset is the number of gifts already loaded, so each call fetches the next page of
		// up to 50; with 50 loaded, the next page starts at 50.
		request.offset = gifts.Count;

		var request2 = new VIPNetworkAPI.GetGameData();
		request2.requests.Add("giftCount");

		cSystem.VIPServerMgr.Post(this, VIPNetworkHelper.APIs(request, request2), cVIPServerConnectManager.AutoIndicator.Full);
	}

	public void PullAllGifts()
	{
		CommonResource.PlayClick();
		PullGifts(gifts.Select(n => n.giftId).ToList());
	}

	void PullGift(long giftId)
	{
		var list = new List<long>();
		list.Add(giftId);
		PullGifts(list);
	}

	void PullGifts(List<long> ids)
	{
		ids = FilterPullGiftIds(ids);
		if (ids.Count == 0) {
			VIP.ShowNotObtainPopup();
			return;
		}

		var request = new VIPNetworkAPI.PullGifts();
		request.requests = ids;
		var request2 = new VIPNetworkAPI.GetGameData();
		request2.requests = new List<string>();
		request2.requests.Add("lov");
		request2.requests.Add("itemList");
		request2.requests.Add("giftCount");

		cSystem.VIPServerMgr.Post(this, VIPNetworkHelper.APIs(request, request2), cVIPServerConnectManager.AutoIndicator.Full);
	}

	/// <summary>
	/// Keeps only the ids whose gift still fits under the caps, adding gifts in order to a running
	/// total: hearts may reach 999999999 and each item's stock may reach 99. With a stock of 97 and
	/// two gifts of 2 each, the first reaches 99 and is kept; the second would reach 101, so it is
	/// skipped and hadMany is set.
	/// </summary>
	List<long> FilterPullGiftIds(List<long> ids)
	{
		hadMany = false;

		var vipGameMgr = cSystem.VIPGameMgr;
		var lovCount = vipGameMgr.lovCount.freeCount;
		var stockItemCounts = new Dictionary<int, int>();

		var resultIds = new List<long>();
		foreach (var id in ids) {
			var gift = gifts.Find(n => n.giftId == id);
			if (gift == null) {
				Log.Error("invalid gift id:" + id);
				continue;
			}
			switch (gift.type) {
			case VIPNetworkAPI.GiftType.FreeLov: {
				var addCount = gift.count;
				if (lovCount + addCount > 999999999) {
					hadMany = true;
				}
				else {
					resultIds.Add(id);
					lovCount += addCount;
				}
				break;
			}
			case VIPNetworkAPI.GiftType.Item: {
				var itemId = gift.itemId;
				// A count below 1 still counts as one item against the cap.
				var addCount = Mathf.Max(gift.count, 1);
				if (!stockItemCounts.ContainsKey(itemId)) {
					// Stock is read once per item id and then tracked locally, so several gifts of
					// the same item add up.
					stockItemCounts[itemId] = vipGameMgr.GetItemStockCount(itemId);
				}
				if (stockItemCounts[itemId] + addCount > 99) {
					hadMany = true;
				}
				else {
					resultIds.Add(id);
					stockItemCounts[itemId] += addCount;
				}
				break;
			}
			default:
				Log.Error("invalid gift type:" + gift.type);
				continue;
			}
		}
		return resultIds;
	}

	public override bool Notify(cMonoBehaviourEx subject)
	{
		cSystem.SceneCtrl.Scene.Notify(subject);

		VIPNetworkHelper.EachConnectFinishSubject(subject, responses => {
			var api = VIPNetworkHelper.GetAPI<VIPNetworkAPI.ResGetGifts>(responses);
			if (api != null) {
				// Ids that are already loaded are skipped, so a page that overlaps earlier ones
				// adds no duplicate rows.
				var existsIds = gifts.Select(n => n.giftId);
				var newGifts = api.items.FindAll(n => !existsIds.Contains(n.giftId));
				SetupItems(newGifts);
				SyncView();
			}

			var api2 = VIPNetworkHelper.GetAPI<VIPNetworkAPI.ResPullGifts>(responses);
			if (api2 != null) {
				var now = System.DateTime.Now;
				// Rebuilds the list from gifts that were neither received nor expired. The gifts
				// list is cleared first because SetupItems appends to it and uses its count as the
				// start index for rows.
				var newGifts = gifts.FindAll(n => !api2.received.Contains(n.giftId) && n.limitDate > now);
				gifts.Clear();
				SetupItems(newGifts);
				if (hadMany) {
					hadMany = false;
					// The not-obtained popup opens one frame later, after this response has been
					// handled.
					StartCoroutine(Utils.DelayForNextFrame(VIP.ShowNotObtainPopup));
				}
				SyncView();
			}
		});
		return base.Notify(subject);
	}

	void SetupItems(List<VIPNetworkAPI.Gift> newGifts)
	{
		// Rows are filled starting at the index equal to the current gift count, and each receive
		// button is rebound to claim only its own gift.
		Utils.SetContentItems(newGifts, giftEntryPane.content.gameObject, (n, go, index) => {
			var behaviour = go.GetComponent<cGiftPopupItem>();
			behaviour.SetGift(n);
			var action = behaviour.receiveButton.onClick;
			action.RemoveAllListeners();
			action.AddListener(() => {
				CommonResource.PlayClick();
				PullGift(n.giftId);
			});
		}, gifts.Count);
		gifts.AddRange(newGifts);
	}

	void SyncView()
	{
		var exists = gifts.Count > 0;
		var hasNext = cSystem.VIPGameMgr.giftCount > gifts.Count;
		giftEntryPane.SafeSetActivate(exists || hasNext);
		moreButton.SafeSetActivate(hasNext);
		allReceiveButton.SafeSetActivate(exists);
		noGift.SafeSetActivate(!(exists || hasNext));
	}
}
