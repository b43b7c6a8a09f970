/*
 * Records a production of an item amount with its duration and collect time. It is built either
 * from values, where duration and collectTime default to 0, or from JSON, where the amount comes
 * from item_amount and collect_time is read as a double.
 */
using SimpleJSON;

public class ProductionData
{
    public int itemId;
    public int amount;
    public int duration;
    public double collectTime;

    public ProductionData(int itemId, int amount, int duration = 0, double collectTime = 0f)
    {
        this.itemId = itemId;
        this.amount = amount;
        this.duration = duration;
        this.collectTime = collectTime;
    }

    public ProductionData(JSONNode jsonNode)
	{
        itemId = jsonNode["item_id"].AsInt;
        amount = jsonNode["item_amount"].AsInt;
        duration = jsonNode["duration"].AsInt;
        collectTime = jsonNode["collect_time"].AsDouble;
    }
}
