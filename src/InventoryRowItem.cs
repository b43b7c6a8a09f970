/*
 * Draws one row of cells in the inventory grid. InventoryPage instantiates the row, calls
 * SetContent with the view type, the row's items and the row width, then assigns callback.
 * SetContent picks the background sprite and starts UpdateContent, which replaces the cells and
 * shows a name background for each filled slot.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class InventoryRowItem : MonoBehaviour
{
    public GameObject inventoryItemGO;
    public Transform content;

    public Image imageBg;
    public Sprite spriteInventoryBg;
    public Sprite spriteStorageBg;

    private InventoryPage.PageType type;

    public Action<ItemInstanceData> callback;

    public List<Image> listImageNameBg = new List<Image>();

    private List<ItemInstanceData> listItemInstanceData = new List<ItemInstanceData>();
    private List<InventoryItem> listInventoryItem = new List<InventoryItem>();

    private int rowCount = 5;
    /// <summary>
    /// Resets rotation and scale because the row is instantiated without a parent and reparented
    /// afterwards; all name backgrounds stay hidden until UpdateContent fills slots.
    /// </summary>
    void Awake()
    {
        if (content == null)
        {
            content = transform.Find("InventoryItemContent");
        }
        if (imageBg == null)
        {
            imageBg = transform.Find("imageBg").GetComponent<Image>();
        }

        foreach (Image image in listImageNameBg)
        {
            image.gameObject.SetActive(false);
        }

        

        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetContent(InventoryPage.PageType _type, List<ItemInstanceData> _listItemInstanceData, int _rowCount)
    {
        type = _type;
        listItemInstanceData = _listItemInstanceData;
        rowCount = _rowCount;

        if (type == InventoryPage.PageType.kInventory)
        {
            imageBg.sprite = spriteInventoryBg;
        }
        else if (type == InventoryPage.PageType.kStorage)
        {
            imageBg.sprite = spriteStorageBg;
        }

        // The coroutine runs synchronously only up to its first yield, so cells are created on the
        // next frame, after the caller has assigned callback.
        StartCoroutine(UpdateContent());
    }

    IEnumerator UpdateContent()
    {
        listInventoryItem.Clear();

        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }

        // Waits a frame so the destroyed cells are gone before new ones are parented.
        yield return 0;

        // listImageNameBg is indexed by slot, so it needs at least rowCount entries; with 2 items
        // and rowCount 5, slots 0 and 1 show their background and slots 2 to 4 hide theirs.
        for (int i = 0; i < rowCount; i++)
        {
            if (i < listItemInstanceData.Count)
            {
                InventoryItem inventoryItem = Instantiate(inventoryItemGO).GetComponent<InventoryItem>();
                inventoryItem.SetContent(this.type, listItemInstanceData[i], true);

                if (callback != null)
                {
                    inventoryItem.callback = callback;
                }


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
