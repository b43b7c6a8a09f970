/*
 * Shows one inventory entry's icon, amount and name, and reports clicks back through callback.
 * Awake resolves missing UI references, SetContent fills them from an ItemInstanceData, and
 * OnButtonClick hands that stored instance to the callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventoryItem : MonoBehaviour
{
    /*******************************************/
    //UI

    public Image imageIcon;

    public Text textAmount;

    public Text textName;

    public EventTrigger eventTrigger;
    /*******************************************/

    public Action<ItemInstanceData> callback;

    private InventoryPage.PageType inventoryType;

    private ItemInstanceData itemInstance;

    private bool setTooltips = true;

    /// <summary>
    /// Fields left unset in the inspector are found by child name: ImageIcon under this object,
    /// TextAmount under the icon and TextName under this object. ImageIcon must exist, while the
    /// two texts may be missing and SetContent then skips them. An EventTrigger is added if none is
    /// present.
    /// </summary>
    private void Awake()
    {
        if (imageIcon == null)
        {
            imageIcon = transform.Find("ImageIcon").GetComponent<Image>();
        }

        if (textAmount == null)
        {
            Transform tr = imageIcon.transform.Find("TextAmount");
            if (tr != null)
            {
                textAmount = tr.GetComponent<Text>();
            }
        }

        if (textName == null)
        {
            Transform tr = transform.Find("TextName");
            if (tr != null)
            {
                textName = tr.GetComponent<Text>();
            }
        }

        if (eventTrigger == null)
        {
            eventTrigger = GetComponent<EventTrigger>();
            if (eventTrigger == null)
            {
                eventTrigger = gameObject.AddComponent<EventTrigger>();
            }
        }

        transform.GetComponent<RectTransform>().localRotation = Quaternion.identity;
        transform.GetComponent<RectTransform>().localScale = Vector3.one;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Always shows amount; both overloads also clear every event trigger on the entry.
    /// </summary>
    public void SetContent(ItemInstanceData _itemInstance, bool _setTooltips)
    {
        itemInstance = _itemInstance;
        setTooltips = _setTooltips;
        imageIcon.sprite = itemInstance.item.spriteIcon;
        if (textAmount != null)
        {
            textAmount.text = "x" + itemInstance.amount.ToString();
        }
        if (textName != null)
        {
            textName.text = itemInstance.item.name;
        }
        eventTrigger.triggers.Clear();
    }

    /// <summary>
    /// The amount shown depends on the page type: kInventory shows amount, kStorage shows
    /// lockAmount and kAllInventory shows their sum, so amount 3 with lockAmount 2 shows x5. Any
    /// other type leaves the amount text as it was.
    /// </summary>
    public void SetContent(InventoryPage.PageType _type, ItemInstanceData _itemInstance, bool _setTooltips)
    {
        inventoryType = _type;
        itemInstance = _itemInstance;
        setTooltips = _setTooltips;
        imageIcon.sprite = itemInstance.item.spriteIcon;
        if (textAmount != null)
        {
            if (inventoryType == InventoryPage.PageType.kInventory)
            {
                textAmount.text = "x" + itemInstance.amount.ToString();
            }
            else if (inventoryType == InventoryPage.PageType.kStorage)
            {
                textAmount.text = "x" + itemInstance.lockAmount.ToString();
            }
            else if (inventoryType == InventoryPage.PageType.kAllInventory)
            {
                textAmount.text = "x" + (itemInstance.lockAmount + itemInstance.amount).ToString();
            }
        }
        if (textName != null)
        {
            textName.text = itemInstance.item.name;
        }
        eventTrigger.triggers.Clear();
    }

    /// <summary>
    /// Before SetContent the stored instance is null, so the callback receives null.
    /// </summary>
    public void OnButtonClick()
    {
        Debug.Log("InventoryItem OnButtonClick");
        if (this.callback != null)
        {
            callback(itemInstance);
        }
    }
}
