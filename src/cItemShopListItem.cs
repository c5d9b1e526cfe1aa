/*
 * Shows one shop item's icon, name, description, price and stock count, and lets the row be
 * clicked only while the item is on sale. Start subscribes to "itemList" game updates, so the
 * stock text refreshes whenever the item list changes. RefreshCount reads the stock for the id
 * stored by SetItem.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Scripts/VIP/Shop/ItemShopListItem")]
[DisallowMultipleComponent]
public class cItemShopListItem : cMonoBehaviourEx
{
	public Image icon;
	public Text title;
	public Text description;
	public Text price;
	public Text stock;
	public GameObject displayOnlyShadow;

	private Button button;

	/// <summary>
	/// Set by SetItem; RefreshCount looks up the stock by this id.
	/// </summary>
	public int itemId { get; private set; }

	protected override void Start()
	{
		base.Start();
		(cSystem.SceneCtrl.Scene as VIPSceneBase).AttachGameUpdatedObserver("itemList", reason => {
			RefreshCount();
		});
	}

	public void SetItem(cItemMasterSetting.ItemMaster item)
	{
		itemId = item.ItemId;
		icon.sprite = VIP.GetSprite(cSystem.ObjPoolMgr, ResourcePath.Create(item.IconPath));
		title.text = item.Name;
		description.text = item.Description;
		price.text = Localize.S("item_shop_price_format", VIP.LOVDisplay(item.Price));

		RefreshCount();

		// The Button is looked up once and then kept.
		if (button == null) {
			button = GetComponent<Button>();
		}

		var isOnSale = item.ShopStatus == cItemMasterSetting.ItemShopState.Sale;

		displayOnlyShadow.SafeSetActivate(!isOnSale);
		button.interactable = isOnSale;

		// An item that is not on sale is shaded, can't be clicked and shows a display-only text in
		// place of its price.
		if (!isOnSale) {
			price.text = Localize.S("item_shop_display_only_price");
		}
	}

	public void RefreshCount()
	{
		var count = cSystem.VIPGameMgr.GetItemStockCount(itemId);
		stock.text = Localize.S("item_shop_stock_format", count.ToString());
	}
}
