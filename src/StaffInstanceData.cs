/*
 * Holds one owned staff member's state from server JSON: which staff type it is, its worn outfit,
 * its exp, which of up to six skills are unlocked, and drop times keyed by item id. Level is
 * worked out from the unlock flags. staff looks up the shared StaffData through GameDataManager on
 * every read.
 */
using System.Collections.Generic;
using Dorretra.Util;
using SimpleJSON;

public class StaffInstanceData : BaseData
{
    public int staffId;
    public int equippedClothId;
    public int exp;
    public Dictionary<int, bool> unlockSkillDic = new Dictionary<int, bool>();
    public Dictionary<int, int> dropItemDic = new Dictionary<int, int>();

    /// <summary>
    /// Leaves every field at its default, with empty dictionaries and level 1.
    /// </summary>
    public StaffInstanceData()
    {

    }

    public StaffInstanceData(JSONNode jsonNode) : base(jsonNode)
    {
        staffId = jsonNode["staff_id"].AsInt;
        // The outfit the server names, else the default one, which shares the staff id.
        equippedClothId = jsonNode["cloth_id"] != null ? jsonNode["cloth_id"].AsInt : staffId;
        exp = jsonNode["exp"].AsInt;
        // Any non-zero unlock value counts as unlocked. Slots without an unlock key get no entry.
        for(int index =1; index <= 6; index++)
        {
            string tmp = "skill" + index.ToString();
            if (jsonNode["unlock_"+tmp] != null)
                this.unlockSkillDic.Add(index, jsonNode["unlock_" + tmp].AsInt == 0 ? false : true);
        }

        //檢查內容裡是否有些成品是否已經可以取得！
        if (jsonNode["data"] != null)
        {
            // Each key of data is an item id, and its "ft" value is parsed as an int. For example,
            // {"12":{"ft":"500"}} gives dropItemDic[12] = 500. A non-numeric key or ft throws.
            JSONClass tmpClass = jsonNode["data"].AsObject as JSONClass;
            if (tmpClass != null)
            {
                foreach (string key in tmpClass.GetKeys())
                {
                    dropItemDic.Add(int.Parse(key), int.Parse(tmpClass[key]["ft"]));
                }
            }
        }
    }

    public StaffData staff
    {
        get
        {
            return Singleton<GameDataManager>.Instance.GetStaffDataById(staffId);
        }
    }

    /// <summary>
    /// Starts at 1 and adds one per true flag, regardless of slot. For example, unlocked slots 1
    /// and 3 give level 3.
    /// </summary>
    public int level
    {
        get
        {
            int level = 1;
            foreach (bool unlock in this.unlockSkillDic.Values)
            {
                if (unlock)
                    level ++;
            }
            return level;
        }
    }

    public ItemData GetDropItemData()
    {
        foreach (KeyValuePair<int, int> pair in this.dropItemDic)
        {
            int itemId = pair.Key;
            int dropTime = pair.Value;

            int currTime = (int)Singleton<GameDataManager>.Instance.serverTime;
            if (currTime >= dropTime)
            {
            }

        }

        return null;
    }
}
