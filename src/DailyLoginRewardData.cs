/*
 * Parses one daily login reward: its day number, plus a RewardData built from the type string,
 * item id and amount.
 */
using UnityEngine;
using SimpleJSON;

public class DailyLoginRewardData : BaseData
{
	public int day;
    public RewardData rewardData;

    public DailyLoginRewardData(JSONNode jsonNode) : base(jsonNode)
    {
		this.day = jsonNode ["day"].AsInt;
		this.rewardData = new RewardData (RewardData.GetRewardTypeFromString(jsonNode["type"]), jsonNode["item_id"].AsInt, jsonNode["amount"].AsInt);
    }
}
