/*
 * Holds a recipe's definition from JSON: output item and time, unlock conditions, experience and
 * the ingredients it consumes, keyed by item id.
 */
using System.Collections.Generic;
using SimpleJSON;

[System.Serializable]
public class RecipeData : BaseData
{
    public string name;
    public int duration;
    public int produceItemId;
    public int produceAmount;
    public int menuLv;
    public int unlockLv;
    public int unlockPrice;
    public int exp;
    /// <summary>
    /// Both stay -1 when the JSON gives no prerequisite recipe or level.
    /// </summary>
    public int unlockRequireRecipeId = -1;
    public int unlockRequireRecipeLv = -1;
    public Dictionary<int, int> dictRequirement = new Dictionary<int, int>();

    public RecipeData(JSONNode jsonNode) : base(jsonNode)
    {
        name = jsonNode["name"];
        duration = jsonNode["duration"].AsInt;
        produceItemId = jsonNode["produce_item_id"].AsInt;
        produceAmount = jsonNode["produce_amount"].AsInt;
        menuLv = jsonNode["menu_lv"].AsInt;
        unlockLv = jsonNode["unlock_lv"].AsInt;
        unlockPrice = jsonNode["unlock_price"].AsInt;
        exp = jsonNode["exp"].AsInt;
        if (jsonNode["unlock_require_recipe_id"] != null)
        {
            unlockRequireRecipeId = jsonNode["unlock_require_recipe_id"].AsInt;
        }
        if (jsonNode["unlock_require_recipe_level"] != null)
        {
            unlockRequireRecipeLv = jsonNode["unlock_require_recipe_level"].AsInt;
        }
        // Each requirement entry maps an item id to its amount; Dictionary.Add throws if the same
        // item id appears twice.
        foreach (JSONNode requirementNode in jsonNode["requirement"].AsArray)
        {
            dictRequirement.Add(requirementNode["item_id"].AsInt, requirementNode["amount"].AsInt);
        }
    }

    /// <summary>
    /// Looks the item up through GameDataManager on every access rather than storing it.
    /// </summary>
    public ItemData produceItem
    {
        get
        {
            return Singleton<GameDataManager>.Instance.GetItemDataById(produceItemId);
        }
    }
}
