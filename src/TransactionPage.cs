/*
 * Runs a market screen that shows either the player's own shop slots or another user's slots, next
 * to a list of friends or global users. Awake builds one row per market slot and names each row
 * after its 1-based slot number, and later lookups parse that name back to match slot indices.
 * Buttons, row clicks and popup results send requests through the DessertRequest singleton with
 * this page as the callback. ProcessRequestCallback then stores the results and restarts the
 * coroutines that redraw the slot rows or the user list. _userId decides whose shop is drawn, and
 * tempIndex and tempItem carry the slot chosen before a popup opens until that popup is confirmed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dorretra.Network;
using SolneNo.UI_Page;
using SolneNo.Localization;
using Facebook.Unity;

public class TransactionPage : SolneNo.UI_Page.SubPage, IRequestCallBack
{
	/// <summary>
	/// Prefab cloned once per market slot in Awake.
	/// </summary>
	public GameObject transactionItemGo;
	/// <summary>
	/// Prefab cloned for each entry of the user list in UpdateUserContent.
	/// </summary>
	public GameObject friendItemGo;
	/// <summary>
	/// Objects shown only while the free-refresh countdown is running; CheckFreeRefreshTime hides
	/// them once a refresh is free.
	/// </summary>
	public List<GameObject> listFreeRefreshItem = new List<GameObject> ();
	public Transform transactionContent;
	public Transform userContent;
	public Image imageMyProfilePic;
	public Text textName;
	public Text textPrice;
	public Text textRemainTime;
	public Text textMyStoreName;
	public Text textMyStoreLevel;

	public GameObject facebookObject;
	public GameObject inviteFdObject;

	/// <summary>
	/// Marks that an invite was asked for before login finished; the CHECK_USER_TOKEN_API response
	/// opens the invite dialog when this is set, and FbAppRequestCallback clears it.
	/// </summary>
	private bool _inviteFbFriend = false;

	public Toggle toggleFriend;
	public Toggle toggleGlobal;
	public Button buttonRefresh;

	/// <summary>
	/// Slots of the shop currently drawn, matched to rows by MarketSlotData.index; replaced by
	/// SetContent or by MARKET_LIST_API and MARKET_BUY_ITEM_API responses.
	/// </summary>
	private List<MarketSlotData> _listMarketSlot;

	/// <summary>
	/// Rows created in Awake, in creation order, named "1" up to maxMarketSlot.
	/// </summary>
	private List<TransactionItem> _listTItem = new List<TransactionItem>();

	/// <summary>
	/// Index of the empty slot the owner clicked; it is sent with MARKET_SET_ITEM_API when the
	/// set-item popup is confirmed.
	/// </summary>
	int tempIndex;

	private UserData myUserData;
	/// <summary>
	/// Owner of the shop being shown, and -1 until SetContent or a friend click sets it; when it
	/// equals myUserData.id the rows run in owner mode.
	/// </summary>
	private int _userId = -1;
	/// <summary>
	/// 1 selects the friends list and 2 the global list; the default 0 draws neither, so the first
	/// assignment of 1 or 2 always rebuilds.
	/// </summary>
	private int _friendsTag;

	/// <summary>
	/// Write-only tab selector; the list is rebuilt only when the value changes, so picking the
	/// current tab again does nothing.
	/// </summary>
	public int friendsTag
	{
		set {
			if (_friendsTag != value) {
				_friendsTag = value;
				
				StartCoroutine (UpdateUserContent ());
			}
		}
	}

	/// <summary>
	/// Row picked for buying in another user's shop; the PopupYesNo confirm reads it and clears it
	/// afterwards.
	/// </summary>
	private TransactionItem tempItem;

	/// <summary>
	/// Rect of the sold-out row being collected; OnRequestCompleteSetup uses its position as the
	/// start point of the coin animation.
	/// </summary>
	private RectTransform _tempRt = null;

	#region Override Page Method

	/// <summary>
	/// Fills the header from the cached user data, builds the slot rows once, and subscribes to
	/// events that OnDestroy removes again.
	/// </summary>
	protected override void Awake()
	{
		base.Awake ();

		if (Singleton<GameDataManager>.Instance.userData != null) {
			myUserData = Singleton<GameDataManager>.Instance.userData;

			textMyStoreName.text = myUserData.name;
			textMyStoreLevel.text = "Lv" + myUserData.level.ToString ();

			// The profile picture is set only when the user has a Facebook id and
			// FacebookController reports that the picture is ready.
			if (!string.IsNullOrEmpty (Singleton<GameDataManager>.Instance.userData.fbId) && Singleton<FacebookController>.Instance.IsProfilePicReady (Singleton<GameDataManager>.Instance.userData.fbId)) {
				Texture2D tex = Singleton<FacebookController>.Instance.GetProfilePic (Singleton<GameDataManager>.Instance.userData.fbId);
				if (tex != null) {
					// The sprite covers the whole texture and uses a centred pivot.
					imageMyProfilePic.sprite = Sprite.Create(tex, new Rect(0, 0,tex.width,tex.height), new Vector2(0.5f,0.5f));
				}
			}
		}

		// Rows are numbered from 1 so a row's name equals a slot index; for example maxMarketSlot
		// 4 gives rows "1" to "4".
		if (_listTItem.Count <= 0) {
			for (int i = 1; i <= Singleton<GameDataManager>.Instance.maxMarketSlot; i++) {
				GameObject tItem = Object.Instantiate (transactionItemGo);
				TransactionItem transactionItem = tItem.GetComponent<TransactionItem> ();
				transactionItem.callback = OnTransactionItemClick;
				tItem.transform.SetParent (transactionContent, false);
				tItem.name = i.ToString ();
				_listTItem.Add (transactionItem);
			}
		}

		// Each handler added here is removed in OnDestroy, so a destroyed page stops receiving
		// these events.
		SimpleBroadcastEvent.eventOnRequestCompleteSetup += OnRequestCompleteSetup;

            FacebookControllerEvent.onLoginSuccess += FacebookLoginSuccess;
            FacebookControllerEvent.onLoginFailed += FacebookLoginFailed;
            FacebookControllerEvent.onLogout += FacebookLogout;
	}

	/// <summary>
	/// The friend-list request sent here sets friendsTag to 1 when it succeeds, and that builds the
	/// first user list.
	/// </summary>
	protected override void Start()
	{
		base.Start ();

		((MainScene)mainPage).mapController.FreezeAllUnit (true);

		textPrice.text = Singleton<GameDataManager>.Instance.marketRefreshPrice.ToString ();

		CheckFreeRefreshTime ();

		Dictionary<string, string> parma = new Dictionary<string, string> ();
		Singleton<DessertRequest>.Instance.CallAPI (DessertURL.FRIEND_LIST_API, parma, this);
	}

	protected override void OnDestroy()
	{
		SimpleBroadcastEvent.eventOnRequestCompleteSetup -= OnRequestCompleteSetup;
            FacebookControllerEvent.onLoginSuccess -= FacebookLoginSuccess;
            FacebookControllerEvent.onLoginFailed -= FacebookLoginFailed;
            FacebookControllerEvent.onLogout -= FacebookLogout;

		base.OnDestroy ();
	}

	protected override void Update()
	{
		base.Update ();

		CheckFreeRefreshTime ();
	}
	#endregion

	/// <summary>
	/// When server time reaches marketRefreshTime the refresh is free and the countdown items are
	/// hidden. Otherwise the remaining seconds are shown; for example 125 seconds gives a TimeSpan
	/// of 2:05, which is formatted as "02:05" and displayed inside parentheses after the localized
	/// lblFreeRefresh text.
	/// </summary>
	private void CheckFreeRefreshTime()
	{
		if (Singleton<GameDataManager>.Instance.serverTime >= Singleton<GameDataManager>.Instance.userData.marketRefreshTime) {
			foreach (GameObject go in listFreeRefreshItem) {
				go.SetActive (false);
			}
		} else {
			foreach (GameObject go in listFreeRefreshItem) {
				go.SetActive (true);
			}

			System.TimeSpan ts = System.TimeSpan.FromSeconds (Singleton<GameDataManager>.Instance.userData.marketRefreshTime - Singleton<GameDataManager>.Instance.serverTime);
			string remainTime = new System.DateTime (ts.Ticks).ToString ("mm:ss");

			textRemainTime.text = string.Format("({0}, {1})", Localization.Get("lblFreeRefresh"), remainTime);
		}
	}

	/// <summary>
	/// Reacts only to a toggle being switched on, so the off event of the other toggle is ignored.
	/// </summary>
	public void PageToggleClick(Toggle toggle)
	{
		if (toggle.isOn) {
			switch(toggle.name)
			{
			case "ToggleFriend":
				friendsTag = 1;
				break;
			case "ToggleGlobal":
				// In tutorial step 11, sub-step 8, choosing the global tab advances the tutorial.
				if (Singleton<TutorialManager>.Instance.IsTutorial() && 
					(Singleton<TutorialManager>.Instance.tutorialStep == 11 && Singleton<TutorialManager>.Instance.CurrentStep() == 8)) {
					Singleton<TutorialManager>.Instance.TutorialNext ();
				}
				friendsTag = 2;
				break;
			}
		}
	}
	/// <summary>
	/// Handles page buttons by their GameObject name; transaction and friend rows also pass their
	/// buttons through here first.
	/// </summary>
	public override void PageBtnClick(Button button)
	{
		base.PageBtnClick (button);

		switch (button.name) {
		case "ButtonMyStore":
			// Reloads the player's own slots only when another shop is on screen; it uses the
			// cached listMarketSlot without a request.
			if (_userId != myUserData.id) {
				SetContent (myUserData.listMarketSlot, myUserData.id);
			}
			break;
		case "ButtonInviteFriend":
			((MainScene)mainPage).skipReloginReloadScene = true;

            // If Facebook is not initialized, only Init runs and the invite waits for a later
            // press. If the user is not logged in, the invite is marked pending and login starts,
            // and FacebookLoginSuccess then runs the binding check. If the user is logged in, the
            // invite dialog opens directly.
            if (!Singleton<FacebookController>.Instance.IsInitialized)
            {
                Singleton<FacebookController>.Instance.Init();
            }
            else if (!Singleton<FacebookController>.Instance.IsLoggedIn)
            {
                _inviteFbFriend = true;
                Singleton<FacebookController>.Instance.LogInWithReadPermissions();
            }
            else
            {
                _inviteFbFriend = true;
                // The dialog result is handled in FbAppRequestCallback.
                FB.AppRequest("Invite Message", null, null,
                    null, null, string.Empty, string.Empty,
                    FbAppRequestCallback);
            }
			break;
		case "FacebookBtn":
			((MainScene)mainPage).skipReloginReloadScene = true;

            // Uses the same init and login steps as the invite button, but when already logged in
            // it asks the server about the current Facebook user id through CHECK_USER_TOKEN_API.
            if (!Singleton<FacebookController>.Instance.IsInitialized)
            {
                Singleton<FacebookController>.Instance.Init();
            }
            else if (!Singleton<FacebookController>.Instance.IsLoggedIn)
            {
                Singleton<FacebookController>.Instance.LogInWithReadPermissions ();
            }
            else
            {
				AccessToken accessToken = AccessToken.CurrentAccessToken;

				Dictionary<string, string> parma = new Dictionary<string, string> ();
				parma.Add ("game_user_token", accessToken.UserId);
				Singleton<DessertRequest>.Instance.CallAPI (DessertURL.CHECK_USER_TOKEN_API, parma, this);
            }
			break;
		case "ButtonFriends":
			friendsTag = 1;
			break;

		case "ButtonGlobal":
			friendsTag = 2;
			break;

		case "ButtonBack":
			ClosePage(SolneNo.UI_Page.PageTransitionAniType.PlayTogether);
			break;

		case "ButtonRefresh":
			// Refreshing is blocked during tutorial step 11, sub-step 8, where picking the global
			// tab is the expected action.
			if ((Singleton<TutorialManager>.Instance.IsTutorial() && 
				(Singleton<TutorialManager>.Instance.tutorialStep == 11 && Singleton<TutorialManager>.Instance.CurrentStep() == 8))) {
				break;
			}

			// Once the timer has run out the refresh is free and sends use_real_coin "0". Before
			// that it costs marketRefreshPrice in real coin: with too little, a redirect to gem
			// payment opens; with enough, a yes/no popup opens.
			if (Singleton<GameDataManager>.Instance.userData.marketRefreshTime <= Singleton<GameDataManager>.Instance.serverTime) {
				Dictionary<string, string> parma = new Dictionary<string, string> ();
				parma.Add ("use_real_coin", "0");
				Singleton<DessertRequest>.Instance.CallAPI (DessertURL.MARKET_REFRESH_MARKET, parma, this);
			} else {
				if (Singleton<GameDataManager>.Instance.userData.realCoin < Singleton<GameDataManager>.Instance.marketRefreshPrice) {
					PopupRedirect popup = PageManager.OpenPopup (PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
					popup.title = string.Format (Localization.Get ("lblCurrencyNotEnough"), CurrencyData.GetNameByType (CurrencyData.Type.kRealCoin));
					popup.message = string.Empty;
					popup.redirectText = Localization.Get ("btnRedirectPayment_Chinese");
					popup.redirectPage = "payment_gem";
					popup.popupResultButton = OnPopupButtonClick;
				} else {
					PopupYesNo popup = PageManager.OpenPopup (PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
					popup.title = Localization.Get ("lbl_refresh");
					popup.price = Singleton<GameDataManager>.Instance.marketRefreshPrice;
					popup.priceType = CurrencyData.Type.kRealCoin;
					popup.popupResultButton = OnPopupButtonClick;
					// OnPopupButtonClick checks this name to tell a paid refresh apart from a slot
					// unlock.
					popup.name = "refresh";
				}
			}
			break;
		}
	}

	/// <summary>
	/// Sets up the Facebook buttons, clears the user list, waits a frame and then refills it for
	/// the current tab. Tab 1 gets a default entry plus friends and disables refresh. Tab 2 gets
	/// global users and enables refresh. Any other value leaves the list empty.
	/// </summary>
	IEnumerator UpdateUserContent()
	{
        bool disableFacebook = Singleton<GameDataManager>.Instance.forceDisableFacebook;
        if (!disableFacebook)
        {
            // A null or empty fbId counts as not bound, which shows the bind button and hides the
            // invite button.
            bool b = (Singleton<GameDataManager>.Instance.userData.fbId != null && Singleton<GameDataManager>.Instance.userData.fbId != string.Empty);
            facebookObject.SetActive(!b);
            inviteFdObject.SetActive(b);
        }
        else
        {
            facebookObject.SetActive(true);
            facebookObject.GetComponent<Button>().interactable = false;
            // When Facebook is force-disabled, the bind button stays visible but cannot be
            // pressed, and its first child is greyed out.
            facebookObject.transform.GetChild(0).GetComponent<Image>().color = new Color(0.6f, 0.6f, 0.6f, 1f);
            inviteFdObject.SetActive(false);
        }

		foreach (Transform t in userContent) {
			Destroy(t.gameObject);
		}

		// Unity destroys objects at the end of the frame, so waiting here lets the old entries go
		// before new ones are added.
		yield return 0;
	
		if (_friendsTag == 1) {
			buttonRefresh.interactable = false;
			GameObject fItem = Object.Instantiate (friendItemGo);
			TransactionFriendItem friendItem = fItem.GetComponent<TransactionFriendItem> ();
			// This entry has no friendData, so OnFriendButtonClick opens defaultFriendData's shop
			// for it.
			friendItem.SetDefaultFriendContent ();
			friendItem.callback = OnFriendButtonClick;
			fItem.transform.SetParent (userContent, false);
			
			foreach (FriendData fData in Singleton<GameDataManager>.Instance.userData.listFriend) {
				GameObject fItem2 = Object.Instantiate (friendItemGo);
				TransactionFriendItem friendItem2 = fItem2.GetComponent<TransactionFriendItem> ();
				friendItem2.friendData = fData;
				friendItem2.callback = OnFriendButtonClick;
				fItem2.transform.SetParent (userContent, false);
			}
		} else if (_friendsTag == 2) {
			buttonRefresh.interactable = true;

			foreach (FriendData fData in Singleton<GameDataManager>.Instance.userData.listGlobal) {
				GameObject fItem = Object.Instantiate (friendItemGo);
				TransactionFriendItem friendItem = fItem.GetComponent<TransactionFriendItem> ();
				friendItem.friendData = fData;
				friendItem.callback = OnFriendButtonClick;
				fItem.transform.SetParent (userContent, false);
			}
		}

		yield return 0;
	}

	/// <summary>
	/// In owner mode every row is shown: rows with slot data display it, the first row without data
	/// offers the unlock, and later empty rows stay blank. For example, with data for slots 1 and 2
	/// out of 4, row 3 shows the unlock and row 4 stays empty. In visitor mode, rows without data
	/// are hidden.
	/// </summary>
	IEnumerator UpdateTransactionContent()
	{
		if (myUserData.id == _userId) {
			bool firstUnlock = false;
			foreach (TransactionItem tItem in _listTItem) {
				// int.Parse succeeds because Awake names every row with a number.
				MarketSlotData marketSlotData = _listMarketSlot.Find (ms => 
					int.Parse(tItem.name) == ms.index);

				if (marketSlotData == null) {
					if (firstUnlock == false) {
						tItem.showUnlockContent = true;
						firstUnlock = true;
					} else {
						tItem.showUnlockContent = false;
					}
				} else {
					tItem.showUnlockContent = false;
				}

				tItem.marketSlotData = marketSlotData;
				tItem.gameObject.SetActive (true);
			}

			textName.text = Singleton<GameDataManager>.Instance.userData.name;

		} else {
			for (int i = 1; i <= Singleton<GameDataManager>.Instance.maxMarketSlot; i++) {
				// Rows are looked up by name, so row i always displays slot index i.
				TransactionItem tItem = _listTItem.Find (t => 
					t.name == i.ToString ());
					
				MarketSlotData marketSlotData = _listMarketSlot.Find (ms => 
					int.Parse(tItem.name) == ms.index);

				if (marketSlotData != null) {
					tItem.showUnlockContent = false;
					tItem.marketSlotData = marketSlotData;
					tItem.gameObject.SetActive (true);
				} else {
					tItem.gameObject.SetActive (false);
				}
			}

			// The visitor's name is taken from tempUserData only when its id matches; otherwise
			// the name set by OnFriendButtonClick stays.
			if (Singleton<GameDataManager>.Instance.tempUserData != null && Singleton<GameDataManager>.Instance.tempUserData.id == _userId) {
				textName.text = Singleton<GameDataManager>.Instance.tempUserData.name;
			}
		}

		yield return 0;
	}

	/// <summary>
	/// Stores the list reference as given and redraws; passing myUserData.id switches the rows to
	/// owner mode.
	/// </summary>
	public void SetContent(List<MarketSlotData> listMarketSlot, int userId)
	{
		_listMarketSlot = listMarketSlot;
		_userId = userId;

		StartCoroutine (UpdateTransactionContent ());
	}

	/// <summary>
	/// In owner mode, an empty slot opens the set-item popup, a sold-out slot collects its money,
	/// and a row without data (locked) offers the unlock or a payment redirect. In visitor mode,
	/// only on-sale slots open a buy confirmation; rows without data were hidden by
	/// UpdateTransactionContent. Any click also advances tutorial step 11, sub-step 4.
	/// </summary>
	public void OnTransactionItemClick(TransactionItem tItem, Button button)
	{
		PageBtnClick (button);
		Debug.Log("OnTransactionItemClick myUserData" + myUserData.id);
		if (myUserData.id == _userId) {
			if (tItem.marketSlotData != null) {
				Debug.Log ("OnTransactionItemClick index" + tItem.marketSlotData.index + " SlotStatus" + tItem.marketSlotData.status);
				if (tItem.marketSlotData.status == MarketSlotData.SlotStatus.kEmpty) {
					// Kept for the set-item popup's confirm, which has no access to the row.
					tempIndex = tItem.marketSlotData.index;

					PopupTransactionSetItem popup = PageManager.OpenPopup (PageManager.popupResourcesPath + "PopupTransactionSetItem", 0.3f, PopupPage.PopupTag.Normal) as PopupTransactionSetItem;
					popup.popupResultButton = OnPopupButtonClick;
				} else if (tItem.marketSlotData.status == MarketSlotData.SlotStatus.kSoldOut) {
					// Saved before the request so the completion broadcast can start the coin
					// animation from this row.
					_tempRt = tItem.GetComponent<RectTransform> ();

					Dictionary<string, string> parma = new Dictionary<string, string> ();
					parma.Add ("index", tItem.marketSlotData.index.ToString ());
					Singleton<DessertRequest>.Instance.CallAPI (DessertURL.MARKET_COLLECT_MONEY_API, parma, this);
				}
			} else {
				if (myUserData.realCoin >= Singleton<GameDataManager>.Instance.marketSlotUnlockCost) {
					PopupYesNo popup = PageManager.OpenPopup (PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
					popup.title = Localization.Get ("lblUnlockSlot");
					popup.price = Singleton<GameDataManager>.Instance.marketSlotUnlockCost;
					popup.priceType = CurrencyData.Type.kRealCoin;
					popup.popupResultButton = OnPopupButtonClick;
				} else {
					PopupRedirect popup = PageManager.OpenPopup (PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
					popup.title = string.Format (Localization.Get ("lblCurrencyNotEnough"), CurrencyData.GetNameByType (CurrencyData.Type.kRealCoin));
					popup.redirectText = Localization.Get ("btnRedirectPayment_Chinese");
					popup.redirectPage = "payment_gem";
					popup.popupResultButton = OnPopupButtonClick;
				}
			}
		} else {
			if (tItem.marketSlotData.status == MarketSlotData.SlotStatus.kOnSale) {
				ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById (tItem.marketSlotData.itemId);

				PopupYesNo popup = PageManager.OpenPopup (PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
				popup.title = Localization.Get ("lblBuyConfirm");
				// The message reads as the item name, "X" and the amount; the price is charged in
				// normal coin.
				popup.message = itemData.name + "X" + tItem.marketSlotData.amount;
				popup.price = tItem.marketSlotData.price;
				popup.priceType = CurrencyData.Type.kCoin;
				popup.popupResultButton = OnPopupButtonClick;

				tempItem = tItem;
			}
		}

		if ((Singleton<TutorialManager>.Instance.IsTutorial() && 
			(Singleton<TutorialManager>.Instance.tutorialStep == 11 && Singleton<TutorialManager>.Instance.CurrentStep() == 4))) {
			Singleton<TutorialManager>.Instance.TutorialNext ();
			Singleton<TutorialManager>.Instance.OrderToTop ();
		}

	}

	/// <summary>
	/// Popups are matched by their exact runtime type, so a subclass of one of these popups falls
	/// through every branch. PopupYesNo serves three purposes: buying tempItem, a paid refresh
	/// named "refresh", and otherwise a slot unlock.
	/// </summary>
	public void OnPopupButtonClick(PopupPage popupPage, Button button)
	{
		if (popupPage.GetType () == typeof(PopupTransactionSetItem)) {
			if (button.name == "ButtonSetItem") {
				PopupTransactionSetItem popup = popupPage as PopupTransactionSetItem;
				ItemInstanceData instanceData = popup.itemInstance;

				Dictionary<string, string> parma = new Dictionary<string, string> ();
				parma.Add ("index", tempIndex.ToString ());
				parma.Add ("item_id", instanceData.id.ToString ());
				parma.Add ("amount", popup.amount.ToString ());
				parma.Add ("price", popup.totalPrice.ToString ());
				Singleton<DessertRequest>.Instance.CallAPI (DessertURL.MARKET_SET_ITEM_API, parma, this);
			} else if (button.name == "ButtonBack") {
				if ((Singleton<TutorialManager>.Instance.IsTutorial() && 
					(Singleton<TutorialManager>.Instance.tutorialStep == 11 && Singleton<TutorialManager>.Instance.CurrentStep() == 7))) {
					Singleton<TutorialManager>.Instance.TutorialNext ();
				}
			}
		} else if (popupPage.GetType () == typeof(PopupYesNo)) {
			PopupYesNo popup = popupPage as PopupYesNo;

			if (button.name == "ButtonConfirm") {
				if (tempItem != null) {
					if (myUserData.coin >= tempItem.marketSlotData.price) {
						ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById (tempItem.marketSlotData.itemId);

						// The purchase must fit in the item's storage type. For example, with 18
						// items stored, 3 bought and a maximum of 20, the total is 21, so a
						// full-storage popup opens instead of the buy request.
						if ((myUserData.GetItemInstanceTotalCount (itemData.storageType)) + tempItem.marketSlotData.amount <= myUserData.GetMaxSizeForStorageType (itemData.storageType)) {
							Dictionary<string, string> parma = new Dictionary<string, string> ();
							parma.Add ("shop_owner_id", _userId.ToString ());
							parma.Add ("index", tempItem.marketSlotData.index.ToString ());
							Singleton<DessertRequest>.Instance.CallAPI (DessertURL.MARKET_BUY_ITEM_API, parma, this);
						} else {
							PopupRedirect pr = PageManager.OpenPopup (PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
							pr.redirectText = Localization.Get ("btnRedirect_Chinese");
							pr.popupResultButton = OnPopupButtonClick;

							// Fridge items redirect to the fridge page, and every other storage
							// type redirects to the inventory page.
							if (itemData.storageType == ItemData.StorageType.kFridge) {
								pr.title = string.Format (Localization.Get ("lblFullTitle"), Localization.Get ("lblFridge"));
								pr.message = string.Format (Localization.Get ("lblFullMsg"), Localization.Get ("lblFridge"));

								pr.redirectPage = "fridge";
							} else {
								pr.title = string.Format (Localization.Get ("lblFullTitle"), Localization.Get ("lblInventory"));
								pr.message = string.Format (Localization.Get ("lblFullMsg"), Localization.Get ("lblInventory"));

								pr.redirectPage = "inventory";
							}
						}
					} else {
						PopupRedirect popup2 = PageManager.OpenPopup (PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
						popup2.title = string.Format (Localization.Get ("lblCurrencyNotEnough"), CurrencyData.GetNameByType (CurrencyData.Type.kCoin));
						popup2.redirectText = Localization.Get ("btnRedirectPayment_Chinese");
						popup2.redirectPage = "payment_coin";
						popup2.popupResultButton = OnPopupButtonClick;
					}

					// Cleared after every confirm outcome, so a later yes/no popup without a row
					// is treated as a refresh or an unlock.
					tempItem = null;
				} else {
					if (popupPage.name == "refresh") {
						Dictionary<string, string> parma = new Dictionary<string, string> ();
						parma.Add ("use_real_coin", "1");
						Singleton<DessertRequest>.Instance.CallAPI (DessertURL.MARKET_REFRESH_MARKET, parma, this);
					} else { //Buy unlock 
						Dictionary<string, string> parma = new Dictionary<string, string> ();
						Singleton<DessertRequest>.Instance.CallAPI (DessertURL.MARKET_UNLOCK_SLOT_API, parma, this);
					}
				}
			} else {
				tempItem = null;
			}
		} else if (popupPage.GetType () == typeof(PopupRedirect)) {
			PopupRedirect popup = popupPage as PopupRedirect;

			if (button.name == "ButtonRedirect") {
				// The target is chosen by substring: "payment_gem" opens the real-coin tab,
				// "payment_coin" opens the coin tab, and "inventory" and "fridge" open those
				// pages.
				if (popup.redirectPage.Contains ("payment")) {
					InAppPaymentPage page = OpenPage (PageManager.pageResourcesPath + "InAppPaymentPage", PageTransitionAniType.PlayTogether, false) as InAppPaymentPage;
					page.displayTap = popup.redirectPage.Contains ("gem") ? InAppPaymentPage.DisplayTab.REAL_COIN : InAppPaymentPage.DisplayTab.COIN;
				} else if (popup.redirectPage.Contains ("inventory")) {
					OpenPage(PageManager.pageResourcesPath + "InventoryPage", PageTransitionAniType.PlayTogether, false);
				} else if (popup.redirectPage.Contains ("fridge")) {
					OpenPage(PageManager.pageResourcesPath + "FridgePage", PageTransitionAniType.PlayTogether, false);
				}
			}
		} else if (popupPage.GetType() == typeof(ConfirmMessagePopupPage)) {
			// Any button on the "already_sold" popup reloads the listing of the shop on screen.
			if (popupPage.name == "already_sold") {
				Dictionary<string, string> parma = new Dictionary<string, string> ();
				parma.Add ("shop_owner_id", _userId.ToString ());
				Singleton<DessertRequest>.Instance.CallAPI (DessertURL.MARKET_LIST_API, parma, this);
			}
		}
	}

	/// <summary>
	/// Sets _userId and the header name from the friend, or from defaultFriendData for the default
	/// entry, then requests that shop's listing. The response fills _listMarketSlot and redraws in
	/// visitor mode, unless the id is the player's own.
	/// </summary>
	public void OnFriendButtonClick(TransactionFriendItem friendItem, Button button)
	{
		PageBtnClick (button);

		// Picking a user during tutorial step 11, sub-step 9, advances the tutorial.
		if ((Singleton<TutorialManager>.Instance.IsTutorial() && 
			(Singleton<TutorialManager>.Instance.tutorialStep == 11 && Singleton<TutorialManager>.Instance.CurrentStep() == 9))) {
			Singleton<TutorialManager>.Instance.TutorialNext ();
		}

		if (friendItem.friendData != null) {
			_userId = friendItem.friendData.id;
			textName.text = friendItem.friendData.name;
		} else {
			_userId = Singleton<GameDataManager>.Instance.defaultFriendData.id;
			textName.text = Singleton<GameDataManager>.Instance.defaultFriendData.name;
		}

		Dictionary<string, string> parma = new Dictionary<string, string> ();
		parma.Add ("shop_owner_id", _userId.ToString());
		Singleton<DessertRequest>.Instance.CallAPI (DessertURL.MARKET_LIST_API, parma, this);
	}

	//===== Callback =====
	public void OnRequestCompleteSetup(string url, Dictionary<string, string> parma)
	{
		// Relies on _tempRt having been set in OnTransactionItemClick before the collect request
		// was sent.
		if (url == DessertURL.MARKET_COLLECT_MONEY_API) {
			MainScene mainScene = mainPage as MainScene;
			mainScene.startCoinPos = _tempRt.position;

			DessertAudio.Instance.PlaySound ("sound_21");
		}
	}

	#region DessertRequest Callback

	/// <summary>
	/// Routes each response by its request URL and returns Continue for every URL.
	/// </summary>
	RequestCallbackResult IRequestCallBack.ProcessRequestCallback (RequestQueueItem request, SimpleJSON.JSONNode jsonNode)
	{
		switch (request.url) {
		case DessertURL.FRIEND_LIST_API:
			// The friend list is replaced as a whole; setting friendsTag to 1 redraws the list
			// only if another tab was active.
			if (jsonNode ["error_code"].AsInt == 0) {
				if (jsonNode ["data"] != null) {
					Singleton<GameDataManager>.Instance.userData.listFriend.Clear ();

					foreach (SimpleJSON.JSONNode fJson in jsonNode ["data"] ["friend_arr"].AsArray) {
						FriendData fData = new FriendData (fJson);
						Singleton<GameDataManager>.Instance.userData.listFriend.Add (fData);
					}

					friendsTag = 1;
				}
			}
			break;
		case DessertURL.MARKET_UNLOCK_SLOT_API:
		case DessertURL.MARKET_COLLECT_MONEY_API:
		case DessertURL.MARKET_SET_ITEM_API:
			if (jsonNode ["error_code"].AsInt == 0) {
				// These three actions redraw the player's own shop from myUserData.listMarketSlot.
				SetContent (myUserData.listMarketSlot, myUserData.id);
			}
			break;
		case DessertURL.MARKET_LIST_API:
			if (jsonNode ["error_code"].AsInt == 0) {
				if (jsonNode ["data"] != null) {
					_listMarketSlot = new List<MarketSlotData> ();

					// A new list is built, so rows matched against the old list are redrawn from
					// the response alone.
					foreach (SimpleJSON.JSONNode json in jsonNode ["data"].AsArray) {
						_listMarketSlot.Add (new MarketSlotData (json));
					}

					StartCoroutine (UpdateTransactionContent ());
				}
			}
			break;
		case DessertURL.MARKET_BUY_ITEM_API:
			if (jsonNode ["error_code"].AsInt == 0) {
				// A successful purchase returns the seller's slots under market_slot_arr, and
				// those replace the shown list.
				if (jsonNode ["data"] ["market_slot_arr"] != null) {
					_listMarketSlot = new List<MarketSlotData> ();

					foreach (SimpleJSON.JSONNode json in jsonNode ["data"] ["market_slot_arr"].AsArray) {
						_listMarketSlot.Add (new MarketSlotData (json));
					}

					StartCoroutine (UpdateTransactionContent ());
				}
			} else if (jsonNode ["error_code"].AsInt == -4) { //已售完
				// The popup name "already_sold" lets OnPopupButtonClick reload the listing when it
				// is dismissed.
				ConfirmMessagePopupPage popup = PageManager.OpenPopup (Singleton<Dorretra.Config.DorretraConfigManager>.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal) as ConfirmMessagePopupPage;
				popup.title = Localization.Get ("lblMarketAlreadySold");
				popup.message = string.Empty;
				popup.name = "already_sold";
				popup.popupResultButton = OnPopupButtonClick;
			}
			break;
		case DessertURL.CHECK_USER_TOKEN_API:
			// A negative result sends UPDATE_USER_TOKEN_API with the Facebook user id and token
			// string. A result that differs from the player's id shows a bind error and logs out.
			// A result equal to the player's id opens the invite dialog if one is pending.
			if (jsonNode ["error_code"].AsInt == 0 && jsonNode ["data"] != null && jsonNode ["data"] ["result"] != null) {
				int userId = jsonNode ["data"] ["result"].AsInt;
				if (userId < 0) {
					Dictionary<string, string> parma = new Dictionary<string, string> ();
					parma.Add ("game_user_token", AccessToken.CurrentAccessToken.UserId);
					parma.Add ("game_user_access_token", AccessToken.CurrentAccessToken.TokenString);
					Singleton<DessertRequest>.Instance.CallAPI (DessertURL.UPDATE_USER_TOKEN_API, parma, this);
				} else if (userId != Singleton<GameDataManager>.Instance.userData.id) {
					ConfirmMessagePopupPage popup = PageManager.OpenPopup (Singleton<Dorretra.Config.DorretraConfigManager>.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal) as ConfirmMessagePopupPage;
					popup.title = Localization.Get ("lblBindErrorT");
					popup.message = Localization.Get ("lblBindErrorAlreadyBind");

					if (Singleton<FacebookController>.Instance.IsLoggedIn)
					{
						Singleton<FacebookController>.Instance.Logout ();
					}

					((MainScene)mainPage).skipReloginReloadScene = false;
                }
                else if (_inviteFbFriend)
                {
                    _inviteFbFriend = true;
                    FB.AppRequest("Invite Message", null, null,
                        null, null, string.Empty, string.Empty,
                        FbAppRequestCallback);
                }
			} else {
				// An error code or missing data also logs out and clears skipReloginReloadScene.
				if (Singleton<FacebookController>.Instance.IsLoggedIn)
				{
					Singleton<FacebookController>.Instance.Logout ();
				}

				((MainScene)mainPage).skipReloginReloadScene = false;
			}
			break;
		// Clears the flag and redraws the slots whatever error code comes back.
		case DessertURL.UPDATE_USER_TOKEN_API:
			((MainScene)mainPage).skipReloginReloadScene = false;
			StartCoroutine (UpdateTransactionContent ());
			break;
		case DessertURL.USER_LOG_FACEBOOK_INVITE:
			if (jsonNode["error_code"].AsInt == 0) {
				StartCoroutine (UpdateTransactionContent ());
			}

			((MainScene)mainPage).skipReloginReloadScene = false;
			break;
		// A successful refresh rebuilds the user list, not the slot rows.
		case DessertURL.MARKET_REFRESH_MARKET:
			if (jsonNode ["error_code"].AsInt == 0) {
				StartCoroutine (UpdateUserContent ());
			}
			break;
		}

		return RequestCallbackResult.Continue;
	}

	#endregion

	#region Facebook Callback

	/// <summary>
	/// Runs the same binding check as a logged-in press of FacebookBtn, so a pending invite
	/// continues after login from either button.
	/// </summary>
	void FacebookLoginSuccess()
	{
		Debug.Log ("FacebookLoginSuccess");

		AccessToken accessToken = AccessToken.CurrentAccessToken;

		Dictionary<string, string> parma = new Dictionary<string, string> ();
		parma.Add ("game_user_token", accessToken.UserId);
		Singleton<DessertRequest>.Instance.CallAPI (DessertURL.CHECK_USER_TOKEN_API, parma, this);
	}

	/// <summary>
	/// Both failure and logout clear skipReloginReloadScene and redraw the slots.
	/// </summary>
	void FacebookLoginFailed(string error)
	{
		Debug.Log ("FacebookLoginFailed: " + error);

		((MainScene)mainPage).skipReloginReloadScene = false;
		StartCoroutine (UpdateTransactionContent ());
	}

	void FacebookLogout()
	{
		Debug.Log ("FacebookLogout");

		((MainScene)mainPage).skipReloginReloadScene = false;
		StartCoroutine (UpdateTransactionContent ());
	}

	/// <summary>
	/// Cancel and error clear skipReloginReloadScene. A success with a raw result joins the
	/// recipient ids with commas, so ["a","b","c"] becomes "a,b,c", and logs them with the request
	/// id; that response clears the flag later. The pending-invite mark is cleared in every case.
	/// </summary>
	void FbAppRequestCallback(IAppRequestResult result)
	{
		if (result.Cancelled)
		{
			Debug.Log("GetInvitableFriendsList Cancelled");
			((MainScene)mainPage).skipReloginReloadScene = false;
		}
		else if (!string.IsNullOrEmpty(result.Error))
		{
			Debug.Log("GetInvitableFriendsList Error: " + result.Error);

			((MainScene)mainPage).skipReloginReloadScene = false;
		}
		else if (!string.IsNullOrEmpty(result.RawResult))
		{
			Debug.Log("GetInvitableFriendsList Success: " + result.RawResult);

			string requestId = result.RequestID;

			string fbIds = string.Empty;
			List<string> sFbids = new List<string>(result.To);
			for (int i = 0; i < sFbids.Count; i++)
			{
				if (i > 0)
				{
					fbIds += ",";
				}

				fbIds += sFbids[i];
			}

			Dictionary<string, string> parma = new Dictionary<string, string>();
			parma.Add("request_id", requestId);
			parma.Add("fb_ids", fbIds);
			Singleton<DessertRequest>.Instance.CallAPI(DessertURL.USER_LOG_FACEBOOK_INVITE, parma, this);
		}

		_inviteFbFriend = false;
	}

	void InviteFbPopupCallback(PopupPage popup)
	{
		_inviteFbFriend = false;
	}

    #endregion
}
