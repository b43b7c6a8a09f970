/*
 * Seven data kinds, numbered zero to six in listed order.
 */
using UnityEngine;

public enum AssetBundleLangType
{
	StaffSkillData = 0,
    FacilityData = 1,
    StaffAndClothData = 2,
    ItemData = 3,
	DecorationData = 4,
	AchievementData = 5,
	DailyMissionData = 6
}
