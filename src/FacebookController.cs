using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// The game's side of the Facebook SDK: init, login with read permissions, logout, and profile
/// pictures cached per user id. Every outcome is raised through FacebookControllerEvent.
/// </summary>
public class FacebookController : Singleton<FacebookController>
{
	static readonly List<string> readPermissions = new List<string>() { "public_profile", "email", "user_friends" };

	public bool debug = false;

	bool _initializing = false;
	readonly Dictionary<string, Texture2D> _profilePics = new Dictionary<string, Texture2D>();
	readonly HashSet<string> _loadingPics = new HashSet<string>();

	public bool IsInitialized
	{
		get { return FB.IsInitialized; }
	}

	public bool IsLoggedIn
	{
		get { return FB.IsInitialized && FB.IsLoggedIn; }
	}

	/// <summary>
	/// Initialises the SDK once; a second call while it runs is ignored, and a call after it is done
	/// reports success again.
	/// </summary>
	public void Init()
	{
		if (FB.IsInitialized)
		{
			FacebookControllerEvent.InitSuccess();
			return;
		}
		if (_initializing)
		{
			return;
		}
		_initializing = true;
		FB.Init(OnInitComplete);
	}

	void OnInitComplete()
	{
		_initializing = false;
		if (FB.IsInitialized)
		{
			Log("Init success");
			FB.ActivateApp();
			FacebookControllerEvent.InitSuccess();
		}
		else
		{
			Log("Init failed");
			FacebookControllerEvent.InitFailed();
		}
	}

	public void LogInWithReadPermissions()
	{
		if (!FB.IsInitialized)
		{
			FacebookControllerEvent.LoginFailed("Facebook is not initialized");
			return;
		}
		FB.LogInWithReadPermissions(readPermissions, OnLoginResult);
	}

	void OnLoginResult(ILoginResult result)
	{
		if (result.Cancelled)
		{
			Log("Login Cancelled");
			FacebookControllerEvent.LoginFailed("Cancelled");
		}
		else if (!string.IsNullOrEmpty(result.Error))
		{
			Log("Login Error: " + result.Error);
			FacebookControllerEvent.LoginFailed(result.Error);
		}
		else if (FB.IsLoggedIn)
		{
			Log("Login success: " + AccessToken.CurrentAccessToken.UserId);
			FacebookControllerEvent.LoginSuccess();
		}
		else
		{
			FacebookControllerEvent.LoginFailed("Login failed");
		}
	}

	public void Logout()
	{
		if (FB.IsLoggedIn)
		{
			FB.LogOut();
		}
		Log("Logout");
		FacebookControllerEvent.Logout();
	}

	/// <summary>
	/// True once the picture of this user is cached. Otherwise the picture starts loading (once), and
	/// onProfilePicLoaded tells when it has come.
	/// </summary>
	public bool IsProfilePicReady(string fbId, bool normalSize = false)
	{
		if (string.IsNullOrEmpty(fbId))
		{
			return false;
		}
		if (_profilePics.ContainsKey(PicKey(fbId, normalSize)))
		{
			return true;
		}
		LoadProfilePic(fbId, normalSize);
		return false;
	}

	public Texture2D GetProfilePic(string fbId, bool normalSize = false)
	{
		Texture2D texture = null;
		if (!string.IsNullOrEmpty(fbId))
		{
			_profilePics.TryGetValue(PicKey(fbId, normalSize), out texture);
		}
		return texture;
	}

	static string PicKey(string fbId, bool normalSize)
	{
		return fbId + (normalSize ? "/normal" : "/square");
	}

	void LoadProfilePic(string fbId, bool normalSize)
	{
		string key = PicKey(fbId, normalSize);
		if (!FB.IsInitialized || _loadingPics.Contains(key))
		{
			return;
		}
		_loadingPics.Add(key);
		FB.API("/" + fbId + "/picture?type=" + (normalSize ? "normal" : "square"), HttpMethod.GET, delegate (IGraphResult result) {
			_loadingPics.Remove(key);
			if (!string.IsNullOrEmpty(result.Error) || result.Texture == null)
			{
				Log("Profile picture of " + fbId + " failed: " + result.Error);
				return;
			}
			_profilePics[key] = result.Texture;
			FacebookControllerEvent.ProfilePicLoaded(fbId, result.Texture);
		});
	}

	void Log(string message)
	{
		if (debug)
		{
			Debug.Log("FacebookController " + message);
		}
	}
}
