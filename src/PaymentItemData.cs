/*
 * Holds one purchasable product parsed from JSON: its product id, description, display tag, the
 * list of contents it grants and an optional start and end time.
 */
using System.Collections.Generic;
using SimpleJSON;

[System.Serializable]
public class PaymentItemData
{
    public enum TagType
    {
        None,
        Event,
        Hot,
        New
    }

    public string productID;
    public string desc;
    public TagType tagType;
    public List<PaymentContent> contentList;
    public int startAt = -1;
    public int endAt = -1;

    public PaymentItemData(JSONNode jsonNode)
    {
        this.productID = jsonNode["product_id"];
        this.desc = jsonNode["desc"];
        this.tagType = GetTagType(jsonNode["tag_status"]);
        this.contentList = new List<PaymentContent>();
        // Each element of the item array becomes one PaymentContent entry.
        foreach (JSONNode item in jsonNode["item"].AsArray) {
            this.contentList.Add(new PaymentContent(item));
        }

        // An absent start_at or end_at leaves that value at -1.
        if (jsonNode["start_at"] != null) {
            startAt = jsonNode["start_at"].AsInt;
        }
        else {
            startAt = -1;
        }

        if (jsonNode["end_at"] != null) {
            endAt = jsonNode["end_at"].AsInt;
        }
        else {
            endAt = -1;
        }
    }

    public TagType GetTagType(string s)
    {
        switch(s) {
            case "event":
                return TagType.Event;

            // The value "hot_sale" maps to Hot; any other or missing string gives None.
            case "hot_sale":
                return TagType.Hot;
                
            case "new":
                return TagType.New;

            default:
                return TagType.None;
        }
    }
}
