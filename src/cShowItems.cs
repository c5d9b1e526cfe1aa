/*
 * Lists the player's owned items in a sub panel. Stocks with a count above zero are mapped to
 * their item data, sorted, and shown as rows that open a detail popup for the clicked item. When
 * nothing is owned, the list is hidden and the no-item text shows instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

[AddComponentMenu("Scripts/VIP/Profile/ShowItem")]
[DisallowMultipleComponent]
public class cShowItems : cSubPanelBase
{
	public ScrollRect entryPane;
	public cShowItemsPopup popup;
	public cText noItem;

	protected override void Start()
	{
		base.Start();

		var game = cSystem.VIPGameMgr;
		// Stocks with a count of zero are dropped, so used-up items don't appear.
		var pc = game.GetAllItemStocks().Where(n => n.count > 0);
		var items = VIP.SortItem(pc.Select(n => game.GetItemData(n.itemId)));

		Utils.SetContentItems(items, entryPane.content.gameObject, (n, go, index) => {
			var pane = go.GetComponent<cShowItemsPane>();
			pane.SetItem(n.ItemId);
			pane.buttonComp.onClick.RemoveAllListeners();
			pane.buttonComp.onClick.AddListener(() => {
				CommonResource.PlayClick();
				popup.ShowItemDetail(n.ItemId);
			});
		});

		var satisfyItem = items.Count() > 0;
		entryPane.SafeSetActivate(satisfyItem);
		noItem.SafeSetActivate(!satisfyItem);
	}

	protected override string GetTitle()
	{
		return Localize.S("show_item_title");
	}
}
