/*
 * Runs the food street page: a header with the time left, missions completed, score progress and a
 * reward chest, above one FoodStreetMissionItem card per mission. Start builds the cards and wires
 * their callbacks to this page. Serving, cancelling, paying with real coin, inviting a friend and
 * claiming the chest each call a server API with this page as the callback target. On success
 * ProcessRequestCallback redraws the cards and the header. currentMissionIndex records which
 * card's button was pressed, so the completion handlers know which card to animate and where its
 * rewards fly from.
 */
using SolneNo.Localization;
using SolneNo.UI_Page;
using Dorretra.Network;
using SimpleJSON;
using System;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FoodStreetPage : SubPage, IRequestCallBack {
	public Transform content;
	public GameObject foodStreetMissionItemGO;

	public Text textTime;
	public Text textMissionCount;
	public Text textScore; // 底下黃色獲得積分
	public Slider sliderScoreBar; // 進度條
	public Button buttonReward; // 獎勵按鈕
	public Image imageReward;
	public Sprite spriteRewardOpen;
	public Sprite spriteRewardClose;

	/// <summary>
	/// Cards keyed by mission index, matching the keys of dicFoodStreetMissionData when the page
	/// was built.
	/// </summary>
	private Dictionary<int, FoodStreetMissionItem> dicFoodStreetMissionItem = new Dictionary<int, FoodStreetMissionItem>();
	/// <summary>
	/// -1 until a card button is pressed; after a complete or cancel it picks the card that
	/// animates and the card whose reward positions are handed to MainScene.
	/// </summary>
	private int currentMissionIndex = -1;
	/// <summary>
	/// Turns false once the remaining time reaches zero, after which the header text is no longer
	/// rewritten.
	/// </summary>
	private bool needCheckRemainTime = true;

	protected override void Awake() {
		base.Awake();
	}

	protected override void Start() {
		base.Start();

		if (content == null) {
			content = transform.Find("ImageBg/Content");
		}
		if (textTime == null) {
			textTime = transform.Find("ImageBg/ImageTitleBg/ImageTimeBg/TextTime").GetComponent<Text>();
		}
		if (textMissionCount == null) {
			textMissionCount = transform.Find("ImageBg/ImageTitleBg/ImageMissionCountBg/TextMissionCount").GetComponent<Text>();
		}
		if (textScore == null) {
			textScore = transform.Find("ImageBg/ImageTitleBg/SliderScoreBarBg/TextScoreTitle/TextScore").GetComponent<Text>();
		}
		if (sliderScoreBar == null) {
			sliderScoreBar = transform.Find("ImageBg/ImageTitleBg/SliderScoreBarBg").GetComponent<Slider>();
		}
		if (buttonReward == null) {
			buttonReward = transform.Find("ImageBg/ImageTitleBg/SliderScoreBarBg/ButtonReward").GetComponent<Button>();
		}
		if (imageReward == null) {
			imageReward = transform.Find("ImageBg/ImageTitleBg/SliderScoreBarBg/ButtonReward").GetComponent<Image>();
		}

		imageReward.sprite = spriteRewardClose;
		// Removed again in OnDestroy so this page is not called after it is gone.
		SimpleBroadcastEvent.eventOnRequestCompleteSetup += OnRequestCompleteSetup;
		StartCoroutine(UpdateContent());
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		SimpleBroadcastEvent.eventOnRequestCompleteSetup -= OnRequestCompleteSetup;
	}

	protected override void Update() {
		base.Update();
		// The street's closing countdown, e.g. "6d 23:59:58"; it stops at zero.
		FoodStreetData data = Singleton<GameDataManager>.Instance.userData.foodStreetData;
		if (needCheckRemainTime && data != null) {
			float remain = Mathf.Max(0, data.remainTime);
			needCheckRemainTime = remain > 0;
			TimeSpan timeSpan = TimeSpan.FromSeconds(remain);
			// Whole days are printed separately and HH:mm:ss covers the rest, e.g. 90061 s gives
			// "1d 01:01:01".
			textTime.text = timeSpan.Days + "d " + new DateTime(timeSpan.Ticks).ToString("HH:mm:ss");
		}
	}

	public override void PageBtnClick(Button button) {
		base.PageBtnClick(button);
		switch (button.name) {
			case "ButtonBack":
				ClosePage(SolneNo.UI_Page.PageTransitionAniType.PlayTogether);
				break;
			case "ButtonHowToPlay":
				ShowHowToPlay();
				break;
			case "ButtonReward":
				OnClickReward();
				break;
		}
	}

	public void ShowHowToPlay() {
		ConfirmMessagePopupPage popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupMessage") as ConfirmMessagePopupPage;
		popup.title = Localization.Get("foodstreet_des_title");
		string message = string.Empty;
		// Joins keys foodstreet_des_1 to foodstreet_des_7 with newlines between them and none
		// after the last.
		for (int i = 1; i <= 7; ++i) {
			message += Localization.Get("foodstreet_des_" + i);
			if (i != 7) {
				message += "\n";
			}
		}
		popup.message = message;
	}

	/// <summary>
	/// Shows the chest's rewards; confirming claims them once the score has reached the goal.
	/// </summary>
	public void OnClickReward() {
		PopupFoodStreetReward popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupFoodStreetReward") as PopupFoodStreetReward;
		popup.popupResultButton = OnRewardPopupButtonClick;
	}

	public void OnRewardPopupButtonClick(PopupPage popup, Button button) {
		FoodStreetData data = Singleton<GameDataManager>.Instance.userData.foodStreetData;
		// The claim is sent only when the score has reached the goal and the chest is not yet
		// claimed; otherwise confirming sends nothing.
		if (button.name == "ButtonConfirm" && data.currentScores >= data.maxScores && !data.isRewarded) {
			Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FOOD_STREET_CLAIM_REWARD_API, new Dictionary<string, string>(), this, true, true, true);
		}
	}

	public void OnScrollRectChanged(Vector2 pos) {
	}

	/// <summary>
	/// One card per mission, in index order, under content.
	/// </summary>
	private IEnumerator UpdateContent() {
		// Destroy takes effect at the end of the frame, so the yield lets the old cards go before
		// new ones are added.
		foreach (Transform child in content) {
			Destroy(child.gameObject);
		}
		dicFoodStreetMissionItem.Clear();
		yield return 0;

		FoodStreetData data = Singleton<GameDataManager>.Instance.userData.foodStreetData;
		// Sorted so the cards appear in ascending index order, e.g. keys 3, 1, 2 are placed as 1,
		// 2, 3.
		List<int> indexes = new List<int>(data.dicFoodStreetMissionData.Keys);
		indexes.Sort();
		foreach (int index in indexes) {
			FoodStreetMissionItem item = Instantiate(foodStreetMissionItemGO).GetComponent<FoodStreetMissionItem>();
			item.transform.SetParent(content, false);
			item.buttonCallback = OnFoodStreetMissionItemCallback;
			item.inviteFriendCallback = OnInviteFriendCallback;
			// Callbacks are set before the data, because setting the data starts the card's
			// redraw.
			item.foodStreetMissionData = data.dicFoodStreetMissionData[index];
			dicFoodStreetMissionItem.Add(index, item);
		}
		UpdateTopContent();
	}

	/// <summary>
	/// Missions done out of the limit, the score towards the chest, and the chest (open once claimed).
	/// </summary>
	public void UpdateTopContent() {
		FoodStreetData data = Singleton<GameDataManager>.Instance.userData.foodStreetData;
		textMissionCount.text = data.completedCount + "/" + data.missionlimit;
		textScore.text = data.currentScores + "/" + data.maxScores;
		sliderScoreBar.maxValue = data.maxScores;
		// Clamped so a score past the goal just fills the bar, e.g. 120 against 100 shows
		// "120/100" with the bar full.
		sliderScoreBar.value = Mathf.Min(data.currentScores, data.maxScores);
		buttonReward.interactable = !data.isRewarded;
		imageReward.sprite = data.isRewarded ? spriteRewardOpen : spriteRewardClose;
	}

	/// <summary>
	/// Asks the server to assign a friend the mission of supplying an amount of one item.
	/// </summary>
	public void OnInviteFriendCallback(int friendId, int itemId, int amount) {
		var data = new Dictionary<string, string>();
		data.Add("to_game_user_id", friendId.ToString());
		data.Add("item_id", itemId.ToString());
		data.Add("amount", amount.ToString());
		Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FRIEND_ASSIGN_MISSION_API, data, this, true, true, true);
	}

	public void OnFoodStreetMissionItemCallback(Button button, FoodStreetMissionItem foodStreetMissionItem) {
		PageBtnClick(button);

		// Recorded before any request so the responses can find this card.
		currentMissionIndex = foodStreetMissionItem.foodStreetMissionData.index;
		if (button.name == "ButtonServe") {
			// With enough ingredients the mission completes without real coin; otherwise a popup
			// offers to pay the cost from Formula.CalculateCompleteCost, and the popup's name
			// carries the mission index to OnPopupButtonClick.
			if (foodStreetMissionItem.canServe) {
				var data = new Dictionary<string, string>();
				data.Add("index", foodStreetMissionItem.foodStreetMissionData.index.ToString());
				data.Add("use_real_coin", "0");
				Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FOOD_STREET_COMPLETE_API, data, this, true, true, true);
			} else {
				PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo") as PopupYesNo;
				popup.title = string.Format(Localization.Get("lblCurrencyNotEnough"), Localization.Get("lblMaterial"));//"食材不足"
				popup.message = Localization.Get("lblRealCoinPayMsg");//"金幣不足,是否使用鑽石補足?"
				popup.price = Formula.CalculateCompleteCost(foodStreetMissionItem.foodStreetMissionData);
				popup.priceType = CurrencyData.Type.kRealCoin;
				popup.name = foodStreetMissionItem.foodStreetMissionData.index.ToString();
				popup.popupResultButton = OnPopupButtonClick;
			}
		} else if (button.name == "ButtonCancel") {
			var data = new Dictionary<string, string>();
			data.Add("index", foodStreetMissionItem.foodStreetMissionData.index.ToString());
			Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FOOD_STREET_CANCEL_API, data, this, true, true, true);
		}
	}

	public void OnPopupButtonClick(PopupPage popup, Button button) {
		// Both popup kinds route here and are told apart by their exact type.
		if (popup.GetType() == typeof(PopupYesNo)) {
			PopupYesNo popupYesNo = popup as PopupYesNo;
			if (button.name == "ButtonConfirm") {
				// If the player holds enough real coin, completion is sent with use_real_coin set;
				// if not, a redirect popup to the gem payment page opens and reports back here.
				if (Singleton<GameDataManager>.Instance.userData.realCoin >= popupYesNo.price) {
					var data = new Dictionary<string, string>();
					data.Add("index", popupYesNo.name);
					data.Add("use_real_coin", "1");
					Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FOOD_STREET_COMPLETE_API, data, this, true, true, true);
				} else {
					PopupRedirect popup2 = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect") as PopupRedirect;
					popup2.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kRealCoin));
					popup2.redirectText = Localization.Get("btnRedirectPayment_Chinese");
					popup2.redirectPage = "payment_gem";
					popup2.popupResultButton = OnPopupButtonClick;
				}
			}
		} else if (popup.GetType() == typeof(PopupRedirect)) {
			PopupRedirect popupRedirect = popup as PopupRedirect;
			// "payment_gem" contains both "payment" and "gem", so the payment page opens on its
			// real coin tab.
			if (button.name == "ButtonRedirect" && popupRedirect.redirectPage.Contains("payment")) {
				InAppPaymentPage inAppPaymentPage = OpenPage(PageManager.pageResourcesPath + "InAppPaymentPage", PageTransitionAniType.PlayTogether, false) as InAppPaymentPage;
				inAppPaymentPage.displayTap = popupRedirect.redirectPage.Contains("gem") ? InAppPaymentPage.DisplayTab.REAL_COIN : InAppPaymentPage.DisplayTab.COIN;
			}
		}
	}

	/// <summary>
	/// The served or cancelled card swaps to the mission that replaces it; the others are drawn again
	/// with the stock left.
	/// </summary>
	private void UpdateFoodStreetMissionItem() {
		// An index no longer in the data gives null, which removes that card through the property
		// setter; for the card just served or cancelled, this happens after its animation, through
		// Reset.
		Dictionary<int, FoodStreetMissionData> missions = Singleton<GameDataManager>.Instance.userData.foodStreetData.dicFoodStreetMissionData;
		foreach (KeyValuePair<int, FoodStreetMissionItem> pair in dicFoodStreetMissionItem) {
			FoodStreetMissionData missionData;
			missions.TryGetValue(pair.Key, out missionData);
			if (pair.Key == currentMissionIndex) {
				pair.Value.MissionAnimation(missionData);
			} else {
				pair.Value.foodStreetMissionData = missionData;
			}
		}
	}

	/// <summary>
	/// On completion, passes MainScene the screen positions of the card's coin and exp texts and
	/// its exp reward; returns without change when no card matches currentMissionIndex.
	/// </summary>
	public void OnRequestCompleteSetup(string url, Dictionary<string, string> parma) {
        if (url == DessertURL.FOOD_STREET_COMPLETE_API) {
            FoodStreetMissionItem foodStreetMissionItem;
            if (!dicFoodStreetMissionItem.TryGetValue(currentMissionIndex, out foodStreetMissionItem)) {
                return;
            }
            // Assumes the page's main page is a MainScene.
            MainScene mainScene = mainPage as MainScene;
            mainScene.startCoinPos = foodStreetMissionItem.textReward.GetComponent<RectTransform>().position;
            mainScene.startExpPos = foodStreetMissionItem.textExp.GetComponent<RectTransform>().position;
            mainScene.tempExp = foodStreetMissionItem.rewardExp;
        }
    }

    /// <summary>
    /// Acts only when error_code is 0. A completion or cancel redraws the cards and then the
    /// header; a claim redraws the header and shows a message popup. The result is Continue in
    /// every case.
    /// </summary>
    public RequestCallbackResult ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode) {
		switch (request.url) {
			case DessertURL.FRIEND_ASSIGN_MISSION_API:
				if (jsonNode["error_code"].AsInt == 0) {
					if (jsonNode["data"]["friend_mission"] != null) {
					}
				}
				break;
			case DessertURL.FOOD_STREET_COMPLETE_API:
				if (jsonNode["error_code"].AsInt == 0) {
					UpdateFoodStreetMissionItem();
					UpdateTopContent();
				}
				break;
			case DessertURL.FOOD_STREET_CANCEL_API:
				if (jsonNode["error_code"].AsInt == 0) {
					UpdateFoodStreetMissionItem();
					UpdateTopContent();
				}
				break;
			case DessertURL.FOOD_STREET_CLAIM_REWARD_API:
				if (jsonNode["error_code"].AsInt == 0) {
					UpdateTopContent();

					// The popup's resource path comes from the app config.
					ConfirmMessagePopupPage popup = PageManager.OpenPopup(Singleton<Dorretra.Config.DorretraConfigManager>.Instance.config.popupAPIError) as ConfirmMessagePopupPage;
					popup.title = Localization.Get("lblPriceHasBeenGiven");
					popup.message = string.Empty;
				}
				break;
		}
		return RequestCallbackResult.Continue;
	}
}
