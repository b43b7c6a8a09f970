/*
 * Describes a timed multiplier event, such as boosted coins or experience, parsed from JSON or
 * built directly. It supplies the event's icon and a localized description. The icon path is put
 * together from the overridden iconPath, prefix and fileName and loaded once from Resources.
 */
using SimpleJSON;
using UnityEngine;
using SolneNo.Localization;

[System.Serializable]
public class MultiplyEventData : IconData
{
    public enum MultiplyEventType
    {
        Unknown,
        Coin,
        Exp,
        FriendMission,
        LuckyDraw
    }

    public MultiplyEventType type;
    public float multiplier;

    public MultiplyEventData(JSONNode jsonNode) : base(jsonNode) { 
        this.type = GetTypeFromString(jsonNode["type"]);
        this.multiplier = jsonNode["multiplier"].AsFloat;
    }

    /// <summary>
    /// Built without JSON, so the icon data comes from IconData's parameterless constructor; the
    /// multiplier defaults to 1.
    /// </summary>
    public MultiplyEventData(MultiplyEventType _type, float _multiplier = 1f) {
        this.type = _type;
        this.multiplier = _multiplier;
    }

    public override Sprite spriteIcon
    {
        get
        {
            // The sprite is cached after the first load; for Coin the path is
            // "Texture/Event/eventIcon_coin".
            if (this._spriteIcon == null)
            {
                this._spriteIcon = Resources.Load <Sprite>(this.iconPath + this.fileName);
            }
            return this._spriteIcon;
        }
    }

    public override string fileName
    {
        get
        {
            return this.prefix + type.ToString().ToLower();
        }
    }

    public override string prefix
    {
        get
        {
            return "eventIcon_";
        }
    }

    public override string iconPath
    {
        get
        {
            return "Texture/Event/";
        }
    }

    /// <summary>
    /// Matching is case-sensitive; any other string becomes Unknown.
    /// </summary>
    private MultiplyEventType GetTypeFromString(string str)
    {
        switch(str)
        {
            case "coin":
                return MultiplyEventType.Coin;
            case "exp":
                return MultiplyEventType.Exp;
            case "friend_mission":
                return MultiplyEventType.FriendMission;
            case "lucky_draw":
                return MultiplyEventType.LuckyDraw;
            default:
                return MultiplyEventType.Unknown;
        }
    }

    public string GetEventDesc()
    {
        string desc = string.Empty;
        if(type == MultiplyEventType.Coin)
        {
            // The multiplier is shown as a percentage bonus: 1.5 gives (1.5 - 1) * 100 = 50.
            desc = string.Format(Localization.Get("lblMultiplyEventDescCoin"), (multiplier - 1) * 100);
        }
        else if (type == MultiplyEventType.Exp)
        {
            desc = string.Format(Localization.Get("lblMultiplyEventDescExp"), (multiplier - 1) * 100);
        }
        else if (type == MultiplyEventType.FriendMission)
        {
            // Friend-mission events show the raw multiplier instead of a percentage, and Unknown
            // events get an empty description.
            desc = string.Format(Localization.Get("lblMultiplyEventDescFriendMission"), multiplier);
        }
        else if (type == MultiplyEventType.LuckyDraw)
        {
            desc = Localization.Get("lblMultiplyEventDescLuckyDraw");
        }
        return desc;
    }
}
