/*
 * Describes one reward as a type, an id and an amount, built from compact JSON, from explicit
 * values or empty, and finds the sprite that shows it.
 */
using UnityEngine;
using SimpleJSON;

[System.Serializable]
public class RewardData : BaseData
{
    public enum RewardType
    {
        kNone,
        kCurrency,
        kItem,
        kStaff,
        kCloth
    }

    public RewardType type;
    public int amount;

    public RewardData() : base() {
    }

	/// <summary>
	/// Reads short keys and casts the numeric type straight to RewardType, so 0 is kNone and 4 is
	/// kCloth; the id is set here rather than by the JSON base constructor.
	/// </summary>
	public RewardData (JSONNode jsonNode)
	{
		this.id = jsonNode["i"].AsInt;
		this.type = (RewardType)jsonNode["t"].AsInt;
		this.amount = jsonNode["a"].AsInt;
	}

    public RewardData(RewardType _type, int _id, int _amount) {
        this.type = _type;
        this.id = _id;
        this.amount = _amount;
    }

    public static RewardType GetRewardTypeFromString(string s)
	{
		switch (s)
		{
		case "currency":
			return RewardType.kCurrency;
		case "item":
			return RewardType.kItem;
		case "staff":
			return RewardType.kStaff;
		case "cloth":
			return RewardType.kCloth;
		// Unknown strings fall back to kItem, not kNone.
		default:
			return RewardType.kItem;
		}
	}

    public Sprite GetSprite()
    {
        switch (this.type)
        {
            case RewardType.kCurrency:
            {
                // Currency ids 1, 2, 4, 5, 6 and 7 map to coin, real coin, the three coupons and
                // experience; id 3 and any other id leave the switch and yield null.
                switch (this.id) {
                    case 1:
                        return CurrencyData.GetSpriteByType(CurrencyData.Type.kCoin);

                    case 2:
                        return CurrencyData.GetSpriteByType(CurrencyData.Type.kRealCoin);

                    case 3:
                        break;
                    case 4:
                        return CurrencyData.GetSpriteByType(CurrencyData.Type.kCoupon1);

                    case 5:
                        return CurrencyData.GetSpriteByType(CurrencyData.Type.kCoupon2);

                    case 6:
                        return CurrencyData.GetSpriteByType(CurrencyData.Type.kCoupon3);

                    case 7:
                        return CurrencyData.GetSpriteByType(CurrencyData.Type.kExp);
                }
                break;
            }
            case RewardType.kItem:
            {
                // Item and staff sprites come from their GameDataManager entries; an id with no
                // entry gives null.
                var itemData = Singleton<GameDataManager>.Instance.GetItemDataById(this.id);
                if (itemData != null) {
                    return itemData.spriteIcon;
                }
                break;
            }
            case RewardType.kStaff:
            {
                var staffData = Singleton<GameDataManager>.Instance.GetStaffDataById(this.id);
                if (staffData != null) {
                    return staffData.spriteIcon;
                }
                break;
            }
            case RewardType.kCloth:
            {
                // Every cloth reward shows the same asset named cloth, whatever its id.
                return Singleton<AssetManager>.Instance.GetObjectByName("cloth") as Sprite;
            }
        }
        return null;
    }
}
