/*
 * Drives one row of the furniture shop and inventory list from a DisplayItemData. UpdateContent
 * stores the data and runs UpdateDisplayContent, which reads the wrapped object according to the
 * filter type and its exact runtime type. From that it works out the name, icon, score, unlock
 * level, price and the buy, sell and place flags, then switches between the effect panel and a
 * reason message and between the buy button and the inventory buttons. The row redraws with its
 * current data whenever the user-data update event fires, and it passes button presses to
 * onButtonClick subscribers together with itself.
 */
using System.Collections;
using System.Collections.Generic;
using SolneNo.Localization;
using UnityEngine;
using UnityEngine.UI;

public class FurnitureShopItem : MonoBehaviour
{
    public Sprite spriteExpand;
    public Sprite spriteStaffPos;

    public Text     nameText;
    public Image    iconImage;
    public CurrencyAmountUI inventoryCountUI;
    public CurrencyAmountUI scoreCountUI;
    public GameObject       unlockLvGroupObj;
    public GameObject       lockLvObj;

    public GameObject   effectContentObj;

    public Text     emptyEffectText;
    public GameObject   effectDescObj;
    public GameObject   effectExpObj;
    public GameObject   effectCoinObj;
    public Text     effectTimeText;
    public Text     effectExpText;
    public Text     effectCoinText;

    public GameObject   reasonObj;
    public Text         reasonText;

    public Button       buttonBuy;
    public CurrencyAmountUI buyCurrencyUI;

    public GameObject   inventoryBtnsObj;
    public Button       buttonSell;
    public Button       buttonPlace;

    /// <summary>
    /// UpdateDisplayContent recomputes these public flags and price fields on each refresh, so they
    /// describe the last data shown.
    /// </summary>
    public bool canBuy;
    public bool canSell;
    public bool canPlace;
    public bool reachOwnLimit;
    public CurrencyData.Type priceType;
    public int price;

    /// <summary>
    /// Set only through UpdateContent; the public data property exposes it read-only.
    /// </summary>
    private DisplayItemData _data;

    public DisplayItemData data
    {
        get { return _data; }
    }
    /// <summary>
    /// Passes both the row and the pressed button, so one handler can tell buy, sell and place
    /// apart and knows which item was involved.
    /// </summary>
    public delegate void ButtonClick(FurnitureShopItem item, Button button);
    public event ButtonClick onButtonClick;

    void Awake ()
    {
        // The handler is attached to a static event. The matching removal in OnDestroy keeps the
        // event from calling into a destroyed row.
        SimpleBroadcastEvent.eventOnUserDataUpdate += OnUserDataUpdate;
    }

    void Update ()
    {

    }

    void OnDestroy ()
    {
        SimpleBroadcastEvent.eventOnUserDataUpdate -= OnUserDataUpdate;
    }

    void OnUserDataUpdate (UserData userData)
    {
        // Redraws with the data already stored, so a coin or level change reaches this row. If no
        // data has been set yet, UpdateDisplayContent stops at its null check.
        StartCoroutine(UpdateContent(data));
    }

    public IEnumerator UpdateContent (DisplayItemData data)
    {
        _data = data;

        yield return StartCoroutine(UpdateDisplayContent());
    }

    //show display content
    public IEnumerator UpdateDisplayContent ()
    {
        // A row that has not been given data yet is left as it is.
        if (data == null)
        {
            yield break;
        }

        UserData userData = GameDataManager.Instance.userData;

        // Defaults for paths that never set a value: an empty reason shows the effect panel, score
        // -1 hides the score counter, unlockLv -1 passes any level check, and a null drop list
        // shows the empty-effect text.
        string reason = string.Empty;
        CurrencyAmountUI.UICurrencyType scoreType = CurrencyAmountUI.UICurrencyType.ShopScore1;
        // priceType is reset on every run. price is not reset, but every branch that reaches the
        // display code assigns it.
        priceType = CurrencyData.Type.kCoin;
        int score = -1;
        int unlockLv = -1;
        int countInInventory = -1;
        List<DropItemData> listDropItemData = null;

        switch (data.filterType)
        {
            case FurnitureShopPage.StoreFilter.Facility:
                FacilityData facility = null;
                // The match uses an exact GetType comparison, so an instance of a subclass matches
                // neither branch.
                if (data.data.GetType() == typeof(FacilityInstanceData))
                {
                    facility = ((FacilityInstanceData)data.data).facility;
                }
                else if (data.data.GetType() == typeof(FacilityData))
                {
                    facility = (FacilityData)data.data;
                }

                iconImage.sprite = facility.spriteIcon;

                // Counts facilities that are not in inventory, which are the placed ones. With a
                // limit of 5 and 5 placed, canPlace is false and the store message is shown. A
                // limit of -1 always allows placing.
                countInInventory = userData.listFacilityInstance.FindAll(instance => instance.isInventory == false).Count;
                int facilityLimit = GameDataManager.Instance.GetFacilityLimit();
                canPlace = facilityLimit == -1 || countInInventory < facilityLimit;
                canSell = true;

                if (facility != null)
                {
                    nameText.text = facility.name;
                    if (!canPlace)
                    {
                        reason = Localization.Get("lblStoreFacility");
                    }
                    score = facility.score;
                    
                    // shopScoreId -1 picks ShopScore1. Any other id picks ShopScore2.
                    if (facility.shopScoreId == -1)
                    {
                        scoreType = CurrencyAmountUI.UICurrencyType.ShopScore1;
                    }
                    else
                    {
                        scoreType = CurrencyAmountUI.UICurrencyType.ShopScore2;
                    }
                    
                    unlockLv = facility.unlockLv;
                    priceType = facility.priceType;
                    price = facility.price;
                    reachOwnLimit = false;
                }
                else
                {
                    yield break;
                }
                break;
            case FurnitureShopPage.StoreFilter.Expand:
                // The Expand filter holds either a FurnitureShopItemData expand entry or a
                // decoration shown with the staff-position sprite.
                if (data.data.GetType() == typeof(FurnitureShopItemData))
                {
                    FurnitureShopItemData itemData = (FurnitureShopItemData)data.data;
                    iconImage.sprite = spriteExpand;
                    iconImage.SetNativeSize();
                    nameText.text = itemData.name;
                    // The item description becomes the reason, so a non-empty description replaces
                    // the effect panel with that text.
                    reason = itemData.desc;
                    unlockLv = itemData.unlockLv;
                    priceType = itemData.priceType;
                    price = itemData.price;
                    canPlace = true;
                    canSell = false;
                    reachOwnLimit = false;
                }
                else
                {
                    DecorationData decoData = null;
                    if (data.data.GetType() == typeof(DecorationInstanceData))
                    {
                        decoData = ((DecorationInstanceData)data.data).decoration;
                    }
                    else if (data.data.GetType() == typeof(DecorationData))
                    {
                        decoData = (DecorationData)data.data;
                    }

                    iconImage.sprite = spriteStaffPos;
                    iconImage.SetNativeSize();
                    if (decoData != null)
                    {
                        nameText.text = decoData.name;
                        
                        // ownLimit -1 means no limit. With ownLimit 2 and 2 already owned,
                        // reachOwnLimit becomes true, which also clears canBuy later.
                        if (decoData.ownLimit != -1)
                        {
                            reachOwnLimit = GameDataManager.Instance.userData.GetDecorationCount(decoData.id) >= decoData.ownLimit;
                        }
                        else
                        {
                            reachOwnLimit = false;
                        }
                        canSell = false;
                        canPlace = true;
                        // The limit message appears only on store rows. Inventory rows show the
                        // description text even at the limit.
                        if (reachOwnLimit && !data.isInventoryItem)
                        {
                            reason = Localization.Get("lblReachOwnLimit");
                        }
                        else
                        {
                            reason = Localization.Get("lbl_StaffPosDecorationDesc");
                        }
                        score = decoData.score;
                        if (decoData.shopScoreId == -1)
                        {
                            scoreType = CurrencyAmountUI.UICurrencyType.ShopScore1;
                        }
                        else
                        {
                            scoreType = CurrencyAmountUI.UICurrencyType.ShopScore2;
                        }
                        unlockLv = decoData.unlockLv;
                        priceType = decoData.priceType;
                        price = decoData.price;
                    }
                    else
                    {
                        yield break;
                    }
                }
                break;
            // All other filters treat the data as a decoration. This is the only branch that fills
            // listDropItemData, so only these rows can show drop effects.
            default:
                DecorationData decoData2 = null;
                if (data.data.GetType() == typeof(DecorationInstanceData))
                {
                    decoData2 = ((DecorationInstanceData)data.data).decoration;
                    listDropItemData = decoData2.dropItemList;
                }
                else if (data.data.GetType() == typeof(DecorationData))
                {
                    decoData2 = (DecorationData)data.data;
                    listDropItemData = decoData2.dropItemList;
                }

                if (decoData2 != null)
                {
                    iconImage.sprite = decoData2.spriteIcon;
                    nameText.text = decoData2.name;

                    switch (decoData2.type)
                    {
                        // Floor and wallpaper decorations cannot be sold. Every other decoration
                        // type can be both sold and placed.
                        case DecorationData.DecorationType.kFloor:
                        case DecorationData.DecorationType.kWallPaper:
                            canSell = false;
                            canPlace = true;
                            break;
                        default:
                            canSell = true;
                            canPlace = true;
                            break;
                    }

                    if (decoData2.ownLimit != -1)
                    {
                        reachOwnLimit = GameDataManager.Instance.userData.GetDecorationCount(decoData2.id) >= decoData2.ownLimit;
                    }
                    else
                    {
                        reachOwnLimit = false;
                    }

                    if (!canPlace)
                    {
                        reason = Localization.Get("lblStoreTable");
                    }
                    else if (reachOwnLimit && !data.isInventoryItem)
                    {
                        reason = Localization.Get("lblReachOwnLimit");
                    }

                    score = decoData2.score;
                    if (decoData2.shopScoreId == -1)
                    {
                        scoreType = CurrencyAmountUI.UICurrencyType.ShopScore1;
                    }
                    else
                    {
                        scoreType = CurrencyAmountUI.UICurrencyType.ShopScore2;
                    }

                    unlockLv = decoData2.unlockLv;
                    priceType = decoData2.priceType;
                    price = decoData2.price;
                }
                else
                {
                    yield break;
                }
                break;
        }

        // A negative count in the display data hides the inventory counter.
        if (data.countInInventory < 0)
        {
            inventoryCountUI.gameObject.SetActive(false);
        }
        else
        {
            inventoryCountUI.gameObject.SetActive(true);
            inventoryCountUI.SetContent(CurrencyAmountUI.UICurrencyType.Inventory, data.countInInventory);
        }

        // The reason message and the effect panel are never both visible: any reason hides the
        // effects.
        if (string.IsNullOrEmpty(reason))
        {
            effectContentObj.SetActive(true);
            if (listDropItemData != null && listDropItemData.Count > 0)
            {
                emptyEffectText.gameObject.SetActive(false);
                effectDescObj.SetActive(true);

                int coinAmount = 0;
                int expAmount = 0;

                // Only the first drop entry's duration is used for the time label.
                System.TimeSpan ts = System.TimeSpan.FromSeconds(listDropItemData[0].duration);
                if (ts.TotalHours >= 1)
                {
                    // Whole hours are read from TotalHours, so 90000 seconds, 1 day 1 hour, shows
                    // "25H".
                    effectTimeText.text = (int)ts.TotalHours + "H";
                }
                else if (ts.Minutes > 0)
                {
                    // Below one hour, only the minutes part is shown, so 150 seconds displays
                    // "2M".
                    effectTimeText.text = ts.Minutes + "M";
                }
                else
                {
                    // A duration under a minute, for example 30 seconds, still displays "1M".
                    effectTimeText.text = "1M";
                }

                foreach (DropItemData itemData in listDropItemData)
                {
                    // Drops with id 1 add to the coin total and drops with id 7 add to the exp
                    // total; other ids are ignored. Drops (1, 50), (1, 20) and (7, 10) give coin
                    // 70 and exp 10.
                    if (itemData.id == 1)
                    {
                        coinAmount += itemData.amount;
                    }
                    else if (itemData.id == 7)
                    {
                        expAmount += itemData.amount;
                    }
                }

                // A section with a zero total is hidden, although its text is still written.
                effectCoinObj.SetActive(coinAmount > 0);
                effectExpObj.SetActive(expAmount > 0);
                effectCoinText.text = coinAmount.ToString();
                effectExpText.text = expAmount.ToString();
            }
            else
            {
                emptyEffectText.gameObject.SetActive(true);
                effectDescObj.SetActive(false);
            }
            reasonObj.SetActive(false);
        }
        else
        {
            effectContentObj.SetActive(false);
            reasonObj.SetActive(true);
            reasonText.text = reason;
        }

        int totalAmount = 0;

        // The player's balance in the price currency is used only to color the price text. A
        // currency type not listed here leaves the balance at 0.
        switch (priceType)
        {

            case CurrencyData.Type.kCoin:
                totalAmount = userData.coin;
                break;
            case CurrencyData.Type.kRealCoin:
                totalAmount = userData.realCoin;
                break;
            case CurrencyData.Type.kCoupon1:
                totalAmount = userData.coupon1;
                break;
            case CurrencyData.Type.kCoupon2:
                totalAmount = userData.coupon2;
                break;
            case CurrencyData.Type.kCoupon3:
                totalAmount = userData.coupon3;
                break;
        }



        // Buying needs the level requirement and must not be blocked by the own limit. At level 4
        // with unlockLv 5, canBuy is false. An unlockLv of -1 always passes.
        canBuy = userData.level >= unlockLv && !reachOwnLimit;

        //when is inventory items
        if (data.isInventoryItem)
        {
            // Inventory rows hide the store elements and show sell and place, each enabled by its
            // own flag.
            unlockLvGroupObj.SetActive(false);
            scoreCountUI.gameObject.SetActive(false);
            buttonBuy.gameObject.SetActive(false);
            inventoryBtnsObj.SetActive(true);

            buttonSell.interactable = canSell;
            buttonPlace.interactable = canPlace;            
        }
        //when is store items
        else
        {
            if (userData.level < unlockLv)
            {
                unlockLvGroupObj.SetActive(true);
                // The lock label is a fixed prefix followed by the required level number. The Text
                // component is looked up on every refresh.
                lockLvObj.GetComponent<UnityEngine.UI.Text>().text = "解鎖等級" + unlockLv;
            }
            else
            {
                unlockLvGroupObj.SetActive(false);
            }
            // A score below 1, including the default -1, hides the score counter.
            if (score < 1)
            {
                scoreCountUI.gameObject.SetActive(false);
            }
            else
            {
                scoreCountUI.gameObject.SetActive(true);
                scoreCountUI.SetContent(scoreType, score);
            }
            buttonBuy.gameObject.SetActive(true);
            // Buying also needs canPlace, so a full facility limit disables it. Whether the player
            // can afford the item is not checked here; it only sets the price color below.
            buttonBuy.interactable = canBuy && canPlace;

            CurrencyAmountUI.UICurrencyType uiType = CurrencyAmountUI.UICurrencyType.Coin;
            // Maps the price currency to its UI icon. Types not listed keep the Coin default.
            switch (priceType)
            {
                case CurrencyData.Type.kCoin:
                    uiType = CurrencyAmountUI.UICurrencyType.Coin;
                    break;
                case CurrencyData.Type.kRealCoin:
                    uiType = CurrencyAmountUI.UICurrencyType.RealCoin;
                    break;
                case CurrencyData.Type.kFriendPoint:
                    uiType = CurrencyAmountUI.UICurrencyType.FriendPoint;
                    break;
            }
            buyCurrencyUI.SetContent(uiType, price);
            // With 80 coins and a price of 100, the price turns red; with 100 or more it stays
            // white.
            buyCurrencyUI.amountText.color = totalAmount >= price ? Color.white : Color.red;

            inventoryBtnsObj.SetActive(false);
        }
    }
    /// <summary>
    /// Passes this row and the pressed button to onButtonClick. Nothing happens if no handler is
    /// attached.
    /// </summary>
    public void ButtonClicked (Button button)
    {
        if (onButtonClick != null)
        {
            onButtonClick(this, button);
        }
    }
}
