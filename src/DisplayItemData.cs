/// <summary>
/// Serializable holder of a store filter, data, event flag and inventory count.
/// </summary>
[System.Serializable]
public class DisplayItemData {
    public FurnitureShopPage.StoreFilter filterType;

    public BaseData data;

    public bool isEvent;

    public bool isInventoryItem;

    public int countInInventory;
}
