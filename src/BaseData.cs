/*
 * Holds a numeric id, which defaults to -1, and reads it from or writes it to a JSON "id" key.
 */
using UnityEngine;
using SimpleJSON;

[System.Serializable]
public class BaseData {
	public int id = -1;
	
	public BaseData() {
	}
	
	public BaseData(JSONNode jsonNode) {
		id = jsonNode["id"].AsInt;
	}

	public virtual JSONNode GetJSONNode() {
		JSONNode jsonNode = JSON.Parse("{}");
		jsonNode["id"].AsInt = id;
		return jsonNode;
	}
}
