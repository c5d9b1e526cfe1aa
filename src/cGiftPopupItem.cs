/*
 * Fills one gift row with the expiry text, the subject, and an icon and content line chosen by
 * gift type. Heart gifts use a fixed sprite and a count, and item gifts use the item master's icon
 * and name. The row keeps the id of the gift it shows.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class cGiftPopupItem : cMonoBehaviourEx
{
	public Sprite iconHeart;
	public Image iconImage;
	public cText contentText;
	public cText subjectText;
	public cText limitDateText;
	public Button receiveButton;

	public long giftId { get; private set; }

	public void SetGift(VIPNetworkAPI.Gift gift)
	{
		giftId = gift.giftId;
		limitDateText.SetMessage(ToLimitString(gift.limitDate), true);
		subjectText.SetMessage(gift.text, true);
		switch (gift.type) {
		case VIPNetworkAPI.GiftType.FreeLov:
			iconImage.sprite = iconHeart;
			contentText.SetMessage(Localize.S("gift_lov_format", gift.count), true);
			break;
		case VIPNetworkAPI.GiftType.Item:
			var itemMaster = cSystem.VIPGameMgr.GetItemData(gift.itemId);
			if (itemMaster != null) {
				iconImage.sprite = VIP.GetSprite(cSystem.ObjPoolMgr, ResourcePath.Create(itemMaster.IconPath));
				// A single item shows just its name; any other count uses the count format.
				if (gift.count == 1) {
					contentText.SetMessage(itemMaster.Name, true);
				}
				else {
					contentText.SetMessage(Localize.S("gift_item_count_format", itemMaster.Name, gift.count), true);
				}
			}
			else {
				// For an unknown item the icon and content text keep whatever they showed before.
				Log.Error("invalid itemId: " + gift.itemId);
			}
			break;
		default:
			Log.Error("unknown gift type:" + gift.type);
			break;
		}
	}

	public static string ToLimitString(DateTime date)
	{
		// Dates from VIP.GiftNoLimitDate onward count as having no limit and get the no-limit text
		// instead of a time.
		if (date < VIP.GiftNoLimitDate) {
			return Localize.S("gift_limit_format", VIP.TimeDisplay(date));
		}
		else {
			return Localize.S("gift_no_limit");
		}
	}
}
