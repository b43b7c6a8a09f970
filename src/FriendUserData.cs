/*
 * Builds a friend's user record from JSON, then fills dictActiveStaff keyed by slot_id from
 * staff_active_instance_arr, skipping entries that lack slot_id or staff_instance.
 */
using UnityEngine;
using SimpleJSON;

public class FriendUserData : UserBaseData {

	public FriendUserData() : base()
	{
	}

	public FriendUserData(JSONNode jsonNode) : base(jsonNode)
	{
		foreach (JSONNode staffInstanceNode in jsonNode["staff_active_instance_arr"].AsArray)
		{
			if (staffInstanceNode["slot_id"] != null && staffInstanceNode["staff_instance"] != null)
			{
				StaffInstanceData staffInstanceData = new StaffInstanceData(staffInstanceNode["staff_instance"]);
				dictActiveStaff.Add(staffInstanceNode["slot_id"].AsInt, staffInstanceData);
			}
		}
	}
}
