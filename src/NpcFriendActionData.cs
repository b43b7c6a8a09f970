/*
 * Extends friend-action data with a facility count and can write its counts back into a new JSON
 * object.
 */
using SimpleJSON;

public class NpcFriendActionData : FriendActionData
{
    public int facilityCount;

    public NpcFriendActionData(JSONNode jsonNode) : base(jsonNode)
    {
        facilityCount = jsonNode["facility_count"].AsInt;
    }

    public JSONNode GetJSONNode()
    {
        // The staff and rubbish counts come from the base class; no other base fields are written.
        JSONNode node = JSONNode.Parse("{}");
        node["staff_count"].AsInt = this.staffCount;
        node["facility_count"].AsInt = this.facilityCount;
        node["rubbish_count"].AsInt = this.rubbishCount;
        return node;
    }
}
