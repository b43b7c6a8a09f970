/*
 * Runs a popup where the player picks one stored item and sets an amount and a price step for it.
 * Start builds rows of items for three storage kinds (fridge, inventory, resources), each in its
 * own scroll view, and the toggles switch the visible view through showType. Clicking an item in a
 * row calls OnItemClick, which loads that item's unit price and available amount. The plus and
 * minus buttons and the slider then pass steps to UpdateSelectedContent, which clamps amount and
 * delta and refreshes the labels and button states. Changing tab clears the selection, which
 * returns the right-hand panel to its empty state.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using SolneNo;
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.UI;

public class PopupTransactionSetItem : PopupPage
{
    public enum ShowType
    {
        /// <summary>
        /// 冰箱
        /// </summary>
        Fridge,
        /// <summary>
        /// 庫存
        /// </summary>
        Inventory,
        /// <summary>
        /// 包包
        /// </summary>
        Toolbox
    }

    /// <summary>
    /// Starts as Fridge, the enum's default value, so assigning Fridge first does nothing in the
    /// setter; Start calls UpdateShowType directly so the initial tab is still applied.
    /// </summary>
    private ShowType _showType;
    public ShowType showType
    {
        get{ return _showType; }
        set
        {
            if(_showType != value)
            {
                _showType = value;
                UpdateShowType();
            }
        }
    }

    public Toggle toggleFridge;
    public Toggle toggleInventory;
    public Toggle toggleToolbox;
    public GameObject rowItemPrefab;
    public Transform fridgeContent;
    public Transform inventoryContent;
    public Transform toolBoxContent;
    public ScrollRect fridgeScrollView;
    public ScrollRect inventoryScrollView;
    public ScrollRect toolBoxScrollView;

    public Sprite fridgeDialogSprite;
    public Sprite inventoryDialogSprite;
    public Sprite toolBoxDialogSprite;
    public Image imageSelectedDialog;
    public Image imageIcon;
    public Text textPrice;
    public Button buttonPricePlus;
    public Button buttonPriceMinus;
    public Slider sliderAmount;
    public Text textAmount;
    public Button buttonItemPlus;
    public Button buttonItemMinus;
    public Button buttonSetItem;
    public Text textPleaseSelect;

    public GameObject sellPriceObj;

    private ItemInstanceData _itemInstance;
    public ItemInstanceData itemInstance
    {
        get{ return _itemInstance; }
    }

    /// <summary>
    /// maxAmount is the selected item's amount plus lockAmount; while an item is selected, amount
    /// is kept between 1 and maxAmount.
    /// </summary>
    public int maxAmount;
    public int amount;
    public int price;
    /// <summary>
    /// delta is the price step, clamped to -5..5; each step moves the unit price by 10% of price,
    /// giving 50% to 150%.
    /// </summary>
    public int delta;
    public int totalPrice
    {
        get
        {
            // The unit price is scaled and floored before it is multiplied by amount: for example
            // price 20, delta 5 gives 20 * 1.5 = 30, and amount 3 gives 90.
            return Mathf.FloorToInt(price * (1 + 0.1f * delta)) * amount;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        // Order matters: UpdateShowType shows the starting tab and clears the selection,
        // UpdateLeftContent spawns the item rows once, and UpdateSelectedContent(0, 0) puts the
        // right-hand panel in its empty state.
        UpdateShowType();
        UpdateLeftContent();

        UpdateSelectedContent(0, 0);
    }

    #region footer

    public override void FadeIn(float duration)
    {
        // Scrolling is switched off on all three views while the popup fades in, and switched back
        // on in FadeInAniUpdate after the base update runs.
        fridgeScrollView.enabled = false;
        inventoryScrollView.enabled = false;
        toolBoxScrollView.enabled = false;
        base.FadeIn(duration);
    }

    protected override void FadeInAniUpdate(PopupPage popup)
    {
        base.FadeInAniUpdate(popup);
        fridgeScrollView.enabled = true;
        inventoryScrollView.enabled = true;
        toolBoxScrollView.enabled = true;
    }

    #endregion

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
    }

    public void ToggleClick(Toggle toggle)
    {
        // Only a toggle that is turned on acts. Matching is by the toggle's GameObject name, and
        // an unmatched name leaves showType unchanged.
        if(toggle.isOn)
        {
            switch(toggle.name)
            {
                case "ToggleFridge":
                    showType = ShowType.Fridge;
                    break;
                case "ToggleInventory":
                    showType = ShowType.Inventory;
                    break;
                case "ToggleToolbox":
                    showType = ShowType.Toolbox;
                    break;
            }
        }
    }

    public override void ButtonClick(Button button)
    {
        base.ButtonClick(button);
        // Buttons are matched by GameObject name; each one maps to a +1 or -1 step for either
        // amount or price.
        switch(button.name)
        {
            case "ButtonItemPlus":
                UpdateSelectedContent(1, 0);
                break;
            case "ButtonItemMinus":
                UpdateSelectedContent(-1, 0);
                break;
            case "ButtonPricePlus":
                UpdateSelectedContent(0, 1);
                break;
            case "ButtonPriceMinus":
                UpdateSelectedContent(0, -1);
                break;
        }
    }

    public void OnSliderAmountChanged()
    {
        // The slider value is rounded to a whole amount here and then clamped in
        // UpdateSelectedContent.
        amount = Mathf.RoundToInt(sliderAmount.value);
        UpdateSelectedContent(0, 0);
    }

    public void OnScrollRectChanged(Vector2 pos)
    {}

    private void UpdateShowType()
    {
        switch(showType)
        {
            case ShowType.Fridge:
                imageSelectedDialog.sprite = fridgeDialogSprite;
                // Setting isOn keeps the matching toggle in step when showType is changed from
                // code rather than by a click.
                toggleFridge.isOn = true;
                break;
            case ShowType.Inventory:
                imageSelectedDialog.sprite = inventoryDialogSprite;
                toggleInventory.isOn = true;
                break;
            case ShowType.Toolbox:
                imageSelectedDialog.sprite = toolBoxDialogSprite;
                toggleToolbox.isOn = true;
                break;
        }

        fridgeScrollView.gameObject.SetActive(showType == ShowType.Fridge);
        inventoryScrollView.gameObject.SetActive(showType == ShowType.Inventory);
        toolBoxScrollView.gameObject.SetActive(showType == ShowType.Toolbox);

        // Switching tabs drops the selected item, so the refresh below takes the empty-panel
        // branch.
        _itemInstance = null;

        UpdateSelectedContent(0, 0);
    }

    /// <summary>
    /// Builds the three lists once from the user's item instances. Fridge and resource items are
    /// listed only with a positive amount, while inventory items count amount plus lockAmount, so
    /// an item whose whole stock is locked still appears. Each list is laid out as LiteRowItem rows
    /// parented under its own content transform, and every row reports clicks to OnItemClick.
    /// </summary>
    private void UpdateLeftContent()
    {
        /***********冰箱-表格*********/
        // 獲取冰箱物品實例數組
        var fridgeItemInstanceList = GameDataManager.Instance
            .userData
            .dicItemInstance
            .Values
            .Where(ii => ii.item.storageType == ItemData.StorageType.kFridge && ii.amount > 0)
            .ToList();

        var fridgeItemRowCount = Mathf.Ceil(fridgeItemInstanceList.Count/3f);

        for(var curRow = 0; curRow < fridgeItemRowCount; curRow++ )
        {
            List<ItemInstanceData> itemInstanceList = new List<ItemInstanceData>();
            // Each row receives up to four consecutive items starting at index curRow * 4, so the
            // last filled row may hold fewer.
            for (int i = 0; i < 4; i++)
            {
                var itemInstanceArrIndex = curRow * 4 + i;
                if (itemInstanceArrIndex < fridgeItemInstanceList.Count)
                {
                    itemInstanceList.Add(fridgeItemInstanceList[itemInstanceArrIndex]);
                }
            }

            LiteRowItem rowItem = Instantiate(rowItemPrefab).GetComponent<LiteRowItem>();
            rowItem.SetContent( ItemData.StorageType.kFridge, itemInstanceList);

            rowItem.transform.SetParent(fridgeContent, false);
            rowItem.callback = OnItemClick;
        }

        /***********庫存*************/
        var kInventoryItemCountPerRow = 3;
        var inventoryItemInstanceList = GameDataManager.Instance
            .userData
            .dicItemInstance
            .Values
            .Where(ii => ii.item.storageType == ItemData.StorageType.kInventory && ii.amount + ii.lockAmount > 0)
            .ToList();

        var inventoryItemRowCount = Mathf.Ceil(inventoryItemInstanceList.Count/(float)kInventoryItemCountPerRow);

        for(var curRow = 0; curRow < inventoryItemRowCount; curRow++ )
        {
            List<ItemInstanceData> itemInstanceList = new List<ItemInstanceData>();
            for (int i = 0; i < 4; i++)
            {
                var itemInstanceArrIndex = curRow * 4 + i;
                if (itemInstanceArrIndex < inventoryItemInstanceList.Count)
                {
                    itemInstanceList.Add(inventoryItemInstanceList[itemInstanceArrIndex]);
                }
            }

            LiteRowItem rowItem = Instantiate(rowItemPrefab).GetComponent<LiteRowItem>();
            rowItem.SetContent( ItemData.StorageType.kInventory, itemInstanceList);

            rowItem.transform.SetParent(inventoryContent, false);
            rowItem.callback = OnItemClick;
        }

        /***********包包*************/
        var toolBoxItemInstanceList = GameDataManager.Instance
            .userData
            .dicItemInstance
            .Values
            .Where(ii => ii.item.storageType == ItemData.StorageType.kResources && ii.amount > 0)
            .ToList();

        var toolBoxItemRowCount = Mathf.Ceil(toolBoxItemInstanceList.Count/3f);

        for(var curRow = 0; curRow < toolBoxItemRowCount; curRow++ )
        {
            List<ItemInstanceData> itemInstanceList = new List<ItemInstanceData>();
            for (int i = 0; i < 4; i++)
            {
                var itemInstanceArrIndex = curRow * 4 + i;
                if (itemInstanceArrIndex < toolBoxItemInstanceList.Count)
                {
                    itemInstanceList.Add(toolBoxItemInstanceList[itemInstanceArrIndex]);
                }
            }

            LiteRowItem rowItem = Instantiate(rowItemPrefab).GetComponent<LiteRowItem>();
            rowItem.SetContent(ItemData.StorageType.kResources, itemInstanceList);

            rowItem.transform.SetParent(toolBoxContent, false);
            rowItem.callback = OnItemClick;
        }
    }

    /// <summary>
    /// Applies a step to amount and price and redraws the panel. With an item selected, amount is
    /// clamped against maxAmount and delta to -5..5; for example, with maxAmount 3 and amount 3, a
    /// +1 step stays at 3 and disables the plus button. With nothing selected, it sets amount to 1
    /// and maxAmount and delta to 0, hides the icon, and disables every control.
    /// </summary>
    private void UpdateSelectedContent(int amountDelta, int priceDelta)
    {
        if(_itemInstance != null)
        {
            amount += amountDelta;
            if(amount > maxAmount)
            {
                amount = maxAmount;
            }
            else if(amount <= 0)
            {
                // A zero or negative amount is raised to 1.
                amount = 1;
            }

            delta += priceDelta;
            if(delta > 5)
            {
                delta = 5;
            }
            else if (delta < -5 )
            {
                delta = -5;
            }

            sliderAmount.interactable = true;
            sliderAmount.value = amount;
            buttonItemPlus.interactable = amount < maxAmount;
            buttonItemMinus.interactable = amount > 1;
            buttonPricePlus.interactable = delta < 5;
            buttonPriceMinus.interactable = delta > -5;

            textAmount.text = amount.ToString() + "/" + maxAmount.ToString();
            // totalPrice reads the clamped amount and delta, so the label shows the price for the
            // whole amount.
            textPrice.text = totalPrice.ToString();
        }
        else
        {
            maxAmount = 0;
            delta = 0;
            amount = 1;
            sliderAmount.interactable = false;
            sliderAmount.maxValue = maxAmount;
            sliderAmount.value = amount;

            buttonItemPlus.interactable = false;
            buttonItemMinus.interactable = false;

            buttonPricePlus.interactable = false;
            buttonPriceMinus.interactable = false;

            textAmount.text = amount.ToString() + "/" + maxAmount.ToString();
            textPrice.text = totalPrice.ToString();

            // The icon is made fully transparent rather than deactivated; OnItemClick sets it back
            // to white.
            imageIcon.color = new Color(1, 1, 1, 0);

            textPleaseSelect.gameObject.SetActive(true);
            sellPriceObj.SetActive(false);
            buttonSetItem.interactable = false;
        }
    }

    public void OnItemClick(ItemInstanceData itemInstnace)
    {
        Debug.Log("PopupTransactionSetItem OnItemClick");
        DessertAudio.Instance.PlayDefualtButtonClickSound();

        // Clicking the item that is already selected does nothing, so its chosen amount and price
        // step are kept. A new item resets amount to 1 and delta to 0, takes its unit price from
        // the item data, and sets the slider range to its amount plus lockAmount.
        if(_itemInstance != itemInstnace)
        {
            textPleaseSelect.gameObject.SetActive(false);
            sellPriceObj.SetActive(true);
            buttonSetItem.interactable = true;

            _itemInstance = itemInstnace;
            price = _itemInstance.item.price;
            maxAmount = _itemInstance.amount + _itemInstance.lockAmount;

            delta = 0;
            amount = 1;
            sliderAmount.interactable = true;
            // maxValue is set before UpdateSelectedContent writes sliderAmount.value, so the
            // slider does not clamp the value to the previous item's range.
            sliderAmount.maxValue = maxAmount;

            imageIcon.sprite = _itemInstance.item.spriteIcon;
            imageIcon.color = Color.white;

            UpdateSelectedContent(0, 0);
        }
    }
}
