/*
 * Opens a popup that shows an item's name as the caption, along with its icon, description and
 * stock count.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(cPopupCustom))]
public class cShowItemsPopup : cMonoBehaviourEx
{
	public Image iconComp;
	public cText descriptionComp;
	public cLiteNumber countComp;

	private cPopupCustom _popupCustom;

	/// <summary>
	/// Looks up the cPopupCustom on first use and keeps it for later calls.
	/// </summary>
	private cPopupCustom popupCustom
	{
		get {
			if (_popupCustom == null) {
				_popupCustom = GetComponent<cPopupCustom>();
			}
			return _popupCustom;
		}
	}

	public void ShowItemDetail(int itemId)
	{
		var game = cSystem.VIPGameMgr;

		var count = game.GetItemStockCount(itemId);
		var data = game.GetItemData(itemId);

		// An unknown id is logged and the popup is not opened.
		if (data == null) {
			Log.Error("invalid itemId: " + itemId);
			return;
		}

		Utils.UseCaption(popupCustom.popup, data.Name, false);
		iconComp.sprite = VIP.GetSprite(cSystem.ObjPoolMgr, ResourcePath.Create(data.IconPath));
		descriptionComp.SetMessage(data.Description);
		countComp.SetIntValue(count);

		popupCustom.OpenStatic();
	}
}
