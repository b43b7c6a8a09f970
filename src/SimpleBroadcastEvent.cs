using System.Collections.Generic;

/// <summary>
/// Static events for game-wide changes; each raiser does nothing when no one is subscribed.
/// </summary>
public static class SimpleBroadcastEvent
{
	public delegate void OnUserDataUpdate(UserData userData);
	public static event OnUserDataUpdate eventOnUserDataUpdate;
	public static void UserDataUpdated(UserData userData)
	{
		if (eventOnUserDataUpdate != null)
			eventOnUserDataUpdate(userData);
	}

	public delegate void OnChangeLanguage();
	public static event OnChangeLanguage eventOnChangeLanguage;
	public static void ChangeLanguage()
	{
		if (eventOnChangeLanguage != null)
			eventOnChangeLanguage();
	}

	public delegate void OnSetEditMode(bool edit);
	public static event OnSetEditMode eventOnSetEditMode;
	public static void SetEditMode(bool edit)
	{
		if (eventOnSetEditMode != null)
			eventOnSetEditMode(edit);
	}

	/// <summary>
	/// Raised after a request's reply has updated the game data, with the request's URL and
	/// parameters.
	/// </summary>
	public delegate void OnRequestCompleteSetup(string url, Dictionary<string, string> parma);
	public static event OnRequestCompleteSetup eventOnRequestCompleteSetup;
	public static void RequestCompleteSetup(string url, Dictionary<string, string> parma)
	{
		if (eventOnRequestCompleteSetup != null)
			eventOnRequestCompleteSetup(url, parma);
	}

	public delegate void OnReLoginUpdate();
	public static event OnReLoginUpdate eventOnReLoginUpdate;
	public static void ReLoginUpdate()
	{
		if (eventOnReLoginUpdate != null)
			eventOnReLoginUpdate();
	}

	public delegate void OnPaymentItemDataUpdate();
	public static event OnPaymentItemDataUpdate eventOnPaymentItemDataUpdate;
	public static void GameDataPaymentItemUpdate()
	{
		if (eventOnPaymentItemDataUpdate != null)
			eventOnPaymentItemDataUpdate();
	}
}
