/*
 * Holds one menu entry's coin value and unlock level; its index comes from the caller rather than
 * from the JSON.
 */
using SimpleJSON;

[System.Serializable]
public class MenuInfoData : BaseData
{
    public int index;
    public int coin;
    public int unlockLv;

    public MenuInfoData(JSONNode jsonNode, int index) : base(jsonNode)
    {
        this.index = index;
        this.coin = jsonNode["coin"].AsInt;
        this.unlockLv = jsonNode["unlock_lv"].AsInt;
    }
}
