/*
 * A sell dialog for a decoration or facility held in inventory. Assigning displayData reads the
 * name, icon and unit sell price, resets the count to 1 and sets the slider range to 1 through the
 * count held. The slider and the plus and minus buttons all change selectSellCount. The button
 * handlers only set selectSellCount and slider.value and do not call UpdateSellCount themselves.
 * UpdateSellCount redraws the count text, the total price and which controls are usable.
 */
using SolneNo.Localization;
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PopupFurnitureSell : PopupPage
{
    public Text textName;
    public Image imageIcon;
    public Text textAmount;
    public CurrencyAmountUI sellCost;
    public Slider slider;
    public Button buttonMinus;
    public Button buttonPlus;

    private DisplayItemData _displayData;
    public DisplayItemData displayData
    {
        get
        {
            return _displayData;
        }
        set
        {
            _displayData = value;
            UpdateContent();
        }
    }

    public int selectSellCount = 0;
    public int singleSellCost = 0;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void UpdateContent()
    {
        base.UpdateContent();

        if (_displayData == null)
        {
            return;
        }

        // Exact type matching: a subclass matches neither branch. Any other type keeps the
        // previous name, icon and singleSellCost.
        if(_displayData.data.GetType() == typeof(DecorationInstanceData))
        {
            DecorationInstanceData data = _displayData.data as DecorationInstanceData;
            DecorationData decorationData = data.decoration;

            textName.text = decorationData.name;
            imageIcon.sprite = decorationData.spriteIcon;
            singleSellCost = decorationData.sellPrice;
        }
        else if (_displayData.data.GetType() == typeof(FacilityInstanceData))
        {
            FacilityInstanceData data = _displayData.data as FacilityInstanceData;
            FacilityData facilityData = data.facility;

            textName.text = facilityData.name;
            imageIcon.sprite = facilityData.spriteIcon;
            singleSellCost = facilityData.sellPrice;
        }

        selectSellCount = 1;

        slider.minValue = 1;
        slider.maxValue = _displayData.countInInventory;

        UpdateSellCount();
    }

    private void UpdateSellCount()
    {
        if (_displayData == null)
        {
            return;
        }

        // With fewer than two pieces there is no choice to make, so the slider and both buttons
        // are disabled.
        if (_displayData.countInInventory < 2)
        {
            slider.interactable = false;

            buttonMinus.interactable = false;
            buttonPlus.interactable = false;
        }
        else
        {
            slider.interactable = true;
            buttonPlus.interactable = selectSellCount < _displayData.countInInventory;
            buttonMinus.interactable = selectSellCount > 1;
        }

        // Example: 2 of 6 at a unit price of 50 shows "2/6" and 100 coins.
        textAmount.text = selectSellCount + "/" + _displayData.countInInventory;
        sellCost.SetContent(CurrencyAmountUI.UICurrencyType.Coin, singleSellCost * selectSellCount);
    }

    public void OnSliderValueChange()
    {
        if (_displayData == null)
        {
            return;
        }

        if (_displayData.countInInventory > 0)
        {
            // Rounds the slider to a whole count, e.g. 2.6 becomes 3; Mathf.Round sends an exact
            // .5 to the even neighbour.
            selectSellCount = (int)Mathf.Round(slider.value);
            if (selectSellCount < 1)
            {
                selectSellCount = 1;
                slider.value = selectSellCount;
            }
        }
        else
        {
            // With nothing in inventory the count is pinned to 1.
            selectSellCount = 1;
            slider.value = 1;
        }

        UpdateSellCount();
    }

    public override void ButtonClick(Button button)
    {
        base.ButtonClick(button);
        switch (button.name)
        {
            case "ButtonItemPlus":
                // This handler reads _displayData without a null check, so displayData must be set
                // before these buttons are used.
                if (selectSellCount < _displayData.countInInventory)
                {
                    selectSellCount++;
                    slider.value = selectSellCount;
                }
                break;
            case "ButtonItemMinus":
                if (selectSellCount > 1)
                {
                    selectSellCount--;
                    slider.value = selectSellCount;
                }
                break;
        }
    }
}
