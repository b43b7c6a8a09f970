/*
 * Builds a time-limited mission from JSON with a fixed unlock level and staff icon, the server
 * status and end time, its sub-missions, and one reward made from reward_type, reward_id and
 * reward_amount. Each sub-mission receives this mission's id, which SubMissionData.parentMission
 * matches against the current time-limited mission.
 */
using UnityEngine;
using System;
using SimpleJSON;
using System.Collections.Generic;

[Serializable]
public class TimeLimitMissionData : MissionData
{
    public string status;
    public double endAt;

    public TimeLimitMissionData(JSONNode jsonNode)
    {
        this.id = jsonNode["id"].AsInt;
        this.unlockLv = 1;
        this.staffIconId = 31;
        this.missionType = MissionType.TimeLimitSideMission;

        this.status = (string)jsonNode["status"];
		this.endAt = jsonNode["end_at"].AsDouble;

		subMissionList = new List<SubMissionData>();
        if (jsonNode["sub_mission_arr"] != null)
        {
            foreach (JSONNode subMissionNode in jsonNode["sub_mission_arr"].AsArray)
            {
                subMissionList.Add(new SubMissionData(id, subMissionNode));
            }
        }

		rewardList = new List<RewardData>();
		rewardList.Add(new RewardData(
			RewardData.GetRewardTypeFromString((string)jsonNode["reward_type"]), 
			jsonNode["reward_id"].AsInt, 
			jsonNode["reward_amount"].AsInt));
    }
}
