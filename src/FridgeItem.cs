/*
 * Shows up to three item slots, each with an icon, an amount label and an EventTrigger. Awake
 * fills in any unassigned references from children under "Content/Item1" to "Content/Item3",
 * adding an EventTrigger where a child has none. Setting any of the three itemInstance properties
 * redraws all three slots through UpdateContent, so those setters must run after Awake.
 * OnItemClick gets a Button and uses its name to choose the slot whose instance goes to callback.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using SolneNo.UI_Page;

public class FridgeItem : MonoBehaviour {

    public EventTrigger eventTrigger1;
    public EventTrigger eventTrigger2;
    public EventTrigger eventTrigger3;
    public Text textAmount1;
    public Text textAmount2;
    public Text textAmount3;
    public Image imageIcon1;
    public Image imageIcon2;
    public Image imageIcon3;

    /// <summary>
    /// Gets the instance of the clicked slot. It can be null when that slot is empty.
    /// </summary>
    public Action<ItemInstanceData> callback;

    ItemInstanceData _itemInstance1;
    ItemInstanceData _itemInstance2;
    ItemInstanceData _itemInstance3;

    /// <summary>
    /// When true, each filled slot registers a tooltip for its item id on the current main page,
    /// which is cast to MainScene.
    /// </summary>
    public bool setTooltips = true;

    public ItemInstanceData itemInstance1
    {
        get
        {
            return _itemInstance1;
        }
        set
        {
            _itemInstance1 = value;
            // Every setter redraws all three slots, not only the one assigned.
            UpdateContent();
        }
    }

    public ItemInstanceData itemInstance2
    {
        get
        {
            return _itemInstance2;
        }
        set
        {
            _itemInstance2 = value;
            UpdateContent();
        }
    }

    public ItemInstanceData itemInstance3
    {
        get
        {
            return _itemInstance3;
        }
        set
        {
            _itemInstance3 = value;
            UpdateContent();
        }
    }

    /*************
     * Mono 生命週期
     *************/
    /// <summary>
    /// 1. 場景起來時就會執行
    /// 2. 只會執行1次後刪除
    /// </summary>
    void Awake() {
        if (eventTrigger1 == null)
        {
            // The child must exist at this path. An EventTrigger already on it is reused;
            // otherwise one is added.
            var go = transform.Find("Content/Item1").gameObject;
            eventTrigger1 = go.GetComponent<EventTrigger>();
            if (eventTrigger1 == null)
            {
                eventTrigger1 = go.AddComponent<EventTrigger>();
            }
        }
        if (eventTrigger2 == null)
        {
            var go = transform.Find("Content/Item2").gameObject;
            eventTrigger2 = go.GetComponent<EventTrigger>();
            if (eventTrigger2 == null)
            {
                eventTrigger2 = go.AddComponent<EventTrigger>();
            }
        }
        if (eventTrigger3 == null)
        {
            var go = transform.Find("Content/Item3").gameObject;
            eventTrigger3 = go.GetComponent<EventTrigger>();
            if (eventTrigger3 == null)
            {
                eventTrigger3 = go.AddComponent<EventTrigger>();
            }
        }
        if (textAmount1 == null)
        {
            textAmount1 = transform.Find("Content/Item1/Image/Text").GetComponent<Text>();
        }
        if (textAmount2 == null)
        {
            textAmount2 = transform.Find("Content/Item2/Image/Text").GetComponent<Text>();
        }
        if (textAmount3 == null)
        {
            textAmount3 = transform.Find("Content/Item3/Image/Text").GetComponent<Text>();
        }
        if (imageIcon1 == null)
        {
            imageIcon1 = transform.Find("Content/Item1/Image").GetComponent<Image>();
        }
        if (imageIcon2 == null)
        {
            imageIcon2 = transform.Find("Content/Item2/Image").GetComponent<Image>();
        }
        if (imageIcon3 == null)
        {
            imageIcon3 = transform.Find("Content/Item3/Image").GetComponent<Image>();
        }

        // Resets rotation and scale so the item looks the same however it was instantiated or
        // parented.
        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    /// <summary>
    /// 1. 場景起來後的幾個 frame 才會執行
    /// 2. 只會執行1次後刪除
    /// </summary>
    void Start() {

    }

    /// <summary>
    /// 會重複執行
    /// </summary>
    void Update() {
    }

    private void UpdateContent()
    {
        // Triggers are cleared before each redraw. This stops repeated assignments from piling up
        // tooltip entries, and an emptied slot keeps none.
        eventTrigger1.triggers.Clear();
        if (_itemInstance1 == null)
        {
            // An empty slot hides only the icon object. The default amount-text path lies under
            // the icon, so that text is hidden with it.
            imageIcon1.gameObject.SetActive(false);
        }
        else
        {
            imageIcon1.gameObject.SetActive(true);
            textAmount1.text = "" + _itemInstance1.amount;
            imageIcon1.sprite = _itemInstance1.item.spriteIcon;
            if (setTooltips)
            {
                ((MainScene)PageManager.Instance.currMainPage).RegistItemDataTooltip(eventTrigger1, _itemInstance1.item.id);
            }
        }

        eventTrigger2.triggers.Clear();
        if (_itemInstance2 == null)
        {
            imageIcon2.gameObject.SetActive(false);
        }
        else
        {
            imageIcon2.gameObject.SetActive(true);
            textAmount2.text = "" + _itemInstance2.amount;
            imageIcon2.sprite = _itemInstance2.item.spriteIcon;
            if (setTooltips)
            {
                ((MainScene)PageManager.Instance.currMainPage).RegistItemDataTooltip(eventTrigger2, _itemInstance2.item.id);
            }
        }

        eventTrigger3.triggers.Clear();
        if (_itemInstance3 == null)
        {
            imageIcon3.gameObject.SetActive(false);
        }
        else
        {
            imageIcon3.gameObject.SetActive(true);
            textAmount3.text = "" + _itemInstance3.amount;
            imageIcon3.sprite = _itemInstance3.item.spriteIcon;
            if (setTooltips)
            {
                ((MainScene)PageManager.Instance.currMainPage).RegistItemDataTooltip(eventTrigger3, _itemInstance3.item.id);
            }
        }
    }

    public void OnItemClick(Button button)
    {
        if (callback != null)
        {
            // The name is matched by substring in the order 1, 2, 3. A name such as "Item12"
            // therefore resolves to slot 1, and a name with none of these digits does nothing.
            if (button.name.Contains("1"))
            {
                callback(_itemInstance1);
            }
            else if (button.name.Contains("2"))
            {
                callback(_itemInstance2);
            }
            else if (button.name.Contains("3"))
            {
                callback(_itemInstance3);
            }
        }
    }

}
