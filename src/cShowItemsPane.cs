/*
 * Shows an item's icon and stock count in one row of the owned-items list.
 */
using UnityEngine;
using UnityEngine.UI;

public class cShowItemsPane : cMonoBehaviourEx
{
	public Button buttonComp;
	public Image iconComp;
	public cLiteNumber countComp;

	public void SetItem(int itemId)
	{
		var game = cSystem.VIPGameMgr;

		var count = game.GetItemStockCount(itemId);
		var data = game.GetItemData(itemId);

		// An unknown id is logged, and the row's icon and count are left as they were.
		if (data == null) {
			Log.Error("invalid itemId: " + itemId);
			return;
		}

		iconComp.sprite = VIP.GetSprite(cSystem.ObjPoolMgr, ResourcePath.Create(data.IconPath));
		countComp.SetIntValue(count);
	}
}
