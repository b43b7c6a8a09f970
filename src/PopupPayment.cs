/*
 * Shop popup that lists packages together with either coin or gem products, depending on the
 * selected tab, and starts a store purchase after a yes/no confirmation. Awake subscribes
 * UpdateContent to the payment-data broadcast and OnDestroy removes it. Start initialises the
 * purchasing manager if needed and sets the toggles from popuptab. UpdateContent filters the
 * game's payment list by store availability and product id, sorts the tab list and restarts
 * UpdateItemsResource, which loads texts, the info popup prefab and one prefab per product from
 * the "inapppurchase" bundle and creates PaymentItem rows wired back to this popup. The chosen
 * product id is held between the item click and the confirm button, and the fades slide the
 * content vertically while the dim background changes alpha.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolneNo.UI_Page;
using UnityEngine.UI;
using SolneNo.Localization;
using UnityEngine.Purchasing;
using SolneNo.AssetBundles2;

public class PopupPayment : PopupPage
{
    /// <summary>
    /// Selects which product family is listed besides packages; it is set before Start to pick the
    /// initial toggle, and later by OnToggleUpdate.
    /// </summary>
    public enum PopupTab
    {
        Coin = 0,
        Gem = 1,
    }


    public Toggle coinsToggle;
    public Toggle gemsToggle;

    public RectTransform itemsContentRt;

    public PopupTab popuptab;
    /// <summary>
    /// Info popup prefab from the bundle; it is null until UpdateItemsResource loads it, and
    /// OnItemInfoClick does nothing while it is null.
    /// </summary>
    GameObject _popupInfoAsset;

    /// <summary>
    /// Product chosen in OnItemClicked that is waiting for confirmation; it is cleared when the
    /// confirm popup closes through any other button.
    /// </summary>
    private string _selectedProductId = string.Empty;

    /// <summary>
    /// Product names and descriptions loaded from the bundle; while it is null,
    /// GetProductLanguageData returns the key itself.
    /// </summary>
    public LanguageData productsLanguageData;

    /// <summary>
    /// Running UpdateItemsResource pass, kept so that a newer UpdateContent can stop it before
    /// starting its own.
    /// </summary>
    Coroutine _genItemCoroutine = null;

    public GameObject myCardButton;

    protected override void Awake()
    {
        base.Awake();


        // Subscribed here and removed in OnDestroy, so the list rebuilds whenever payment data is
        // broadcast while the popup exists.
        SimpleBroadcastEvent.eventOnPaymentItemDataUpdate += UpdateContent;


        myCardButton.SetActive(false);
    }

    public override void FadeIn(float duration)
    {
        // The fade only starts from the Active state; in any other state this returns without
        // animating.
        if (popupPageState != PageState.Active)
        {
            return;
        }

        _popupPageState = PageState.FadeIn;

        _fadeDuration = duration;
        _currFadeTime = 0.0f;

        // Reset dim background canvas group alpha value
        if(dimBG != null)
        {
            Color tempC = dimBG.color;
            tempC.a = 0.0f;
            dimBG.color = tempC;
        }

        // Content starts 640 units below its rest position, and FadeInAniUpdate slides it up to 0.
        rectContent.anchoredPosition = new Vector2(0.0f, 640.0f * -1.0f);

        onPopupUpdate += FadeInAniUpdate;
    }

    protected override void FadeInAniUpdate(PopupPage popup)
    {
        _currFadeTime += Time.deltaTime;

        // x is progress from 0 to 1 over _fadeDuration, e.g. with 0.3 s and 0.15 s elapsed, x is
        // 0.5, the dim alpha is half its original value and the content sits at y -320.
        float x = _currFadeTime / _fadeDuration;

        if (dimBG != null)
        {
            Color tempC = dimBG.color;
            tempC.a = Mathf.Clamp01(x) * _originDimBGAlphaValue;
            dimBG.color = tempC;
        }

        rectContent.anchoredPosition = new Vector2(0.0f, 640.0f * -1.0f * Mathf.Clamp01(1.0f - x));

        // At full progress the update handler unsubscribes itself and the state returns to Active.
        if (x >= 1.0f)
        {
            // finish

            onPopupUpdate -= FadeInAniUpdate;

            _popupPageState = PageState.Active;
        }
    }

    protected override void FadeOutAniUpdate(PopupPage popup)
    {
        _currFadeTime += Time.deltaTime;

        float x = _currFadeTime / _fadeDuration;

        if (dimBG != null)
        {
            Color tempC = dimBG.color;
            tempC.a = Mathf.Clamp01(1.0f - x) * _originDimBGAlphaValue;
            dimBG.color = tempC;
        }

        // This reverses the fade-in, sliding the content from 0 down to -640 while the dim fades
        // out; at the end the result callback gets the last clicked button and the popup destroys
        // itself.
        rectContent.anchoredPosition = new Vector2(0.0f, 640.0f * -1 * Mathf.Clamp01(x));

        if (x >= 1.0f)
        {
            if (popupFadeOutResultButton != null)
            {
                popupFadeOutResultButton(this, _lastBtnClick);
            }

            // finish
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    protected override void Start()
    {
        if (UnityPurchasingManager.Instance.isInitFailed)
        {
            Debug.Log("UnityPurchasingManager Init Error: " + UnityPurchasingManager.Instance.initError);
        }

        UnityPurchasingManager.Instance.SetDebugLog(Debug.isDebugBuild);
        // Init runs only when the manager is not yet initialised, so reopening the popup does not
        // initialise it again.
        if (UnityPurchasingManager.Instance.isInited == false)
        {
            UnityPurchasingManager.Instance.Init();
        }

        //**** check popup coin gem switch setting ***//
        if (popuptab == PopupTab.Coin)
        {
            coinsToggle.isOn = true;
            gemsToggle.isOn = false;
        }
        else
        {
            gemsToggle.isOn = true;
            coinsToggle.isOn = false;
        }

        base.Start();
    }

    protected override void OnDestroy()
    {
        SimpleBroadcastEvent.eventOnPaymentItemDataUpdate -= UpdateContent;

        base.OnDestroy();
    }

    #region Content Method
    public override void UpdateContent()
    {
        Debug.Log("UpdateContent UpdateTab: " + popuptab);

        // coinlist holds the current tab's products, coin or gem, while packages go to
        // packageList.
        List<PaymentItemData> coinlist = new List<PaymentItemData>();
        List<PaymentItemData> packageList = new List<PaymentItemData>();

        List<PaymentItemData> itemList = Singleton<GameDataManager>.Instance.listPaymentItem;
        foreach (PaymentItemData data in itemList)
        {
            string productId = data.productID;
            Product product = UnityPurchasingManager.Instance.GetProductByID(data.productID);

            // Products missing from the store or unavailable are skipped. Ids containing
            // ".package." are listed on both tabs, ".coin." only on the Coin tab and ".realcoin."
            // only on the Gem tab, and all others are dropped; ".realcoin." does not match
            // ".coin." because "l" stands before "coin".
            if (product != null && product.availableToPurchase == true)
            {
                //**** split product into each kind separately *****//
                if (productId.Contains(".package."))
                {
                    packageList.Add(data);
                }
                else if (productId.Contains(".coin.") && popuptab == PopupTab.Coin) // Coin
                {
                    coinlist.Add(data);
                }
                else if (productId.Contains(".realcoin.") && popuptab == PopupTab.Gem)  // Gem
                {
                    coinlist.Add(data);
                }
            }
        }

        //Sort from cheap to expensive
        coinlist.Sort(delegate (PaymentItemData x, PaymentItemData y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (y == null)
                {
                    return 1;
                }
                else
                {
                    if (x.contentList.Count == 0)
                    {
                        if (y.contentList.Count == 0)
                        {
                            return 0;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    else
                    {
                        if (y.contentList.Count == 0)
                        {
                            return 1;
                        }
                        else
                        {
                            if (x.contentList[0].amount < y.contentList[0].amount)
                            {
                                return -1;
                            }
                            else if (x.contentList[0].amount > y.contentList[0].amount)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    }
                }
            }
        });

        // Stops an unfinished build so that two passes do not add rows to the same container.
        if (_genItemCoroutine != null)
        {
            StopCoroutine(_genItemCoroutine);
        }

        _genItemCoroutine = StartCoroutine(UpdateItemsResource(packageList, coinlist));
    }

    IEnumerator UpdateItemsResource(List<PaymentItemData> packageList, List<PaymentItemData> itemList)
    {
        yield return null;

        string error = null;
        // The bundle must already be loaded; if it is not, the error is logged and the old rows
        // stay as they are.
        LoadedAssetBundle bundle = Singleton<AssetBundleManager>.Instance.GetLoadedAssetBundle("inapppurchase", out error);
        if (bundle == null)
        {
            Debug.LogError("Can not load inapppurchase assetbundle: " + error);
            yield break;
        }

        AssetBundleRequest languageRequest = bundle.LoadAssetAsync("IAPdata", typeof(LanguageData));
        yield return languageRequest;
        if (languageRequest.isDone)
        {
            productsLanguageData = languageRequest.asset as LanguageData;
        }

        AssetBundleRequest popupRequest = bundle.LoadAssetAsync("PopupPaymentInfo", typeof(GameObject));
        yield return popupRequest;
        if (popupRequest.isDone)
        {
            _popupInfoAsset = popupRequest.asset as GameObject;
        }


        // clear old items
        foreach (Transform t in itemsContentRt)
        {
            Destroy(t.gameObject);
        }

        yield return null;

        for (int i = 0; i < packageList.Count; ++i)
        {
            PaymentItemData itemData = packageList[i];

            string assetName = itemData.productID;

            // A startAt or endAt of -1 means no limit; otherwise the item is listed only while
            // startAt ≤ serverTime ≤ endAt, e.g. startAt 100 and endAt 200 list it at time 150 and
            // skip it at 250.
            if (itemData.startAt != -1)
            {
                if (itemData.startAt > Singleton<GameDataManager>.Instance.serverTime)
                {
                    // Not ready yet
                    continue;
                }
            }

            if (itemData.endAt != -1)
            {
                if (itemData.endAt < Singleton<GameDataManager>.Instance.serverTime)
                {
                    // expired
                    continue;
                }
            }

            // The prefab name is the product id with dots turned into underscores, e.g. "a.b.c"
            // becomes "a_b_c"; products with no such prefab in the bundle are skipped.
            assetName = assetName.Replace(".", "_");

            if (bundle.assetBundle.Contains(assetName) == true)
            {
                AssetBundleRequest loadRequest = bundle.LoadAssetAsync(assetName, typeof(GameObject));
                yield return loadRequest;

                if (loadRequest.isDone)
                {
                    // The text keys are the prefab name without its fixed leading prefix, followed
                    // by "_name" or "_desc".
                    string itemTitleKey = assetName.Replace("com_dorretra_hkrestaurant_", string.Empty) + "_name";
                    string itemDescKey = assetName.Replace("com_dorretra_hkrestaurant_", string.Empty) + "_desc";

                    GameObject itemObject = UnityEngine.Object.Instantiate(loadRequest.asset) as GameObject;
                    itemObject.transform.SetParent(itemsContentRt);
                    itemObject.transform.localScale = Vector3.one;

                    PaymentItem item = itemObject.GetComponent<PaymentItem>();
                    item.itemName = productsLanguageData.GetText(itemTitleKey);
                    item.itemDesc = productsLanguageData.GetText(itemDescKey);

                    // Setting data runs UpdateContent, which fills the tags, the countdown and the
                    // price; the name and description are set separately just above.
                    item.data = itemData;


                    item.onItemClick = OnItemClicked;
                    item.onItemBtnClick = OnItemInfoClick;
                }
            }
        }

        // The tab's products go through the same date, prefab and text steps and are added after
        // the packages in child order.
        for (int i = 0; i < itemList.Count; ++i)
        {
            PaymentItemData itemData = itemList[i];

            string assetName = itemData.productID;

            if (itemData.startAt != -1)
            {
                if (itemData.startAt > Singleton<GameDataManager>.Instance.serverTime)
                {
                    // Not ready yet
                    continue;
                }
            }

            if (itemData.endAt != -1)
            {
                if (itemData.endAt < Singleton<GameDataManager>.Instance.serverTime)
                {
                    // expired
                    continue;
                }
            }


            assetName = assetName.Replace(".", "_");

            if (bundle.assetBundle.Contains(assetName) == true)
            {

                AssetBundleRequest loadRequest = bundle.LoadAssetAsync(assetName, typeof(GameObject));
                yield return loadRequest;

                if (loadRequest.isDone)
                {
                    string itemTitleKey = assetName.Replace("com_dorretra_hkrestaurant_", string.Empty) + "_name";
                    string itemDescKey = assetName.Replace("com_dorretra_hkrestaurant_", string.Empty) + "_desc";

                    GameObject itemObject = UnityEngine.Object.Instantiate(loadRequest.asset) as GameObject;
                    itemObject.transform.SetParent(itemsContentRt);
                    itemObject.transform.localScale = Vector3.one;

                    PaymentItem item = itemObject.GetComponent<PaymentItem>();
                    item.itemName = productsLanguageData.GetText(itemTitleKey);
                    item.itemDesc = productsLanguageData.GetText(itemDescKey);

                    item.data = itemData;


                    item.onItemClick = OnItemClicked;
                    item.onItemBtnClick = OnItemInfoClick;
                }

            }
        }

        // Clears the handle once every row has been built.
        _genItemCoroutine = null;
    }

    #endregion

    #region Interact

    /// <summary>
    /// Availability is checked again at click time. The raw id is stored for OnPopupButtonClick,
    /// and the purchase starts only after confirmation.
    /// </summary>
    public void OnItemClicked(PaymentItem item)
    {
        Debug.Log("OnItemClicked: " + item.data.productID);

        Product product = UnityPurchasingManager.Instance.GetProductByID(item.data.productID);

        //**** can't buy if 1. null product 2. not available ****//
        if (product == null || !product.availableToPurchase)
            return;

        _selectedProductId = item.data.productID;
        string productId = item.data.productID.Replace(".", "_");

        PopupYesNo temppop = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupTag.Normal) as PopupYesNo;
        temppop.title = Localization.Get("lbShopConfirmBuyM");

        // The confirmation message uses the same name key as the row's title.
        string title = productId.Replace("com_dorretra_hkrestaurant_", string.Empty) + "_name";
        temppop.message = productsLanguageData.GetText(title);
        temppop.popupResultButton = OnPopupButtonClick;
    }

    public void OnItemInfoClick(PaymentItem item, Button button)
    {
        // Only a button named "InfoButton" opens the info overlay, which receives this row's data.
        if (button.name == "InfoButton")
        {
            if(_popupInfoAsset != null)
            {
                PopupPage pagePrefab = _popupInfoAsset.GetComponent<PopupPage>();
                PopupPaymentInfo popupInfo = PageManager.OpenPopup(pagePrefab, 0.3f, PopupTag.Overlay) as PopupPaymentInfo;
                popupInfo.data = item.data;
            }
        }
    }

    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        // Confirm buys the stored product with a null second argument; any other button clears the
        // stored id, so a later confirm cannot buy it.
        if (button.name == "ButtonConfirm")
        {
            if (string.IsNullOrEmpty(_selectedProductId) == false)
            {
                UnityPurchasingManager.Instance.PurchaseProduct(_selectedProductId, null);
            }
        }
        else
        {
            _selectedProductId = string.Empty;
        }
    }

    /// <summary>
    /// Toggles report turning off as well; only the toggle being turned on acts, and only while the
    /// popup is Active, so changes during fades are ignored.
    /// </summary>
    public void OnToggleUpdate(Toggle toggle)
    {
        if (toggle.isOn == false)
        {
            return;
        }

        if (popupPageState != PageState.Active)
        {
            return;
        }

        if (toggle == coinsToggle)
        {
            popuptab = PopupTab.Coin;
            UpdateContent();
        }
        else if (toggle == gemsToggle)
        {
            popuptab = PopupTab.Gem;
            UpdateContent();
        }
    }

    public override void ButtonClick(Button button)
    {
        base.ButtonClick(button);

        switch (button.name)
        {
            case "ButtonMyCard":
                {
                    PopupMyCard popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupMyCard", 0.3f, PopupTag.DoesNotGetDestroy) as PopupMyCard;
                }
                break;
        }
    }

    /// <summary>
    /// Returns the key itself when the product texts have not been loaded yet.
    /// </summary>
    public string GetProductLanguageData(string key)
    {
        if (productsLanguageData != null)
        {
            return productsLanguageData.GetText(key);
        }

        return key;
    }

    #endregion
}
