/*
 * Parses one level's experience range, required experience and rewards from JSON. Coin and
 * real-coin rewards stay 0 when absent, and the item reward map stays empty when there is no
 * reward node.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class LevelUpData : BaseData {
    public int expFrom;
    public int expTo;
    public int expReq;
    public int level;
    public int rewardCoin;
    public int rewardRealCoin;
    public Dictionary<string, int> dicRewardItem;

    public LevelUpData() { }
    public LevelUpData(SimpleJSON.JSONNode jsonNode) : base(jsonNode) {
        expFrom = jsonNode ["exp_from"].AsInt;
        expTo = jsonNode ["exp_to"].AsInt;
        expReq = jsonNode ["exp_req"].AsInt;
        level = jsonNode ["lv"].AsInt;
        dicRewardItem = new Dictionary<string, int> ();
        // Only the keys "coin", "real_coin" and "item" are used, and other keys are ignored.
        // Values are read as strings and parsed with Int32.Parse. Item rewards keep their JSON key
        // strings as dictionary keys.
        JSONClass rewardNode = jsonNode ["reward"].AsObject;
        if (rewardNode != null) {
            foreach (string key in rewardNode.GetKeys()) {
                switch (key) {
                case "coin":
                    rewardCoin = Int32.Parse((string)rewardNode [key]);
                    break;
                case "real_coin":
                    rewardRealCoin = Int32.Parse((string)rewardNode [key]);
                    break;
                case "item":
                    JSONClass itemNode = rewardNode [key].AsObject;
                    if (itemNode != null) {
                        foreach (string itemKey in itemNode.GetKeys()) {
                            dicRewardItem.Add(itemKey, Int32.Parse((string)itemNode [itemKey]));
                        }
                    }
                    break;
                }
            }
        }
    }
}
