/*
 * Static getters return a game id string and a test-mode flag; nothing in the class changes
 * either, so test mode stays off.
 */
using UnityEngine;

public static class UnityAdsConfig
{
	private static string _gameId = "YOUR_UNITY_ADS_GAME_ID";
	private static bool _testMode = false;

	public static string GetGameId()
	{
		return _gameId;
	}

	public static bool IsTestMode()
	{
		return _testMode;
	}
}
