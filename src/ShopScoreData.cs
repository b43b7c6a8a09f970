/*
 * Builds one shop score level record from a JSON node, filling absent optional fields with
 * defaults: -1 for the shop id and start and end times, the current level for max level, and a
 * null reward when no reward type is given.
 */
using System;
using UnityEngine;
using SimpleJSON;


[Serializable()]
public class ShopScoreData
{
    public int shopId;
    public int level;
    public int maxLevel;
    public int requireScore;
    public int score;
    public int startAt;
    public int endAt;

    public RewardData rewardData;

    public ShopScoreData(JSONNode jsonNode)
    {
        if (jsonNode["shop_score_id"] != null)
        {
            shopId = jsonNode["shop_score_id"].AsInt;
        }
        else
        {
            shopId = -1;
        }
        this.level = jsonNode["level"].AsInt;
        // Without max_level the record caps at its own level. For example, level 3 gives maxLevel
        // 3.
        if(jsonNode["max_level"] != null)
        {
            maxLevel = jsonNode["max_level"].AsInt;
        }
        else
        {
            maxLevel = level;
        }
        this.requireScore = jsonNode["require_score"].AsInt;
        this.score = jsonNode["score"].AsInt;
        if (jsonNode["start_at"] != null)
        {
            this.startAt = jsonNode["start_at"].AsInt;
        }
        else
        {
            this.startAt = -1;
        }
        if (jsonNode["end_at"] != null)
        {
            this.endAt = jsonNode["end_at"].AsInt;
        }
        else
        {
            this.endAt = -1;
        }

        // Only reward_type is checked for presence; reward_id and reward_amount are read alongside
        // it without their own checks.
        if (jsonNode["reward_type"] != null)
        {
            rewardData = new RewardData(RewardData.GetRewardTypeFromString((string)jsonNode["reward_type"]), jsonNode["reward_id"].AsInt, jsonNode["reward_amount"].AsInt);
        }
        else
        {
            rewardData = null;
        }
    }
}
