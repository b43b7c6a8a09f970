/*
 * Tracks how much of one item the player holds, split into free and locked amounts. The item
 * property looks up the definition by the shared id on each access and returns null for an unknown
 * id.
 */
using Dorretra.Util;
using UnityEngine;
using SimpleJSON;

public class ItemInstanceData : BaseData {
    public int amount;
    public int lockAmount;

    public ItemInstanceData() { }
    public ItemInstanceData(SimpleJSON.JSONNode jsonNode) : base(jsonNode) {
        amount = jsonNode ["amount"].AsInt;
        lockAmount = jsonNode ["lock_amount"].AsInt;
    }

    public ItemData item {
        get {
            return Singleton<GameDataManager>.Instance.GetItemDataById (id);
        }
    }

    public int totalAmount {
        get {
            return amount + lockAmount;
        }
    }
}
