/*
 * Parses a storage level's size, next size, level, coin cost and required items from JSON. Any
 * field absent from the JSON keeps -1, and requireItems stays empty.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

[Serializable]
public class InventoryInfoData : BaseData {
    public int size = -1;
    public int nextSize = -1;
    public int lv = -1;
    public int coin = -1;
    public Dictionary<int, int> requireItems = new Dictionary<int, int>();

    public InventoryInfoData() { }
    public InventoryInfoData(JSONNode jsonNode) : base(jsonNode) {
        if (jsonNode ["size"] != null) {
            size = jsonNode ["size"].AsInt;
        }
        if (jsonNode ["require_item_ids"] != null) {
            JSONClass requireItemNode = jsonNode ["require_item_ids"].AsObject;
            if (requireItemNode != null) {
                foreach (string key in requireItemNode.GetKeys()) {
                    // Both the keys and the values of require_item_ids are parsed with
                    // Int32.Parse, so non-numeric entries throw.
                    requireItems.Add(Int32.Parse(key), Int32.Parse((string)requireItemNode[key]));
                }
            }
        }
        if (jsonNode ["coin"] != null) {
            coin = jsonNode ["coin"].AsInt;
        }
        if (jsonNode ["next_size"] != null) {
            nextSize = jsonNode ["next_size"].AsInt;
        }
        if (jsonNode ["lv"] != null) {
            lv = jsonNode ["lv"].AsInt;
        }
    }
}
