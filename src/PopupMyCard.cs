/*
 * Runs a purchase from a popup: the confirm button sends the selected product to the server to get
 * a trade sequence, with this popup as the request callback. A successful reply hands its auth
 * code and sandbox flag to the Android payment SDK class created in Awake, and passes this
 * GameObject's name as the receiver. PayCompleted and PayCancel close the loading popup and show
 * an SDK dialog with the outcome.
 */
using SolneNo.Localization;
using SolneNo.UI_Page;
using Dorretra.Network;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupMyCard : PopupPage, IRequestCallBack
{
	public Text textTitle;
	public Text textMessage;
	public Dropdown dropDown;

	private List<MyCardProductData> _listMyCard;
	/// <summary>
	/// Java SDK class handle created in Awake; every SDK call in this popup goes through it.
	/// </summary>
	private AndroidJavaClass _MyCardSDK;

	public PopupMyCard()
	{
	}

	public string title
	{
		set
		{
			if (textTitle != null)
			{
				textTitle.text = value;
			}
		}
	}

	public string message
	{
		set
		{
			if (textMessage != null)
			{
				textMessage.text = value;
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();

		_listMyCard = null;
		// The dropdown is cleared first, and options are built as name, product type and amount in
		// list order, so the dropdown value lines up with _listMyCard indexes.
		dropDown.ClearOptions();
		if (_listMyCard != null && _listMyCard.Count > 0)
		{
			var options = new List<string>();
			for(int i=0;i<_listMyCard.Count;i++)
			{
				var data = _listMyCard[i];
				options.Add(data.name+": "+data.productType.ToString()+"x"+data.amount);
			}
			dropDown.AddOptions(options);
			dropDown.value = 0;
		}

		_MyCardSDK = new AndroidJavaClass("tw.com.mycard.paymentsdk.unity.MyCardSDK");
	}

	public override void ButtonClick(Button button)
	{
		base.ButtonClick(button);

		switch (button.name)
		{
			case "ButtonConfirm":
				var index = dropDown.value;
				// The selected index is bounds-checked, so with no list or an empty list nothing
				// is sent.
				if (_listMyCard != null && index >= 0 && index < _listMyCard.Count)
				{
					var data = _listMyCard[index];
					Dictionary<string, string> argsDictionary2 = new Dictionary<string, string>();
					argsDictionary2.Add("payment_type", string.Empty);
					argsDictionary2.Add("product_name", data.productType.ToString());
					argsDictionary2.Add("amount", data.name);
					Singleton<DessertRequest>.Instance.CallAPI(DessertURL.MYCARD_GET_TRADE_SEQ, argsDictionary2, this, true, true, false);
				}
				break;
		}
	}

	RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
	{
		switch (request.url)
		{
			case DessertURL.MYCARD_GET_TRADE_SEQ:
				Debug.Log("PopupMyCard MYCARD_GET_TRADE_SEQ rawJson:" + request.rawJson);
				// The payment starts only when error_code is 0 and data is present; otherwise the
				// reply is ignored, and Continue is returned either way.
				if (jsonNode["error_code"].AsInt == 0 && jsonNode["data"] != null)
				{
					var AuthCode = (string)jsonNode["data"]["AuthCode"];
					var SandBoxMode = (string)jsonNode["data"]["SandBoxMode"];
					Debug.Log(string.Format("PopupMyCard Call Sdk Receiver:\"{0}\" SandBoxMode:\"{1}\" AuthCode:\"{2}\"", name, SandBoxMode, AuthCode));
					_MyCardSDK.CallStatic("SetIsTestServer", SandBoxMode);
					_MyCardSDK.CallStatic("StartPayment", name, AuthCode);
				}
				break;
		}
		return RequestCallbackResult.Continue;
	}

	public void PayCompleted(string result)
	{
		Debug.Log(string.Format("PopupMyCard MyCardSdk PayCompleted 1 result:\"{0}\"", result));
		var node = JSON.Parse(result);
		// The loading popup is closed before the result is checked, so it also closes when the
		// result string does not parse and the method returns early.
		if (PageManager.loadingPopup != null)
		{
			PageManager.ClosePopup(PageManager.loadingPopup);
		}
		if (node == null)
		{
			return;
		}
		var returnCode = (string)node["returnCode"];
		var payResult = (string)node["payResult"];
		
		Debug.Log(string.Format("PopupMyCard MyCardSdk PayCompleted 2 returnCode:\"{0}\" payResult:\"{1}\"", returnCode, payResult));
		_MyCardSDK.CallStatic("ShowDialog", "PayCompleted", result);
	}

	public void PayCancel(string result)
	{
		if (PageManager.loadingPopup != null)
		{
			PageManager.ClosePopup(PageManager.loadingPopup);
		}
		_MyCardSDK.CallStatic("ShowDialog", "Notification", "PayCancel");
	}
}
