/*
 * Turns an achievement's JSON record into its progress, level, type and reward list, and uses
 * those values to build an icon file name and to look up localized text by id. For example, type 3
 * at level 2 gives the file name "ach_icon_3_2".
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class AchievementData : IconData {
    public int progress;
	public bool isCompleted;
    public int level;
	public int amount;
	public int type;
	public List<RewardData> listRewardData = new List<RewardData>();
	
	public AchievementData(JSONNode jsonNode) : base(jsonNode) {
		this.amount = jsonNode["amount"].AsInt;
        this.progress = jsonNode["progress"].AsInt;
        // The server sends completion as a number, and only the value 1 counts as complete.
        this.isCompleted = jsonNode["is_complete"].AsInt == 1;
        this.level = jsonNode["level"].AsInt;
        this.type = jsonNode["type"].AsInt;
		// Each entry in "reward_arr" becomes one RewardData, kept in the same order as the array.
		foreach (JSONNode jsonRewardNode in jsonNode["reward_arr"].AsArray) {
			RewardData rewardData = new RewardData(jsonRewardNode);
			this.listRewardData.Add(rewardData);
		}
	}

	public override string fileName {
		get {
			return this.prefix + this.type + "_" + this.level;
		}
	}

	public override string prefix {
		get {
			return "ach_icon_";
		}
	}

	public override string iconPath {
		get {
			return "Texture/Icon/Achievement/";
		}
	}

	public bool canClaim {
		get {
            // This needs exact equality, so progress that is above amount also returns false.
            return this.progress == this.amount && !this.isCompleted;
		}
	}

	public string name {
		get {
			return Singleton<AssetManager>.Instance.LocalizationGet(AssetBundleLangType.AchievementData, "Achievement_name_" + this.id);
		}
	}

	public string description {
		get {
			string des = Singleton<AssetManager>.Instance.LocalizationGet(AssetBundleLangType.AchievementData, "Achievement_des_" + this.id);
			// The amount is only substituted when the text has a {0} placeholder. For example,
			// "Serve {0} cakes" with an amount of 50 becomes "Serve 50 cakes".
			if (des.Contains("{0}")) {
				return string.Format(des, this.amount);
			} else {
				return des;
			}
		}
	}
}
