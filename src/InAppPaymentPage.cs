/*
 * Drives the in-app purchase shop page. Start and the payment-data broadcast both lead to
 * UpdatePageContent, which filters store products against the game's payment list and the current
 * tab. It then hands the lists to a coroutine that loads prefabs and texts from an asset bundle
 * and fills the scroll list. Clicking an entry either buys it through UnityPurchasingManager or
 * opens an info panel listing the product's contents. The _isInited flag blocks tab changes until
 * the purchasing manager is ready, and _selectedItem carries the clicked product from the list to
 * the info panel's buy button.
 */
using UnityEngine;
using UnityEngine.UI;
using Dorretra.Network;
using SolneNo.AssetBundles2;
using SolneNo.UI_Page;
using SolneNo.Localization;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using SimpleJSON;

public class InAppPaymentPage : SubPage, IRequestCallBack {
    public enum DisplayTab {
        REAL_COIN,
        COIN
    }

    /*****************************************/
    // UI
    public Toggle toggleRealCoin;

    public Toggle toggleCoin;

    /// <summary>
    /// Current tab; it decides which non-package products are listed and which default prefab they
    /// use. In this class every change to it is followed by UpdatePageContent.
    /// </summary>
    public DisplayTab displayTap;

    public Text textError;

    public ScrollRect scrollRectList;

    public RectTransform rtlistContent;

    public GameObject defaultPackagePrefab;

    public GameObject defaultRealCoinPrefab;

    public GameObject defaultCoinPrefab;

    public RectTransform rtItemInfoContent;

    public RectTransform rtItemInfoBg;

    public RectTransform itemListContent;

    public GameObject itemContentPrefab;

    public GameObject itemStaffContentPrefab;
    /*************************************/

    public LanguageData productsLanguageData;

    /// <summary>
    /// The running list-building coroutine, kept so a new rebuild can stop the old one before it
    /// adds more entries.
    /// </summary>
    private Coroutine _updateItemCoroutine;

    /// <summary>
    /// Set only once the purchasing manager is ready and the list was built; until then
    /// PageToggleChange returns at once.
    /// </summary>
    private bool _isInited;

    /// <summary>
    /// Product last clicked in the list; the info panel reads its contents and ButtonInfoBuy buys
    /// it.
    /// </summary>
    private PaymentItemData _selectedItem;

    /// <summary>
    /// Subscribes to the payment-data broadcast so the list rebuilds when payment items change;
    /// OnDestroy removes the same handler.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        SimpleBroadcastEvent.eventOnPaymentItemDataUpdate += 
            new SimpleBroadcastEvent.OnPaymentItemDataUpdate(UpdatePageContent);
    }

    // Use this for initialization
    protected override void Start () {
        // Setting a toggle here can raise its change event, but PageToggleChange ignores it
        // because _isInited is still false.
        if (displayTap == DisplayTab.REAL_COIN) {
            toggleRealCoin.isOn = true;
        } else if (displayTap == DisplayTab.COIN) {
            toggleCoin.isOn = true;
        }

        if (UnityPurchasingManager.Instance.isInitFailed) {
            Debug.Log("UnityPurchasingManager Init Error: " + UnityPurchasingManager.Instance.initError);
            textError.text = "Error" + UnityPurchasingManager.Instance.initError;
        } else {
            textError.text = string.Empty;
        }

        UnityPurchasingManager.Instance.SetDebugLog(Debug.isDebugBuild);

        // If the manager is not ready, building waits for OnManagerInitComplete; otherwise the
        // list is built now.
        if (!UnityPurchasingManager.Instance.isInited) {
            UnityPurchasingManager.Instance.onInitComplete = new System.Action<string>(OnManagerInitComplete);
            UnityPurchasingManager.Instance.Init();
        } else {
            UpdatePageContent();
            _isInited = true;
        }

        // Hides the info panel at once, with no tween.
        CloseInfoPanel(false);
    }

    // Update is called once per frame
	protected override void Update () {
        base.Update();
    }

    protected override void OnDestroy()
    {
        // A new delegate for the same method and target compares equal, so this removes the
        // handler added in Awake.
        SimpleBroadcastEvent.eventOnPaymentItemDataUpdate -=
            new SimpleBroadcastEvent.OnPaymentItemDataUpdate(UpdatePageContent);

        base.OnDestroy();
    }

    public override void OnTransitionStart(PageTransitionData transitionData) {
        // Scrolling stays off from transition start until OnTransitionEnd turns it back on.
        scrollRectList.enabled = false;
        base.OnTransitionStart(transitionData);
    }

    public override void OnTransitionEnd(PageTransitionData transitionData) {
        base.OnTransitionEnd(transitionData);
        scrollRectList.enabled = true;
    }

    /// <summary>
    /// Content is rebuilt only when error is empty or null; a non-empty error leaves _isInited
    /// false, so toggles stay ignored.
    /// </summary>
    private void OnManagerInitComplete(string error) {
        if (string.IsNullOrEmpty(error)) {
            UpdatePageContent();
            _isInited = true;
        }
    }

    public override void UpdatePageContent() {
        base.UpdatePageContent();

        // Clears the previous entries before any early return, so an unready or failed manager
        // leaves the list empty.
        foreach (Transform child in rtlistContent) {
            Destroy(child.gameObject);
        }

        if (UnityPurchasingManager.Instance.isInitFailed) {
            textError.text = "Error" + UnityPurchasingManager.Instance.initError;
        } else {
            textError.text = string.Empty;
        }

        CloseInfoPanel(true);

        // Returning here leaves the error text and the empty list in place; no coroutine is
        // started.
        if (!UnityPurchasingManager.Instance.isInited) {
            return;
        }

        Product[] productList = UnityPurchasingManager.Instance.GetAllProducts();
        if (productList == null) {
            return;
        }

        List<PaymentItemData> packagceList = new List<PaymentItemData>();
        List<PaymentItemData> itemList = new List<PaymentItemData>();
        foreach (Product product in productList) {
            if (!product.availableToPurchase) {
                continue;
            }

            ProductDefinition def = product.definition;
            string productId = def.id;

            // Only products that are purchasable in the store and also have an entry in the game's
            // payment list are shown.
            PaymentItemData productData = GameDataManager.Instance.listPaymentItem.Find(obj => obj.productID == productId);
            if (productData == null) {
                continue;
            }
            // A bound of -1 means none. Example: startAt 1000 with server time 900 skips the
            // product until the server time reaches 1000, and endAt 800 would skip it as ended.
            if (productData.startAt != -1 && productData.startAt > GameDataManager.Instance.serverTime) {
                continue;
            }
            if (productData.endAt != -1 && productData.endAt < GameDataManager.Instance.serverTime) {
                continue;
            }

            // Packages are listed on both tabs; the rest must match the current tab by id part,
            // and ids matching neither are dropped.
            if (productId.Contains(".package.")) {
                packagceList.Add(productData);
            } else if (displayTap == DisplayTab.REAL_COIN && productId.Contains(".realcoin.")) {
                itemList.Add(productData);
            } else if (displayTap == DisplayTab.COIN && productId.Contains(".coin.")) {
                itemList.Add(productData);
            }
        }

        // Sorts the tab's products by the amount of their first content entry, smallest first:
        // amounts 100 and 50 compare as 100 - 50 = 50, so the 50 product goes first. Products with
        // no content entries go before the others, and packages keep their store order.
        itemList.Sort(
            (PaymentItemData x, PaymentItemData y) => {
                if (y == null) return 1;

                if (x.contentList.Count <= 0) return -1;
                if (y.contentList.Count <= 0) return 1;

                int val1 = x.contentList[0].amount;
                int val2 = y.contentList[0].amount;
                return val1 - val2;
            }
        );

        // Stops any earlier build so two runs don't both add entries to the list.
        if (_updateItemCoroutine != null) {
            StopCoroutine(_updateItemCoroutine);
        }
        _updateItemCoroutine = StartCoroutine(UpdateItemsResource(packagceList, itemList));
    }
    
    private IEnumerator UpdateItemsResource(List<PaymentItemData> packageList, List<PaymentItemData> itemList) {
        string error = null;
        // The bundle must already be loaded; without it no entries are created.
        LoadedAssetBundle loadedAssetBundle = AssetBundleManager.Instance.GetLoadedAssetBundle("inapppurchase", out error);
        if (loadedAssetBundle == null) {
            Debug.LogError("Can not load inapppurchase assetbundle: " + error);
            yield break;
        }

        // Product names come from this language asset, which both loops below read for every
        // entry.
        AssetBundleRequest languageRequest = loadedAssetBundle.LoadAssetAsync("IAPdata", typeof(LanguageData));
        yield return languageRequest;
        if (languageRequest.isDone) {
            productsLanguageData = languageRequest.asset as LanguageData;
        }

        for (int i = 0; i < packageList.Count; ++i) {
            // Package entries are created first, each using the package prefab unless the bundle
            // holds a prefab named after the product.
            GameObject prefab = defaultPackagePrefab;
            // Asset and text keys come from the product id. Example: com.dorretra.dessert.coin.a
            // gives asset com_dorretra_dessert_coin_a and key coin_a_name.
            string assetName = packageList[i].productID.Replace(".", "_");
            string langNameKey = assetName.Replace("com_dorretra_dessert_", string.Empty) + "_name";
            if (loadedAssetBundle.assetBundle.Contains(assetName)) {
                AssetBundleRequest loadRequest = loadedAssetBundle.LoadAssetAsync(assetName, typeof(GameObject));
                yield return loadRequest;
                if (loadRequest.isDone) {
                    prefab = loadRequest.asset as GameObject;
                }
            }

            // SetParent keeps the world position by default, so local position and scale are reset
            // to place the entry relative to the list.
            GameObject cloneObj = Instantiate(prefab);
            cloneObj.transform.SetParent(rtlistContent);
            cloneObj.transform.localPosition = Vector3.zero;
            cloneObj.transform.localScale = Vector3.one;

            PaymentItem item = cloneObj.GetComponent<PaymentItem>();
            item.data = packageList[i];
            item.itemName = productsLanguageData.GetText(langNameKey);
            // Clicks on the entry are reported to OnItemButtonClick along with the clicked button.
            item.onItemBtnClick = OnItemButtonClick;
        }

        for (int i = 0; i < itemList.Count; ++i) {
            // Tab products follow the packages, in sorted order, using the tab's default prefab.
            GameObject prefab = displayTap == DisplayTab.REAL_COIN ? defaultRealCoinPrefab : defaultCoinPrefab;
            string assetName = itemList[i].productID.Replace(".", "_");
            string langNameKey = assetName.Replace("com_dorretra_dessert_", string.Empty) + "_name";
            if (loadedAssetBundle.assetBundle.Contains(assetName)) {
                AssetBundleRequest loadRequest = loadedAssetBundle.LoadAssetAsync(assetName, typeof(GameObject));
                yield return loadRequest;
                if (loadRequest.isDone) {
                    prefab = loadRequest.asset as GameObject;
                }
            }

            GameObject cloneObj = Instantiate(prefab);
            cloneObj.transform.SetParent(rtlistContent);
            cloneObj.transform.localPosition = Vector3.zero;
            cloneObj.transform.localScale = Vector3.one;

            PaymentItem item = cloneObj.GetComponent<PaymentItem>();
            item.data = itemList[i];
            item.itemName = productsLanguageData.GetText(langNameKey);
            // The description shows the first content amount, the same value the sort used; with
            // no content it is left unset.
            if (itemList[i].contentList.Count > 0) {
                item.itemDesc = itemList[i].contentList[0].amount.ToString();
            }
            item.onItemBtnClick = OnItemButtonClick;
        }
    }

    /// <summary>
    /// Only a toggle turning on acts, and only when it picks a different tab; an unknown toggle
    /// name falls back to REAL_COIN. The click sound plays even when the toggle turns off.
    /// </summary>
    public void PageToggleChange(Toggle toggleItem) {
        if (!_isInited) {
            return;
        }

        DessertAudio.Instance.PlayDefualtButtonClickSound();

        if (!toggleItem.isOn) {
            return;
        }

        DisplayTab curDisplayTap = DisplayTab.REAL_COIN;
        switch (toggleItem.name) {
            case "ToggleRealCoin":
                curDisplayTap = DisplayTab.REAL_COIN;
                break;
            case "ToggleCoin":
                curDisplayTap = DisplayTab.COIN;
                break;
        }

        if (displayTap != curDisplayTap) {
            displayTap = curDisplayTap;
            UpdatePageContent();
        }
    }

    /// <summary>
    /// Buttons are told apart by GameObject name. ButtonAddCoin and ButtonAddGem switch to the coin
    /// and real-coin tabs, rebuilding only if the tab changes.
    /// </summary>
    public override void PageBtnClick(Button button) {
        base.PageBtnClick(button);
        switch (button.name) {
            case "ButtonAddCoin":
                if (displayTap != DisplayTab.COIN) {
                    displayTap = DisplayTab.COIN;
                    UpdatePageContent();
                }
                break;
            case "ButtonAddGem":
                if (displayTap != DisplayTab.REAL_COIN) {
                    displayTap = DisplayTab.REAL_COIN;
                    UpdatePageContent();
                }
                break;
            case "ButtonInfoBuy":
                if (_selectedItem != null) {
                    // Buys the product chosen for the info panel behind a loading popup, as the
                    // list's ButtonBuy does.
                    PageManager.OpenLoadingPopup(0.3f);
                    UnityPurchasingManager.Instance.PurchaseProduct(_selectedItem.productID, null);
                }
                break;
            case "ButtonCloseInfo":
                CloseInfoPanel();
                break;
            case "ButtonBack":
                ClosePage(PageTransitionAniType.PlayTogether);
                break;
        }
    }

    /// <summary>
    /// Does nothing unless the store product exists and is purchasable. ButtonBuy buys at once,
    /// ImageIcon opens the info panel unless the entry disables it, and any other button clears the
    /// selection.
    /// </summary>
    private void OnItemButtonClick(PaymentItem item, Button button)
    {
        _selectedItem = item.data;

        Product product = UnityPurchasingManager.Instance.GetProductByID(_selectedItem.productID);
        if (product != null && product.availableToPurchase) {
            if (button.name == "ButtonBuy") {
                PageManager.OpenLoadingPopup(0.3f);
                UnityPurchasingManager.Instance.PurchaseProduct(_selectedItem.productID, null);
            } else if (button.name == "ImageIcon" && !item.disableInfoClick) {
                OpenInfoPanel();
            } else {
                _selectedItem = null;
            }
        }
    }

    /// <summary>
    /// Grows the panel from scale 0 to 1 over half a second, then rebuilds its rows. Currency,
    /// item, decoration and facility entries use itemContentPrefab, staff entries use
    /// itemStaffContentPrefab only when the staff id resolves, and other gift types add no row.
    /// </summary>
    private void OpenInfoPanel() {
        rtItemInfoContent.gameObject.SetActive(true);
        rtItemInfoBg.localScale = Vector3.zero;
        rtItemInfoBg.DOScale(1, 0.5f);

        foreach (Transform child in itemListContent) {
            Destroy(child.gameObject);
        }

        if (_selectedItem != null) {
            for (int i = 0; i < _selectedItem.contentList.Count; ++i) {
                GameObject obj = null;
                switch (_selectedItem.contentList[i].type) {
                    case GiftData.GiftType.kCurrency:
                    case GiftData.GiftType.kItem:
                    case GiftData.GiftType.kDecoration:
                    case GiftData.GiftType.kFacility:
                        obj = Instantiate(itemContentPrefab);
                        IAPContentItem contentItem = obj.GetComponent<IAPContentItem>();
                        contentItem.data = _selectedItem.contentList[i];
                        break;
                    case GiftData.GiftType.kStaff:
                        StaffData staffData = GameDataManager.Instance.GetStaffDataById(_selectedItem.contentList[i].id);
                        if (staffData != null) {
                            obj = Instantiate(itemStaffContentPrefab);
                            SimpleStaffItem staffItem = obj.GetComponent<SimpleStaffItem>();
                            staffItem.staffData = staffData;
                        }
                        break;
                    default:
                        break;
                }

                if (obj != null) {
                    obj.transform.SetParent(itemListContent);
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localScale = Vector3.one;
                }
            }
        }
    }

    /// <summary>
    /// With the tween the panel shrinks to 0 over half a second and is deactivated when it
    /// finishes; without it, both happen at once.
    /// </summary>
    private void CloseInfoPanel(bool playAni = true) {
        if (playAni) {
            rtItemInfoBg.DOScale(0, 0.5f).OnComplete(() => { rtItemInfoContent.gameObject.SetActive(false); });
        } else {
            rtItemInfoBg.localScale = Vector3.zero;
            rtItemInfoContent.gameObject.SetActive(false);
        }
    }

    #region IReuqestCallback methods
    /// <summary>
    /// Always lets request processing continue; the page takes no action on request results.
    /// </summary>
    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode) {
        return RequestCallbackResult.Continue;
    }
    #endregion IReuqestCallback methods
}
