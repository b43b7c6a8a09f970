/*
 * Parses a food street event: its reward list, score totals, mission limit, time window and its
 * missions keyed by their index. The open and remaining-time checks read the server time from
 * GameDataManager.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class FoodStreetData : BaseData
{
    public int maxScores;
    public int currentScores;
    public int missionlimit;
    public int completedCount;
    public double startAt;
    public double endAt;
    public bool isRewarded;
	public List<RewardData> listRewardData = new List<RewardData>();
	public Dictionary<int, FoodStreetMissionData> dicFoodStreetMissionData = new Dictionary<int, FoodStreetMissionData> ();

	public float remainTime {
		get {
			// Becomes negative after the event ends.
			return (float)(this.endAt - Singleton<GameDataManager>.Instance.serverTime);
		}
	}
		
	public bool isOpen {
		get {
			// Includes startAt but excludes endAt.
			return (Singleton<GameDataManager>.Instance.serverTime >= this.startAt && Singleton<GameDataManager>.Instance.serverTime < this.endAt);
		}
	}

	public FoodStreetData(JSONNode jsonNode) : base(jsonNode)
    {
        foreach (JSONNode rewardNode in jsonNode["r"].AsArray)
        {
            RewardData rewardData = new RewardData(RewardData.GetRewardTypeFromString(rewardNode["t"]), rewardNode["i"].AsInt, rewardNode["a"].AsInt);
            this.listRewardData.Add(rewardData);
        }
        this.maxScores = jsonNode["ms"].AsInt;
        this.currentScores = jsonNode["s"].AsInt;
        this.missionlimit = jsonNode["ml"].AsInt;
        this.completedCount = jsonNode["c"].AsInt;
        this.startAt = jsonNode["sa"].AsDouble;
        this.endAt = jsonNode["ea"].AsDouble;
        this.isRewarded = jsonNode["ir"].AsInt == 0 ? false : true;
        foreach (JSONNode missionNode in jsonNode["ma"].AsArray)
        {
            FoodStreetMissionData tempFoodStreetMissionData = new FoodStreetMissionData(missionNode);
            // Missions are keyed by index, so two with the same index make Dictionary.Add throw.
            dicFoodStreetMissionData.Add(tempFoodStreetMissionData.index, tempFoodStreetMissionData);
        }
    }
}

/// <summary>
/// One food street mission: its score, index, start time, coin and exp rewards, and up to four
/// required items mapped from item id to amount.
/// </summary>
public class FoodStreetMissionData : BaseData
{
    public int score;
    public int index;
    public double startAt;
    public int rewardCoin;
    public int rewardExp;
	public Dictionary<int, int> missionItemsDic = new Dictionary<int, int> ();

    public FoodStreetMissionData (JSONNode jsonNode) : base(jsonNode)
    {
        this.score = jsonNode["s"].AsInt;
        this.index = jsonNode["i"].AsInt;
        for (int i = 1; i <= 4; i++)
        {
            // Slots 1 to 4 are checked. A slot is kept when its item id node is not equal to
            // "null" and its amount is nonzero. A repeated item id makes Add throw.
            if (jsonNode["ii" + i] != "null" && jsonNode["a" + i].AsInt != 0)
            {
                this.missionItemsDic.Add(jsonNode["ii" + i].AsInt, jsonNode["a" + i].AsInt);
            }
        }
        this.startAt = jsonNode["sa"].AsDouble;
        this.rewardCoin = jsonNode["rc"].AsInt;
        this.rewardExp = jsonNode["re"].AsInt;
    }
}
