/*
 * Holds the player's progress on one recipe: level, current experience, experience still needed
 * and the upgrade cost. It is built from values or from JSON, where requireExp is read from
 * exp_to_next_level.
 */
using SimpleJSON;

public class RecipeInstanceData
{
    public int recipeId;
    public int level;
    public int exp;
    public int requireExp;
    public int upgradeCost;

    public RecipeInstanceData(int recipeId, int level, int exp, int requireExp, int upgradeCost)
    {
        this.recipeId = recipeId;
        this.level = level;
        this.exp = exp;
        this.requireExp = requireExp;
        this.upgradeCost = upgradeCost;
    }

    public RecipeInstanceData(JSONNode jsonNode)
    {
        recipeId = jsonNode["recipe_id"].AsInt;
        level = jsonNode["level"].AsInt;
        exp = jsonNode["exp"].AsInt;
        requireExp = jsonNode["exp_to_next_level"].AsInt;
        upgradeCost = jsonNode["upgrade_cost"].AsInt;
    }
}
