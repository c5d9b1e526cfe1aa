/*
 * Editor asset created through the ScriptableObject/ItemMaster menu that holds the item list. Each
 * ItemMaster entry is serialized from private fields and exposed only through read-only getters,
 * so its values come only from the asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObject/ItemMaster", fileName = "ItemMasterSetting")]
public class cItemMasterSetting : ScriptableObject
{
    [SerializeField]
    private List<ItemMaster> data = new List<ItemMaster>();
    public List<ItemMaster> Data { get { return this.data; } }

    /// <summary>
    /// Per-item shop visibility; Unity saves the member's position, so reordering members changes
    /// data already saved.
    /// </summary>
    public enum ItemShopState
    {
        Sale,
        DisplayOnly,
        Hidden
    }

    [Serializable]
    public class ItemMaster
    {
        [SerializeField]
        private int itemId = -1;
        public int ItemId { get { return this.itemId; } }

        [SerializeField]
        private string name = string.Empty;
        public string Name { get { return this.name; } }

        [SerializeField]
        private string description = string.Empty;
        public string Description { get { return this.description; } }

        [SerializeField]
        private int price;
        public int Price { get { return this.price; } }

        [SerializeField]
        private ItemShopState shopStatus;
        public ItemShopState ShopStatus { get { return this.shopStatus; } }

        [SerializeField]
        private string iconPath = string.Empty;
        public string IconPath { get { return this.iconPath; } }

        [SerializeField]
        private int orderIndex;
        public int OrderIndex { get { return this.orderIndex; } }
    }
}
