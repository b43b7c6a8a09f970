/*
 * Holds a cloth entry's name and coin selling price, which it reads from a JSON node after the
 * base fields.
 */
using System;
using SimpleJSON;

[Serializable]
public class ClothData : BaseData
{
    public string name;
    public int sellPrice;

    public ClothData() { }

    public ClothData(JSONNode jsonNode) : base(jsonNode)
    {
        this.name = jsonNode["name"];
        this.sellPrice = jsonNode["selling_price_coin"].AsInt;
    }
}
