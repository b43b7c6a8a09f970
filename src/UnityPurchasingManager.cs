using System;
using System.Collections.Generic;
using Dorretra.Config;
using Dorretra.Network;
using SimpleJSON;
using SolneNo.Localization;
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The game's side of Unity IAP: registers the products of the IAP config and of the server's
/// payment list, starts purchases, and has the game server verify each receipt before the purchase
/// is confirmed to the store.
/// </summary>
public class UnityPurchasingManager : Singleton<UnityPurchasingManager>, IStoreListener, IRequestCallBack
{
	IStoreController _storeController;
	bool _initializing = false;
	bool _debugLog = false;
	string _initError;
	Product _purchasingProduct;
	Action<bool> _onPurchaseFinish;

	/// <summary>
	/// Called when a store setup ends, with the error, or an empty string when it worked.
	/// </summary>
	public Action<string> onInitComplete;

	public bool isInited
	{
		get { return _storeController != null; }
	}

	public string initError
	{
		get { return _initError; }
	}

	public bool isInitFailed
	{
		get { return !string.IsNullOrEmpty(_initError); }
	}

	public void SetDebugLog(bool debugLog)
	{
		_debugLog = debugLog;
	}

	/// <summary>
	/// Starts the store setup unless it is done or running. A setup that failed before is tried again
	/// with the products known now.
	/// </summary>
	public void Init()
	{
		if (isInited || _initializing)
		{
			return;
		}

		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		DorretraSDKConfig config = Singleton<DorretraConfigManager>.Instance.config;
		if (config != null && config.IAPConfig != null)
		{
			foreach (DorretraIAPConfigItem item in config.IAPConfig.iapItemList)
			{
				if (item != null && !string.IsNullOrEmpty(item.productId))
				{
					builder.AddProduct(item.productId, item.productType);
				}
			}
		}
		foreach (PaymentItemData data in Singleton<GameDataManager>.Instance.listPaymentItem)
		{
			if (!string.IsNullOrEmpty(data.productID))
			{
				builder.AddProduct(data.productID, ProductType.Consumable);
			}
		}

		_initializing = true;
		_initError = null;
		Log("Init");
		UnityPurchasing.Initialize(this, builder);
	}

	public Product GetProductByID(string productId)
	{
		if (_storeController == null || string.IsNullOrEmpty(productId))
		{
			return null;
		}
		return _storeController.products.WithID(productId);
	}

	public Product[] GetAllProducts()
	{
		if (_storeController == null)
		{
			return null;
		}
		return _storeController.products.all;
	}

	/// <summary>
	/// Buys one product. The callback, if any, gets whether the purchase was paid and verified.
	/// </summary>
	public void PurchaseProduct(string productId, Action<bool> onPurchaseFinish)
	{
		Product product = GetProductByID(productId);
		if (product == null || !product.availableToPurchase || _purchasingProduct != null)
		{
			PurchaseFailureReason reason = !isInited ? PurchaseFailureReason.PurchasingUnavailable : _purchasingProduct != null ? PurchaseFailureReason.ExistingPurchasePending : PurchaseFailureReason.ProductUnavailable;
			Log("PurchaseProduct " + productId + " failed: " + reason);
			if (onPurchaseFinish != null)
			{
				onPurchaseFinish(false);
			}
			ShowPurchaseError(reason);
			return;
		}

		Log("PurchaseProduct " + productId);
		_purchasingProduct = product;
		_onPurchaseFinish = onPurchaseFinish;
		_storeController.InitiatePurchase(product);
	}

	void FinishPurchase(bool success)
	{
		Action<bool> callback = _onPurchaseFinish;
		_purchasingProduct = null;
		_onPurchaseFinish = null;
		if (callback != null)
		{
			callback(success);
		}
	}

	void ShowPurchaseError(PurchaseFailureReason reason)
	{
		if (PageManager.loadingPopup != null)
		{
			PageManager.ClosePopup(PageManager.loadingPopup, 0.3f);
		}
		DorretraSDKConfig config = Singleton<DorretraConfigManager>.Instance.config;
		if (config != null && config.popupAPIError != null)
		{
			ConfirmMessagePopupPage popup = PageManager.OpenPopup(config.popupAPIError, 0.3f) as ConfirmMessagePopupPage;
			popup.title = Localization.Get("lblPurchaseFailT");
			popup.message = Localization.Get("lblPurchaseFail_" + reason);
		}
	}

	void Log(string message)
	{
		if (_debugLog)
		{
			Debug.Log("UnityPurchasingManager " + message);
		}
	}

	#region IStoreListener
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		_initializing = false;
		_storeController = controller;
		_initError = null;
		Log("OnInitialized: " + controller.products.all.Length + " products");
		if (onInitComplete != null)
		{
			onInitComplete(string.Empty);
		}
		// The products can be bought now, so the pages that list them are refreshed.
		SimpleBroadcastEvent.GameDataPaymentItemUpdate();
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		_initializing = false;
		_initError = error.ToString();
		Log("OnInitializeFailed: " + _initError);
		if (onInitComplete != null)
		{
			onInitComplete(_initError);
		}
	}

	/// <summary>
	/// A paid purchase stays pending in the store until the game server has verified its receipt.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		Product product = e.purchasedProduct;
		Log("ProcessPurchase " + product.definition.id);
		_purchasingProduct = product;

		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("product_id", product.definition.id);
		parameters.Add("transaction_id", product.transactionID);
		parameters.Add("receipt", product.receipt);
		Singleton<DessertRequest>.Instance.CallAPI(DessertURL.API_PAYMENT_VERIFY_RECEIPT, parameters, this, true, true, true);
		return PurchaseProcessingResult.Pending;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Log("OnPurchaseFailed " + (product != null ? product.definition.id : string.Empty) + ": " + failureReason);
		FinishPurchase(false);
		if (failureReason == PurchaseFailureReason.UserCancelled)
		{
			if (PageManager.loadingPopup != null)
			{
				PageManager.ClosePopup(PageManager.loadingPopup, 0.3f);
			}
		}
		else
		{
			ShowPurchaseError(failureReason);
		}
	}
	#endregion

	RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
	{
		if (request.url == DessertURL.API_PAYMENT_VERIFY_RECEIPT)
		{
			bool verified = jsonNode["error_code"].AsInt == 0;
			if (verified && _storeController != null)
			{
				_storeController.ConfirmPendingPurchase(GetProductByID(request.parameters["product_id"]));
			}
			Log("Verify receipt: " + (verified ? "ok" : "rejected"));
			FinishPurchase(verified);
		}
		return RequestCallbackResult.Continue;
	}
}
