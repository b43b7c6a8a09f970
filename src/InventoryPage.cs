/*
 * Shows the player's inventory items in one of two views, items with free amounts or items with
 * locked (stored) amounts, laid out in rows of fixed width, and lets the player move amounts
 * between them or expand capacity. Changing pageType and successful server responses both restart
 * the UpdateContent coroutine, which refreshes the count labels, clears the visible container's
 * rows and rebuilds them from user data or, during tutorial step 6, from one hard-coded item.
 * Clicking a cell opens an amount popup. Every popup this page opens reports back through
 * OnPopupButtonClick, which sends lock or expand requests. Their success comes back through
 * ProcessRequestCallback and triggers another rebuild.
 */
using SolneNo.UI_Page;
using SolneNo.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class InventoryPage : SubPage, Dorretra.Network.IRequestCallBack
{

    /// <summary>
    /// Selects which container UpdateContent shows; kAllInventory activates neither container and
    /// builds no rows, though the count labels still update.
    /// </summary>
    public enum PageType
    {
        kInventory,
        kStorage,
        kAllInventory,
    }
    
    /// <summary>
    /// Starts as kInventory, the enum's default value, so the first rebuild from Start shows the
    /// inventory view.
    /// </summary>
    private PageType _pageType;
    public PageType pageType
    {
        get
        {
            return (_pageType);
        }
        set
        {
            // Only a real change restarts the rebuild, so assigning the current view again does
            // not destroy and recreate the rows.
            if(_pageType != value)
            {

                _pageType = value;

                StartCoroutine(UpdateContent());
            }
        }
    }

    /// <summary>
    /// Row prefab; each instance must carry an InventoryRowItem component, which UpdateContent
    /// fetches right after Instantiate.
    /// </summary>
    public GameObject inventoryRowItemGO;
    
    public Transform storageContent;
    public Transform inventoryContent;

    public Transform storageRowItemContent;
    public Transform inventoryRowItemContent;

    public Text textNoProductionInStorage;
    public Text textNoProductionInInventory;

    /// <summary>
    /// Every label in each list gets the same value on each rebuild, so one figure can be shown in
    /// several places at once.
    /// </summary>
    public List<Text> listTextInventoryCount = new List<Text>();
    public List<Text> listTextStorageCount = new List<Text>();
    public List<Text> listTextTotalCount = new List<Text>();
    public List<Text> listTextTotalSize = new List<Text>();

    /// <summary>
    /// Number of cells per row; it is handed to every InventoryRowItem, whose name background list
    /// needs at least this many entries.
    /// </summary>
    public int rowCount = 5;
    protected override void Awake()
    {
        base.Awake();
    }
    protected override void Start()
    {
        base.Start();
        // Fields left unassigned are found by child path; the row containers and empty-state
        // labels are looked up under inventoryContent and storageContent, so those two must be
        // resolved first.
        if (inventoryContent == null)
        {
            inventoryContent = transform.Find("InventoryContent");
        }
        if (storageContent == null)
        {
            storageContent = transform.Find("StorageContent");
        }
        if (inventoryRowItemContent == null)
        {
            inventoryRowItemContent = inventoryContent.transform.Find("ImageContentBg/ScrollView/Viewport/inventoryContent");
        }
        if (storageRowItemContent == null)
        {
            storageRowItemContent = storageContent.transform.Find("ImageContentBg/ScrollView/Viewport/storageContent");
        }
        if (textNoProductionInStorage == null)
        {
            textNoProductionInStorage = storageContent.transform.Find("ImageContentBg/TextNoProductionInStorage").GetComponent<Text>();
        }
        if (textNoProductionInInventory == null)
        {
            textNoProductionInInventory = inventoryContent.transform.Find("ImageContentBg/TextNoProductionInInventory").GetComponent<Text>();
        }

        // Runs only after every reference above is resolved, since UpdateContent dereferences all
        // of them.
        StartCoroutine(UpdateContent());

        ((MainScene)mainPage).mapController.FreezeAllUnit(true);

        // Opening the page completes sub-step 3 of tutorial step 6; UpdateContent checks the same
        // step and sub-step to choose its demonstration data.
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 6 && Singleton<TutorialManager>.Instance.CurrentStep() == 3)
        {
            Singleton<TutorialManager>.Instance.TutorialNext();
        }
}

    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Both views draw from items whose storageType is kInventory: the inventory view lists those
    /// with amount above zero, the storage view those with lockAmount above zero, so one item can
    /// appear in both.
    /// </summary>
    IEnumerator UpdateContent()
    {
        inventoryContent.gameObject.SetActive(_pageType == PageType.kInventory);
        storageContent.gameObject.SetActive(_pageType == PageType.kStorage);

        InventoryInfoData inventoryInfo = Singleton<GameDataManager>.Instance.userData.inventoryInfo;


        List<ItemInstanceData> listItemInstanceData = new List<ItemInstanceData>();

        // While tutorial step 6 runs and the user is level 4 or higher, the real items are
        // replaced by one fixed item whose free/locked amounts follow the sub-step: 10/0 at 3, 8/2
        // at 9 or 10, 9/1 at 13; any other sub-step leaves the list empty.
        if(Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 6 && Singleton<GameDataManager>.Instance.userData.level >= 4)
        {
            if(Singleton<TutorialManager>.Instance.CurrentStep() == 3)
            {
                ItemInstanceData itemInstanceData = new ItemInstanceData();
                itemInstanceData.id = 20001;
                itemInstanceData.amount = 10;
                itemInstanceData.lockAmount = 0;

                listItemInstanceData.Add(itemInstanceData);
            }
            else if(Singleton<TutorialManager>.Instance.CurrentStep() == 9 || Singleton<TutorialManager>.Instance.CurrentStep() == 10)
            {
                ItemInstanceData itemInstanceData = new ItemInstanceData();
                itemInstanceData.id = 20001;
                itemInstanceData.amount = 8;
                itemInstanceData.lockAmount = 2;

                listItemInstanceData.Add(itemInstanceData);
            }
            else if(Singleton<TutorialManager>.Instance.CurrentStep() == 13)
            {
                ItemInstanceData itemInstanceData = new ItemInstanceData();
                itemInstanceData.id = 20001;
                itemInstanceData.amount = 9;
                itemInstanceData.lockAmount = 1;

                listItemInstanceData.Add(itemInstanceData);
            }
        }
        else
        {
            // The totals below cover every kInventory item, including ones with both amounts at
            // zero, which add nothing to the sums.
            listItemInstanceData = Singleton<GameDataManager>.Instance.userData.dicItemInstance.Values.Where(ii => ii.item.storageType == ItemData.StorageType.kInventory).ToList<ItemInstanceData>();
        }
        


        // Example: items with amount/lockAmount of 3/1 and 0/4 give 3 free, 5 locked and 8 total.
        foreach(Text t in listTextInventoryCount)
        {
            t.text = listItemInstanceData.Sum(ii => ii.amount).ToString();
        }

        foreach (Text t in listTextStorageCount)
        {
            t.text = listItemInstanceData.Sum(ii => ii.lockAmount).ToString();
        }

        foreach (Text t in listTextTotalCount)
        {
            t.text = listItemInstanceData.Sum(ii => ii.amount + ii.lockAmount).ToString();
        }

        foreach (Text t in listTextTotalSize)
        {
            // Shown after the total count, so a total of 8 with capacity 20 reads as "8" next to
            // "/20".
            t.text = "/" + inventoryInfo.size.ToString();
        }



        if (_pageType == PageType.kInventory)
        {
            // Destroy only takes effect at the end of the frame, so the coroutine waits one frame
            // before adding rows, keeping old and new rows from coexisting under the container.
            foreach(Transform child in inventoryRowItemContent)
            {
                Destroy(child.gameObject);
            }

            yield return 0;

            List<ItemInstanceData> listItemInstanceDataInInventory = new List<ItemInstanceData>();
            if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 6 && Singleton<GameDataManager>.Instance.userData.level >= 4)
            {
                // In the tutorial the single demo item is used as it is, without the amount
                // filter.
                listItemInstanceDataInInventory = listItemInstanceData;
            }
            else
            {
                listItemInstanceDataInInventory = Singleton<GameDataManager>.Instance.userData.dicItemInstance.Values.Where(ii => ii.item.storageType == ItemData.StorageType.kInventory && ii.amount > 0).ToList<ItemInstanceData>();
            }


            // Items are cut into rows of rowCount: 12 items with rowCount 5 give CeilToInt(2.4) =
            // 3 rows holding 5, 5 and 2 items; an empty list gives 0 rows.
            int totalRow = Mathf.CeilToInt((float)listItemInstanceDataInInventory.Count / (float)rowCount);
            for (int iii = 0; iii < totalRow; iii++)
            {
                List<ItemInstanceData> listItemInstanceDataPerRow = new List<ItemInstanceData>();
                for (int j = 0; j < rowCount; j++)
                {
                    int itemInstanceDataIndex = iii * rowCount + j;
                    if (itemInstanceDataIndex < listItemInstanceDataInInventory.Count)
                    {
                        listItemInstanceDataPerRow.Add(listItemInstanceDataInInventory[itemInstanceDataIndex]);
                    }
                }

                // Each row gets the view type so it picks the matching background, and
                // OnItemClicked as the click handler it passes down to its cells.
                InventoryRowItem inventoryRowItem = Instantiate(inventoryRowItemGO).GetComponent<InventoryRowItem>();
                inventoryRowItem.SetContent(PageType.kInventory, listItemInstanceDataPerRow, rowCount);

                inventoryRowItem.callback = OnItemClicked;
                // With worldPositionStays false the row keeps the prefab's local layout values
                // rather than its world position under the new parent.
                inventoryRowItem.transform.SetParent(inventoryRowItemContent, false);
            }

            // The empty-state label appears only when no row was built.
            textNoProductionInInventory.gameObject.SetActive(listItemInstanceDataInInventory.Count <= 0);
        }
        else if (_pageType == PageType.kStorage)
        {
            // Same sequence as the inventory branch, but rows are parented to
            // storageRowItemContent and marked kStorage.
            foreach (Transform child in storageRowItemContent)
            {
                Destroy(child.gameObject);
            }

            yield return 0;

            List<ItemInstanceData> listItemInstanceDataInStorage = new List<ItemInstanceData>();
            if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 6 && Singleton<GameDataManager>.Instance.userData.level >= 4)
            {
                listItemInstanceDataInStorage = listItemInstanceData;
            }
            else
            {
                // The storage view lists the locked part of kInventory items rather than items of
                // a separate storage type.
                listItemInstanceDataInStorage = Singleton<GameDataManager>.Instance.userData.dicItemInstance.Values.Where(ii => ii.item.storageType == ItemData.StorageType.kInventory && ii.lockAmount > 0).ToList<ItemInstanceData>();
            }
            
            int totalRow = Mathf.CeilToInt((float)listItemInstanceDataInStorage.Count / (float)rowCount);
            for (int iii = 0; iii < totalRow; iii++)
            {
                List<ItemInstanceData> listItemInstanceDataPerRow = new List<ItemInstanceData>();
                for (int j = 0; j < rowCount; j++)
                {
                    int itemInstanceDataIndex = iii * rowCount + j;
                    if (itemInstanceDataIndex < listItemInstanceDataInStorage.Count)
                    {
                        listItemInstanceDataPerRow.Add(listItemInstanceDataInStorage[itemInstanceDataIndex]);
                    }
                }

                InventoryRowItem inventoryRowItem = Instantiate(inventoryRowItemGO).GetComponent<InventoryRowItem>();
                inventoryRowItem.SetContent(PageType.kStorage, listItemInstanceDataPerRow, rowCount);

                inventoryRowItem.callback = OnItemClicked;
                inventoryRowItem.transform.SetParent(storageRowItemContent, false);
            }

            textNoProductionInStorage.gameObject.SetActive(listItemInstanceDataInStorage.Count <= 0);
        }

        yield return 0;
    }

    /// <summary>
    /// Dispatches on the button's GameObject name, so renaming a button in the scene disconnects
    /// its case without any error.
    /// </summary>
    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);

        switch (button.name)
        {
            case "ButtonBack":
                // Leaving the page at sub-step 13 advances the tutorial before the page closes.
                if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 6 && Singleton<TutorialManager>.Instance.CurrentStep() == 13)
                {
                    Singleton<TutorialManager>.Instance.TutorialNext();
                }

                ClosePage(PageTransitionAniType.PlayTogether);
                break;
            case "ButtonShowStroage":
                if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 6 && Singleton<TutorialManager>.Instance.CurrentStep() == 9)
                {
                    Singleton<TutorialManager>.Instance.TutorialNext();
                }

                // Goes through the property setter, which rebuilds only if the view actually
                // changes.
                pageType = PageType.kStorage;
                break;
            case "ButtonShowInventory":
                pageType = PageType.kInventory;
                break;
            case "ButtonInventoryExpand":
            case "ButtonStorageExpand":
                // A nextSize of -1 opens no popup, so the expand buttons then do nothing.
                if (Singleton<GameDataManager>.Instance.userData.inventoryInfo.nextSize != -1)
                {
                    PopupExpand popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupExpand", 0.3f, PopupPage.PopupTag.Normal) as PopupExpand;
                    popup.SetContent(Singleton<GameDataManager>.Instance.userData.inventoryInfo);
                    popup.popupResultButton = OnPopupButtonClick;
                }

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Passed to every row and from there to each cell; the popup receives the current view so its
    /// confirm can decide the sign of the lock request.
    /// </summary>
    public void OnItemClicked(ItemInstanceData itemInstanceData)
    {
        PopupSelectItemAmount popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupSelectItemAmount", 0.3f, PopupPage.PopupTag.Normal) as PopupSelectItemAmount;
        popup.SetContent(pageType, itemInstanceData);
        popup.popupResultButton = OnPopupButtonClick;


        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 6)
        {
            // At sub-steps 5 and 11 the tutorial advances, and OrderToTop is called after the
            // popup has opened.
            if (Singleton<TutorialManager>.Instance.CurrentStep() == 5 || Singleton<TutorialManager>.Instance.CurrentStep() == 11)
            {
                Singleton<TutorialManager>.Instance.TutorialNext();
                Singleton<TutorialManager>.Instance.OrderToTop();
            }
        }
    }

    public void OnScrollContentMoved(Vector2 pos)
    {

    }


    /// <summary>
    /// Registered as the callback object for the lock and expand requests sent from
    /// OnPopupButtonClick. A zero error_code from either triggers a rebuild, while errors and other
    /// URLs leave the page as it is. The result is always Continue.
    /// </summary>
    Dorretra.Network.RequestCallbackResult Dorretra.Network.IRequestCallBack.ProcessRequestCallback(Dorretra.Network.RequestQueueItem request, SimpleJSON.JSONNode jsonNode)
    {
        switch (request.url)
        {
            case DessertURL.USER_LOCK_ITEM_API:
            case DessertURL.USER_UNLOCK_API:
                if (jsonNode["error_code"].AsInt == 0)
                {
                    StartCoroutine(UpdateContent());
                }

                break;
            default:
                break;
        }

        return Dorretra.Network.RequestCallbackResult.Continue;
    }

    /// <summary>
    /// Shared result handler for every popup this page opens, including the chained confirm and
    /// redirect popups; branches match the exact runtime type, so a subclass of these popups would
    /// match none of them.
    /// </summary>
    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        if(popup.GetType() == typeof(PopupSelectItemAmount))
        {
            PopupSelectItemAmount popupSelectItemAmount = popup as PopupSelectItemAmount;
            if(button.name == "ButtonConfirm")
            {
                if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 6)
                {
                    // At sub-steps 8 and 12 the confirm only advances the tutorial and redraws the
                    // demo data; no request reaches the server.
                    if (Singleton<TutorialManager>.Instance.CurrentStep() == 8 || Singleton<TutorialManager>.Instance.CurrentStep() == 12)
                    {
                        Singleton<TutorialManager>.Instance.TutorialNext();
                        StartCoroutine(UpdateContent());
                        return;
                    
                    }
                }

                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("item_id", popupSelectItemAmount.itemInstanceData.item.id.ToString());

                // Both directions use the lock endpoint and differ only by sign: moving 3 from the
                // inventory view sends "3", moving 3 from the storage view sends "-3".
                if(popupSelectItemAmount.pageType == PageType.kInventory)
                {
                    data.Add("lock_amount", popupSelectItemAmount.amount.ToString());
                }
                else if (popupSelectItemAmount.pageType == PageType.kStorage)
                {
                    data.Add("lock_amount", (popupSelectItemAmount.amount * -1).ToString());
                }
                
                Singleton<DessertRequest>.Instance.CallAPI(DessertURL.USER_LOCK_ITEM_API, data, this, true, true, true);
            }
        }
        else if(popup.GetType() == typeof(PopupExpand))
        {
            PopupExpand popupExpand = popup as PopupExpand;
            if (button.name == "ButtonConfirm")
            {
                // A positive realCoinCost sends the player to a premium-currency confirmation
                // instead of spending coins directly.
                if (popupExpand.realCoinCost > 0)
                {
                    PopupYesNo popupYesNo = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
                    // The coin message is chosen only when coins alone are short and no required
                    // item is missing; every other case gets the item message.
                    if (popupExpand.notEnoughCoin > 0 && popupExpand.notEnoughRequireItemCount <= 0)
                    {
                        popupYesNo.title = string.Format(Localization.Get("lbl_NotEnoughCoinExpand"), popupExpand.realCoinCost.ToString());
                    }
                    else
                    {
                        popupYesNo.title = string.Format(Localization.Get("lbl_NotEnoughItemExpand"), popupExpand.realCoinCost.ToString());
                    }

                    popupYesNo.price = popupExpand.realCoinCost;
                    popupYesNo.priceType = CurrencyData.Type.kRealCoin;
                    popupYesNo.popupResultButton = OnPopupButtonClick;
                    // The PopupYesNo branch below uses this name to recognise the expand
                    // confirmation when its result comes back here.
                    popupYesNo.name = "expand_useRealCoin";
                }
                else
                {
                    // Paying with coins checks the local balance first; the request then carries
                    // use_real_coin "0".
                    if (Singleton<GameDataManager>.Instance.userData.coin >= popupExpand.coinCost)
                    {
                        Dictionary<string, string> data = new Dictionary<string, string>();
                        data.Add("use_real_coin", "0");
                        data.Add("type", "0");
                        Singleton<DessertRequest>.Instance.CallAPI(DessertURL.USER_UNLOCK_API, data, this, true, true, true);
                    }
                    else
                    {
                        // Short on coins leads to a redirect popup whose redirectPage
                        // "payment_coin" later selects the COIN tab.
                        PopupRedirect popupRedirect = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
                        popupRedirect.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kCoin));
                        popupRedirect.redirectText = Localization.Get("btnRedirectPayment_Chinese");
                        popupRedirect.redirectPage = "payment_coin";
                        popupRedirect.popupResultButton = OnPopupButtonClick;
                    }
                }
            }
        }
        else if (popup.GetType() == typeof(PopupYesNo))
        {
            PopupYesNo popupYesNo = popup as PopupYesNo;
            if (popupYesNo.name == "expand_useRealCoin")
            {
                if (button.name == "ButtonConfirm")
                {
                    // Same check against the premium balance; use_real_coin "1" marks this
                    // expansion as paid in real coin.
                    if (Singleton<GameDataManager>.Instance.userData.realCoin >= popupYesNo.price)
                    {
                        Dictionary<string, string> data = new Dictionary<string, string>();
                        data.Add("use_real_coin", "1");
                        data.Add("type", "0");
                        Singleton<DessertRequest>.Instance.CallAPI(DessertURL.USER_UNLOCK_API, data, this, true, true, true);
                    }
                    else
                    {
                        PopupRedirect popupRedirect = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
                        popupRedirect.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kRealCoin));
                        popupRedirect.redirectText = Localization.Get("btnRedirectPayment_Chinese");
                        popupRedirect.redirectPage = "payment_gem";
                        popupRedirect.popupResultButton = OnPopupButtonClick;
                    }
                }
            }
        }
        else if(popup.GetType() == typeof(PopupRedirect))
        {
            PopupRedirect popupRedirect = popup as PopupRedirect;
            if (button.name == "ButtonRedirect")
            {
                // The redirectPage string decides the payment tab: "payment_gem" opens REAL_COIN,
                // "payment_coin" opens COIN; a value without "payment" does nothing.
                if (popupRedirect.redirectPage.Contains("payment") == true)
                {
                    InAppPaymentPage page = OpenPage(PageManager.pageResourcesPath + "InAppPaymentPage", PageTransitionAniType.PlayTogether, false) as InAppPaymentPage;
                    page.displayTap = (popupRedirect.redirectPage.Contains("gem") == true) ? InAppPaymentPage.DisplayTab.REAL_COIN : InAppPaymentPage.DisplayTab.COIN;
                }
            }
        }

        
    }
}
