/*
 * Represents a gift record parsed from JSON with its id, kind, amount, numeric reason and sender.
 * The server's type strings are mapped to GiftType, and the reason codes are turned into localized
 * labels for display.
 */
using System;
using Dorretra.Util;
using SimpleJSON;
using SolneNo.Localization;

[Serializable]
public class GiftData : BaseData {
    public int giftId;
    public GiftType giftType;
    public int amount;
    public int reason;
    public int senderGameUserId;

    public enum GiftType
    {
        kCurrency,
        kItem,
        kStaff,
        kCloth,
        kDecoration,
        kFacility
    }

    public GiftData() { }
    public GiftData(JSONNode jsonNode) : base(jsonNode) {
        giftId = jsonNode ["gift_id"].AsInt;
        giftType = GetGiftTypeFromString((string)jsonNode ["type"]);
        amount = jsonNode ["amount"].AsInt;
        reason = jsonNode ["reason"].AsInt;
        // A missing sender id is stored as -1, so code that reads senderGameUserId can test for
        // that value.
        if (jsonNode ["sender_game_user_id"] != null) {
            senderGameUserId = jsonNode ["sender_game_user_id"].AsInt;
        } else {
            senderGameUserId = -1;
        }
    }

    /// <summary>
    /// Short server names map to the enum, such as "deco" to kDecoration and "fac" to kFacility.
    /// Any other string, including null, falls back to kItem, so "furniture" yields kItem.
    /// </summary>
    public static GiftType GetGiftTypeFromString(string s) {
        switch (s) {
        case "currency":
            return GiftType.kCurrency;
        case "item":
            return GiftType.kItem;
        case "staff":
            return GiftType.kStaff;
        case "cloth":
            return GiftType.kCloth;
        case "deco":
            return GiftType.kDecoration;
        case "fac":
            return GiftType.kFacility;
        default:
            return GiftType.kItem;
        }
    }

    /// <summary>
    /// Codes 1 through 18 each map to a label key. Any other code returns the same system label as
    /// code 6.
    /// </summary>
    public string GetReasonString() {
        switch (reason) {
        case 1:
            return Localization.Get ("lblReasonAchievement");
        case 2:
            return Localization.Get ("lblReasonDailyMission");
        case 3:
            return Localization.Get ("lblReasonFriendRequest");
        case 4:
            return Localization.Get ("lblReasonGlobalRanking");
        case 5:
            return Localization.Get ("lblReasonFriendRanking");
        case 6:
            return Localization.Get ("lblReasonSystem");
        case 7:
            return Localization.Get ("lblReasonFiveStar");
        case 8:
            return Localization.Get ("lblReasonEvent");
        case 9:
            return Localization.Get ("lblReasonAd");
        case 10:
            return Localization.Get ("lblReasonFoodTruck");
        case 11:
            return Localization.Get ("lblReasonFriendMission");
        case 12:
            return Localization.Get ("lblReasonLuckyDraw");
        case 13:
            return Localization.Get ("lblReasonDailyLuckyDraw");
        case 14:
            return Localization.Get ("lblReasonLevelUp");
        case 15:
            return Localization.Get ("lblReasonShopScoreReward");
        case 16:
            return Localization.Get ("lblMainMissionReward");
        case 17:
            return Localization.Get ("lblReasonTimeLimitMissionReward");
        case 18:
            return Localization.Get ("lblReasonPayment");
        default:
            return Localization.Get ("lblReasonSystem");
        }
    }
}
