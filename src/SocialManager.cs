using System;
using UnityEngine;

/// <summary>
/// The platform's game service (Game Center, Play Games) through Unity's Social API: sign-in, the
/// achievements screen, and reporting the player's achievement progress to it.
/// </summary>
public class SocialManager : Singleton<SocialManager>
{
	public bool isAuthenticate
	{
		get { return Social.localUser.authenticated; }
	}

	/// <summary>
	/// The callback gets whether sign-in worked.
	/// </summary>
	public void Authenticate(Action<bool> callback)
	{
		Social.localUser.Authenticate(delegate (bool success) {
			Debug.Log("SocialManager Authenticate: " + success);
			if (callback != null)
			{
				callback(success);
			}
		});
	}

	public void ShowAchievement()
	{
		Social.ShowAchievementsUI();
	}

	/// <summary>
	/// Reports the progress of every achievement the user has, in percent, so the service matches
	/// the game. Nothing is sent before sign-in or before the user is loaded.
	/// </summary>
	public void CheckAchievementVersion()
	{
		if (!isAuthenticate || Singleton<GameDataManager>.Instance.userData == null)
		{
			return;
		}
		foreach (AchievementData data in Singleton<GameDataManager>.Instance.userData.listAchievement)
		{
			double percent = data.isCompleted || data.amount <= 0 ? 100.0 : Math.Min(100.0, 100.0 * data.progress / data.amount);
			Social.ReportProgress("achievement_" + data.id, percent, null);
		}
	}
}
