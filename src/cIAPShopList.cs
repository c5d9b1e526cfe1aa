/*
 * Fills this object's ScrollRect content with one item per IAP product from cSystem.VIPGameMgr
 * through Utils.SetContentItems. It sets each item's texts and makes its Button raise onClick with
 * that product's id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// IAPのショップリスト
/// </summary>
[DisallowMultipleComponent]
[AddComponentMenu("Scripts/VIP/IAPShopList")]
public class cIAPShopList : cMonoBehaviourEx
{
    [Serializable]
    public class IAPListEvent : UnityEngine.Events.UnityEvent<string>
    {
    }

    [SerializeField]
    public IAPListEvent onClick;

    protected override void Start()
    {
        base.Start();

        ScrollRect scroll = GetComponent<ScrollRect>();
        // Needs a ScrollRect on this GameObject; the items go under its content.
        RectTransform board = scroll.content;

        Utils.SetContentItems(cSystem.VIPGameMgr.GetAllIAPProductData(), board.gameObject, (VIP.IAPProductData n, GameObject go, int i) =>
            {
                cIAPShopListItem item = go.GetComponent<cIAPShopListItem>();
                Button button = go.GetComponent<Button>();
                item.SetItem(n);

                // Earlier listeners are cleared, so the button raises only this product's id.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() =>
                    {
                        if (onClick != null)
                        {
                           onClick.Invoke(n.productId); 
                        }
                    });
            });
    }
}
