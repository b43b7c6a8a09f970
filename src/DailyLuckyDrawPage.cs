/*
 * Runs the daily prize wheel. Start fills each wheel slot with the prize at the same index and
 * shows either the remaining free spins or the paid button with its gem price. Update blinks the
 * second border once a second. Free spins go straight to the server; a paid spin first asks for
 * confirmation, or offers the gem payment page when the player is short. The server's result id is
 * matched to a slot and the wheel turns to it. When the turn ends, the prize is announced and the
 * counters and price are re-read without refilling the icons. resultId carries the result from the
 * request to the end of the rotation.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Dorretra.Config;
using Dorretra.Network;
using SolneNo.Localization;
using SolneNo.UI_Page;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class DailyLuckyDrawPage : SubPage, IRequestCallBack {
    // Parameters
    public Transform wheelBorder_1;
    public Transform wheelBorder_2;
    public Transform wheel;
    /// <summary>
    /// The wheel slots in order; their index sets the rotation angle, and their id is matched
    /// against the server result.
    /// </summary>
    public List<RewardItem> listItemIcon;
    public Text textFreeSpinTimes;
    public Button buttonFreeSpin;
    public Button buttonSpin;
    public Text textPrice;

    /// <summary>
    /// Seconds since the last border blink.
    /// </summary>
    float countTime;
    /// <summary>
    /// -1 means no result has been received yet.
    /// </summary>
    int resultId = -1;

    protected override void Awake() {
        base.Awake();

        if (wheelBorder_1 == null) {
            wheelBorder_1 = transform.Find("WheelContent/ImageWheelBorder_1");
        }
        if (wheelBorder_2 == null) {
            wheelBorder_2 = transform.Find("WheelContent/ImageWheelBorder_2");
        }
        if (wheel == null) {
            wheel = transform.Find("WheelContent/ImageWheel");
        }
        if (textFreeSpinTimes == null) {
            textFreeSpinTimes = transform.Find("ImageMessageBg/TextFreeSpinTimes").GetComponent<Text>();
        }
        if (buttonFreeSpin == null) {
            buttonFreeSpin = transform.Find("ButtonFreeSpin").GetComponent<Button>();
        }
        if (buttonSpin == null) {
            buttonSpin = transform.Find("ButtonSpin").GetComponent<Button>();
        }
        if (textPrice == null) {
            textPrice = transform.Find("ButtonSpin/PriceContent/Text").GetComponent<Text>();
        }
    }

    protected override void Start() {
        base.Start();
        StartCoroutine(UpdateContent());
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    protected override void Update() {
        base.Update();

        countTime += Time.deltaTime;
        // Resetting to zero drops any overshoot, so each blink comes at one second or a little
        // more.
        if (countTime >= 1) {
            this.wheelBorder_2.gameObject.SetActive(!this.wheelBorder_2.gameObject.activeSelf);
            countTime = 0;
        }
    }

    // Button event
    public override void PageBtnClick(Button button) {
        base.PageBtnClick(button);

        switch (button.name) {
            case "ButtonFreeSpin":
            case "ButtonSpin":
            OnSpinButtonClick();
            break;

            case "ButtonBack":
            ClosePage(PageTransitionAniType.PlayTogether);
            break;
        }
    }

    // Content function
    IEnumerator UpdateContent(bool updateWithoutItemIcon = false) {
        yield return 0;

        GameDataManager gameData = Singleton<GameDataManager>.Instance;
        // Each wheel slot shows the prize of the same index; its id is what the server's result names.
        if (!updateWithoutItemIcon) {
            // Bounded by both lists; slots beyond the prize count keep whatever they held before.
            for (int i = 0; i < listItemIcon.Count && i < gameData.listDailyLuckyDraw.Count; i++) {
                DailyLuckyDrawData data = gameData.listDailyLuckyDraw[i];
                listItemIcon[i].id = data.id;
                listItemIcon[i].rewardData = new RewardData(data.rewardType, data.itemId, data.amount);
            }
        }

        // The free spins of the day come first; then the paid button with its gem price shows.
        textFreeSpinTimes.text = gameData.dailyLuckyDrawFreeTimes.ToString();
        buttonFreeSpin.gameObject.SetActive(gameData.dailyLuckyDrawFreeTimes > 0);
        buttonSpin.gameObject.SetActive(gameData.dailyLuckyDrawFreeTimes <= 0);
        textPrice.text = gameData.dailyLuckyDrawPrice.ToString();
    }

    public void OnSpinButtonClick() {
        GameDataManager gameData = Singleton<GameDataManager>.Instance;
        // A free spin needs no confirmation and goes straight to the server.
        if (gameData.dailyLuckyDrawFreeTimes > 0) {
            ConfirmSpin();
            return;
        }

        // A paid spin is confirmed first, as a lucky draw is; without enough gems the payment page is offered.
        int myAmount = gameData.userData.realCoin;
        // Equal funds are enough, e.g. 30 gems at a price of 30, and the popup shows 30 now and 0
        // after.
        if (myAmount >= gameData.dailyLuckyDrawPrice) {
            PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f) as PopupYesNo;
            popup.title = Localization.Get("lblLuckyDrawConsume");
            popup.price = gameData.dailyLuckyDrawPrice;
            popup.priceType = CurrencyData.Type.kRealCoin;
            popup.SetCurrencyMessage(myAmount, myAmount - gameData.dailyLuckyDrawPrice);
            popup.popupResultButton = OnPopupButtonClick;
        } else {
            PopupRedirect popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f) as PopupRedirect;
            popup.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kRealCoin));
            popup.message = string.Empty;
            // This value is matched by OnPopupButtonClick: it contains both "payment" and "gem",
            // so the gem tab opens.
            popup.redirectPage = "payment_gem";
            popup.popupResultButton = OnPopupButtonClick;
        }
    }

    public void OnPopupButtonClick (PopupPage popup, Button button) {
        // Exact type checks, so the popup's concrete type must be one of these two.
        if (popup.GetType() == typeof(PopupYesNo)) {
            if (button.name == "ButtonConfirm") {
                ConfirmSpin();
            }
        }
        else if (popup.GetType() == typeof(PopupRedirect)) {
            PopupRedirect popupRedirect = popup as PopupRedirect;
            if (button.name == "ButtonRedirect" && popupRedirect.redirectPage.Contains("payment") ) {
                Page pageBase = OpenPage (PageManager.pageResourcesPath + "InAppPaymentPage", PageTransitionAniType.PlayTogether, false);
                InAppPaymentPage inAppPaymentPage = pageBase as InAppPaymentPage;
                // A redirect value without "gem" opens the coin tab instead.
                inAppPaymentPage.displayTap = popupRedirect.redirectPage.Contains("gem") ? InAppPaymentPage.DisplayTab.REAL_COIN : InAppPaymentPage.DisplayTab.COIN;
            }
        }
    }

    private void Rotate(int _resultId) {
        resultId = _resultId;
        // An id not found in any slot gives null, IndexOf returns -1, and nothing turns.
        var result = listItemIcon.Find(i => i.id == _resultId);
        int resultIndex = listItemIcon.IndexOf(result);
        if (resultIndex != -1) {
            // Start rotation
            buttonFreeSpin.interactable = buttonSpin.interactable = false;
            // Four full turns backward plus 36 degrees per slot index, e.g. slot 3 gives -1440 +
            // 108 = -1332.
            float newRotation = -1440 + resultIndex * 36;
            // FastBeyond360 turns past full circles instead of taking the shortest path; the turn
            // lasts 3 seconds.
            wheel.DORotate(new Vector3(0, 0 , newRotation), 3, RotateMode.FastBeyond360).OnComplete(OnRotateComplete);
        }
    }

    private void OnRotateComplete () {
        buttonFreeSpin.interactable = buttonSpin.interactable = true;

        // Show the won reward
        if (resultId != -1) {
            var result = listItemIcon.Find(i => i.id == resultId);
            RewardData rewardData = result.rewardData;
            string name = string.Empty;
            // The prize name is looked up by reward type; any other type leaves the name empty.
            switch (rewardData.type) {
                case RewardData.RewardType.kCurrency: {
                    // For currency rewards the reward id is the currency type.
                    name = CurrencyData.GetNameByType((CurrencyData.Type)rewardData.id);                    
                    break;
                }
                case RewardData.RewardType.kItem: {
                    name = GameDataManager.Instance.GetItemDataById (rewardData.id).name;                    
                    break;
                }
                case RewardData.RewardType.kStaff: {
                    name = GameDataManager.Instance.GetStaffDataById (rewardData.id).name;                    
                    break;
                }
                case RewardData.RewardType.kCloth: {
                    name = GameDataManager.Instance.GetClothDataById (rewardData.id).name;                    
                    break;
                }
            }

            // The configured API-error popup serves as the prize message, with the name and amount
            // in its title.
            ConfirmMessagePopupPage confirm = PageManager.OpenPopup(DorretraConfigManager.Instance.config.popupAPIError, .3f, PopupPage.PopupTag.Normal) as ConfirmMessagePopupPage;
            confirm.title = string.Format(Localization.Get ("lblDailyLuckyDrawMsg"), name, rewardData.amount);
            confirm.message = string.Empty;
        }

        // Only counters and price are refreshed; the slot icons and ids are kept.
        StartCoroutine(UpdateContent(true));
    }

    public void ConfirmSpin () {
        // The draw request carries no parameters.
        Dictionary<string, string> data = new Dictionary<string, string>();
        string url = DessertURL.USER_DAILY_LUCKYDRAW;
        DessertRequest.Instance.CallAPI(url, data, this);
    }

    public RequestCallbackResult ProcessRequestCallback (RequestQueueItem request, JSONNode jsonNode) {
        switch (request.url) {
            case DessertURL.USER_DAILY_LUCKYDRAW:
            // The wheel only turns on success with a draw result present; otherwise the buttons
            // stay as they were.
            if (jsonNode["error_code"].AsInt == 0 && jsonNode["data"]["draw_result"] != null) {
                Rotate (jsonNode["data"]["draw_result"].AsInt);
            }
            break;
        }

        return RequestCallbackResult.Continue;
    }
}
