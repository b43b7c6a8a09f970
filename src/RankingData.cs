/*
 * Parses the ranking response into typed objects. RankingData is the entry point: it hands the
 * ranking_detail node to both ScoreRankingListData and FriendPointRankingListData, and it reads
 * the player's latest score and friend points from user_update. Each list reads the player's own
 * rank and an array of ranked users built on RankingUserBaseData. RankingRewardData separately
 * turns a reward tier's JSON object into a list of RewardData by inspecting its keys.
 */
using SimpleJSON;
using System.Collections.Generic;
using System;

public class FriendPointRankingListData
{
    public int myRank;
    /// <summary>
    /// The list is created with the object, so it stays empty rather than null when no array is
    /// present.
    /// </summary>
    public List<FriendPointRankingUserData> listRankingUserData = new List<FriendPointRankingUserData>();

    public FriendPointRankingListData(JSONNode jsonNode)
    {
        myRank = jsonNode["my_friend_point_ranking"].AsInt;
        // The array is read only when the node really is a JSONArray, so any value that is not an
        // array, including a missing one, leaves the list empty.
        if (jsonNode["friend_point_ranking_arr"].GetType() == typeof(JSONArray))
        {
            var rankingDataArr = jsonNode["friend_point_ranking_arr"].AsArray;
            foreach (JSONNode node in rankingDataArr)
            {
                FriendPointRankingUserData rankingUserData = new FriendPointRankingUserData(node);
                listRankingUserData.Add(rankingUserData);
            }
        }
    }
}

public class FriendPointRankingUserData : RankingUserBaseData
{
    public int friendPoints;

    public FriendPointRankingUserData(JSONNode jsonNode) : base(jsonNode)
    {
        friendPoints = jsonNode["friend_points"].AsInt;
    }
}

public class RankingData
{
    // 剩餘時間
    public double remainTime;
    // 上次結算時自己的排名
    public int myLastRank;
    // 得分排行榜
    public ScoreRankingListData scoreRankingListData;
    // 友情值排行榜
    public FriendPointRankingListData friendPointRankingListData;

    /// <summary>
    /// Filled from user_update and left at 0 when that node is absent, just as the ranking fields
    /// keep their defaults without ranking_detail.
    /// </summary>
    public int rankingScore;
    public int rankingFriendPoint;

    public RankingData(JSONNode jsonNode)
    {
        if (jsonNode["ranking_detail"] != null)
        {
            JSONNode rankingDetailNode = jsonNode["ranking_detail"];
            // 剩餘時間
            remainTime = rankingDetailNode["remain_time"].AsDouble;
            // 上次結算時自己的排名
            myLastRank = rankingDetailNode["my_last_rank"].AsInt;

            // Both lists read from the same ranking_detail node, each using its own rank and array
            // keys.
            scoreRankingListData = new ScoreRankingListData(rankingDetailNode);
            friendPointRankingListData = new FriendPointRankingListData(rankingDetailNode);
        }
        if (jsonNode["user_update"] != null) {
            JSONNode userUpdateNode = jsonNode["user_update"];
            rankingScore = userUpdateNode["ranking_score"].AsInt;
            rankingFriendPoint = userUpdateNode["ranking_friend_point"].AsInt;
        }
    }
}

public class RankingRewardData : BaseData
{
    /// <summary>
    /// Read from the to key; the same object's other keys are scanned for rewards below.
    /// </summary>
    public int to;
    public List<RewardData> listRewardData = new List<RewardData>();

    public RankingRewardData(JSONNode jsonNode) : base(jsonNode)
    {
        this.to = jsonNode["to"].AsInt;
        // Every key of the tier object is checked; keys that name no reward, such as to, fall
        // through the switch and are skipped, and rewards are added in key order.
        var keyNamesNode = jsonNode.AsObject;
        if (keyNamesNode != null)
        {
           foreach (string keyName in keyNamesNode.GetKeys())
            {
                switch (keyName)
                {
                    case "coin":
                    case "real_coin":
                    case "friend_point":
                    case "coupon_1":
                    case "coupon_2":
                    case "coupon_3":
                    case "exp":
                        {
                            // Currency keys become currency rewards whose id is the numeric value
                            // of the CurrencyData type and whose amount is the key's value.
                            AddRewardData(RewardData.RewardType.kCurrency, (int)CurrencyData.GetTypeByString(keyName), keyNamesNode[keyName].AsInt);
                            break;
                        }

                    case "item":
                        {
                            // Item, staff and cloth values are objects mapping ids to amounts; for
                            // example "item": {"12": 3} adds an item reward with id 12 and amount
                            // 3. Each id key must be numeric, or int.Parse throws.
                            var itemNode = jsonNode["item"].AsObject;
                            if (itemNode != null)
                            {
                                foreach (string itemId in itemNode.GetKeys())
                                {
                                    AddRewardData(RewardData.RewardType.kItem, int.Parse(itemId), itemNode[itemId].AsInt);
                                }
                            }
                            break;
                        }

                    case "staff":
                        {
                            var staffNode = jsonNode["staff"].AsObject;
                            if (staffNode != null)
                            {
                                foreach (string staffId in staffNode.GetKeys())
                                {
                                    AddRewardData(RewardData.RewardType.kStaff, int.Parse(staffId), staffNode[staffId].AsInt);
                                }
                            }
                            break;
                        }

                    case "cloth":
                        {
                            var clothNode = jsonNode["cloth"].AsObject;
                            if (clothNode != null)
                            {
                                foreach (string clothId in clothNode.GetKeys())
                                {
                                    AddRewardData(RewardData.RewardType.kCloth, int.Parse(clothId), clothNode[clothId].AsInt);
                                }
                            }
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Appends one reward to listRewardData; called once per currency key and once per nested id.
    /// </summary>
    void AddRewardData(RewardData.RewardType type, int id, int amount)
    {
        var rewardData = new RewardData(type, id, amount);
        listRewardData.Add(rewardData);
    }
}

public class RankingUserBaseData : BaseData
{ 
    public int gameUserId;
    public int rank;
    public string name;
    public string fbId;

    public RankingUserBaseData(JSONNode jsonNode) : base(jsonNode)
    {
        gameUserId = jsonNode["game_user_id"].AsInt;
        rank = jsonNode["rank"].AsInt;
        name = jsonNode["name"];
        // Users without fb_id get an empty string rather than null.
        if (jsonNode["fb_id"] != null)
        {
            fbId = jsonNode["fb_id"];
        }
        else
        {
            fbId = string.Empty;
        }        
    }

    private static int SortByRank(RankingUserBaseData p1, RankingUserBaseData p2)
    {
        return p1.rank.CompareTo(p2.rank);
    }
}

public class ScoreRankingListData
{
    public int myRank;
    public List<ScoreRankingUserData> listRankingUserData = new List<ScoreRankingUserData>();

    public ScoreRankingListData(JSONNode jsonNode)
    {
        myRank = jsonNode["my_score_ranking"].AsInt;
        // Same array check as the friend-point list, applied to score_ranking_arr.
        if (jsonNode["score_ranking_arr"].GetType() == typeof(JSONArray))
        {
            var rankingDataArr = jsonNode["score_ranking_arr"].AsArray;
            foreach (JSONNode node in rankingDataArr)
            {
                ScoreRankingUserData rankingUserData = new ScoreRankingUserData(node);
                listRankingUserData.Add(rankingUserData);
            }
        }
    }
}

public class ScoreRankingUserData : RankingUserBaseData
{
    public int score;

    public ScoreRankingUserData(JSONNode jsonNode) : base(jsonNode)
    {
        score = jsonNode["score"].AsInt;
    }
}
