/*
 * Holds one sub-mission's progress, target amount, claim flag, type code and rewards, filled
 * either from explicit values or from a server JSON node. The integer missionType drives every
 * behaviour method. GetMissionRequirementText and GetRequirementSprite both switch on it, and for
 * several types they parse requirement as an id and look it up in GameDataManager's global recipe,
 * item or staff tables. CanSkip, SkipCost and CanRedirect are fixed per-type tables. parentMission
 * finds the owning mission in GameDataManager's user data by missionId, with -1 selecting the side
 * mission.
 */
using UnityEngine;
using System;
using SimpleJSON;
using SolneNo.Localization;

[Serializable]
public class SubMissionData : BaseData
{
	/// <summary>
	/// Id of the owning mission; parentMission treats -1 as the side mission and any other value as
	/// a main or time-limited mission id.
	/// </summary>
	public int missionId;
	public int progress;
	public int requirementAmount;            // 任務條件達成數量
	public bool isClaimed;	                // 是否領取獎勵，或者換下一個任務
	/// <summary>
	/// Integer type code; the switch methods below recognise 1 to 22, and any other value takes
	/// their default branch.
	/// </summary>
	public int missionType;

	/// <summary>
	/// Type-dependent target: a numeric recipe, item or staff id for some types, a keyword such as
	/// "fridge" or "decoration" for others, and a localization key suffix for type 7.
	/// </summary>
	public string requirement;
	public int rewardExp;
	public int rewardCoin;
	public int rewardRealCoin;

	/// <summary>
	/// Builds a sub-mission without JSON; missionId stays at 0 and rewardRealCoin at 0, so
	/// parentMission will look up a main mission with id 0.
	/// </summary>
	public SubMissionData(string requirement, int requirementAmount, int progress, int missionType, int rewardExp, int rewardCoin, bool isClaimed)
	{
		this.requirement = requirement;
		this.requirementAmount = requirementAmount;
		this.progress = progress;
		this.missionType = missionType;
		this.rewardExp = rewardExp;
		this.rewardCoin = rewardCoin;
		this.isClaimed = isClaimed;
	}

	/// <summary>
	/// The owning mission id comes from the caller, not from the node; is_claim counts as claimed
	/// only when it equals 1, so any other value gives false.
	/// </summary>
	public SubMissionData(int missionId, JSONNode jsonNode) : base(jsonNode)
	{
		this.missionId = missionId;
		this.progress = jsonNode["progress"].AsInt;
		this.requirementAmount = jsonNode["requirement_amount"].AsInt;
		this.isClaimed = jsonNode["is_claim"].AsInt == 1;
		this.missionType = jsonNode["mission_type"].AsInt;

		// requirement is kept as raw text and is interpreted later, per missionType, by the switch
		// methods.
		this.requirement = (string)jsonNode["requirement"];

		// Each reward key is optional; an absent key leaves that reward at 0.
		if (jsonNode["reward_exp"] != null)
		{
			this.rewardExp = jsonNode["reward_exp"].AsInt;
		}
		else
		{
			this.rewardExp = 0;
		}

		if (jsonNode["reward_coin"] != null)
		{
			this.rewardCoin = jsonNode["reward_coin"].AsInt;
		}
		else
		{
			this.rewardCoin = 0;
		}

		if (jsonNode["reward_real_coin"] != null)
		{
			this.rewardRealCoin = jsonNode["reward_real_coin"].AsInt;
		}
		else
		{
			this.rewardRealCoin = 0;
		}
	}

    public MissionData parentMission
    {
        get
        {
			// Any id other than -1 is searched among main missions first; if none matches, the
			// current time-limited mission is used when its id equals missionId, otherwise the
			// result is null.
			if (this.missionId != -1)
			{
				MissionData m = GameDataManager.Instance.userData.GetMainMissionById(this.missionId);
				if (m == null && GameDataManager.Instance.userData.timeLimitMission != null && GameDataManager.Instance.userData.timeLimitMission.id == this.missionId)
				{
					m = GameDataManager.Instance.userData.timeLimitMission;
				}
				return m;
			}
			else if (this.missionId == -1)
			{
				// -1 marks a sub-mission of the side mission.
				return GameDataManager.Instance.userData.sideMission;
			}
			else
			{
				return null;
			}
        }
    }

    public bool finishMission
    {
        get
        {
            // Complete once progress reaches or passes the target: progress 5 with
            // requirementAmount 5 gives true, 4 gives false; a target of 0 is met by any
            // non-negative progress.
            return this.progress >= this.requirementAmount;
        }
    }

    /// <summary>
    /// Builds the player-facing description by formatting a localized template for the mission type
    /// with a looked-up name and/or requirementAmount; returns an empty string when a required id
    /// lookup fails.
    /// </summary>
    public string GetMissionRequirementText()
	{
		string text = string.Empty;

		switch (this.missionType)
		{
			case 1: // 製作料理，requirement會是idx，amount會是隸屬配方
				int productRecipeId = 0;
				try
				{
					// A non-numeric or null requirement makes int.Parse throw; the exception is
					// logged, the id stays 0, and 0 is then looked up like any other id.
					productRecipeId = int.Parse(this.requirement);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				// If the recipe id is unknown, text stays empty instead of being formatted with a
				// missing name; types 2, 3, 11 and 18 behave the same way.
				if(GameDataManager.Instance.GlobalData.dictRecipe.ContainsKey(productRecipeId))
				{
					RecipeData recipeData = GameDataManager.Instance.GlobalData.dictRecipe[productRecipeId];
					text = string.Format(Localization.Get("missionDescType_1"), recipeData.name);
				}
				break;
			case 2: // 食品進貨
				int buyStorageItemId = 0;
				try
				{
					buyStorageItemId = int.Parse(this.requirement);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				if(GameDataManager.Instance.GlobalData.dictItemData.ContainsKey(buyStorageItemId))
				{
					ItemData itemData = GameDataManager.Instance.GlobalData.dictItemData[buyStorageItemId];
					text = string.Format(Localization.Get("missionDescType_2"), itemData.name, this.requirementAmount);
				}
				break;
			case 3: // 播放服務
				int hostingRecipeId = 0;
				try
				{
					hostingRecipeId = int.Parse(this.requirement);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				if (GameDataManager.Instance.GlobalData.dictRecipe.ContainsKey(hostingRecipeId))
				{
					RecipeData recipeData = GameDataManager.Instance.GlobalData.dictRecipe[hostingRecipeId];
                    text = string.Format(Localization.Get("missionDescType_3"), recipeData.name, this.requirementAmount);
				}
				break;
			case 4: // 清潔廚房
                // Types 4 and 5 format fixed literal strings instead of localization keys, so they
                // are shown untranslated.
                text = string.Format("清潔餐桌{0}次", this.requirementAmount);
                break;
			case 5: // 餐桌數量
                text = string.Format("完成客人more{0}次", this.requirementAmount);
                break;
			case 6: // 招聘特定員工
				int recruitStaffIdx = 0;
				try
				{
					recruitStaffIdx = int.Parse(this.requirement);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				// Unlike the other id lookups, a missing staff entry still produces text, using
				// this placeholder name.
				string recruitName = "Unknow";
				if (GameDataManager.Instance.GlobalData.dictStaff.ContainsKey(recruitStaffIdx))
				{
					recruitName = GameDataManager.Instance.GlobalData.dictStaff[recruitStaffIdx].name;
				}
                text = string.Format(Localization.Get("missionDescType_6"), recruitName, this.requirementAmount);
				break;
			case 7: // 升級特定員工
                // The staff name comes from a localization key built from the raw requirement,
                // e.g. requirement "3" reads key missionType7_3.
                string staffNameStr = Localization.Get("missionType7_" + requirement);
                text = string.Format(Localization.Get("missionDescType_7"), staffNameStr, this.requirementAmount);
				break;
			case 8: // 累積收入
                text = string.Format(Localization.Get("missionDescType_8"), this.requirementAmount);
                break;
			case 9: // 賺得小費
                text = string.Format(Localization.Get("missionDescType_9"), this.requirementAmount);
                break;
			case 10: // 儲存食材數量（包含特定冰箱或入口、落地冰箱）
                // Only the exact string "fridge" selects the fridge wording; any other value,
                // including null, uses the inventory wording.
                string locationStr = requirement == "fridge" ? Localization.Get("missionType10_fridge") : Localization.Get("missionType10_inventory");
                text = string.Format(Localization.Get("missionDescType_10"), locationStr, this.requirementAmount);
                break;
			case 11: // 累積製作料理數量
				int productRequirement = 0;
				try
				{
					productRequirement = int.Parse(this.requirement);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				if(GameDataManager.Instance.GlobalData.dictRecipe.ContainsKey(productRequirement))
				{
					RecipeData recipeData = GameDataManager.Instance.GlobalData.dictRecipe[productRequirement];;
                    text = string.Format(Localization.Get("missionDescType_11"), recipeData.name, this.requirementAmount);
				}
				break;
			case 12: // 獲得金幣次數
                text = string.Format(Localization.Get("missionDescType_12"), this.requirementAmount);
                break;
			case 13: // 升級餐廳升級
                text = string.Format(Localization.Get("missionDescType_13"), this.requirementAmount);
                break;
			case 14: // 添購裝潢設備(與擺設放在一起)
                string decorateStr = string.Empty;
                // An unlisted requirement leaves decorateStr empty, and the template is still
                // formatted with an empty name.
                switch (requirement)
                {
                    case "decoration":
                        decorateStr = Localization.Get("missionType14_decoration");
                        break;
                    case "wall_decoration":
                        decorateStr = Localization.Get("missionType14_wall_decoration");
                        break;
                    case "facility":
                        decorateStr = Localization.Get("missionType14_facility");
                        break;
                    case "table":
                        decorateStr = Localization.Get("missionType14_table");
                        break;
                    case "chair":
                        decorateStr = Localization.Get("missionType14_chair");
                        break;
                }

                text = string.Format(Localization.Get("missionDescType_14"), decorateStr, this.requirementAmount);
				break;
			case 15: // 客人進場
				text = string.Format(Localization.Get("missionDescType_15"), this.requirementAmount);
				break;
			case 16: // 返還材料
				text = string.Format(Localization.Get("missionDescType_16"), this.requirementAmount);
				break;
			case 17: // 變更菜單設定
				text = string.Format(Localization.Get("missionDescType_17"), this.requirementAmount);
				break;
			case 18: // 丟棄食材
				int itemDiscardId = 0;
				try
				{
					itemDiscardId = int.Parse(this.requirement);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				if (GameDataManager.Instance.GlobalData.dictItemData.ContainsKey(itemDiscardId))
				{
					ItemData itemData = GameDataManager.Instance.GlobalData.dictItemData[itemDiscardId];
                    text = string.Format(Localization.Get("missionDescType_18"), itemData.name, this.requirementAmount);
				}
				break;
			case 19: // 升級擺設
				text = string.Format(Localization.Get("missionDescType_19"), this.requirementAmount);
				break;
			case 20: // 升級外觀與冰箱容量
				// Types 20 to 22 pass no arguments, so their templates must contain no
				// placeholders or string.Format throws a FormatException.
				text = string.Format(Localization.Get("missionDescType_20"));
				break;
			case 21: // 升級隊伍等級
				text = string.Format(Localization.Get("missionDescType_21"));
				break;
			case 22: // 使用配菜
				text = string.Format(Localization.Get("missionDescType_22"));
				break;
			default:
				// Unknown types show the raw requirement and amount in a fixed test string.
				text = string.Format("test:{0} {1} 次", this.requirement, this.requirementAmount);
				break;
		}

		return text;
    }


    /// <summary>
    /// Picks the mission icon: the recipe product, item or staff icon when the parsed id is found,
    /// otherwise a fixed mission_icon sprite from the "icon" asset bundle; can return null.
    /// </summary>
    public Sprite GetRequirementSprite()
    {
        Sprite sprite = null;
        switch (this.missionType)
        {
			case 1: // 製作料理，requirement會是idx，amount會是隸屬配方
				int productRecipeId = 0;
				try
				{
					productRecipeId = int.Parse(this.requirement);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				if(GameDataManager.Instance.GlobalData.dictRecipe.ContainsKey(productRecipeId))
				{
					sprite = GameDataManager.Instance.GlobalData.dictRecipe[productRecipeId].produceItem.spriteIcon;
				}
                else
                {
					sprite = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", "mission_icon01", typeof(Sprite)) as Sprite;
                }
				break;
			case 2: // 食品進貨
				int buyStorageItemId = 0;
				try
				{
					buyStorageItemId = int.Parse(this.requirement);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				if(GameDataManager.Instance.GlobalData.dictItemData.ContainsKey(buyStorageItemId))
				{
					sprite = GameDataManager.Instance.GlobalData.dictItemData[buyStorageItemId].spriteIcon;
				}
				else
				{
					sprite = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", "mission_icon02", typeof(Sprite)) as Sprite;
				}
				break;
			case 3: // 播放服務
				int hostingRecipeId = 0;
				try
				{
					hostingRecipeId = int.Parse(this.requirement);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				if (GameDataManager.Instance.GlobalData.dictRecipe.ContainsKey(hostingRecipeId))
				{
					sprite = GameDataManager.Instance.GlobalData.dictRecipe[hostingRecipeId].produceItem.spriteIcon;
				}
				else
				{
					sprite = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", "mission_icon03", typeof(Sprite)) as Sprite;
				}
				break;
			case 4: // 清潔廚房
                // Types 4 and 5 have no icon and return null, as does type 14 with an unlisted
                // requirement.
                break;
			case 5: // 餐桌數量
                break;
			case 6: // 招聘特定員工
				int recruitStaffIdx = 0;
				try
				{
					recruitStaffIdx = int.Parse(this.requirement);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				if (GameDataManager.Instance.GlobalData.dictStaff.ContainsKey(recruitStaffIdx))
				{
					sprite = GameDataManager.Instance.GlobalData.dictStaff[recruitStaffIdx].spriteIcon;
				}
				else
				{
					sprite = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", "mission_icon06", typeof(Sprite)) as Sprite;
				}
				break;
			case 7: // 升級特定員工
				sprite = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", "mission_icon07", typeof(Sprite)) as Sprite;
				break;
			case 8: // 累積收入
				sprite = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", "mission_icon08", typeof(Sprite)) as Sprite;
				break;
			case 9: // 賺得小費
				sprite = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", "mission_icon09", typeof(Sprite)) as Sprite;
				break;
			case 10: // 儲存食材數量（包含特定冰箱或入口、落地冰箱）
                // Uses the same fridge test as the text: only "fridge" picks the b icon, and every
                // other value picks the a icon.
                string iconStr = requirement == "fridge" ? "mission_icon10b" : "mission_icon10a";
				sprite = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", iconStr, typeof(Sprite)) as Sprite;
				break;
			case 11: // 累積製作料理數量
				int productRequirement = 0;
				try
				{
					productRequirement = int.Parse(this.requirement);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				if(GameDataManager.Instance.GlobalData.dictRecipe.ContainsKey(productRequirement))
				{
					sprite = GameDataManager.Instance.GlobalData.dictRecipe[productRequirement].produceItem.spriteIcon;
				}
				else
				{
					sprite = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", "mission_icon11", typeof(Sprite)) as Sprite;
				}
				break;
			case 12: // 獲得金幣次數
				sprite = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", "mission_icon12", typeof(Sprite)) as Sprite;
				break;
			case 13: // 升級餐廳升級
				sprite = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", "mission_icon13", typeof(Sprite)) as Sprite;
				break;
			case 14: // 添購裝潢設備(與擺設放在一起)
                string iconResStr = string.Empty;
                switch (requirement)
                {
                    case "decoration":
                        iconResStr = "mission_icon14a";
                        break;
                    case "wall_decoration":
                        iconResStr = "mission_icon14c";
                        break;
                    case "facility":
                        iconResStr = "mission_icon14b";
                        break;
                    case "table":
                        iconResStr = "mission_icon14d";
                        break;
                    case "chair":
                        iconResStr = "mission_icon14h";
                        break;
                }

                // Loading is skipped when no icon name was chosen, which leaves sprite null.
                if (!string.IsNullOrEmpty(iconResStr))
                {
                    sprite = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", iconResStr, typeof(Sprite)) as Sprite;
                }
				break;
			case 15: // 客人進場
				sprite = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", "mission_icon15", typeof(Sprite)) as Sprite;
				break;
			case 16: // 返還材料
				sprite = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", "mission_icon16", typeof(Sprite)) as Sprite;
				break;
			case 17: // 變更菜單設定
				sprite = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", "mission_icon17", typeof(Sprite)) as Sprite;
				break;
			case 18: // 丟棄食材
				// Unlike its text, type 18 always uses the fixed icon and does not parse the item
				// id.
				sprite = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", "mission_icon18", typeof(Sprite)) as Sprite;
				break;
			case 19: // 升級擺設
                sprite = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", "mission_icon19", typeof(Sprite)) as Sprite;
				break;
			case 20: // 升級外觀
                sprite = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", "mission_icon20", typeof(Sprite)) as Sprite;
				break;
			case 21: // 升級隊伍等級
                sprite = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", "mission_icon21", typeof(Sprite)) as Sprite;
				break;
			case 22: // 使用配菜
                sprite = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", "mission_icon22", typeof(Sprite)) as Sprite;
				break;
			default:
				// Unknown types use one fixed item's icon through the indexer with no ContainsKey
				// check, so a table without that key throws KeyNotFoundException.
				sprite = GameDataManager.Instance.GlobalData.dictItemData[20008].spriteIcon;
				break;
        }
        return sprite;
    }

    /// <summary>
    /// Per-type flag for whether the sub-mission may be skipped; unknown types are not skippable.
    /// It is separate from SkipCost, which returns its own per-type value.
    /// </summary>
    public bool CanSkip()
    {
        switch (this.missionType)
        {
			case 1: // 製作料理，requirement會是idx，amount會是隸屬配方
				return false;
			case 2: // 食品進貨
				return true;
			case 3: // 播放服務
				return true;
			case 4: // 清潔廚房
                return false;
            case 5: // 餐桌數量
                return false;
			case 6: // 招聘特定員工
				return true;
			case 7: // 升級特定員工
				return true;
			case 8: // 累積收入
				return true;
			case 9: // 賺得小費
				return true;
			case 10: // 儲存食材數量（包含特定冰箱或入口、落地冰箱）
				return false;
			case 11: // 累積製作料理數量
				return false;
			case 12: // 獲得金幣次數
				return false;
			case 13: // 升級餐廳升級
				return false;
			case 14: // 添購裝潢設備(與擺設放在一起)
				return true;
			case 15: // 客人進場
				return false;
			case 16: // 返還材料
				return false;
			case 17: // 變更菜單設定
				return true;
			case 18: // 丟棄食材
				return true;
			case 19: // 升級擺設
				return false;
			case 20: // 升級外觀與冰箱容量
				return false;
			case 21: // 升級隊伍等級
				return true;
			case 22: // 使用配菜
                return false;
			default:
				return false;
        }
    }

	/// <summary>
	/// Cost to skip, by type: zero, a fixed 5, requirementAmount itself, or requirementAmount
	/// scaled down and rounded up.
	/// </summary>
	public int SkipCost()
	{
        switch (this.missionType)
        {
			case 1: // 製作料理，requirement會是idx，amount會是隸屬配方
				return 0;
			case 2: // 食品進貨
				// Rounded up per hundred: requirementAmount 250 gives ceil(2.5) = 3, and 100 gives
				// 1.
				return Mathf.CeilToInt((float)this.requirementAmount / 100f);
			case 3: // 播放服務
				int productRecipeId = 0;
				try
				{
					productRecipeId = int.Parse(this.requirement);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				if(GameDataManager.Instance.GlobalData.dictRecipe.ContainsKey(productRecipeId))
				{
					// Each unit costs one per started 300 of recipe duration: duration 600 gives
					// 2, and with requirementAmount 4 the cost is 8; duration 301 also rounds up
					// to 2.
					int itemPrice = Mathf.CeilToInt((float)GameDataManager.Instance.GlobalData.dictRecipe[productRecipeId].duration / 300f);
					return itemPrice * this.requirementAmount;
				}
				// An unknown recipe, including one left at id 0 by a failed parse, costs one per
				// unit.
				return this.requirementAmount;
			case 4: // 清潔廚房
                return 0;
			case 5: // 餐桌數量
                return 0;
			case 6: // 招聘特定員工
				return this.requirementAmount;
			case 7: // 升級特定員工
				return this.requirementAmount;
			case 8: // 累積收入
				// Rounded up per ten: 25 gives 3 and 20 gives 2; types 9, 12 and 13 use the same
				// rule.
				return Mathf.CeilToInt((float)this.requirementAmount / 10f);
			case 9: // 賺得小費
				return Mathf.CeilToInt((float)this.requirementAmount / 10f);
			case 10: // 儲存食材數量（包含特定冰箱或入口、落地冰箱）
                return 0;
			case 11: // 累積製作料理數量
				return 0;
			case 12: // 獲得金幣次數
				return Mathf.CeilToInt((float)this.requirementAmount / 10f);
			case 13: // 升級餐廳升級
				return Mathf.CeilToInt((float)this.requirementAmount / 10f);
			case 14: // 添購裝潢設備(與擺設放在一起)
				return this.requirementAmount;
			case 15: // 客人進場
                return this.requirementAmount;
			case 16: // 返還材料
                return 5;
			case 17: // 變更菜單設定
				return this.requirementAmount;
			case 18: // 丟棄食材
				return this.requirementAmount;
			case 19: // 升級擺設
                return 0;
			case 20: // 升級外觀與冰箱容量
                return 5;
			case 21: // 升級隊伍等級
                return 5;
			case 22: // 使用配菜
                return 0;
			default:
				return 0;
		}
	}

	/// <summary>
	/// Per-type flag using the same type codes as CanSkip; unknown types return false.
	/// </summary>
	public bool CanRedirect()
	{
		switch (this.missionType)
		{
			case 1: // 製作料理，requirement會是idx，amount會是隸屬配方
				return true;
			case 2: // 食品進貨
				return true;
			case 3: // 播放服務
				return true;
			case 4: // 清潔廚房
				return false;
			case 5: // 餐桌數量
				return false;
			case 6: // 招聘特定員工
				return false;
			case 7: // 升級特定員工
                return false;
			case 8: // 累積收入
                return false;
			case 9: // 賺得小費
                return false;
			case 10: // 儲存食材數量（包含特定冰箱或入口、落地冰箱）
                return true;
			case 11: // 累積製作料理數量
				return true;
			case 12: // 獲得金幣次數
				return true;
			case 13: // 升級餐廳升級
				return true;
			case 14: // 添購裝潢設備(與擺設放在一起)
				return true;
			case 15: // 客人進場
                return true;
			case 16: // 返還材料
                return true;
			case 17: // 變更菜單設定
                return true;
			case 18: // 丟棄食材
                return true;
			case 19: // 升級擺設
                return true;
			case 20: // 升級外觀與冰箱容量
                return true;
			case 21: // 升級隊伍等級
                return false;
			case 22: // 使用配菜
                return false;
			default:
				return false;
        }
	}
}
