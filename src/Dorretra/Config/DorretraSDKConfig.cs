using UnityEngine;

using SolneNo.AssetBundles2;
using SolneNo.UI_Page;

namespace Dorretra.Config
{
	/// <summary>
	/// Asset holding store, in-app purchase, bundle download and popup settings, loaded by
	/// DorretraConfigManager.
	/// </summary>
	public class DorretraSDKConfig : ScriptableObject
	{
		public static string LANDING_SCENE = "main";

		/// <summary>
		/// PlayerPrefs key names for the stored user credentials.
		/// </summary>
		public static string USER_ID_PREF = "DORRETRA_USER_ID_PREF";
		public static string USER_PW_PREF = "DORRETRA_USER_PW_PREF";

		public DorretraUnityIAPConfig IAPConfig;

		public string iOSAppID = string.Empty;

		public string assetBundleUrl = string.Empty;
		public LoadingPopupPage popupAPILoading;

		public ConfirmMessagePopupPage popupAPIError;
	}//End of class
}//End of namespace
