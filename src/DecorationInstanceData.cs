/*
 * Records one placed or stored decoration: grid position, rotation, inventory flag and collect
 * time. The DecorationData definition is looked up through GameDataManager by decorationId.
 */
using System;
using SimpleJSON;

[Serializable]
public class DecorationInstanceData : BaseData
{
    public int x;
    public int y;
    public DecorationDirection direction;
    public int decorationId;
    public bool isInventory;
    public double collectTime;

	public DecorationData decoration
	{
		get
		{
			// The lookup runs on every access, and nothing is cached.
			return Singleton<GameDataManager>.Instance.GetDecorationDataById(decorationId);
		}
	}

    public DecorationInstanceData() { }

    public DecorationInstanceData(JSONNode jsonNode) : base(jsonNode)
    {
		this.decorationId = jsonNode["decoration_id"].AsInt;
        this.x = jsonNode["x"].AsInt;
        this.y = jsonNode["y"].AsInt;
        this.direction = (DecorationDirection)jsonNode["rotation"].AsInt;
        // Any nonzero value means the piece is in the inventory.
        this.isInventory = jsonNode["in_inventory"].AsInt == 0 ? false : true;
        if (jsonNode["finish_time"] != null)
        {
            this.collectTime = jsonNode["finish_time"].AsDouble;
        }
        else
        {
            // -1 marks an instance with no finish_time.
            this.collectTime = -1;
        }
    }
}
