/*
 * Runs the shop screen: a legal-text popup, a popup splitting the LOV balance into paid and free
 * counts, and purchases. BuyIAP checks the product exists and that paid LOV may be obtained before
 * calling StartPurchase. BuyItem checks that the item exists, that the total LOV covers its price
 * and that one more can be held, then asks for confirmation. RunBuyItem records the item in
 * buyingItem and posts the purchase. Notify reacts to the finished "buyItem" connection with a
 * success dialog naming that item.
 */
using UnityEngine;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class cSceneShop : VIPSceneBase {
	[Header("Shop")]
	public cTitleBar titleBar;
	public cPopupCustom legalPopup;
	public cPopupCustom lovPopup;
	public cText lovDetalPayed;
	public cText lovDetalFree;
	/// <summary>
	/// Item of the latest purchase request, read by Notify for the success message.
	/// </summary>
	cItemMasterSetting.ItemMaster buyingItem;

	protected override void Awake() {
		base.Awake();
		// Both popups start hidden and are opened only by OpenLegal or OpenLOVDetail.
		this.legalPopup.SafeSetActivate(false);
		this.lovPopup.SafeSetActivate(false);
	}

	protected override void ReadyToStart() {
		TransitionFSM("TRANSITION");
	}

	public void OpenLegal() {
		CommonResource.PlayClick();
		string legalText = cSystem.VIPGameMgr.GetLegalText();
		this.legalPopup.SetScrollableText(legalText);
		this.legalPopup.OpenStatic();
	}

	public void OpenLOVDetail() {
		CommonResource.PlayClick();

		VIP.LOVCount lc = cSystem.VIPGameMgr.lovCount;
		this.lovDetalPayed.SetMessage(VIP.LOVDisplay(lc.payedCount), true);
		this.lovDetalFree.SetMessage(VIP.LOVDisplay(lc.freeCount), true);
		
		this.lovPopup.OpenStatic();
	}


	public void BuyIAP(string productId) {
		CommonResource.PlayClick();

		VIP.IAPProductData iapData = cSystem.VIPGameMgr.GetIAPProductData(productId);
		if (iapData == null) {
			Log.Error("invalid item id " + productId);
			return;
		}

		// A product rejected here gets the common not-obtainable popup, and no purchase starts.
		if (!VIP.CanObtainPayedLOV(iapData)) {
			VIP.ShowNotObtainPopup();
			return;
		}

		StartPurchase(productId);
	}

	public void BuyItem(int itemId) {
		CommonResource.PlayClick();

		cItemMasterSetting.ItemMaster item = cSystem.VIPGameMgr.GetItemData(itemId);
		if (item == null) {
			Log.Error("invalid item id " + itemId);
			return;
		}

		// LOV不足
		if (cSystem.VIPGameMgr.lovCount.totalCount < item.Price) {
			Utils.CreateMessageDialogWithLocalize(this, "popup_no_lov_caption", "popup_no_lov_body", "button_close").Open();
			return;
		}

		// Checks room for a single unit, the quantity every purchase here buys.
		if (!VIP.CanObtainItem(item, 1)) {
			VIP.ShowNotObtainPopup();
			return;
		}

		cPopup pu = Utils.CreateCommonDialog(this);
		Utils.UseCaption(pu, "popup_buy_item_caption");
		Utils.UseMessage(pu, Localize.S("popup_buy_item_body_format", item.Name), false);
		Utils.UsePositiveButton(pu, "button_yes", () => RunBuyItem(item));
		Utils.UseNegativeButton(pu, "button_no");
		pu.Open();
	}

	void RunBuyItem(cItemMasterSetting.ItemMaster item) {
		this.buyingItem = item;

		VIPNetworkAPI.BuyItem api = new VIPNetworkAPI.BuyItem();
		api.itemId = item.ItemId;
		// The price shown to the user is sent with the request.
		api.requestPrice = item.Price;

		VIPNetworkAPI.GetGameData getter = new VIPNetworkAPI.GetGameData();
		// Bundled with the purchase so the refreshed lov and itemList come back in the same
		// response.
		getter.requests = new List<string>() { "lov", "itemList" };

		cSystem.VIPServerMgr.Post(this, VIPNetworkHelper.APIs(api, getter), cVIPServerConnectManager.AutoIndicator.Full, true, false);
	}

	public override bool Notify(cMonoBehaviourEx subject) {
		VIPNetworkHelper.EachConnectFinishSubject(subject, "buyItem", delegate(List<VIPNetworkAPI.APIObject> responses, bool withError) {
			var resBuyItem = VIPNetworkHelper.GetAPI<VIPNetworkAPI.ResBuyItem>(responses);
			if (resBuyItem != null && resBuyItem.status) {
				cPopup pu = Utils.CreateCommonDialog(this);
				Utils.UseCaption(pu, "popup_bought_item_caption");
				Utils.UseMessage(pu, Localize.S("popup_bought_item_body_format", this.buyingItem.Name), false);
				Utils.UsePositiveButton(pu, "button_ok", null);
				pu.Open();
			} else if (!withError) {
				OnIllegalError("resBuyItem not found or bad status.");
			}
		});

		return base.Notify(subject);
	}


	public override bool CanDirectTalk(int charId) {
		return CanDirectTalkCommon(true);
	}
}
