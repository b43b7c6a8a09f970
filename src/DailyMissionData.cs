/*
 * Holds a daily mission's progress, target amount, claimed flag and rewards. Its name and
 * description are fetched from localized tables, with keys built from the mission id.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System;

public class DailyMissionData : BaseData
{
    public int progress;
    public int amount;
    public bool isClaimed;
	public List<RewardData> listRewardData = new List<RewardData>();

	public bool canClaim {
		get {
			// Needs progress exactly equal to amount. A progress value above amount also gives
			// false.
			return this.progress == this.amount && !this.isClaimed;
		}
	}

	public string name {
		get {
			return Singleton<AssetManager>.Instance.LocalizationGet (AssetBundleLangType.DailyMissionData, "dailymission_name_" + this.id);
		}
	}

	public string description {
		get {
			// If the text has a {0} placeholder, the target amount is filled in, so a text "Serve
			// {0} dishes" with amount 5 becomes "Serve 5 dishes".
			string tempStr = Singleton<AssetManager>.Instance.LocalizationGet (AssetBundleLangType.DailyMissionData, "dailymission_des_" + this.id);
			if (tempStr.Contains ("{0}")) {
				return string.Format (tempStr, this.amount);
			} else {
				return tempStr;
			}
		}
	}

    public DailyMissionData(JSONNode jsonNode) : base(jsonNode)
    {
		this.progress = jsonNode ["p"].AsInt;
		this.amount = jsonNode ["a"].AsInt;
		// Only 1 counts as claimed. Any other number reads as false.
		this.isClaimed = jsonNode ["c"].AsInt == 1;

		foreach (JSONNode rewardNode in jsonNode["rd"].AsArray)
        {
            RewardData rewardData = new RewardData(rewardNode);
            this.listRewardData.Add(rewardData);
        }
    }
}
