/*
 * A test screen that creates an account or logs in through DessertRequest, then opens a chosen
 * scene. Button clicks call CreateAccount or Login, which post to the server with this object as
 * the callback. ProcessRequestCallback picks its action from the request URL. When an account is
 * created, the user id held in GameDataManager is saved to PlayerPrefs and the screen is
 * refreshed. When a login succeeds, a coroutine loads loadSceneName. Each step is written, newest
 * first, to an on-screen log that has a length limit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SimpleJSON;
using System;
using Dorretra.Network;
using Dorretra.Config;
using Dorretra.Util;
using System.Collections.Generic;

public class DemoCreateAccountScene : MonoBehaviour, IRequestCallBack
{
	public Text versionText;
	public InputField inputUserId;
	public Text logText;

	public Button loadSceneBtn;
	[HideInInspector]
	public string loadSceneName = string.Empty;

	private string log = string.Empty;
	public int maxLogLength = 10000;

	void Awake()
	{
		this.UpdateContent();
	}

	// Use this for initialization
	void Start()
	{
		versionText.text = "ver: " + Dorretra.Util.Util.GetAppVersion();
	}

	// Update is called once per frame
	void Update()
	{

	}

	private void CreateAccount()
	{
		Debug.Log("Begin CreateAccount");
		Dictionary<string, string> postData = new Dictionary<string, string>();
		postData.Add("user_name", "Dorretra");
		postData.Add("language", "zh-HK");
		Singleton<DessertRequest>.Instance.CallAPI(DessertURL.USER_CREATE_API, postData, this);
	}

	private void Login()
	{
		Debug.Log("Begin Login");
		Dictionary<string, string> postData = new Dictionary<string, string>();
		Singleton<DessertRequest>.Instance.CallAPI(DessertURL.USER_LOGIN_API, postData, this);
	}

	private void UpdateContent()
	{
		DebugLog("UpdateContent");
		// A stored value of "-1" means no account is saved, so the load button stays disabled
		// until an id is written.
		string userId = PlayerPrefs.GetString(DorretraSDKConfig.USER_ID_PREF, "-1");
		inputUserId.text = userId;
		loadSceneBtn.interactable = userId != "-1";
	}

	#region Public Events
	public void OnButtonClick(Button button)
	{
		// The button is chosen by its GameObject name, so renaming a button in the scene stops its
		// action from running.
		switch (button.name)
		{
			case "CreateAccountBtn":
				CreateAccount();
				break;
			case "LogInBtn":
				Login();
				break;
		}
	}
	#endregion

	#region Dorretra API Callback
	RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
	{
		DebugLog("ProcessRequestCallback(" + request.url + ") jsonNode:" + jsonNode.ToString());
		switch (request.url)
		{
			case DessertURL.LIST_GLOBAL_DATA:
				if (jsonNode["error_code"].AsInt == 0)
				{
					SerializableGlobalData.UpdateItemData(-1, jsonNode["data"]);
					DebugLog("Update GLOBAL DATA Success");
					UpdateContent();
				}
				else
				{
					DebugLog("ProcessRequestCallback error_code:" + jsonNode["error_code"].AsInt);
				}
				break;
			case DessertURL.USER_CREATE_API:
				if (jsonNode["error_code"].AsInt == 0)
				{
					// The saved id comes from GameDataManager's userData, not from a field in this
					// response.
					PlayerPrefs.SetString(DorretraSDKConfig.USER_ID_PREF, Singleton<GameDataManager>.Instance.userData.id.ToString());
					PlayerPrefs.Save();
					UpdateContent();
					DebugLog("Create Account Success");
				}
				else
				{
					DebugLog("ProcessRequestCallback error_code:" + jsonNode["error_code"].AsInt);
				}
				break;
			case DessertURL.USER_LOGIN_API:
				if (jsonNode["error_code"].AsInt == 0)
				{
					DebugLog("Load Scene:" + loadSceneName);

					// The next scene only loads when the response has a "data" node; its
					// "versions" child is passed on.
					if (jsonNode["data"] != null)
					{
						StartCoroutine(FinishLoginStep(jsonNode["data"]["versions"]));
					}
				}
				else
				{
					DebugLog("ProcessRequestCallback error_code:" + jsonNode["error_code"].AsInt);
				}
				break;
			default:
				break;
		}
		// Every URL and every error code returns Continue.
		return RequestCallbackResult.Continue;
	}
	#endregion

	private IEnumerator FinishLoginStep(JSONNode versionNode)
	{
		// The version setup and scene load wait one frame, so they run after this callback has
		// returned.
		yield return null;
		Singleton<AssetManager>.Instance.SetupVersion(versionNode);
		Singleton<AssetManager>.Instance.ReleaseAndLoadScene(loadSceneName, Singleton<GameDataManager>.Instance.GetLoadResourceData());
	}

	public void DebugLog(string log)
	{
		// Each entry gets a short-time prefix and is put in front, so the newest lines appear at
		// the top.
		this.log = string.Format("({0}){1}", DateTime.Now.ToShortTimeString(), log) + "\n" + this.log;
		if (this.log.Length > maxLogLength)
		{
			// Cutting at maxLogLength removes the oldest text from the end. For example, a
			// 10050-character log loses its last 50 characters when the limit is 10000.
			this.log = this.log.Remove(maxLogLength, this.log.Length - maxLogLength);
		}
		Debug.Log(log);
		logText.text = this.log;
	}
}
