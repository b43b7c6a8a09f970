/*
 * Holds one market slot parsed from JSON: a status and, for slots that are not empty, the item,
 * amount and price on offer. UpdateMarketSlot copies another slot's contents into this one in
 * place.
 */
using SimpleJSON;

[System.Serializable]
public class MarketSlotData : BaseData
{
    public enum SlotStatus
    {
        kEmpty,
        kOnSale,
        kSoldOut
    }

    public int index;
    public SlotStatus status;
    public int itemId = -1;
    public int amount;
    public int price;

    public MarketSlotData(JSONNode jsonNode) : base(jsonNode)
    {
        this.index = jsonNode["idx"].AsInt;
        this.status = GetSlotStatusFromString(jsonNode["status"]);
        // Empty slots skip the item fields, so itemId stays -1 and amount and price stay 0.
        if (status != SlotStatus.kEmpty) {
            this.itemId = jsonNode["item_id"].AsInt;
            this.amount = jsonNode["amount"].AsInt;
            this.price = jsonNode["price"].AsInt;
        }
    }

    public MarketSlotData() {
    }

    public SlotStatus GetSlotStatusFromString(string s)
    {
        switch (s) {
            case "empty":
                return SlotStatus.kEmpty;

            case "on_sale":
                return SlotStatus.kOnSale;

            case "sold_out":
                return SlotStatus.kSoldOut;

            // Any unrecognised status string, including a different case such as "On_Sale", is
            // treated as empty.
            default:
                return SlotStatus.kEmpty;
        }
    }

    public void UpdateMarketSlot(MarketSlotData marketSlot)
    {
        // index is not copied, so the slot keeps its own position while taking the other slot's
        // contents.
        this.status = marketSlot.status;
        this.itemId = marketSlot.itemId;
        this.amount = marketSlot.amount;
        this.price = marketSlot.price;
    }
}
