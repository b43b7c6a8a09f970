/*
 * Describes the unlock conditions for one food truck slot: a level, a coin cost and required items
 * mapped from item id to amount. The caller passes the slot index in separately.
 */
using System.Collections.Generic;
using SimpleJSON;
using System;

[Serializable]
public class FoodTruckUnlockData
{
    public int index;
    public int unlockLv;
    public int cost;
    public Dictionary<int, int> requireItems;

    public FoodTruckUnlockData(int index, JSONNode jsonNode)
    {
        this.index = index;
        this.unlockLv = jsonNode["unlock_lv"].AsInt;
        this.cost = jsonNode["coin"].AsInt;
        // The "require_item_ids" object maps item-id keys to amounts. Both are parsed with
        // int.Parse, so a non-numeric key or value throws.
        JSONClass jsonRequireitems = jsonNode["require_item_ids"].AsObject;

        this.requireItems = new Dictionary<int, int>();
        if (jsonRequireitems != null)
        {
            foreach (string key in jsonRequireitems.GetKeys())
            {
                requireItems.Add(int.Parse(key), int.Parse(jsonRequireitems[key]));
            }
        }
    }

    /// <summary>
    /// Builds an unlock with no required items. The dictionary is still created, so it is empty
    /// rather than null.
    /// </summary>
    public FoodTruckUnlockData(int index, int unlockLv, int cost)
    {
        this.index = index;
        this.unlockLv = unlockLv;
        this.cost = cost;
        this.requireItems = new Dictionary<int, int>();
    }
}
