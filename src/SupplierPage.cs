using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SolneNo.UI_Page;
using SolneNo.Localization;
using Dorretra.Network;
using SimpleJSON;

/// <summary>
/// The supplier: a row of materials to buy and the delivery slots they arrive in. Tapping a
/// material buys it into the first free slot (supplier/produce); a producing slot offers to finish
/// at once for real coins (supplier/instant-complete), a finished one is collected into the fridge
/// (supplier/collect), and the first locked slot can be unlocked (supplier/unlock-slot).
/// Materials come from the supplier list in order: the n-th material (1-based) uses supplier info n
/// for its amount, duration, coin cost and required items.
/// </summary>
public class SupplierPage : SubPage, IRequestCallBack
{
	// Tutorial step of the supplier, and the tutorial panel's sub-steps met on this page.
	private const int Supplier = 2;
	private const int TutorialOpenPage = 1;
	private const int TutorialBuyFirst = 2;
	private const int TutorialBuySecond = 3;
	private const int TutorialInstantFirst = 4;
	private const int TutorialConfirmFirst = 5;
	private const int TutorialInstantSecond = 6;
	private const int TutorialConfirmSecond = 7;
	private const int TutorialCollectFirst = 8;
	private const int TutorialCollectSecond = 9;
	private const int TutorialClose = 10;

	public GameObject materialSlotItemGO;
	public Transform materialContent;
	public GameObject buySlotItemGO;
	public Transform buySlotContent;

	public List<SupplierMaterialSlotItem> listMaterialSlot = new List<SupplierMaterialSlotItem>();
	public List<SupplierBuySlotItem> listBuySlot = new List<SupplierBuySlotItem>();

	public Action<SupplierPage> closePageCallback;

	private bool _contentReady;
	private int _unlockIndex = -1;
	private SupplierBuySlotItem _tempSlot;

	private int _highlightMaterialId = -1;
	/// <summary>
	/// Pulses the tile of this material (an item id) so the player sees what to buy; set by the
	/// mission pages right after opening. An id not on sale highlights nothing.
	/// </summary>
	public int highlightMaterialId
	{
		set
		{
			_highlightMaterialId = value;
			ApplyHighlight();
		}
	}

	protected override void Awake()
	{
		base.Awake();

		if (materialContent == null)
		{
			materialContent = transform.Find("MaterialContent");
		}

		if (buySlotContent == null)
		{
			buySlotContent = transform.Find("BuySlotContent");
		}

		// Removed in OnDestroy, or the static event would keep calling a destroyed page.
		SimpleBroadcastEvent.eventOnUserDataUpdate += OnUserDataUpdate;
	}

	protected override void Start()
	{
		base.Start();

		StartCoroutine(UpdateContent());
	}

	protected override void Update()
	{
		base.Update();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		SimpleBroadcastEvent.eventOnUserDataUpdate -= OnUserDataUpdate;
	}

	/// <summary>
	/// Builds one tile per material and one slot per possible supplier slot (slot n has index n),
	/// then waits a frame so the tiles have found their children before they are filled.
	/// </summary>
	private IEnumerator UpdateContent()
	{
		List<int> materials = Singleton<GameDataManager>.Instance.GetSupplierMaterialList() ?? new List<int>();
		for (int i = 0; i < materials.Count; i++)
		{
			SupplierMaterialSlotItem materialItem = Instantiate(materialSlotItemGO).GetComponent<SupplierMaterialSlotItem>();
			materialItem.index = i + 1;
			materialItem.itemId = materials[i];
			materialItem.callback = OnMaterialClick;
			materialItem.transform.SetParent(materialContent, false);
			listMaterialSlot.Add(materialItem);
		}

		for (int i = 1; i <= Singleton<GameDataManager>.Instance.maxSupplierSlot; i++)
		{
			SupplierBuySlotItem slotItem = Instantiate(buySlotItemGO).GetComponent<SupplierBuySlotItem>();
			slotItem.index = i;
			slotItem.collectCallback = OnCollect;
			slotItem.instantCompleteCallback = OnInstantCompleteClick;
			slotItem.unlockCallback = OnUnlockClick;
			slotItem.doneCallback = UpdateSlotContent;
			slotItem.transform.SetParent(buySlotContent, false);
			listBuySlot.Add(slotItem);
		}

		yield return null;

		_contentReady = true;
		UpdateMaterialContent();
		UpdateSlotContent();
		ApplyHighlight();

		// The tutorial moves on from pointing at the supplier once its page is open.
		if (IsTutorialAt(TutorialOpenPage))
		{
			Singleton<TutorialManager>.Instance.TutorialNext();
		}
	}

	private void UpdateMaterialContent()
	{
		foreach (SupplierMaterialSlotItem materialItem in listMaterialSlot)
		{
			SupplierInfoData info = Singleton<GameDataManager>.Instance.GetSupplierInfoDataByIndex(materialItem.index);
			materialItem.SetContent(materialItem.index, (info != null) ? info.amount : 0, materialItem.itemId);
		}
	}

	/// <summary>
	/// A slot is open when the player has a supplier instance of its index. The first closed slot
	/// that has an unlock price can be unlocked; the others stay locked.
	/// </summary>
	private void UpdateSlotContent()
	{
		if (!_contentReady)
		{
			return;
		}

		UserData user = Singleton<GameDataManager>.Instance.userData;
		Dictionary<int, int> unlockPrices = Singleton<GameDataManager>.Instance.GlobalData.dicSupplierSlotUnlockPrice;
		_unlockIndex = -1;
		foreach (SupplierBuySlotItem slotItem in listBuySlot)
		{
			SupplierInstanceData instance = user.listSupplierInstance.Find(si => si.index == slotItem.index);
			bool locked = instance == null;
			if (locked && _unlockIndex == -1)
			{
				_unlockIndex = slotItem.index;
			}

			slotItem.canUnlock = locked && _unlockIndex == slotItem.index && unlockPrices.ContainsKey(slotItem.index);
			slotItem.isLocked = locked;
			slotItem.productionData = locked ? null : instance.productionData;
			// A slot emptied by a collect must not go on counting down.
			if (slotItem.productionData == null)
			{
				slotItem.StopCount();
			}
		}
	}

	private void ApplyHighlight()
	{
		if (!_contentReady || _highlightMaterialId == -1)
		{
			return;
		}

		SupplierMaterialSlotItem materialItem = listMaterialSlot.Find(m => m.itemId == _highlightMaterialId);
		if (materialItem != null)
		{
			materialItem.SetHighlight();
		}
		_highlightMaterialId = -1;
	}

	private void OnUserDataUpdate(UserData userData)
	{
		UpdateMaterialContent();
		UpdateSlotContent();
	}

	public override void PageBtnClick(Button button)
	{
		base.PageBtnClick(button);

		switch (button.name)
		{
		case "ButtonBack":
		case "ButtonClose":
			ClosePage();
			break;
		}
	}

	public override void ClosePage(PageTransitionAniType transitionType = PageTransitionAniType.PlayTogether)
	{
		if (closePageCallback != null)
		{
			closePageCallback(this);
		}

		if (IsTutorialAt(TutorialClose))
		{
			Singleton<TutorialManager>.Instance.TutorialNext();
		}

		base.ClosePage(transitionType);
	}

	/// <summary>
	/// Buys the material into the lowest free open slot. The coins and the required items are
	/// checked here and taken by the server; the slot fills when its reply arrives. In the tutorial
	/// the order is only made on this side, with nothing paid.
	/// </summary>
	public void OnMaterialClick(SupplierMaterialSlotItem materialItem)
	{
		DessertAudio.Instance.PlayDefualtButtonClickSound();

		SupplierInfoData info = Singleton<GameDataManager>.Instance.GetSupplierInfoDataByIndex(materialItem.index);
		if (info == null)
		{
			return;
		}

		UserData user = Singleton<GameDataManager>.Instance.userData;
		SupplierInstanceData instance = user.listSupplierInstance.OrderBy(si => si.index).FirstOrDefault(si => si.productionData == null);
		if (instance == null)
		{
			ShowMessage(string.Format(Localization.Get("lblFullTitle"), Localization.Get("lblSupplierSlot")), string.Format(Localization.Get("lblFullMsg"), Localization.Get("lblSupplierSlot")));
			return;
		}

		int duration = user.GetAfterSkillSupplierDuration(info);

		if (IsTutorialAt(TutorialBuyFirst) || IsTutorialAt(TutorialBuySecond))
		{
			instance.productionData = new ProductionData(materialItem.itemId, info.amount, duration, Singleton<GameDataManager>.Instance.serverTime + duration);
			Singleton<TutorialManager>.Instance.stepParam["item_id_" + instance.index] = materialItem.itemId.ToString();
			instance.ItemUpdateCallback();
			UpdateSlotContent();
			Singleton<TutorialManager>.Instance.TutorialNext();
			return;
		}

		if (user.coin < info.cost)
		{
			ShowRedirect(string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kCoin)), "payment_coin");
			return;
		}

		foreach (KeyValuePair<int, int> pair in info.dictRequireItem)
		{
			ItemInstanceData held = user.GetItemInstanceDataByItemId(pair.Key);
			if (held == null || held.amount < pair.Value)
			{
				ShowMessage(string.Format(Localization.Get("lblCurrencyNotEnough"), Localization.Get("lblMaterial")), string.Empty);
				return;
			}
		}

		Dictionary<string, string> keyValue = new Dictionary<string, string>();
		keyValue.Add("index", instance.index.ToString());
		keyValue.Add("item_id", materialItem.itemId.ToString());
		DessertRequest.Instance.CallAPI(DessertURL.SUPPLIER_PRODUCE_API, keyValue, this, true, true, true);
	}

	/// <summary>
	/// The whole delivery, doubled when the slot doubles, must fit in the fridge. The goods are
	/// added at once and the server is told; the tutorial's deliveries stay on this side.
	/// </summary>
	public void OnCollect(SupplierBuySlotItem slotItem)
	{
		UserData user = Singleton<GameDataManager>.Instance.userData;
		SupplierInstanceData instance = user.listSupplierInstance.Find(si => si.index == slotItem.index);
		if (instance == null || instance.productionData == null)
		{
			return;
		}

		int amount = instance.itemDouble ? instance.productionData.amount * 2 : instance.productionData.amount;
		if (user.GetItemInstanceTotalCount(ItemData.StorageType.kFridge) + amount > user.GetMaxSizeForStorageType(ItemData.StorageType.kFridge))
		{
			PopupRedirect popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
			popup.title = string.Format(Localization.Get("lblFullTitle"), Localization.Get("lblFridge"));
			popup.message = string.Format(Localization.Get("lblFullMsg"), Localization.Get("lblFridge"));
			popup.redirectText = Localization.Get("btnRedirect_Chinese");
			popup.redirectPage = "fridge";
			popup.popupResultButton = OnPopupButtonClick;
			return;
		}

		bool tutorial = IsTutorialAt(TutorialCollectFirst) || IsTutorialAt(TutorialCollectSecond);
		instance.CollectProduct();
		if (!tutorial)
		{
			Dictionary<string, string> keyValue = new Dictionary<string, string>();
			keyValue.Add("index", instance.index.ToString());
			DessertRequest.Instance.CallAPI(DessertURL.SUPPLIER_COLLECT_API, keyValue, this, false, true, false);
		}

		DessertAudio.Instance.PlaySound("sound_6");
		SimpleBroadcastEvent.UserDataUpdated(user);

		if (tutorial)
		{
			Singleton<TutorialManager>.Instance.TutorialNext();
		}
	}

	/// <summary>
	/// One real coin per started 300 seconds left, at least 1, as a facility's speed-up.
	/// </summary>
	public void OnInstantCompleteClick(SupplierBuySlotItem slotItem)
	{
		DessertAudio.Instance.PlayDefualtButtonClickSound();

		int cost = Mathf.Max(1, Mathf.CeilToInt((float)slotItem.remainTime / 300f));
		_tempSlot = slotItem;

		PopupYesNo popupYesNo = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
		popupYesNo.title = Localization.Get("lblSpeedup");
		popupYesNo.price = cost;
		popupYesNo.priceType = CurrencyData.Type.kRealCoin;
		popupYesNo.name = "instantComplete";
		popupYesNo.popupResultButton = OnPopupButtonClick;

		// The tutorial's pointer is brought above the popup just opened.
		if (IsTutorialAt(TutorialInstantFirst) || IsTutorialAt(TutorialInstantSecond))
		{
			Singleton<TutorialManager>.Instance.OrderToTop();
			Singleton<TutorialManager>.Instance.TutorialNext();
		}
	}

	public void OnUnlockClick()
	{
		DessertAudio.Instance.PlayDefualtButtonClickSound();

		if (_unlockIndex == -1)
		{
			return;
		}

		PopupYesNo popupYesNo = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
		popupYesNo.title = Localization.Get("lblUnlockSlot");
		popupYesNo.price = Singleton<GameDataManager>.Instance.GetSupplierSlotUnlockPriceByIndex(_unlockIndex);
		popupYesNo.priceType = CurrencyData.Type.kRealCoin;
		popupYesNo.name = "unlockSlot";
		popupYesNo.popupResultButton = OnPopupButtonClick;
	}

	public void OnPopupButtonClick(PopupPage popup, Button button)
	{
		if (popup.GetType() == typeof(PopupYesNo))
		{
			PopupYesNo popupYesNo = popup as PopupYesNo;
			if (button.name != "ButtonConfirm")
			{
				_tempSlot = null;
				return;
			}

			UserData user = Singleton<GameDataManager>.Instance.userData;
			if (popupYesNo.name == "instantComplete" && _tempSlot != null)
			{
				// In the tutorial the real coins are taken and the delivery finished on this side.
				if (IsTutorialAt(TutorialConfirmFirst) || IsTutorialAt(TutorialConfirmSecond))
				{
					SupplierInstanceData instance = user.listSupplierInstance.Find(si => si.index == _tempSlot.index);
					if (instance != null && instance.productionData != null)
					{
						user.realCoin -= popupYesNo.price;
						instance.productionData.collectTime = Singleton<GameDataManager>.Instance.serverTime;
						SimpleBroadcastEvent.UserDataUpdated(user);
					}
					Singleton<TutorialManager>.Instance.TutorialNext();
				}
				else if (user.realCoin >= popupYesNo.price)
				{
					Dictionary<string, string> keyValue = new Dictionary<string, string>();
					keyValue.Add("index", _tempSlot.index.ToString());
					keyValue.Add("real_coin", popupYesNo.price.ToString());
					DessertRequest.Instance.CallAPI(DessertURL.SUPPLIER_INSTANT_COMPLETE_API, keyValue, this, true, true, true);
				}
				else
				{
					ShowRedirect(string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kRealCoin)), "payment_gem");
				}
				_tempSlot = null;
			}
			else if (popupYesNo.name == "unlockSlot")
			{
				if (user.realCoin >= popupYesNo.price)
				{
					Dictionary<string, string> keyValue = new Dictionary<string, string>();
					keyValue.Add("index", _unlockIndex.ToString());
					DessertRequest.Instance.CallAPI(DessertURL.SUPPLIER_UNLOCK_SLOT_API, keyValue, this, true, true, true);
				}
				else
				{
					ShowRedirect(string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kRealCoin)), "payment_gem");
				}
			}
		}
		else if (popup.GetType() == typeof(PopupRedirect))
		{
			PopupRedirect popupRedirect = popup as PopupRedirect;
			if (button.name == "ButtonRedirect")
			{
				if (popupRedirect.redirectPage.Contains("payment"))
				{
					InAppPaymentPage inAppPaymentPage = OpenPage(PageManager.pageResourcesPath + "InAppPaymentPage", PageTransitionAniType.PlayTogether, false) as InAppPaymentPage;
					inAppPaymentPage.displayTap = popupRedirect.redirectPage.Contains("gem") ? InAppPaymentPage.DisplayTab.REAL_COIN : InAppPaymentPage.DisplayTab.COIN;
				}
				else if (popupRedirect.redirectPage.Contains("fridge"))
				{
					OpenPage(PageManager.pageResourcesPath + "FridgePage", PageTransitionAniType.PlayTogether, false);
				}
			}
		}
	}

	/// <summary>
	/// Every supplier reply may carry the player's slots and items; both are merged in, and the
	/// user data broadcast redraws this page and the header. Failed replies only log: the request
	/// layer has shown the error, and nothing was changed here before the reply.
	/// </summary>
	RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
	{
		switch (request.url)
		{
		case DessertURL.SUPPLIER_PRODUCE_API:
		case DessertURL.SUPPLIER_COLLECT_API:
		case DessertURL.SUPPLIER_INSTANT_COMPLETE_API:
		case DessertURL.SUPPLIER_UNLOCK_SLOT_API:
			if (jsonNode["error_code"].AsInt == 0)
			{
				UserData user = Singleton<GameDataManager>.Instance.userData;
				if (jsonNode["data"]["supplier_slot_arr"] != null)
				{
					user.UpdateSupplierInstance(jsonNode["data"]["supplier_slot_arr"]);
					foreach (SupplierInstanceData instance in user.listSupplierInstance)
					{
						instance.ItemUpdateCallback();
					}
				}
				if (jsonNode["data"]["item_instance_arr"] != null)
				{
					user.UpdateItemInstance(jsonNode["data"]["item_instance_arr"]);
				}
				SimpleBroadcastEvent.UserDataUpdated(user);
			}
			else
			{
				Debug.Log(request.url + " : " + request.apiErrorCode);
			}
			break;
		}

		return RequestCallbackResult.Continue;
	}

	private bool IsTutorialAt(int step)
	{
		TutorialManager tManager = Singleton<TutorialManager>.Instance;
		return tManager.IsTutorial() && tManager.tutorialStep == Supplier && tManager.CurrentStep() == step;
	}

	private void ShowMessage(string title, string message)
	{
		ConfirmMessagePopupPage popup = PageManager.OpenPopup(Singleton<Dorretra.Config.DorretraConfigManager>.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal) as ConfirmMessagePopupPage;
		popup.title = title;
		popup.message = message;
	}

	private void ShowRedirect(string title, string redirectPage)
	{
		PopupRedirect popupRedirect = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
		popupRedirect.title = title;
		popupRedirect.redirectText = Localization.Get("btnRedirectPayment_Chinese");
		popupRedirect.redirectPage = redirectPage;
		popupRedirect.popupResultButton = OnPopupButtonClick;
	}
}
