/*
 * Parses a food truck mission with its level, optional rewards, status, end time and a list of
 * sub-missions, where each sub-mission names an item, an amount, coin and exp rewards and a
 * completed flag.
 */
using System.Collections.Generic;
using SimpleJSON;
using System;

[Serializable]
public class FoodTruckMissionData : BaseData
{
    public int level;
    public int rewardFriendPoint;
    public int rewardRealCoin;
    public int rewardItemId;
    public int rewardItemAmount;
    public string status;
    public double endAt;
    public List<FoodTruckSubMissionData> listSubMission;

    public FoodTruckMissionData(JSONNode jsonNode) : base(jsonNode)
    {
		this.level = jsonNode["level"].AsInt;
		// Each optional reward is stored as -1 when its key is absent. A present key with value 0
		// stays 0, so -1 and 0 mean different things.
		if (jsonNode["reward_friend_point"] != null)
        {
			this.rewardFriendPoint = jsonNode["reward_friend_point"].AsInt;
        }
        else
        {
            this.rewardFriendPoint = -1;
        }
		if (jsonNode["reward_real_coin"] != null)
        {
			this.rewardRealCoin = jsonNode["reward_real_coin"].AsInt;
        }
        else
        {
            this.rewardRealCoin = -1;
        }
		if (jsonNode["reward_item_id"] != null)
        {
			this.rewardItemId = jsonNode["reward_item_id"].AsInt;
        }
        else
        {
            this.rewardItemId = -1;
        }
		if (jsonNode["reward_item_amount"] != null)
        {
			this.rewardItemAmount = jsonNode["reward_item_amount"].AsInt;
        }
        else
        {
            this.rewardItemAmount = -1;
        }
		this.status = jsonNode["status"];
		this.endAt = jsonNode["end_at"].AsDouble;
		this.listSubMission = new List<FoodTruckSubMissionData>();
		// The list is always created. A missing sub_mission_arr leaves it empty.
		foreach (JSONNode subMissionNode in jsonNode["sub_mission_arr"].AsArray)
        {
            FoodTruckSubMissionData subMissionData = new FoodTruckSubMissionData(subMissionNode);
            this.listSubMission.Add(subMissionData);
        }
    }
}

[Serializable]
public class FoodTruckSubMissionData : BaseData
{
    public int rewardCoin;
    public int rewardExp;
    public int itemId;
    public int amount;
    public bool completed;

    public FoodTruckSubMissionData(JSONNode jsonNode) : base(jsonNode)
    {
		this.rewardCoin = jsonNode["reward_coin"].AsInt;
		this.rewardExp = jsonNode["reward_exp"].AsInt;
		this.itemId = jsonNode["item_id"].AsInt;
		this.amount = jsonNode["amount"].AsInt;
		// Only an exact 1 counts as complete.
		this.completed = jsonNode["is_complete"].AsInt == 1;
    }
}
