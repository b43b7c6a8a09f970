/*
 * Holds the friend action counters (rubbish, staff, refresh time) and writes them back to JSON
 * under the same keys they are read from.
 */
using SimpleJSON;

public class FriendActionData : BaseData
{
	public int rubbishCount;
	public int staffCount;
	public int refreshTime;

	public FriendActionData(JSONNode jsonNode) : base(jsonNode)
    {
		this.rubbishCount = jsonNode ["rubbish_count"].AsInt;
		this.staffCount = jsonNode ["staff_count"].AsInt;
		this.refreshTime = jsonNode ["refresh_time"].AsInt;
    }

	/// <summary>
	/// Starts from an empty object and sets the three keys, so the result parses back into an equal
	/// FriendActionData.
	/// </summary>
	public JSONNode GetJSONNode()
    {
        JSONNode jsonNode = JSONNode.Parse("{}");
        jsonNode["rubbish_count"].AsInt = this.rubbishCount;
        jsonNode["staff_count"].AsInt = this.staffCount;
        jsonNode["refresh_time"].AsInt = this.refreshTime;

        return jsonNode;
    }
}
