/*
 * A RewardData that also carries a drop duration. It can be built from a JSON node with type,
 * item_id, amount and duration keys, or from values passed in by DecorationData.
 */
using SimpleJSON;
using System;

[Serializable]
public class DropItemData : RewardData
{
	public double duration;

	public DropItemData (JSONNode jsonNode)
	{
		this.type = RewardData.GetRewardTypeFromString (jsonNode ["type"]);
		this.id = jsonNode ["item_id"].AsInt;
		this.amount = jsonNode ["amount"].AsInt;
		this.duration = jsonNode ["duration"].AsDouble;
	}

	public DropItemData (RewardData.RewardType _type, int _id, int _amount, double _duration) : base (_type, _id, _amount)
	{
		this.duration = _duration;
	}
}
