/*
 * Holds facility definitions (price, unlock level, availability window, icon) and placed facility
 * instances. An instance resolves its definition by facilityId through GameDataManager and may
 * hold a ProductionData. CollectProduct moves finished output into the inventory and then notifies
 * the registered callback.
 */
using SimpleJSON;
using UnityEngine;
using System;

[Serializable]
public class FacilityData : IconData
{
    public string name;
    public CurrencyData.Type priceType;
    public int price;
    public int sellPrice;
    public int score;
    public int shopScoreId;
    public int unlockLv;
    public int startAt;
    public int endAt;

    public enum FacilityType
    {
        kFunctional,
        kDecoration,
    }

    public enum PriceType
    {
        kCoin,
        kRealCoin,
    }

    public FacilityData(JSONNode jsonNode) : base(jsonNode)
    {
        this.name = jsonNode["name"];
        this.priceType = CurrencyData.GetTypeByString(jsonNode["price_type"]);
        this.price = jsonNode["price"].AsInt;
        this.sellPrice = jsonNode["sell_price"].AsInt;
        // The unlock level comes from the key "ul", not "unlock_lv" as in DecorationData.
        this.unlockLv = jsonNode["ul"].AsInt;
        this.score = jsonNode["score"].AsInt;
        if (jsonNode["shop_score_id"] != null)
        {
            this.shopScoreId = jsonNode["shop_score_id"].AsInt;
        }
        else
        {
            // An absent shop_score_id is stored as -1.
            this.shopScoreId = -1;
        }
        this.startAt = jsonNode["start_at"].AsInt;
        this.endAt = jsonNode["end_at"].AsInt;
    }

    public override string fileName
    {
        get
        {
            // The prefix from IconData is empty unless a subclass overrides it, so id 7 gives
            // "FacilityIcon_7".
            return prefix + "FacilityIcon_" + this.id;
        }
    }

    /// <summary>
    /// Declared with virtual, not override, so a call through an IconData-typed reference reaches
    /// IconData.iconPath instead.
    /// </summary>
    public virtual string iconPath
    {
        get
        {
			return "Texture/Icon/Facility/";
        }
    }

    public bool canShow
    {
        get
        {
            // Both bounds at -1 mean the facility is always shown. Otherwise server time must fall
            // within startAt to endAt, inclusive.
            if (startAt == -1 && endAt == -1)
            {
                return true;
            }
            return Singleton<GameDataManager>.Instance.serverTime >= startAt && Singleton<GameDataManager>.Instance.serverTime <= endAt;
        }
    }

    public Sprite GetSpriteIcon()
    {
        // Loads the sprite again on every call, whereas IconData.spriteIcon caches its result.
        return Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", fileName, typeof(Sprite)) as Sprite;
    }

    public string GetResourcesName()
    {
        return "Facility_" + this.id;
    }
}

[Serializable]
public class FacilityInstanceData : BaseData
{
    public int facilityId;
    public int x;
    public int y;
    public DecorationDirection direction;
    public bool isInventory;
    public int remainBuff;
    public int todayHelpCount;
    public bool itemDouble;
    public ProductionData productionData;

    /// <summary>
    /// Set by the owner so it can hear when the production state changes. It is fired by
    /// ItemUpdateCallback and at the end of CollectProduct.
    /// </summary>
    public System.Action itemUpdateCallback;

    public FacilityData facility
    {
        get
        {
            return Singleton<GameDataManager>.Instance.GetFacilityDataById(this.facilityId);
        }
    }

    public FacilityInstanceData() { }

    public FacilityInstanceData(JSONNode jsonNode) : base(jsonNode)
    {
        this.facilityId = jsonNode["facility_id"].AsInt;
        this.x = jsonNode["x"].AsInt;
        this.y = jsonNode["y"].AsInt;
        this.direction = (DecorationDirection)jsonNode["rotation"].AsInt;
        this.isInventory = jsonNode["in_inventory"].AsInt == 0 ? false : true;
        this.remainBuff = jsonNode["remain_buff"].AsInt;
        this.todayHelpCount = jsonNode["today_help_count"].AsInt;
        this.itemDouble = jsonNode["item_double"].AsInt == 0 ? false : true;

        // A production record exists only when the node carries item_id. Otherwise productionData
        // stays null and nothing can be collected.
        if (jsonNode["item_id"] != null)
        {
            this.productionData = new ProductionData(jsonNode);
        }
        else
        {
            this.productionData = null;
        }
    }

    public bool canCollect
    {
        get
        {
            double serverTime = Singleton<GameDataManager>.Instance.serverTime;

            // Ready once the collect time is at or before the current server time.
            if (this.productionData != null && this.productionData.collectTime <= serverTime)
            {
                return true;
            }
            return false;
        }
    }

    public void ItemUpdateCallback()
    {
        if (itemUpdateCallback != null)
        {
            itemUpdateCallback();
        }
    }

    public void CollectProduct()
    {
        int storageAmount = Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kInventory);
        // item_double doubles the output, so 3 becomes 6. With no production, the amount is 0.
        int amount = this.productionData == null ? 0 : (this.itemDouble == true ? this.productionData.amount * 2 : this.productionData.amount);

        if (this.productionData != null)
        {
            // Collection needs the product to be ready and the full amount to fit in the
            // inventory. With 95 items held, 6 to add and a limit of 100, 101 exceeds it, so
            // nothing is added and productionData is kept.
            if (this.productionData.collectTime <= Singleton<GameDataManager>.Instance.serverTime
                        && (storageAmount + amount) <= Singleton<GameDataManager>.Instance.userData.GetMaxSizeForStorageType(ItemData.StorageType.kInventory))
            {
                Singleton<GameDataManager>.Instance.userData.AddItemAmount(this.productionData.itemId, amount);
                storageAmount += amount;
                // Clearing productionData marks the product as collected, so canCollect turns
                // false.
                this.productionData = null;
            }
        }

        // The callback fires even when nothing was collected.
        if (itemUpdateCallback != null)
        {
            itemUpdateCallback();
        }
    }
}
