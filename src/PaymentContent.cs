/*
 * Describes one item inside a payment product: its gift type, decoded by GiftData, plus the id
 * taken from item_id and the amount.
 */
using SimpleJSON;

[System.Serializable]
public struct PaymentContent
{
    public GiftData.GiftType type;
    public int id;
    public int amount;

    public PaymentContent(JSONNode jsonNode)
    {
        this.type = GiftData.GetGiftTypeFromString(jsonNode["type"]);
        this.id = jsonNode["item_id"].AsInt;
        this.amount = jsonNode["amount"].AsInt;
    }
}
