/*
 * Reads an NPC mission's time window, unlock level and rewards from abbreviated JSON keys, such as
 * sa and ea for start and end and ii with a for a reward item and its amount.
 */
using SimpleJSON;
using UnityEngine;

public class NPCMissionData : BaseData
{
    public int startAt;
    public int endAt;
    public int unlockLv;
    public int rewardCoin;
    public int rewardExp;
    public int itemId;
    public int amount;

    public NPCMissionData(JSONNode jsonNode) : base(jsonNode)
    {
        startAt = jsonNode["sa"].AsInt;
        endAt = jsonNode["ea"].AsInt;
        unlockLv = jsonNode["ul"].AsInt;
        rewardCoin = jsonNode["rc"].AsInt;
        rewardExp = jsonNode["re"].AsInt;
        itemId = jsonNode["ii"].AsInt;
        amount = jsonNode["a"].AsInt;
    }
}
