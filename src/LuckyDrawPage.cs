/*
 * Drives a page for browsing lucky draws, buying one, and showing what the server returns. Start
 * builds one LuckyDrawItem per draw. During tutorial step 4 it builds a single locally made draw
 * instead. Start hands these items to the auto-scroll rect, whose stop callback picks the current
 * draw. Assigning currentLuckyDrawData refreshes the price, the currency icon and the banner. The
 * draw button checks the player's balance and opens a confirm, error or redirect popup. Confirming
 * calls the gacha API, and a successful reply is turned into a LuckyDrawResultItem overlay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJSON;
using Dorretra.Network;
using Dorretra.Config;
using SolneNo.UI_Page;
using SolneNo.Localization;

/// <summary>
/// Also receives the gacha API reply through IRequestCallBack, because the page passes itself as
/// the callback target in CallAPI.
/// </summary>
public class LuckyDrawPage : SubPage, IRequestCallBack
{
    public GameObject luckyDrawResultGO;
    public GameObject luckyDrawItemGO;
    public RawImage rawImageBanner;
    public Image imagePriceType;
    public Text textPrice;
    public AutoPositionScrollRectVertrial autoScrollRect;

    /// <summary>
    /// Backing field for currentLuckyDrawData. Set it through the property so that the display
    /// refreshes.
    /// </summary>
    private LuckyDrawData _currentLuckyDrawData;
    /// <summary>
    /// Holds the instantiated item objects in list order. OnScrollRectStopCallback indexes into
    /// this list, so its order must match the order given to the scroll rect.
    /// </summary>
    private List<GameObject> listLuckyDrawItem = new List<GameObject>();

    public LuckyDrawData currentLuckyDrawData
    {
        get
        {
            return _currentLuckyDrawData;
        }

        set
        {
            // The check compares references. Assigning the same draw object again does not refresh
            // the display or restart the banner download.
            if (_currentLuckyDrawData != value)
            {
                _currentLuckyDrawData = value;
                UpdateDisplayContent();
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        // In tutorial step 4 the real draw list is not shown, but listLuckyDraw must still hold at
        // least one entry because its first banner URL is reused.
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 4)
        {
            string bannerUrl = Singleton<GameDataManager>.Instance.listLuckyDraw[0].bannerUrl;
            // Built from an empty string, the real-coin type, 20, that banner URL and two empty
            // lists. OnDrawButtonClick checks the balance against this draw's price and type.
            LuckyDrawData tutorialData = new LuckyDrawData(string.Empty, CurrencyData.Type.kRealCoin, 20, bannerUrl, new List<int>(), new List<int>());

            GameObject luckyDrawItemGameObject = Instantiate(luckyDrawItemGO);
            LuckyDrawItem luckyDrawItem = luckyDrawItemGameObject.GetComponent<LuckyDrawItem>();
            luckyDrawItem.luckyDrawData = tutorialData;

            listLuckyDrawItem.Add(luckyDrawItemGameObject);

            // The same call as in UpdateContent, but with a one-item list, so the stop callback
            // can only report that item.
            autoScrollRect.SetContent(listLuckyDrawItem, 0, 89, 1f, true, OnScrollRectStopCallback);
            // Here the first item is selected right away, while UpdateContent waits a frame before
            // doing the same.
            currentLuckyDrawData = listLuckyDrawItem[0].GetComponent<LuckyDrawItem>().luckyDrawData;

            // The tutorial is advanced only if it is sitting on step 3. Reopening the page later
            // leaves the step alone.
            if (Singleton<TutorialManager>.Instance.CurrentStep() == 3)
            {
                Singleton<TutorialManager>.Instance.TutorialNext();
            }

            Singleton<TutorialManager>.Instance.SetTutorialLuckyDrawPage(this);
        }
        else
        {
            // With no draw list loaded the page stays empty, and currentLuckyDrawData stays null.
            if (Singleton<GameDataManager>.Instance.listLuckyDraw != null)
            {
                StartCoroutine(UpdateContent());
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);

        // Dispatch is by the button GameObject's name, so renaming a button in the scene silently
        // disconnects it. Other names get only the base handling.
        switch (button.name)
        {
            case "ButtonDetail":
                OnDetailButtonClick();
                break;
            case "ButtonGacha":
                OnDrawButtonClick();
                break;
            case "ButtonBack":
                ClosePage(PageTransitionAniType.PlayTogether);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Runs as a coroutine so that the first item is selected one frame after the scroll rect gets
    /// its content. listLuckyDraw must hold at least one entry, because item 0 is read after the
    /// yield.
    /// </summary>
    IEnumerator UpdateContent()
    {
        foreach (var d in Singleton<GameDataManager>.Instance.listLuckyDraw)
        {
            GameObject luckyDrawItemGameObject = Instantiate(luckyDrawItemGO);
            LuckyDrawItem luckyDrawItem = luckyDrawItemGameObject.GetComponent<LuckyDrawItem>();
            luckyDrawItem.luckyDrawData = d;

            listLuckyDrawItem.Add(luckyDrawItemGameObject);
        }
        autoScrollRect.SetContent(listLuckyDrawItem, 0, 89, 1f, true, OnScrollRectStopCallback);

        // Yielding 0 resumes on the next frame.
        yield return 0;

        currentLuckyDrawData = listLuckyDrawItem[0].GetComponent<LuckyDrawItem>().luckyDrawData;
    }

    /// <summary>
    /// The reported index is treated as one-based: index 1 selects listLuckyDrawItem[0], and index
    /// 3 selects the third item.
    /// </summary>
    public void OnScrollRectStopCallback(int index)
    {
        var luckyDrawItem = listLuckyDrawItem[index - 1].GetComponent<LuckyDrawItem>();
        currentLuckyDrawData = luckyDrawItem.luckyDrawData;
    }

    /// <summary>
    /// Called only from the currentLuckyDrawData setter, so currentLuckyDrawData is non-null here
    /// unless null was explicitly assigned.
    /// </summary>
    void UpdateDisplayContent()
    {
        imagePriceType.sprite = CurrencyData.GetSpriteByType(currentLuckyDrawData.priceType);
        textPrice.text = currentLuckyDrawData.price.ToString();

        // The banner download runs as a coroutine on this page, so it stops if the page is
        // disabled or destroyed.
        StartCoroutine(Singleton<DessertRequest>.Instance.LoadImageFromUrlAutoUpdate(rawImageBanner, currentLuckyDrawData.bannerUrl));
    }

    /// <summary>
    /// The detail popup opens only when the current draw lists at least one featured staff or item
    /// id. Otherwise the click does nothing.
    /// </summary>
    public void OnDetailButtonClick()
    {
        if (currentLuckyDrawData.featuredStaffIds.Count > 0 || currentLuckyDrawData.featuredItemIds.Count > 0)
        {
            PopupGachaDetail popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupGachaDetail", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as PopupGachaDetail;
            popup.luckyDrawData = currentLuckyDrawData;
        }
    }

    /// <summary>
    /// Works out which balance pays for the current draw, then opens exactly one of three popups:
    /// confirm, not-enough error, or redirect to the shop.
    /// </summary>
    public void OnDrawButtonClick()
    {
        var userData = Singleton<GameDataManager>.Instance.userData;
        int myAmount = 0;
        // A price type outside these three cases leaves myAmount at 0, so the draw counts as
        // affordable only when its price is 0 or less.
        switch (currentLuckyDrawData.priceType)
        {
            case CurrencyData.Type.kCoin:
                myAmount = userData.coin;
                break;
            case CurrencyData.Type.kRealCoin:
                myAmount = userData.realCoin;
                break;
            case CurrencyData.Type.kFriendPoint:
                myAmount = userData.friendPoint;
                break;
            default:
                break;
        }

        if (myAmount >= currentLuckyDrawData.price)
        {
            PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f) as PopupYesNo;
            popup.title = Localization.Get("lblLuckyDrawConsume");
            popup.price = currentLuckyDrawData.price;
            popup.priceType = currentLuckyDrawData.priceType;
            // Shows the balance before and after paying. Example: balance 50 and price 20 show 50
            // and 30.
            popup.SetCurrencyMessage(myAmount, myAmount - currentLuckyDrawData.price);
            popup.popupResultButton = OnPopupButtonClick;

            // At tutorial step 4, sub-step 5, opening the confirm popup advances the tutorial and
            // brings its overlay above the popup.
            if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 4 && Singleton<TutorialManager>.Instance.CurrentStep() == 5)
            {
                Singleton<TutorialManager>.Instance.TutorialNext();
                Singleton<TutorialManager>.Instance.OrderToTop();
            }
        }
        else if (currentLuckyDrawData.priceType != CurrencyData.Type.kCoin && currentLuckyDrawData.priceType != CurrencyData.Type.kRealCoin)
        {
            // Reached for any unaffordable currency other than coin and real coin, such as friend
            // points. The player only gets a message here, with no shop redirect and no result
            // callback.
            ConfirmMessagePopupPage popup = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f) as ConfirmMessagePopupPage;
            popup.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(currentLuckyDrawData.priceType));
            popup.message = string.Empty;
        }
        else
        {
            PopupRedirect popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f) as PopupRedirect;
            popup.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(currentLuckyDrawData.priceType));
            popup.message = string.Empty;
            // These strings are read back in OnPopupButtonClick. "payment" chooses the payment
            // page, and "gem" chooses the real-coin tab over the coin tab.
            popup.redirectPage = currentLuckyDrawData.priceType == CurrencyData.Type.kRealCoin ? "payment_gem" : "payment_coin";
            popup.popupResultButton = OnPopupButtonClick;
        }
    }

    /// <summary>
    /// Handles results from both the confirm popup and the redirect popup, telling them apart by
    /// exact runtime type.
    /// </summary>
    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        if (popup.GetType() == typeof(PopupYesNo))
        {
            if (button.name == "ButtonConfirm")
            {
                // At tutorial sub-step 6 the confirm advances the tutorial and finishes tutorial
                // step 4 without calling the server, so no result is shown by this page's
                // callback.
                if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 4 && Singleton<TutorialManager>.Instance.CurrentStep() == 6)
                {
                    Singleton<TutorialManager>.Instance.TutorialNext();
                    Singleton<TutorialManager>.Instance.FinishTutorialStep(4);
                }
                else
                {
                    // The only parameter sent is the draw id. Price and currency are not sent, so
                    // the amount charged is decided by the server.
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    string url = DessertURL.LUCKY_DRAW_GACHA;
                    param.Add("lucky_draw_id", currentLuckyDrawData.id.ToString());

                    Singleton<DessertRequest>.Instance.CallAPI(url, param, this, true, true, true);
                }
            }
        }
        else if (popup.GetType() == typeof(PopupRedirect))
        {
            PopupRedirect popupRedirect = popup as PopupRedirect;
            if (button.name == "ButtonRedirect")
            {
                // The redirect opens the payment page on top of this page. The false argument to
                // OpenPage is passed through as given.
                if (popupRedirect.redirectPage.Contains("payment"))
                {
                    InAppPaymentPage paymentPage = OpenPage(PageManager.pageResourcesPath + "InAppPaymentPage", PageTransitionAniType.PlayTogether, false) as InAppPaymentPage;
                    paymentPage.displayTap = popupRedirect.redirectPage.Contains("gem") ? InAppPaymentPage.DisplayTab.REAL_COIN : InAppPaymentPage.DisplayTab.COIN;
                }
            }
        }
    }

    /// <summary>
    /// The overlay is a sibling of this page rather than its child. SetParent with false keeps the
    /// prefab's local layout instead of its world position.
    /// </summary>
    public void SetLuckyDrawResultData(LuckyDrawResultData resultData)
    {
        LuckyDrawResultItem luckyDrawResult = Instantiate(luckyDrawResultGO).GetComponent<LuckyDrawResultItem>();
        luckyDrawResult.luckyDrawResultData = resultData;
        luckyDrawResult.transform.SetParent(transform.parent, false);
    }

    #region iRequestCallBack

    /// <summary>
    /// Only LUCKY_DRAW_GACHA replies are handled, and it always returns Continue whatever the reply
    /// contains.
    /// </summary>
    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
    {
        switch (request.url)
        {
            case DessertURL.LUCKY_DRAW_GACHA:
                // A non-zero error_code, or a missing data node, means no result overlay is
                // created here.
                if (jsonNode["error_code"].AsInt == 0)
                {
                    if (jsonNode["data"] != null)
                    {
                        LuckyDrawResultData resultData = new LuckyDrawResultData(jsonNode["data"]["draw_result"]);
                        SetLuckyDrawResultData(resultData);
                    }
                }
                break;

        }

        return RequestCallbackResult.Continue;
    }

    #endregion
}
