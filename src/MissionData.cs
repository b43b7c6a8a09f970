/*
 * Models a mission built either from a JSON node or from explicit values, holding its rewards and
 * sub-missions and answering progress, completion and change questions about them. GetProgress,
 * IsFinish and GetUnclaimedSubmissionCount derive their answers from the sub-mission list.
 * IsNewUpdateMissionData compares a freshly received copy against this one. HasNewTag and
 * MarkAsOldTag read and clear a "new" flag kept in PlayerPrefs, under a key whose prefix depends
 * on the mission type.
 */
using System.Collections.Generic;
using SimpleJSON;
using System;
using UnityEngine;

[System.Serializable]
public class MissionData : BaseData
{
    public enum MissionType
    {
        MainMission,
        TimeLimitSideMission,
        SideMission,
        EventMission,
        NpcMission
    }

    /// <summary>
    /// Main and time-limit keys get the mission id appended; the side-mission key is used as is, so
    /// all side missions share one flag.
    /// </summary>
    public const string MainMissionPrefix = "MainMission_";
    public const string SideMissionPrefix = "SideMission";
    public const string TimeLimitSideMissionPrefix = "TimeLimitMission_";

    public MissionType missionType;
    public int storyId;
    public int staffIconId;
    public int unlockLv;
    public List<RewardData> rewardList;
    public List<SubMissionData> subMissionList;

    public MissionData(MissionType missionType, JSONNode jsonNode) : base(jsonNode) {
        this.missionType = missionType;
        // Only main and event missions carry a story; the others store -1.
        if (missionType == MissionType.MainMission || missionType == MissionType.EventMission) {
            this.storyId = jsonNode["story_id"].AsInt;
        }
        else {
            storyId = -1;
        }
        this.staffIconId = jsonNode["staff_icon_id"].AsInt;
        this.unlockLv = jsonNode["unlock_lv"].AsInt;
        rewardList = new List<RewardData>();
        // Missing reward or sub-mission arrays leave the lists empty rather than null, so later
        // loops can run over them.
        if (jsonNode["reward_arr"] != null) {
            
            foreach (JSONNode reward in jsonNode["reward_arr"].AsArray) {
                rewardList.Add(new RewardData(reward));
            }
        }
        subMissionList = new List<SubMissionData>();
        if (jsonNode["sub_mission_arr"] != null) {
            foreach (JSONNode subMission in jsonNode["sub_mission_arr"].AsArray) {
                // Each sub-mission is given the mission id, read after the base constructor has
                // run.
                subMissionList.Add(new SubMissionData(this.id, subMission));
            }
        }
    }


     /// <summary>
     /// Builds a mission without the JSON base constructor: the id is set here, rewards start empty
     /// and sub-missions come from a bare array node, which may be null.
     /// </summary>
     public MissionData(MissionType missionType, int id, int storyId, int staffIconId, int unlockLv, JSONNode subMissionNode) 
     {
        this.missionType = missionType;
        this.id = id;
        this.storyId = storyId;
        this.staffIconId = staffIconId;
        this.unlockLv = unlockLv;
        rewardList = new List<RewardData>();
        subMissionList = new List<SubMissionData>();
        if (subMissionNode != null) {
            foreach (JSONNode subMission in subMissionNode.AsArray) {
                subMissionList.Add(new SubMissionData(id, subMission));
            }
        }
     }

     public MissionData()
     {
     }

    /// <summary>
    /// Averages each sub-mission's fraction done, so every sub-mission weighs the same whatever its
    /// target; for example 3 of 6 and 1 of 1 give (0.5 + 1) / 2 = 0.75. With no sub-missions it
    /// reports 0.
    /// </summary>
    public virtual float GetProgress()
    {
        if (subMissionList == null || subMissionList.Count == 0)
        {
            return 0f;
        }
        float progress = 0f;
        foreach (var sub in subMissionList)
        {
            progress += (float)sub.progress / (float)sub.requirementAmount;
        }
        progress /= (float)subMissionList.Count;
        return progress;
    }

    /// <summary>
    /// A mission with no sub-missions counts as not finished; otherwise every sub-mission must be
    /// finished.
    /// </summary>
    public bool IsFinish()
    {
        bool isFinish = true;
        if (subMissionList == null || subMissionList.Count == 0)
        {
            isFinish = false;
            return isFinish;
        }
        for (int i = 0; i < subMissionList.Count; i++)
        {
            if (!subMissionList[i].finishMission)
            {
                isFinish = false;
                break;
            }
        }
        return isFinish;
    }

    /// <summary>
    /// Counts sub-missions that are finished but whose reward has not yet been claimed.
    /// </summary>
    public int GetUnclaimedSubmissionCount()
    {
        int count = 0;
        foreach (var sub in subMissionList)
        {
            if (sub.finishMission && sub.isClaimed == false)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Returns true only when both copies share id and type and newData differs in a way that
    /// matters for that type; event and NPC missions always give false.
    /// </summary>
    public bool IsNewUpdateMissionData(MissionData newData)
    {
        if (this.id == newData.id && this.missionType == newData.missionType)
        {
            switch (this.missionType)
            {
                case MissionType.MainMission:
                    if (this.staffIconId != newData.staffIconId || this.unlockLv != newData.unlockLv || this.storyId != newData.storyId)
                    {
                        return true;
                    }
                    // Main missions whose own fields match still go on to the sub-mission check of
                    // the side-mission case.
                    goto case MissionType.SideMission;

                case MissionType.SideMission:
                    // Sub-missions present here but absent from newData do not count as a change.
                    foreach (var newSub in newData.subMissionList)
                    {
                        var sub = this.subMissionList.Find((d) => { return d.id == newSub.id; });
                        // Any sub-mission in newData that is missing here or has changed makes the
                        // mission new.
                        if (sub == null || sub.missionType != newSub.missionType ||
                            sub.requirement != newSub.requirement || sub.requirementAmount != newSub.requirementAmount)
                        {
                            return true;
                        }
                    }
                    break;

                case MissionType.TimeLimitSideMission:
                    // Both objects are cast to TimeLimitMissionData, so time-limit missions have
                    // to be instances of that subclass; the change counts only when the status
                    // moves from "cd" to "start".
                    var timeLimitMission = (TimeLimitMissionData)this;
                    var timeLimitMissionNew = (TimeLimitMissionData)newData;
                    if (timeLimitMission.status == "cd" && timeLimitMissionNew.status == "start")
                    {
                        return true;
                    }
                    break;
            }
        }
        return false;
    }

    /// <summary>
    /// Writes 0 to the mission's flag key, which HasNewTag then reads as not new; event and NPC
    /// missions have no key and are left untouched.
    /// </summary>
    public void MarkAsOldTag()
    {
        switch (this.missionType)
        {
            case MissionType.MainMission:
            {
                PlayerPrefs.SetInt(MainMissionPrefix + this.id, 0);
                PlayerPrefs.Save();
                break;
            }
            case MissionType.SideMission:
            {
                PlayerPrefs.SetInt(SideMissionPrefix, 0);
                PlayerPrefs.Save();
                break;
            }
            case MissionType.TimeLimitSideMission:
            {
                PlayerPrefs.SetInt(TimeLimitSideMissionPrefix + this.id, 0);
                PlayerPrefs.Save();
                break;
            }
        }
    }

    /// <summary>
    /// Reports new only when the player's level has reached unlockLv and the stored flag is exactly
    /// 1; an absent key reads as -1, so a mission never flagged is not new.
    /// </summary>
    public bool HasNewTag()
    {
        if (Singleton<GameDataManager>.Instance.userData.level >= this.unlockLv)
        {
            switch(this.missionType)
            {
                case MissionType.MainMission:
                {
                    return (PlayerPrefs.GetInt(MainMissionPrefix + this.id, -1) == 1);
                }
                case MissionType.SideMission:
                {
                    return (PlayerPrefs.GetInt(SideMissionPrefix, -1) == 1);
                }
                case MissionType.TimeLimitSideMission:
                {
                    return (PlayerPrefs.GetInt(TimeLimitSideMissionPrefix + this.id, -1) == 1);
                }
            }
        }
        return false;
    }
}
