/*
 * Runs a queue of HTTP API calls one at a time in a coroutine, with a shared loading popup and an
 * error popup, and also loads images and assets through a cached asset bundle. CallAPI merges base
 * parameters (user id, hashed password token, device info) into each request and appends it to the
 * queue. ProcessQueueRequest takes the head item, waits on its WWW, and passes the result to
 * RequestQueueItem.SetResult with UpdateGameData as the data hook. A Continue result drops the
 * head and moves on; any other result stops the loop and leaves that item at the head, so
 * RecallPendingRequest can retry it after the error popup closes. Firebase messaging supplies a
 * push token, which UpdateGameData tries to send once, on the first response that carries a user
 * id.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Text;
using SimpleJSON;
using Dorretra.Config;
using Dorretra.Util;
using System;
using System.Collections.Generic;
using SolneNo.UI_Page;
using UnityEngine.UI;
using SolneNo.Localization;
using UnityEngine.SceneManagement;
using Firebase;
using Firebase.Messaging;

namespace Dorretra.Network
{
	/// <summary>
	/// Generic over the MonoBehaviour type handed to Singleton&lt;T&gt;; derived classes supply the
	/// endpoint for push tokens and may override the error popup, base parameters and data
	/// handling.
	/// </summary>
	public class Request<T> : Singleton<T> where T : MonoBehaviour
	{
		/// <summary>
		/// Holds the error popup that is open now, so DestroyErrorPopup can remove it; each new
		/// error popup overwrites it.
		/// </summary>
		protected PopupPage _popupPageError;
		/// <summary>
		/// Stays UnavailableOther until Start checks Firebase.
		/// </summary>
		DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;
        public Request()
        {

        }

		/// <summary>
		/// The base getter logs an error and returns an empty string, and UpdateNotificationToken
		/// skips sending on an empty value, so push tokens are only sent by subclasses that
		/// override this.
		/// </summary>
		virtual public string updatePushTokenAPI{
			get{
				Debug.LogError ("This function must be override");
				return string.Empty;
			}
		}
			
		#region WWW
		string _lastUrl;
		Dictionary<string, string> _lastParameters;
		Action<JSONNode> _lastCallback;
		bool _lastShowLoading = false;
		bool _lastAutoCloseLoading = false;
		bool _lastShowErrorPopup = false;
		WWW _wwwAsset;
        public WWW wwwAsset
        {
            get
            {
                // Created lazily on first access and reused on later calls. The URL is the
                // configured assetBundleUrl plus ".ios.unity3d" on iPhone and ".android.unity3d"
                // on every other platform, so ".../bundle" becomes ".../bundle.android.unity3d" on
                // Android and also in the editor, loaded with cache version 0.
                if(_wwwAsset == null)
                {
                    string urlAsset = Singleton<DorretraConfigManager>.Instance.config.assetBundleUrl;
                    urlAsset += (Application.platform == RuntimePlatform.IPhonePlayer) ? ".ios.unity3d" : ".android.unity3d";
                    _wwwAsset = WWW.LoadFromCacheOrDownload(urlAsset, 0);
                }
                return _wwwAsset;
            }

            // Setting null makes the next read start a new cache-or-download.
            set { _wwwAsset = value; }
        }
		#endregion

		/// <summary>
		/// First in, first out; index 0 is the request in flight, or the one left pending after a
		/// failure.
		/// </summary>
		protected List<RequestQueueItem> _queueRequestList = new List<RequestQueueItem>();

        virtual protected void Awake()
		{
			
		}

		/// <summary>
		/// Filled by OnTokenReceived; stays null until Firebase delivers a token.
		/// </summary>
		string _pushToken;
		/// <summary>
		/// Guards UpdateGameData so the token update is tried only on the first response with a
		/// user id.
		/// </summary>
		bool _tokenSent = false;

		// Use this for initialization
		virtual protected void Start ()
        {
			_tokenSent = false;

			//check firebase
			dependencyStatus = FirebaseApp.CheckDependencies();
			if (dependencyStatus != DependencyStatus.Available) {
				// When dependencies are missing, the fix runs asynchronously and the check is
				// repeated in the continuation. If they still fail, no token handler is
				// registered, _pushToken stays null and no token is ever sent.
				FirebaseApp.FixDependenciesAsync().ContinueWith(task => {
					dependencyStatus = FirebaseApp.CheckDependencies();
					if (dependencyStatus == DependencyStatus.Available) {
						InitializeFirebase();
					} else {
						Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
					}
				});
			} else {
				InitializeFirebase();
			}
		}

        virtual protected void Update()
		{

		}	

		public void OnDestroy(){
			// Removing a handler that was never added does nothing, so this holds even when
			// Firebase never initialised.
			FirebaseMessaging.TokenReceived -= OnTokenReceived;
		}

		public RequestQueueItem currRequestItem
		{
			get
			{
				// Null when the queue is empty, which is how ProcessQueueRequest knows to stop.
				if(_queueRequestList != null && _queueRequestList.Count > 0)
				{
					return _queueRequestList[0];
				}
				return null;
			}
		}

		public List<RequestQueueItem> queueRequestList{
			get{
				return _queueRequestList;
			}
		}
		public void RemoveRequestFromQueue(RequestQueueItem requestItem)
		{
			if(_queueRequestList.Contains(requestItem))
			{
				_queueRequestList.Remove(requestItem);
			}
		}

		/// <summary>
		/// True while the coroutine runs, so CallAPI and RecallPendingRequest never start a second
		/// one and requests run strictly in order.
		/// </summary>
		protected bool _isProcessingQueueRequest = false;

		virtual public RequestQueueItem CallAPI(string url, Dictionary<string, string> parameters, IRequestCallBack callbackListener, 
			bool showLoadingPopup = true, bool showErrorPopup = true, bool autoCloseLoadingPopup = true)
		{
			// A caller's own value wins over a base value with the same key. For example,
			// UpdateNotificationToken passes user_id, which is kept, and only token, device_type,
			// device_id and app_version are added. A non-null caller dictionary is changed in
			// place.
			Dictionary<string, string> baseList = GetBaseParam;

			if(parameters != null)
			{   
				foreach(string key in baseList.Keys)
				{
					if(!parameters.ContainsKey(key))
					{   
						parameters.Add(key,baseList[key]);   
					}
				}
			} else {
				// With null parameters, the request carries the base parameters alone.
				parameters = new Dictionary<string, string>();
				foreach(string key in baseList.Keys)
				{   
					parameters.Add(key,baseList[key]);   
				}
			}

			RequestQueueItem requestItem = new RequestQueueItem(url, parameters, callbackListener, showLoadingPopup, showErrorPopup , autoCloseLoadingPopup);
			return CallAPI(requestItem);
		}


		/// <summary>
		/// Returns null for a null item without queueing anything. An item already in the queue is
		/// not added twice. An item that already finished is cleared so it runs again.
		/// </summary>
		public RequestQueueItem CallAPI(RequestQueueItem requestItem)
		{
			if(requestItem == null)
			{
				return null;
			}

			if(!_queueRequestList.Contains(requestItem))
			{
				_queueRequestList.Add(requestItem);
			}

			if(requestItem.isDone)
			{
				requestItem.ClearResult();
			}

			// Opens the loading popup only if this item asks for it, none is open, and the config
			// has a loading popup prefab.
			if(requestItem.showLoadingPopup && PageManager.loadingPopup == null && Singleton<DorretraConfigManager>.Instance.config.popupAPILoading != null)
			{
				PageManager.OpenLoadingPopup(0.3f);
			}

			// If the coroutine is already running, the new item just waits its turn in the queue.
			if(!_isProcessingQueueRequest)
			{
				StartCoroutine(ProcessQueueRequest());
			}

			return requestItem;
		}


		protected void RecallPendingRequest()
		{
			// Retries only when the head item finished with a Pending result. ClearResult resets
			// it, and the coroutine restarts if it is idle. OnCloseErrorPopupAniFinish calls this.
			if(currRequestItem != null && currRequestItem.isDone && currRequestItem.requestCallbackResult == RequestCallbackResult.Pending)
			{
				currRequestItem.ClearResult();
				if(!_isProcessingQueueRequest)
				{
					StartCoroutine(ProcessQueueRequest());
				}
			}
		}

		protected IEnumerator ProcessQueueRequest()
		{
			_isProcessingQueueRequest = true;

			RequestCallbackResult callbackResult = RequestCallbackResult.Continue;

			if(Debug.isDebugBuild)
			{
				Debug.Log(string.Format("Start ProcessQueueRequest ({0})", _queueRequestList.Count));
			}

			// Loops while each result is Continue; a failed result or an empty queue ends it.
			while(callbackResult == RequestCallbackResult.Continue)
			{
				if(currRequestItem != null)
				{
					if(currRequestItem.showLoadingPopup && PageManager.loadingPopup == null && Singleton<DorretraConfigManager>.Instance.config.popupAPILoading != null)
					{
						PageManager.OpenLoadingPopup(0.3f);
					}
					WWW www = currRequestItem.GetWWW();
					yield return www;
					// SetResult receives UpdateGameData, so response data such as a new password
					// is stored before the next request builds its parameters.
					callbackResult = currRequestItem.SetResult(www, UpdateGameData);
					if(callbackResult == RequestCallbackResult.Continue)
					{
						bool autoCloseLoading = currRequestItem.autoCloseLoadingPopup;

						if(Debug.isDebugBuild)
						{
							Debug.Log(string.Format("Complete Request. QueuedRequest({0})", _queueRequestList.Count));
						}

						RemoveRequestFromQueue(currRequestItem);

						// Keeps the loading popup open while any queued item still wants one. If
						// the finished item allows auto-close but the next item has
						// showLoadingPopup, the popup stays.
						for(int i = 0; i < _queueRequestList.Count; i++)
						{
							if(_queueRequestList[i].showLoadingPopup)
							{
								autoCloseLoading = false;
								break;
							}
						}

						if(autoCloseLoading && PageManager.loadingPopup != null)
						{
							PageManager.ClosePopup(PageManager.loadingPopup, 0.3f);
						}
					} else {
						//error
						CheckErrorAndShowErrorPopup(currRequestItem);

						if(Debug.isDebugBuild)
						{
							Debug.Log(string.Format("Stop ProcessQueueRequest QueuedRequest({0})", _queueRequestList.Count));
						}
					}

					// Disposed only after SetResult has read the response.
					www.Dispose();
				} else {					
					// An empty queue ends the loop.
					callbackResult = RequestCallbackResult.Pending;
				}
			}
			// Cleared after the loop, so the next CallAPI starts a fresh coroutine.
			_isProcessingQueueRequest = false;

			if(Debug.isDebugBuild)
			{
				Debug.Log(string.Format("End ProcessQueueRequest ({0})", _queueRequestList.Count));
			}
		}

		/// <summary>
		/// Checks a connection error first, then a positive apiErrorCode. Codes 7 and 8 set only a
		/// title from lbOldAppVersion or lbMaintenance, code 9 selects the account popup, and any
		/// other positive code is formatted into lbRequestErrorMsg. With no connection error and a
		/// code of 0 or less, the title stays empty and no popup opens.
		/// </summary>
		protected virtual void CheckErrorAndShowErrorPopup(RequestQueueItem requestItem)
		{
			if(requestItem.showErrorPopup)
			{
				string title = string.Empty, message = string.Empty;
				bool showPwdErrorPopup = false;
				if(!string.IsNullOrEmpty(requestItem.connectionError))
				{
					title = Localization.Get("lbRequestErrorTitle");
					message = Localization.Get("lbRequestErrorRecallMsg");
					if(Debug.isDebugBuild)
					{
						// In debug builds the raw connection error is appended to the message.
						message += "(" + requestItem.connectionError + ")";
					}
				} else if(requestItem.apiErrorCode > 0)
				{
                    switch(requestItem.apiErrorCode)
                    {
                        case 7:
                            title = Localization.Get("lbOldAppVersion");
                            message = string.Empty;
                            break;
                        case 8:
                            title = Localization.Get("lbMaintenance");
                            message = string.Empty;
                            break;
                        case 9:
                            showPwdErrorPopup = true;
                            break;
                        default:
                            title = Localization.Get("lbRequestErrorTitle");
                            message = string.Format(Localization.Get("lbRequestErrorMsg"), requestItem.apiErrorCode);
                            break;
                    }
				}


				if(showPwdErrorPopup)
				{
					// The popupAPIError prefab must open as a ConfirmMessagePopupPage, or these
					// casts throw. Closing this popup resets the app instead of retrying.
					_popupPageError = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal);
					((ConfirmMessagePopupPage)_popupPageError).title = "Error";
					((ConfirmMessagePopupPage)_popupPageError).message = Localization.Get("lbAccountTransferred");
					((ConfirmMessagePopupPage)_popupPageError).popupFadeOutResultButton = OnClosePwdErrorPopupAniFinish;
				} else if(title != string.Empty)
				{
					if(Debug.isDebugBuild)
					{
						Debug.Log("CallAPI " + title + "/  errorString:" + message);
					}
					// Closing this popup triggers OnCloseErrorPopupAniFinish, which retries the
					// pending request.
					_popupPageError = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal);
					((ConfirmMessagePopupPage)_popupPageError).title = title;
					((ConfirmMessagePopupPage)_popupPageError).message = message;
					((ConfirmMessagePopupPage)_popupPageError).popupFadeOutResultButton = OnCloseErrorPopupAniFinish;
				}
			}
		}

		virtual public void UpdateGameData(string url, Dictionary<string, string> parma, JSONNode jsonNode)
		{
			// Saves user.pwd, so GetPassword hashes the new value for later requests. The first
			// response with user.id tries the token update, and _tokenSent is set even if no token
			// has arrived yet. The parma argument is not read here.
			if(jsonNode["user"] != null)
			{
				if(jsonNode["user"]["pwd"] != null)
				{
					PlayerPrefs.SetString(DorretraSDKConfig.USER_PW_PREF, (string)jsonNode["user"]["pwd"]);
				}

				if((!_tokenSent) && (jsonNode["user"]["id"] != null))
				{
					_tokenSent = true;
					UpdateNotificationToken((string)jsonNode["user"]["id"]);
				}
			}
		}

		/// <summary>
		/// Any platform other than Android, including the editor, reports "ios".
		/// </summary>
		protected string GetAPIPlatformFromUnityPlatform()
		{
			if(Application.platform == RuntimePlatform.Android)
			{
				return "android";
			} else if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				return "ios";
			} else {
				return "ios";
			}
		}



        #region PUBLIC FUNCTION

        public void DestroyErrorPopup()
		{
			if(_popupPageError != null)
			{
				Destroy(_popupPageError);
				// Cleared after Destroy, so a second call does nothing.
				_popupPageError = null;
			}
		}

		virtual public void OnCloseErrorPopupAniFinish(PopupPage popup, Button button)
		{
			DestroyErrorPopup();
			RecallPendingRequest();
		}

		virtual public void OnClosePwdErrorPopupAniFinish(PopupPage popup, Button button)
		{
			DestroyErrorPopup();
			// Clears every stored preference, including the user id and password, before loading
			// the landing scene.
			PlayerPrefs.DeleteAll();
			SceneManager.LoadScene(DorretraSDKConfig.LANDING_SCENE);
		}


		/// <summary>
		/// Built fresh on each read. user_id falls back to "-1" when none is stored, and token
		/// comes from GetPassword.
		/// </summary>
		virtual protected Dictionary<string, string> GetBaseParam
		{
			get
			{
				return new Dictionary<string, string>{
					{"user_id", PlayerPrefs.GetString(DorretraSDKConfig.USER_ID_PREF, "-1")},
					{"token", GetPassword()},
					{"device_type", GetAPIPlatformFromUnityPlatform()},
					{"device_id", SystemInfo.deviceUniqueIdentifier},
					{"app_version", Util.Util.GetAppVersion()}
				};
			}
		}

		/// <summary>
		/// Caches by file name alone under persistentDataPath, so two URLs ending in the same name
		/// share one cached file. A null or empty url, or a download error, gives the "adError"
		/// sprite from the asset bundle. The callback runs only when an image was obtained.
		/// </summary>
		public IEnumerator LoadImageFromUrl(string url, Action<Texture2D> onFinishLoadImageCallback = null)
		{
			Texture2D image = null;

			if (url != null && url != string.Empty)
			{
				string justFilename = Path.GetFileName(url);
				string localName = Application.persistentDataPath + "/" + justFilename;
				if (File.Exists(localName)) {
					WWW ioWWW = new WWW("file://"+ localName );
					yield return ioWWW;
					image = ioWWW.texture;
					ioWWW.Dispose();
				}

				else{
					WWW www = new WWW(url);
					yield return www;

					if (www.error == null) {
						// The bytes are written before the texture is used, so the next call for
						// this file name reads from disk.
						File.WriteAllBytes (localName, www.bytes);
						image = www.texture;
					}
					else {
                        Sprite adError = wwwAsset.assetBundle.LoadAsset("adError", typeof(Sprite)) as Sprite;
                        image = adError.texture;
                    }
					www.Dispose();
				}
			}
			else
            {
                Sprite adError = wwwAsset.assetBundle.LoadAsset("adError", typeof(Sprite)) as Sprite;
                image = adError.texture;
            }

			if (image != null && onFinishLoadImageCallback != null)
			{
				onFinishLoadImageCallback(image);
			}
		}
		/// <summary>
		/// Sets the texture on the given RawImage and resizes it to native size. The callback runs
		/// on every path, including the fallback.
		/// </summary>
		public IEnumerator LoadImageFromUrl(RawImage _rawImage, string url, Action<RawImage> onFinishLoadImageCallback = null)
		{
			if (_rawImage != null && url != null)
			{
				string justFilename = Path.GetFileName(url);
				string localName = Application.persistentDataPath + "/" + justFilename;
				if (File.Exists(localName)) {
					WWW ioWWW = new WWW("file://"+ localName );
					yield return ioWWW;
					_rawImage.texture = ioWWW.texture;                    
					_rawImage.SetNativeSize();
					ioWWW.Dispose();
				}

				else{
					WWW www = new WWW(url);
					yield return www;

					if (www.error == null) {
						File.WriteAllBytes (localName, www.bytes);
						_rawImage.texture = www.texture;
						_rawImage.SetNativeSize();
					}
					else {
                        Sprite adError = wwwAsset.assetBundle.LoadAsset("adError", typeof(Sprite)) as Sprite;
                        _rawImage.texture = adError.texture;
                        _rawImage.SetNativeSize();
                    }
					www.Dispose();
				}
			}
			else
            {
                Sprite adError = wwwAsset.assetBundle.LoadAsset("adError", typeof(Sprite)) as Sprite;
                _rawImage.texture = adError.texture;
                _rawImage.SetNativeSize();
            }

			if (onFinishLoadImageCallback != null)
				onFinishLoadImageCallback(_rawImage);
			
		}

		/// <summary>
		/// Shows the cached copy at once, then downloads again and replaces the cache and texture
		/// only when the byte size differs. For example, a cached 10,240 bytes against 11,000 from
		/// the server rewrites the file; new content of the same size is not picked up. Textures
		/// use Repeat wrapping.
		/// </summary>
		public IEnumerator LoadImageFromUrlAutoUpdate(RawImage _rawImage, string url, Action<RawImage> onFinishLoadImageCallback = null)
		{
			if (_rawImage != null)
			{
				string justFilename = Path.GetFileName(url);
				string localName = Application.persistentDataPath + "/" + justFilename;
				if (File.Exists(localName)) {
					WWW ioWWW = new WWW("file://"+ localName );
					yield return ioWWW;
					_rawImage.texture = ioWWW.texture;
					_rawImage.texture.wrapMode = TextureWrapMode.Repeat;
					_rawImage.SetNativeSize();

					WWW www = new WWW(url);
					yield return www;
					//if url file size is different from local file size update it
					if (www.error == null && www.size != ioWWW.size) {
						File.WriteAllBytes (localName, www.bytes);
						_rawImage.texture = www.texture;
						_rawImage.texture.wrapMode = TextureWrapMode.Repeat;
						_rawImage.SetNativeSize();
					}
				}

				else{
					WWW www = new WWW(url);
					yield return www;

					if (www.error == null) {
						File.WriteAllBytes (localName, www.bytes);
						_rawImage.texture = www.texture;
						_rawImage.texture.wrapMode = TextureWrapMode.Repeat;
						_rawImage.SetNativeSize();
					}
					else {
                        Sprite adError = wwwAsset.assetBundle.LoadAsset("adError", typeof(Sprite)) as Sprite;
                        _rawImage.texture = adError.texture;
                        _rawImage.SetNativeSize();
                    }
				}
			}
			else
            {
                Sprite adError = wwwAsset.assetBundle.LoadAsset("adError", typeof(Sprite)) as Sprite;
                _rawImage.texture = adError.texture;
                _rawImage.SetNativeSize();
            }

			if (onFinishLoadImageCallback != null)
				onFinishLoadImageCallback(_rawImage);

		}

		/// <summary>
		/// Reads go through wwwAsset, so the first call starts the bundle load.
		/// </summary>
		public UnityEngine.Object LoadAssetFromAssetBundle(string _name, Type _type)
		{
			if (wwwAsset != null)
			{
				return wwwAsset.assetBundle.LoadAsset(_name, _type);
			}

			return null;
		}

		public AssetBundleRequest LoadAssetFromAssetBundleAsync(string _name, Type _type)
		{
			if (wwwAsset != null)
			{
				return wwwAsset.assetBundle.LoadAssetAsync(_name, _type);
			}

			return null;
		}

        #endregion

		virtual protected string GetPassword()
		{
			// Wraps the stored password (default "-1") in fixed text before and after, and returns
			// its Util.MD5 hash as the token base parameter.
			string pw = "SALT_PREFIX" + PlayerPrefs.GetString(DorretraSDKConfig.USER_PW_PREF, "-1") + "SALT_SUFFIX";
			return Util.Util.MD5(pw);
		}

		virtual public void UpdateNotificationToken(string userID)
		{
			// Sends only when a user id is known, a subclass supplied the endpoint, and Firebase
			// delivered a token. The request has no listener and no loading popup, but errors
			// still show a popup.
			if (userID != "-1" && updatePushTokenAPI != string.Empty &&  _pushToken != null)
			{
				Debug.Log("UpdateNotificationToken called");
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				parameters.Add ("push_token", _pushToken);
				parameters.Add ("user_id", userID);
				CallAPI (updatePushTokenAPI, parameters, null,  false, true, true);
			}
		}

		void InitializeFirebase() {
			// Paired with the removal in OnDestroy.
			FirebaseMessaging.TokenReceived += OnTokenReceived;
			Debug.Log("Firebase Messaging Initialized");
		}

		public void OnTokenReceived(object sender, TokenReceivedEventArgs token) {
			Debug.Log("Received Registration Token: " + token.Token);
			// A later token replaces the stored one but is not sent again once _tokenSent is set.
			_pushToken = token.Token;
		}

	}
}

/// <summary>
/// Logging callback for team position updates. An error_code of 0 logs success, any other code logs
/// the code and error_description, and a null node logs its own message.
/// </summary>
public class RequestBaseCallBack:MonoBehaviour
{
	public RequestBaseCallBack()
	{

	}
		
	protected void OnTeamListPositionEditDone(JSONNode jsonNode)
	{
		if(jsonNode != null)
		{
			if(jsonNode["error_code"].AsInt == 0)
			{
				Debug.Log("update team position success");
			} else {
				Debug.Log("error " +  jsonNode["error_code"].AsInt + " , error_description " +  (string)jsonNode["error_description"]);
			}
		} else {
			Debug.Log("null team syn");
		}

	}
}
