/*
 * One row of fridge items. SetContent stores the list and the slot count, then starts
 * UpdateContent. UpdateContent clears the old children, waits a frame for the destroys to take
 * effect, and then creates an InventoryItem under content for each filled slot. listImageNameBg
 * holds one name background per slot, shown for filled slots and hidden for the rest, so it needs
 * at least rowCount entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using SolneNo.UI_Page;

public class FridgeRowItem : MonoBehaviour
{
    public GameObject inventoryItemGO;
    public Transform content;
    public List<Image> listImageNameBg = new List<Image>();

    private int rowCount = 5;
    private List<ItemInstanceData> listItemInstanceData = new List<ItemInstanceData>();
    private List<InventoryItem> listInventoryItem = new List<InventoryItem>();

    /*************
     * Mono 生命週期
     *************/
    /// <summary>
    /// 1. 場景起來時就會執行
    /// 2. 只會執行1次後刪除
    /// </summary>
    void Awake()
    {
        if (content == null)
        {
            content = transform.Find("InventoryItemContent");
        }

        // Resets rotation and scale so the row looks the same however it was instantiated or
        // parented.
        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    /// <summary>
    /// 1. 場景起來後的幾個 frame 才會執行
    /// 2. 只會執行1次後刪除
    /// </summary>
    void Start()
    {

    }

    /// <summary>
    /// 會重複執行
    /// </summary>
    void Update()
    {

    }

    public void SetContent(List<ItemInstanceData> _listItemInstanceData, int _rowConut)
    {
        listItemInstanceData = _listItemInstanceData;
        rowCount = _rowConut;
        StartCoroutine(UpdateContent());
    }

    IEnumerator UpdateContent()
    {
        // The tracking list is emptied at once, while the old objects are removed only at the end
        // of the frame.
        listInventoryItem.Clear();
        foreach (Transform t in content)
        {
            Destroy(t.gameObject);
        }

        yield return 0;

        // For example, 2 items with rowCount 5 create 2 InventoryItems, show backgrounds 0–1 and
        // hide 2–4. Any items beyond rowCount are ignored.
        for (int i = 0; i < rowCount; i++)
        {
            if (i < listItemInstanceData.Count)
            {
                InventoryItem inventoryItem = Instantiate(inventoryItemGO).GetComponent<InventoryItem>();
                inventoryItem.SetContent(listItemInstanceData[i], true);
                inventoryItem.transform.SetParent(content, false);
                listInventoryItem.Add(inventoryItem);
                listImageNameBg[i].gameObject.SetActive(true);
            }
            else
            {
                listImageNameBg[i].gameObject.SetActive(false);
            }
        }

        yield return 0;
    }
}
