/*
 * A sub-page that lists the fridge's stored items in rows of rowCount and shows the total stored
 * amount against the fridge size. It also runs the flow for expanding the fridge. Start looks up
 * any unassigned UI references by path and then starts the UpdateContent coroutine, which runs
 * again whenever the server reports success for the lock-item or unlock request. Expansion passes
 * through PopupExpand, then PopupYesNo for spending real coin or PopupRedirect when funds are
 * short. All of these route back to OnPopupButtonClick, which tells them apart by type and name.
 * Confirmed expansions call USER_UNLOCK_API with this page as the receiver.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using Dorretra.Network;
using SolneNo.Localization;
using SolneNo.UI_Page;

public class FridgePage : SubPage, IRequestCallBack
{
    public GameObject fridgeRowItemGO;
    public Text textCount;
    public Text textSize;
    public Transform content;
    public Text textNoMaterialInFridge;

    /// <summary>
    /// Sets how many items go in each row. It is also passed to every FridgeRowItem, which indexes
    /// its name backgrounds with it, so it must be positive and no larger than that list.
    /// </summary>
    public int rowCount = 5;

    /*************
     * Mono 生命週期
     *************/
    /// <summary>
    /// 1. 場景起來時就會執行
    /// 2. 只會執行1次後刪除
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// 1. 場景起來後的幾個 frame 才會執行
    /// 2. 只會執行1次後刪除
    /// </summary>
    protected override void Start()
    {
        base.Start();

        if (textCount == null)
        {
            textCount = transform.Find("ImageBg/ImageContentBg/ImageCountBg/HLayoutGroup/TextCount").GetComponent<Text>();
        }
        if (textSize == null)
        {
            textSize = transform.Find("ImageBg/ImageContentBg/ImageCountBg/HLayoutGroup/TextSize").GetComponent<Text>();
        }
        if (content == null)
        {
            content = transform.Find("ImageBg/ImageContentBg/ScrollView/Viewport/Content");
        }
        if (textNoMaterialInFridge == null)
        {
            textNoMaterialInFridge = transform.Find("ImageBg/ImageContentBg/TextNoMaterialInFridge").GetComponent<Text>();
        }
        StartCoroutine(UpdateContent());
    }

    /// <summary>
    /// 會重複執行
    /// </summary>
    protected override void Update()
    {
        base.Update();
    }

    IEnumerator UpdateContent()
    {
        var fridgeInfo = Singleton<GameDataManager>.Instance.userData.fridgeInfo;
        List<ItemInstanceData> listItemInstanceData = Singleton<GameDataManager>.Instance.userData.dicItemInstance.Values.Where((ii) => { return ii.item.storageType == ItemData.StorageType.kFridge; }).ToList();
        // The total covers every fridge-stored instance. Zero amounts add nothing to the sum.
        textCount.text = "" + listItemInstanceData.Sum((ii) => ii.amount);
        textSize.text = "/" + fridgeInfo.size;
        // Destroy takes effect at the end of the frame, so the coroutine waits one frame before
        // building new rows under content.
        foreach (Transform t in content)
        {
            Destroy(t.gameObject);
        }

        yield return 0;

        // This second query drops zero amounts, so an empty instance takes no slot and adds no
        // row.
        List<ItemInstanceData> listItemInstanceDataInFridge = Singleton<GameDataManager>.Instance.userData.dicItemInstance.Values.Where((ii) => { return ii.item.storageType == ItemData.StorageType.kFridge && ii.amount > 0; }).ToList();

        // The number of rows is the item count divided by rowCount, rounded up. For example, 12
        // items with rowCount 5 gives 3 rows holding 5, 5 and 2.
        for (int j = 0; j < Mathf.Ceil((float)listItemInstanceDataInFridge.Count / (float)rowCount); j++)
        {
            List<ItemInstanceData> list = new List<ItemInstanceData>();
            for (int k = 0; k < rowCount; k++)
            {
                int index = j * rowCount + k;
                if (index < listItemInstanceDataInFridge.Count)
                {
                    list.Add(listItemInstanceDataInFridge[index]);
                }
            }
            FridgeRowItem item = Instantiate(fridgeRowItemGO).GetComponent<FridgeRowItem>();
            item.SetContent(list, rowCount);
            // Passing false keeps the row's local layout values rather than its world position.
            item.transform.SetParent(content, false);
        }
        // The empty-fridge message shows only when no fridge item has a positive amount.
        textNoMaterialInFridge.gameObject.SetActive(listItemInstanceDataInFridge.Count <= 0);

        yield return 0;
    }

    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);

        switch (button.name)
        {
            case "ButtonBack":
                ClosePage(PageTransitionAniType.PlayTogether);
                break;
            case "ButtonExpand":
                // When nextSize is -1, the expand button does nothing.
                if (Singleton<GameDataManager>.Instance.userData.fridgeInfo.nextSize != -1)
                {
                    PopupExpand popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupExpand") as PopupExpand;
                    popup.SetContent(Singleton<GameDataManager>.Instance.userData.fridgeInfo);
                    popup.popupResultButton = OnPopupButtonClick;
                }
                break;
        }
    }

    public void OnScrollContentMoved(Vector2 pos)
    {

    }

    #region Message_From_Server

    /// <summary>
    /// Only lock-item and unlock responses with error_code 0 trigger a refresh. Every request
    /// returns Continue.
    /// </summary>
    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, SimpleJSON.JSONNode jsonNode)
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
        }

        return RequestCallbackResult.Continue;
    }

    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        if (popup.GetType() == typeof(PopupExpand))
        {
            PopupExpand popupExpand = popup as PopupExpand;
            if (button.name == "ButtonConfirm")
            {
                // Any positive realCoinCost goes through a yes/no confirmation at that price. The
                // title uses the coin-shortage text only when coins are short and required items
                // are not; otherwise it uses the item-shortage text.
                if (popupExpand.realCoinCost > 0)
                {
                    PopupYesNo popupYesNo = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo") as PopupYesNo;
                    if (popupExpand.notEnoughCoin > 0 && popupExpand.notEnoughRequireItemCount <= 0)
                    {
                        popupYesNo.title = string.Format(SolneNo.Localization.Localization.Get("lbl_NotEnoughCoinExpand"), popupExpand.realCoinCost.ToString());
                    }
                    else
                    {
                        popupYesNo.title = string.Format(SolneNo.Localization.Localization.Get("lbl_NotEnoughItemExpand"), popupExpand.realCoinCost.ToString());
                    }
                    popupYesNo.price = popupExpand.realCoinCost;
                    popupYesNo.priceType = CurrencyData.Type.kRealCoin;
                    popupYesNo.popupResultButton = OnPopupButtonClick;
                    // This name tags the confirmation so the PopupYesNo branch below can recognise
                    // it. Other yes/no popups are ignored there.
                    popupYesNo.name = "expand_useRealCoin";
                }
                else if (Singleton<GameDataManager>.Instance.userData.coin >= popupExpand.coinCost)
                {
                    // With no real-coin cost and enough coins, the unlock is requested with
                    // use_real_coin set to "0".
                    Dictionary<string, string> infoMap = new Dictionary<string, string>();
                    infoMap.Add("use_real_coin", "0");
                    infoMap.Add("type", "1");
                    Singleton<DessertRequest>.Instance.CallAPI(DessertURL.USER_UNLOCK_API, infoMap, this);
                }
                else//金幣不夠
                {
                    // Coins are short, so a redirect popup points to "payment_coin".
                    var popupRedirect = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect") as PopupRedirect;
                    popupRedirect.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kCoin));
                    popupRedirect.redirectText = Localization.Get("btnRedirectPayment_Chinese");
                    popupRedirect.redirectPage = "payment_coin";
                    popupRedirect.popupResultButton = OnPopupButtonClick;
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
                    // The real-coin balance is checked against the confirmed price, and the same
                    // request is sent with use_real_coin set to "1".
                    if (Singleton<GameDataManager>.Instance.userData.realCoin >= popupYesNo.price)
                    {
                        Dictionary<string, string> infoMap = new Dictionary<string, string>();
                        infoMap.Add("use_real_coin", "1");
                        infoMap.Add("type", "1");
                        Singleton<DessertRequest>.Instance.CallAPI(DessertURL.USER_UNLOCK_API, infoMap, this);
                    }
                    else//寶石不夠
                    {
                        // Real coin is short, so the redirect points to "payment_gem".
                        var popupRedirect = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect") as PopupRedirect;
                        popupRedirect.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kRealCoin));
                        popupRedirect.redirectText = Localization.Get("btnRedirectPayment_Chinese");
                        popupRedirect.redirectPage = "payment_gem";
                        popupRedirect.popupResultButton = OnPopupButtonClick;
                    }
                }
            }
        }
        else if (popup.GetType() == typeof(PopupRedirect))
        {
            PopupRedirect popupRedirect = popup as PopupRedirect;
            if (button.name == "ButtonRedirect")
            {
                // A target containing "payment" opens InAppPaymentPage. If it also contains "gem"
                // the real-coin tab is selected, otherwise the coin tab: "payment_gem" gives
                // REAL_COIN and "payment_coin" gives COIN.
                if (popupRedirect.redirectPage.Contains("payment"))
                {
                    InAppPaymentPage inAppPaymentPage = OpenPage(PageManager.pageResourcesPath + "InAppPaymentPage", PageTransitionAniType.PlayTogether, false) as InAppPaymentPage;
                    inAppPaymentPage.displayTap = popupRedirect.redirectPage.Contains("gem") ? InAppPaymentPage.DisplayTab.REAL_COIN : InAppPaymentPage.DisplayTab.COIN;
                }
            }
        }
    }

    #endregion

}
