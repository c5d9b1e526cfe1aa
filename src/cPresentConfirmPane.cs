/*
 * Fills the pane with an item's icon and name, its stock before and after one use, and a usage
 * message.
 */
using UnityEngine;
using UnityEngine.UI;

// 贈り物を使用する前に確認する Pane
public class cPresentConfirmPane : cMonoBehaviourEx
{
	public Image image;
	public cText nameText;
	public cText statusText;
	public cText messageText;

	public void SetItem(int itemId)
	{
		var item = cSystem.VIPGameMgr.GetItemData(itemId);
		var count = cSystem.VIPGameMgr.GetItemStockCount(itemId);
		this.image.sprite = VIP.GetSpriteFromPath(item.IconPath);
		this.nameText.SetMessage(item.Name);
		// The status shows the current count and one less, so 3 in stock reads as 3 and 2.
		this.statusText.SetMessage(Localize.S("preset_use_status_format",count,count-1));
		this.messageText.SetMessage(Localize.S("present_use_format",item.Name));
	}
}
