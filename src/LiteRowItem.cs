using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of the market's set-item popup: a cell for each held item of one storage; tapping a cell
/// hands its item to callback.
/// </summary>
public class LiteRowItem : MonoBehaviour
{
    public GameObject inventoryItemGO;
    public Transform content;

    public Action<ItemInstanceData> callback;

    public void SetContent(ItemData.StorageType storageType, List<ItemInstanceData> listItemInstanceData)
    {
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }

        foreach (ItemInstanceData itemInstanceData in listItemInstanceData)
        {
            InventoryItem inventoryItem = Instantiate(inventoryItemGO).GetComponent<InventoryItem>();
            inventoryItem.SetContent(itemInstanceData, true);
            // The popup sets callback after SetContent, so it is read when a cell is tapped.
            inventoryItem.callback = data => { if (callback != null) callback(data); };
            inventoryItem.transform.SetParent(content, false);
        }
    }
}
