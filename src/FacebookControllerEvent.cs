using System;
using UnityEngine;

/// <summary>
/// What FacebookController reports: pages add their handlers here, and the controller raises them.
/// </summary>
public static class FacebookControllerEvent
{
	public static event Action onInitSuccess;
	public static event Action onInitFailed;
	public static event Action onLoginSuccess;
	/// <summary>The SDK's error text; a login the player cancelled contains "Cancelled".</summary>
	public static event Action<string> onLoginFailed;
	public static event Action onLogout;
	/// <summary>A profile picture finished loading: the Facebook user id and the picture.</summary>
	public static event Action<string, Texture2D> onProfilePicLoaded;

	public static void InitSuccess()
	{
		if (onInitSuccess != null) onInitSuccess();
	}

	public static void InitFailed()
	{
		if (onInitFailed != null) onInitFailed();
	}

	public static void LoginSuccess()
	{
		if (onLoginSuccess != null) onLoginSuccess();
	}

	public static void LoginFailed(string error)
	{
		if (onLoginFailed != null) onLoginFailed(error);
	}

	public static void Logout()
	{
		if (onLogout != null) onLogout();
	}

	public static void ProfilePicLoaded(string fbUserId, Texture2D texture)
	{
		if (onProfilePicLoaded != null) onProfilePicLoaded(fbUserId, texture);
	}
}
