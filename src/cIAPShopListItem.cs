/*
 * Shows one IAP product's name and price in two Text fields, set from the data passed to SetItem.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// IAPの商品リスト項目
/// </summary>
[DisallowMultipleComponent]
[AddComponentMenu("Scripts/VIP/IAPShopListItem")]
public class cIAPShopListItem : cMonoBehaviourEx
{
    public Text title;
    public Text price;

    public void SetItem(VIP.IAPProductData data)
    {
        title.text = data.name;
        price.text = data.price;
    }
}
