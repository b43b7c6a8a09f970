/*
 * Reads a daily login campaign's name, the player's current progress and its rewards, grouped by
 * day key into lists of DailyLoginRewardData.
 */
using System.Collections.Generic;
using SimpleJSON;

public class DailyLoginData : BaseData
{
	public int progress;
    public string name;
    public Dictionary<int, List<DailyLoginRewardData>> dictDailyLoginRewardData = new Dictionary<int, List<DailyLoginRewardData>>();

	/// <summary>
	/// True only when some reward list is keyed by the current progress value.
	/// </summary>
	public bool show {
		get {
			return this.dictDailyLoginRewardData.ContainsKey (progress);
		}
	}

	public DailyLoginData (JSONNode jsonNode) : base(jsonNode)
    {
		this.progress = jsonNode ["progress"].AsInt;
        this.name = jsonNode["name"];
        // Each key of the "reward" object must parse as an int, or int.Parse throws. Keys such as
        // "1" and "01" both map to 1, so Dictionary.Add would throw on the second.
        JSONClass jsonReward = jsonNode["reward"].AsObject;

        if (jsonReward != null)
        {
            foreach (string key in jsonReward.GetKeys())
            {
                List<DailyLoginRewardData> list = new List<DailyLoginRewardData>();
                foreach (JSONNode rewardNode in jsonReward[key].AsArray)
                {
                    DailyLoginRewardData dailyLoginRewardData = new DailyLoginRewardData(rewardNode);
                    list.Add(dailyLoginRewardData);
                }

                this.dictDailyLoginRewardData.Add(int.Parse(key), list);
            }
        }
    }


}
