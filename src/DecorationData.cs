/*
 * Describes a shop decoration: its type, price, unlock level, availability window and an optional
 * list of up to four timed drop items. The constructor maps the JSON type string to
 * DecorationType. The name builders then switch on that type to form resource and icon names, and
 * floors and wallpapers use a shortened id from decorationId. canShow compares the window against
 * the server time held by GameDataManager.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using SimpleJSON;

[Serializable]
public class DecorationData : IconData
{
    public string name;
    public DecorationType type;

    public CurrencyData.Type priceType;
    public int price;
    public int sellPrice;
    public int score;
    public int shopScoreId;
    public int unlockLv;
    public int ownLimit;
    public int startAt;
    public int endAt;
    public double dropItemDuration;
	public List<DropItemData> dropItemList;

    // Use for Decoration
    public enum DecorationType
    {
        kWallPaper = 1,        // 墙纸
		kTable = 2,            // 桌子
		kChair = 3,            // 椅子
		kFloor = 4,            // 地板
		kCarpet = 5,           // 地毯
		kDecoration = 6,       // 装饰品
		kWallDecoration = 7,   // 挂饰
		kFDecoration = 8,      // 露台装饰
		kStaffPos = 9,         // 工作人员位置
    }

    /// <summary>
    /// Maps the same nine type strings that GetDecorationTypeFromString handles to their enum
    /// values as ints.
    /// </summary>
    private static Dictionary<string, int> _dicDecorationTypeQuery = new Dictionary<string, int>()
    {
        { "decoration", (int)DecorationType.kDecoration },
		{ "floor", (int)DecorationType.kFloor },
		{ "table", (int)DecorationType.kTable },
		{ "chair", (int)DecorationType.kChair },
		{ "carpet", (int)DecorationType.kCarpet },
		{ "wallpaper", (int)DecorationType.kWallPaper },
		{ "wall_decoration", (int)DecorationType.kWallDecoration },
		{ "f_decoration", (int)DecorationType.kFDecoration },
		{ "staff_pos", (int)DecorationType.kStaffPos },
    };

    public DecorationData(JSONNode jsonNode) : base(jsonNode)
    {
        this.name = jsonNode["name"];
        this.type = GetDecorationTypeFromString(jsonNode["type"]);
        this.priceType = CurrencyData.GetTypeByString(jsonNode["price_type"]);
        this.price = jsonNode["price"].AsInt;
        this.sellPrice = jsonNode["sell_price"].AsInt;
        this.score = jsonNode["score"].AsInt;

        // An absent shop_score_id is stored as -1, so 0 stays distinct from "no shop score".
        if (jsonNode["shop_score_id"] != null)
        {
            this.shopScoreId = jsonNode["shop_score_id"].AsInt;
        }
        else
        {
            this.shopScoreId = -1;
        }

        this.unlockLv = jsonNode["unlock_lv"].AsInt;
        this.ownLimit = jsonNode["owned_limit"].AsInt;
        this.startAt = jsonNode["start_at"].AsInt;
        this.endAt = jsonNode["end_at"].AsInt;

		// The list is always created, so it is empty rather than null when no drop items exist.
		this.dropItemList = new List<DropItemData>();
        if (jsonNode["drop_item"] != null)
        {
            this.dropItemDuration = jsonNode["drop_item"]["duration"].AsDouble;

            // Drop slots are numbered type_1 to type_4. A slot is used only when its type key
            // exists, and gaps between slots are allowed. Every slot shares the one duration.
            for (int i = 1; i <= 4; i++)
            {
                if (jsonNode["drop_item"]["type_" + i] != null)
                {
                    RewardData.RewardType type = RewardData.GetRewardTypeFromString(jsonNode["drop_item"]["type_" + i]);
                    int itemId = jsonNode["drop_item"]["item_id_" + i].AsInt;
                    int amount = jsonNode["drop_item"]["amount_" + i].AsInt;

					this.dropItemList.Add(new DropItemData(type, itemId, amount, this.dropItemDuration));
                }
            }
        }
        else
        {
            // A duration of -1 marks a decoration with no drop_item block.
            this.dropItemDuration = -1;
        }
    }

    /// <summary>
    /// Uses the per-type icon name instead of the prefix-plus-id scheme of IconData.
    /// </summary>
    public override string fileName
    {
        get
        {
            return GetIconName();
        }
    }

    public override string iconPath
    {
        get
        {
            return "Texture/Icon/Decoration/";
        }
    }
    //return decoration type from string
    public DecorationType GetDecorationTypeFromString(string _type)
    {
        switch (_type)
        {
            case "decoration":
                return DecorationType.kDecoration;
            case "floor":
                return DecorationType.kFloor;
            case "table":
                return DecorationType.kTable;
            case "chair":
                return DecorationType.kChair;
            case "carpet":
                return DecorationType.kCarpet;
            case "wallpaper":
                return DecorationType.kWallPaper;
            case "wall_decoration":
                return DecorationType.kWallDecoration;
            case "f_decoration":
                return DecorationType.kFDecoration;
            case "staff_pos":
                return DecorationType.kStaffPos;
            default:
                return DecorationType.kDecoration;
        }
    }

    //return decoration type name from decoration
    public string GetTypeString()
    {
        switch (this.type)
        {
            case DecorationType.kDecoration:
                return "Decoration";
            case DecorationType.kFloor:
                return "FloorTile";
            case DecorationType.kTable:
                return "Table";
            case DecorationType.kChair:
                return "Chair";
            case DecorationType.kWallDecoration:
                return "WallDecoration";
            case DecorationType.kWallPaper:
                return "Wallpaper";
            case DecorationType.kCarpet:
                return "Carpet";
            case DecorationType.kFDecoration:
                return "F_Decoration";
            case DecorationType.kStaffPos:
                return "StaffPos";
            default:
                return "null";
        }
    }

    /// <summary>
    /// Floors and wallpapers use decorationId padded to three digits. A wallpaper with id 20005
    /// gives "Wallpaper_005", and a floor with id 10012 gives "Floor_012". The other types use the
    /// full id, and a staff position has a single fixed name.
    /// </summary>
    public string GetResourcesName()
    {
        switch (this.type)
        {
            case DecorationType.kDecoration:
                return "Dec_" + this.id;
            case DecorationType.kFloor:
                return "Floor_" + this.decorationId.ToString("000");
            case DecorationType.kTable:
                return "Table_" + this.id;
            case DecorationType.kChair:
                return "Chair_" + this.id;
            case DecorationType.kWallDecoration:
                return "WallDec_" + this.id;
            case DecorationType.kWallPaper:
                return "Wallpaper_" + this.decorationId.ToString("000");
            case DecorationType.kCarpet:
                return "Carpet_" + this.id;
			case DecorationType.kFDecoration:
				return "FDec_" + this.id;
            case DecorationType.kStaffPos:
                return "StaffPos";
        }
        return "null";
    }

    /// <summary>
    /// Unlike GetResourcesName, every type here uses the full id, so a floor with id 10012 gives
    /// "FloorTile_10012".
    /// </summary>
    public string GetIconName()
    {
        switch (this.type)
        {
            case DecorationType.kDecoration:
                return "DecIcon_" + this.id;
            case DecorationType.kFloor:
                return "FloorTile_" + this.id;
            case DecorationType.kTable:
                return "TableIcon_" + this.id;
            case DecorationType.kChair:
                return "ChairIcon_" + this.id;
            case DecorationType.kWallDecoration:
                return "WallDecIcon_" + this.id;
            case DecorationType.kWallPaper:
                return "wallpaperIcon_" + this.id;
            case DecorationType.kCarpet:
                return "CarpetIcon_" + this.id;
            case DecorationType.kFDecoration:
                return "FDecIcon_" + this.id;
            case DecorationType.kStaffPos:
                return "StaffPosIcon";
        }
        return "null";
    }

    /// <summary>
    /// Removes the category offset from the id: wallpaper takes id % 20000 and floor takes id %
    /// 10000. For example, 20005 gives 5 and 10012 gives 12. Other types return the id unchanged.
    /// </summary>
    public int decorationId
    {
        get
        {
			if (type == DecorationType.kWallPaper)
            {
                return this.id % 20000;
			}
			else if (type == DecorationType.kFloor)
            {
                return this.id % 10000;
            }
            else
            {
                return this.id;
            }
        }
    }

    public bool canShow
    {
        get
        {
            // -1 for both bounds means the item is always shown.
            if (startAt == -1 && endAt == -1)
            {
                return true;
            }
            // The window is inclusive at both ends. If only one bound is -1, that bound still
            // counts as a number, so startAt -1 with endAt 100 shows the item up to server time
            // 100.
            return Singleton<GameDataManager>.Instance.serverTime >= startAt && Singleton<GameDataManager>.Instance.serverTime <= endAt;
        }
    }
    
}
