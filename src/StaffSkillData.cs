/*
 * Represents one staff skill: its type, a numeric value and the running exp total needed to unlock
 * it. The type comes either from a server string or directly from the enum. The enum's integer
 * doubles as the icon id, so icon file names follow the type number. GetSkillDesc builds the
 * player-facing text, reading value as an amount for drop skills and as a percentage for the rest.
 */
using System;
using UnityEngine;

[Serializable()]
public class StaffSkillData : IconData
{
    /// <summary>
    /// These numbers are also icon ids in fileName, so renumbering a member changes which icon file
    /// it loads.
    /// </summary>
    public enum SkillType
    {
        kUnknown = 0,
        kDropFriendPoint = 1,
        kDropCoin = 2,
        kDropExp = 3,
        kDoubleFacilityItem = 4,
        kDoubleSupplierItem = 5,
        kDecreaseFacilityTime = 6,
        kDecreaseSupplierTime = 7,
        kIncreaseCoin = 8,
        kIncreaseExp = 9,
    }

    public int iconId;
    public SkillType skillType;
    public int value;
    public int unlockExp; 

    public StaffSkillData(string _strSkillType, int _value, int _unlockExp)
    {
        this.skillType = this.GetSkillTypeByString(_strSkillType);
        // For example, kDropCoin is 2, giving iconId 2 and the file "skillicon_002".
        this.iconId = (int)skillType;
        this.value = _value;
        this.unlockExp = _unlockExp;
    }
    public StaffSkillData(SkillType _skilltype, int _value, int _unlockExp)
    {
        this.skillType = _skilltype;
        this.iconId = (int)skillType;
        this.value = _value;
        this.unlockExp = _unlockExp;
    }

    public override string fileName
    {
        get
        {
            return prefix + this.iconId.ToString("000");
        }
    }
    public override string prefix
    {
        get
        {
            return "skillicon_";
        }
    }

    public override string iconPath
    {
        get
        {
            return "Texture/Icon/Skill/";
        }
    }

    /// <summary>
    /// The lowercased input must equal one of these keys exactly. Anything else becomes kUnknown,
    /// whose icon id is 0.
    /// </summary>
    public SkillType GetSkillTypeByString(string s)
    {
        switch (s.ToLower())
        {
            case "dec-suppiler":
            {
                return SkillType.kDecreaseSupplierTime;
            }
            case "dec-facility":
            {
                return SkillType.kDecreaseFacilityTime;
            }
            case "fac-double-item":
            {
                return SkillType.kDoubleFacilityItem;
            }
            case "sup-double-item":
            {
                return SkillType.kDoubleSupplierItem;
            }
            case "drop-coin":
            {
                return SkillType.kDropCoin;
            }
            case "drop-exp":
            {
                return SkillType.kDropExp;
            }
            case "drop-fdpoint":
            {
                return SkillType.kDropFriendPoint;
            }
            case "inc-coin":
            {
                return SkillType.kIncreaseCoin;
            }
            case "inc-exp":
            {
                return SkillType.kIncreaseExp;
            }
        }
        return SkillType.kUnknown;
    }

    /// <summary>
    /// Drop skills put value in as an amount received every six hours; the other types put it in as
    /// a percentage. kUnknown gives an empty string.
    /// </summary>
    public string GetSkillDesc()
    {
        switch (this.skillType)
        {
            case SkillType.kDropFriendPoint:
                return "每六小時後獲得" + this.value.ToString() + "友情點";
            case SkillType.kDropCoin:
                return "每六小時獲得" + this.value.ToString() + "金幣";
            case SkillType.kDropExp:
                return "每六小時獲得" + this.value.ToString() + "經驗";
            case SkillType.kDoubleFacilityItem:
                return this.value.ToString() + "%獲得雙倍食物";
            case SkillType.kDoubleSupplierItem:
                return this.value.ToString() + "%獲得雙倍食材";
            case SkillType.kDecreaseFacilityTime:
                return "減少食物烹調時間" + this.value + "%";
            case SkillType.kDecreaseSupplierTime:
                return "減少食材運送時間" + this.value + "%";
            case SkillType.kIncreaseCoin:
                return "增加食物獲得的金幣" + this.value + "%";
            case SkillType.kIncreaseExp:
                return "增加食物獲得的經驗" + this.value + "%";
        }
        return string.Empty;
    }
}
