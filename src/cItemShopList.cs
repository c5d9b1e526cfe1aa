/*
 * Fills a scroll list with all shop items, sorted by VIP.SortItem, and reports the id of a clicked
 * row through onClick.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Scripts/VIP/Shop/ItemShopList")]
[DisallowMultipleComponent]
public class cItemShopList : cMonoBehaviourEx
{
	[System.Serializable]
	public class IAPListEvent : UnityEngine.Events.UnityEvent<int>
	{
	}

	[SerializeField]
	public IAPListEvent onClick;

	protected override void Start()
	{
		base.Start();

		var content = this.GetComponentInChildren<ScrollRect>().content;
		var items = VIP.SortItem(cSystem.VIPGameMgr.GetAllShopItemData());

		Utils.SetContentItems(items, content.gameObject, (n, go, i) => {

			var item = go.GetComponent<cItemShopListItem>();
			var button = go.GetComponent<Button>();

			item.SetItem(n);

			// Removing earlier listeners first keeps a reused row from also firing for the item it
			// showed before.
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => {
				CommonResource.PlayClick();
				if (onClick != null) {
					onClick.Invoke(n.ItemId);
				}
			});
		});
	}
}
