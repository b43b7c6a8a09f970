using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game formulas shared by pages and kept the same as the game server's.
/// </summary>
public static class Formula
{
    /// <summary>
    /// Real coins that make up the items a food street mission still lacks. Only the free amount
    /// held counts (locked items are kept). A dish made by a recipe costs one per started 300
    /// seconds of its recipe, as a facility speed-up does; any other item costs 1. For example,
    /// lacking 2 of a dish whose recipe takes 700 seconds and 3 materials costs 2 × 3 + 3 = 9.
    /// </summary>
    public static int CalculateCompleteCost(FoodStreetMissionData missionData)
    {
        int cost = 0;
        foreach (KeyValuePair<int, int> pair in missionData.missionItemsDic)
        {
            ItemInstanceData instance = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(pair.Key);
            int held = (instance != null) ? instance.amount : 0;
            int missing = pair.Value - held;
            if (missing <= 0)
            {
                continue;
            }

            RecipeData recipeData = Singleton<GameDataManager>.Instance.GetRecipeDataByProduceItemId(pair.Key);
            int unitCost = (recipeData != null) ? Mathf.Max(1, Mathf.CeilToInt(recipeData.duration / 300f)) : 1;
            cost += missing * unitCost;
        }
        return cost;
    }
}
