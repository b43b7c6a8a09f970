/*
 * Parses one lucky draw prize from abbreviated keys: "t" holds the reward type, "ii" the item id
 * and "a" the amount.
 */
using UnityEngine;
using SimpleJSON;

public class DailyLuckyDrawData : BaseData
{
	public int id;
    public RewardData.RewardType rewardType;
	public int itemId;
    public int amount;

    public DailyLuckyDrawData(JSONNode jsonNode) : base(jsonNode)
    {
        this.id = jsonNode["id"].AsInt;
		this.rewardType = RewardData.GetRewardTypeFromString (jsonNode ["t"]);
		this.itemId = jsonNode ["ii"].AsInt;
		this.amount = jsonNode ["a"].AsInt;
    }
}
