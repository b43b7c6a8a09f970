/*
 * Describes one staff character type parsed from a JSON node: grade, coin price, speed, customer
 * time window, up to six skills keyed by slot, and appearance features. Asset names for the icon
 * and illustration join a fixed prefix with the id padded to three digits. Skill unlock exp is
 * stored per slot as a running total, and GetLevelRequireExp turns it into the cost of a single
 * level. ContainsFeature searches the stored appearance strings for a substring.
 */
using System;
using System.Collections.Generic;
using Dorretra.Util;
using SimpleJSON;
using UnityEngine;

[Serializable()]
public class StaffData : IconData
{
    /// <summary>
    /// Values rise implicitly from kNone = 0 through kD = 1 up to kSS = 6, so numeric comparison
    /// follows grade order.
    /// </summary>
    public enum Grade
    {
        kNone = 0,
        kD ,
        kC ,
        kB ,
        kA ,
        kS ,
        kSS,
    }

    public string name;
    public Grade grade;
    /// <summary>
    /// These -1 starting values are always overwritten, because the constructor reads both keys
    /// without a presence check.
    /// </summary>
    public int customerStartAt = -1;
    public int customerEndAt = -1;
    /// <summary>
    /// The constructor always sets coin, regardless of the JSON.
    /// </summary>
    public CurrencyData.Type priceType;
    public int sellPrice;
    public int speed;
    public int defaultClothId;

    public Dictionary<int, StaffSkillData> skillDataDic = new Dictionary<int, StaffSkillData>();
    public Dictionary<string, string> staffFeatureDict = new Dictionary<string, string>();

    //                             Gender, Head, Head2, Upper, Lower
    public StaffData(JSONNode jsonNode) : base(jsonNode)
    {
        name = jsonNode["name"];
        // The match ignores case. An unrecognized grade string logs an error and ends up as kNone.
        grade = GetGradeByString(jsonNode["grade"]);
        priceType = CurrencyData.Type.kCoin;
        sellPrice = jsonNode["selling_price_coin"].AsInt;
        speed = jsonNode["speed"].AsInt;
        // The default outfit id is the staff's own id, the same fallback StaffInstanceData uses
        // when cloth_id is absent.
        defaultClothId = id;
        customerStartAt = jsonNode["customer_start_at"].AsInt;
        customerEndAt = jsonNode["customer_end_at"].AsInt;
        // Slots 1 to 6 are probed by key name. For example, if only skill1_type and skill3_type
        // exist, the dictionary holds keys 1 and 3.
        for(int index = 1; index <= 6; index++)
        {
            string tmp = "skill" + index.ToString();
            if(jsonNode[tmp+"_type"] != null)
            {
                this.skillDataDic.Add(index, new StaffSkillData(jsonNode[tmp + "_type"], jsonNode[tmp + "_value"].AsInt, jsonNode[tmp + "_unlock_exp"].AsInt));
            }
        }
        this.staffFeatureDict = new Dictionary<string, string>();
        // Only these five features are kept, and only when non-empty. Absent ones have no key, so
        // ContainsFeature skips them.
        if (jsonNode["staff_feature"] != null)
        {
            if (jsonNode["staff_feature"]["sex"] != null && !string.IsNullOrEmpty(jsonNode["staff_feature"]["sex"]))
                this.staffFeatureDict.Add("sex", jsonNode["staff_feature"]["sex"]);
            if (jsonNode["staff_feature"]["head"] != null && !string.IsNullOrEmpty(jsonNode["staff_feature"]["head"]))
                this.staffFeatureDict.Add("head", jsonNode["staff_feature"]["head"]);
            if (jsonNode["staff_feature"]["head_2"] != null && !string.IsNullOrEmpty(jsonNode["staff_feature"]["head_2"]))
                this.staffFeatureDict.Add("head_2", jsonNode["staff_feature"]["head_2"]);
            if (jsonNode["staff_feature"]["upper_body"] != null && !string.IsNullOrEmpty(jsonNode["staff_feature"]["upper_body"]))
                this.staffFeatureDict.Add("upper_body", jsonNode["staff_feature"]["upper_body"]);
            if (jsonNode["staff_feature"]["lower_body"] != null && !string.IsNullOrEmpty(jsonNode["staff_feature"]["lower_body"]))
                this.staffFeatureDict.Add("lower_body", jsonNode["staff_feature"]["lower_body"]);
        }
    }

    public override string fileName
    {
        get
        {
            // For example, id 7 gives "char_icon007", with no separator between prefix and number.
            return prefix + this.id.ToString("000");
        }
    }

    public override string prefix
    {
        get
        {
            return "char_icon";
        }
    }

    public override string iconPath
    {
        get
        {
            return "Texture/Icon/Staff/";
        }
    }

    /// <summary>
    /// Joined with the padded id in GetIllustSprite. For example, id 7 gives "illust_char007".
    /// </summary>
    public string illustPrefix
    {
        get
        {
            return "illust_char";
        }
    }

    /// <summary>
    /// Returns the exp for one level by subtracting the previous slot's running total. For example,
    /// with slot 1 at 100 and slot 2 at 250, level 1 returns 100 and level 2 returns 150. A level
    /// with no slot returns 0. For levels above 1, slot level-1 must exist.
    /// </summary>
    public int GetLevelRequireExp(int level)
    {
        if (this.skillDataDic.ContainsKey(level))
        {
            int resultExp = this.skillDataDic[level].unlockExp;
            if (level != 1)
                resultExp -= this.skillDataDic[level-1].unlockExp;
            return resultExp;
        }
        return 0;
    }

    /// <summary>
    /// Lowercases the input first, so "SS" and "ss" both give kSS. Any other text logs an error and
    /// returns kNone, the same as "none".
    /// </summary>
    public static Grade GetGradeByString(string s)
    {
        switch (s.ToLower())
        {
            case "ss":
                return Grade.kSS;
            case "s":
                return Grade.kS;
            case "a":
                return Grade.kA;
            case "b":
                return Grade.kB;
            case "c":
                return Grade.kC;
            case "d":
                return Grade.kD;
            case "none":
                return Grade.kNone;
            default:
                Debug.LogError("Error Occur!!!");
                break;
        }
        return Grade.kNone;
    }

    /// <summary>
    /// Inverse of GetGradeByString. The lowercase result is also the asset name that GetGradeSprite
    /// looks up.
    /// </summary>
    public static string GetStringByGrade(Grade grade)
    {
        switch (grade)
        {
            case Grade.kSS:
                return "ss";
            case Grade.kS:
                return "s";
            case Grade.kA:
                return "a";
            case Grade.kB:
                return "b";
            case Grade.kC:
                return "c";
            case Grade.kD:
                return "d";
            case Grade.kNone:
                return "none";
            default:
                Debug.LogError("Error Occur!!!");
                break;
        }
        return "none";
    }

    /// <summary>
    /// The asset is found by grade text. For example, kS looks up "s".
    /// </summary>
    public Sprite GetGradeSprite()
    {
        return Singleton<AssetManager>.Instance.GetObjectByName(StaffData.GetStringByGrade(grade)) as Sprite;
    }

    public Sprite GetIllustSprite()
    {
        // Loads from the "illust" bundle using the same three-digit padding as fileName.
        return Singleton<AssetManager>.Instance.LoadFromAssetBundle("illust", this.illustPrefix + this.id.ToString("000"), typeof(Sprite)) as Sprite;
    }

    /// <summary>
    /// Matches by substring, not equality, checking features in a fixed order and returning on the
    /// first hit. For example, "hat" matches a head value "red_hat". An empty requirement matches
    /// as soon as any feature is stored, and a staff with no features always returns false.
    /// </summary>
    public bool ContainsFeature(string requirement)
    {
        if(staffFeatureDict.ContainsKey("sex") && staffFeatureDict["sex"].Contains(requirement))
        {
            return true;
        }
        if (staffFeatureDict.ContainsKey("head") && staffFeatureDict["head"].Contains(requirement))
        {
            return true;
        }
        if (staffFeatureDict.ContainsKey("head_2") && staffFeatureDict["head_2"].Contains(requirement))
        {
            return true;
        }
        if (staffFeatureDict.ContainsKey("upper_body") && staffFeatureDict["upper_body"].Contains(requirement))
        {
            return true;
        }
        if (staffFeatureDict.ContainsKey("lower_body") && staffFeatureDict["lower_body"].Contains(requirement))
        {
            return true;
        }
        return false;
    }

    public override string ToString()
    {
        return string.Format("[StaffData: fileName={0}, prefix={1}, iconPath={2}, illustPrefix={3}, skillDataDic={4}, staffFeatureDict={5}]", fileName, prefix, iconPath, illustPrefix, skillDataDic.Count, staffFeatureDict.Count);
    }
}
