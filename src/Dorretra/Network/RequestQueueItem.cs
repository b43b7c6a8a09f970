/*
 * Holds one queued HTTP request together with the outcome of its latest attempt. The constructor
 * stores the target, form fields, listener and popup flags, then resets the result. GetWWW builds
 * the Unity WWW request. After it finishes, SetResult reads the response, parses the JSON, decides
 * whether the data hook and listener run, and records a RequestCallbackResult. Pending marks a
 * failed attempt: a transport error, an unparsable body, or a positive API error code without
 * forceCallback. ClearResult puts the item back into its not-done state.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System;


namespace Dorretra.Network
{
	public class RequestQueueItem
	{
		/// <summary>
		/// When true, GetWWW replaces the production API prefix in url with the development one; a
		/// url without that prefix is sent unchanged.
		/// </summary>
		static public bool isDevel = false;
		public string url;
		public Dictionary<string, string> parameters;
		public IRequestCallBack callbackListener;
		public bool showLoadingPopup;
		public bool autoCloseLoadingPopup;
		public bool showErrorPopup;
		/// <summary>
		/// When set, a positive error_code no longer yields Pending, so updateDataAction and the
		/// listener still run.
		/// </summary>
		public bool forceCallback;

		bool _isDone = false;
		RequestCallbackResult _requestCallbackResult = RequestCallbackResult.Continue;
		string _connectionError;
		string _rawJson;
		JSONNode _jsonNode;
		int _apiErrorCode;
		string _apiErrorDescription;

        public RequestQueueItem(string url, Dictionary<string, string> parameters, IRequestCallBack callbackListener, bool showLoadingPopup = true, bool showErrorPopup = true, bool autoCloseLoadingPopup = true)
		{
			this.url = url;
			// A null argument becomes an empty dictionary, so the loops over parameters.Keys never
			// meet null.
			if(parameters == null)
			{
				this.parameters = new Dictionary<string, string>();
			} else {
				this.parameters = parameters;
			}
			this.callbackListener = callbackListener;
			this.showLoadingPopup = showLoadingPopup;
			this.autoCloseLoadingPopup = autoCloseLoadingPopup;
			this.showErrorPopup = showErrorPopup;

			ClearResult();
		}

		public bool isDone{
			get{
				return _isDone;
			}
		}
		public RequestCallbackResult requestCallbackResult{
			get{
				return _requestCallbackResult;
			}
		}
		public string connectionError{
			get{
				return _connectionError;
			}
		}
		public string rawJson{
			get{
				return _rawJson;
			}
		}
		public JSONNode jsonNode{
			get{
				return _jsonNode;
			}
		}
		public int apiErrorCode{
			get{
				return _apiErrorCode;
			}
		}
		public string apiErrorDescription{
			get{
				return _apiErrorDescription;
			}
		}

		/// <summary>
		/// Logs the request, then adds every parameter as a form field; a WWW built with a form is
		/// sent as a POST.
		/// </summary>
		public WWW GetWWW()
		{
			PrintRequestLog();
			WWWForm wwwForm = null;
			if(parameters != null)
			{
				wwwForm = new WWWForm();
				foreach(string key in parameters.Keys)
				{
					wwwForm.AddField(key, parameters[key]);
				}
			}

			if(wwwForm != null)
			{
				return new WWW(isDevel ? url.Replace("https://restaurant.example/api/", "http://devel.restaurant.example/api/") : url, wwwForm);
			} else {
				return new WWW(isDevel ? url.Replace("https://restaurant.example/api/", "http://devel.restaurant.example/api/") : url);
			}
		}

		/// <summary>
		/// Classifies a finished WWW, stores the result in requestCallbackResult and returns it;
		/// isDone is set on every path.
		/// </summary>
		public RequestCallbackResult SetResult(WWW www, Action<string, Dictionary<string, string>, JSONNode> updateDataAction = null)
		{
			_connectionError = www.error;

			if(string.IsNullOrEmpty(_connectionError))
			{
				_rawJson = www.text;
				_jsonNode = JSON.Parse(_rawJson);
				if(_jsonNode == null)
				{
					// An unparsable body is reported like a transport failure, so connectionError
					// is non-empty.
					_connectionError = "Invalid response";
					_requestCallbackResult = RequestCallbackResult.Pending;
					_isDone = true;
					PrintResultLog();
					return _requestCallbackResult;
				}
				// With SimpleJSON, a missing error_code reads as 0, which counts as success.
				_apiErrorCode = jsonNode["error_code"].AsInt;
				if(jsonNode["error_description"] != null)
				{
					_apiErrorDescription = (string)jsonNode["error_description"];
				} else {
					_apiErrorDescription = string.Empty;
				}
				// For example, error_code 3 with forceCallback false gives Pending and runs
				// neither the data hook nor the listener.
				if(apiErrorCode > 0 && !forceCallback)
				{
					_requestCallbackResult = RequestCallbackResult.Pending;
				} else {
					// The data node reaches updateDataAction before the listener is called.
					if(_jsonNode["data"] != null && updateDataAction != null)
					{
						updateDataAction(url, parameters, _jsonNode["data"]);
					}

					if(callbackListener != null)
					{
						_requestCallbackResult = callbackListener.ProcessRequestCallback(this, jsonNode);
					} else {
						_requestCallbackResult = RequestCallbackResult.Continue;
					}
				}
			} else {
				_requestCallbackResult = RequestCallbackResult.Pending;
			}

			_isDone = true;

			PrintResultLog();


			return _requestCallbackResult;
		}

		/// <summary>
		/// Restores the flags, parsed node, error code and connection error to their starting
		/// values.
		/// </summary>
		public void ClearResult()
		{
			_requestCallbackResult = RequestCallbackResult.Continue;
			_isDone = false;
			_jsonNode = null;
			_apiErrorCode = 0;
			_connectionError = null;
		}

		public void PrintRequestLog()
		{
			if(Debug.isDebugBuild)
			{
				string paramString = string.Empty;
				foreach(string key in parameters.Keys)
				{
					// Values of token and push_token are masked in the log.
					string value = (key == "token" || key == "push_token") ? "***" : parameters[key];
					paramString += "{" + key + "," + value + "} ";
				}
				Debug.Log(string.Format("WWW Request: \"{0}\"  param: ({1}) ", url, paramString));
			}
		}

		public void PrintResultLog()
		{
			if(Debug.isDebugBuild)
			{
				if(isDone)
				{
					if(string.IsNullOrEmpty(_connectionError))
					{
						Debug.Log(string.Format("WWW Request: \"{0}\" Result: {1} ", url, _rawJson));
					} else {
						Debug.Log(string.Format("WWW Request Failed: \"{0}\" Error: {1} ", url, _connectionError));
					}
				} else {
					Debug.Log(string.Format("WWW Request: \"{0}\" has not done yet", url));
				}
			}
		}
	}
}
