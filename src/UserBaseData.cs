/*
 * Holds one user's restaurant state, built from a server JSON node: profile fields, the levels and
 * placements of four fixed fixtures, room size, floor and wall tile values, and recipe, facility
 * and decoration instances. The JSON constructor reads a full snapshot. UpdateUserData(JSONNode)
 * applies a partial one, changing only fields whose keys are present and merging facility and
 * decoration instances by id, so existing objects are updated in place.
 * UpdateUserData(UserBaseData) copies another instance's values and takes over its collections by
 * reference. Facilities are kept in both a list and an id-keyed dictionary, which are filled
 * together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

[System.Serializable]
public class UserBaseData : BaseData
{
	public string idPrefix; // 유저 ID 접두사
	public string name; // 이름
	public int level; // 레벨
	public string fbId; // 페이스북 ID
	public int carpetId; // 카펫 id

	public int maxX; // 레스토랑 최대 X 크기
	public int maxY; // 레스토랑 최대 Y 크기

	public int inventoryLv; // 재료보관대 레벨
	public int fridgeLv; // 냉장고 레벨
	public int supplierLv; // 도매점 레벨
	public int menuLv; // 메뉴판 레벨

	public Vector2 inventoryPos; // 재료보관대 좌표
	public DecorationDirection inventoryDirection; // 재료보관대 방향

	public Vector2 frigdePos; // 냉장고 좌표
	public DecorationDirection fridgeDirection; // 냉장고 방향

	public Vector2 supplierPos; // 도매점 좌표
	public DecorationDirection supplierDirection; // 도매점 방향

	public Vector2 menuPos; // 메뉴판 좌표
	public DecorationDirection menuDirection; // 메뉴판 방향

	public List<int> listFloorData = new List<int>(); // 마루바닥 좌표
	public List<int> listLWallData = new List<int>(); // 좌측 벽면 좌표
	public List<int> listRWallData = new List<int>(); // 우측 벽면 좌표

	public List<RecipeInstanceData> listRecipeInstance = new List<RecipeInstanceData>(); // 레시피 인스턴스 목록

	/// <summary>
	/// Index of listFacilityInstance by facility id. Each path that adds a facility adds it to both
	/// collections, so lookups by id and the list stay in step.
	/// </summary>
	protected Dictionary<int, FacilityInstanceData> _dictFacilityInstance = new Dictionary<int, FacilityInstanceData>();

	public List<FacilityInstanceData> listFacilityInstance = new List<FacilityInstanceData>(); // 시설 인스턴스 목록
	public List<DecorationInstanceData> listDecorationInstance = new List<DecorationInstanceData>(); // 장식 인스턴스 목록
	public Dictionary<int, StaffInstanceData> dictActiveStaff = new Dictionary<int, StaffInstanceData>(); // 음식점에 배치된 직원 목록

	/// <summary>
	/// Incremented once for each new decoration instance seen. For example, two instances with
	/// decorationId 7 give dictDecorationCount[7] == 2.
	/// </summary>
	public Dictionary<int, int> dictDecorationCount = new Dictionary<int, int>(); // 장식물별 갯수
	public Dictionary<int, int> dictFacilityCount = new Dictionary<int, int>(); // 시설별 갯수

	public UserBaseData()
	{

	}

	/// <summary>
	/// Reads a complete snapshot. Only fb_id and the three instance arrays are checked for
	/// presence; every other key, including room_data and its tile strings, is read directly.
	/// </summary>
	public UserBaseData(JSONNode jsonNode) : base(jsonNode)
	{
		idPrefix = (string)jsonNode["id_prefix"];
		name = (string)jsonNode["name"];
		level = jsonNode["level"].AsInt;
		carpetId = jsonNode["carpet_id"].AsInt;

		// A missing fb_id leaves fbId as an empty string rather than null.
		if (jsonNode["fb_id"] != null)
		{
			fbId = (string)jsonNode["fb_id"];
		}
		else
		{
			fbId = string.Empty;
		}

		if (jsonNode["recipe_instance_arr"] != null)
		{
			foreach (JSONNode tempNode in jsonNode["recipe_instance_arr"].AsArray)
			{
				listRecipeInstance.Add(new RecipeInstanceData(tempNode));
			}
		}

		fridgeLv = jsonNode["fridge_lv"].AsInt;
		inventoryLv = jsonNode["inventory_lv"].AsInt;
		menuLv = jsonNode["menu_lv"].AsInt;
		supplierLv = jsonNode["supplier_lv"].AsInt;

		// Grid coordinates arrive as integers and are stored in a float Vector2. Rotations are
		// cast straight to DecorationDirection with no range check, so any integer is accepted.
		inventoryPos = new Vector2(jsonNode["inventory_x"].AsInt, jsonNode["inventory_y"].AsInt);
		inventoryDirection = (DecorationDirection)jsonNode["inventory_rotation"].AsInt;

		frigdePos = new Vector2(jsonNode["fridge_x"].AsInt, jsonNode["fridge_y"].AsInt);
		fridgeDirection = (DecorationDirection)jsonNode["fridge_rotation"].AsInt;

		supplierPos = new Vector2(jsonNode["supplier_x"].AsInt, jsonNode["supplier_y"].AsInt);
		supplierDirection = (DecorationDirection)jsonNode["supplier_rotation"].AsInt;

		menuPos = new Vector2(jsonNode["menu_x"].AsInt, jsonNode["menu_y"].AsInt);
		menuDirection = (DecorationDirection)jsonNode["menu_rotation"].AsInt;

		// Room size comes from the nested room_data object, which also carries the floor and wall
		// strings parsed at the end of this constructor.
		maxX = jsonNode["room_data"]["size_x"].AsInt;
		maxY = jsonNode["room_data"]["size_y"].AsInt;

		if (jsonNode["facility_instance_arr"] != null)
		{
			foreach (JSONNode tempNode in jsonNode["facility_instance_arr"].AsArray)
			{
				FacilityInstanceData tempData = new FacilityInstanceData(tempNode);
				listFacilityInstance.Add(tempData);
				// Dictionary.Add throws ArgumentException if the array repeats a facility id.
				_dictFacilityInstance.Add(tempData.id, tempData);
			}
		}

		if (jsonNode["decoration_instance_arr"] != null)
		{
			foreach (JSONNode tempNode in jsonNode["decoration_instance_arr"].AsArray)
			{
				DecorationInstanceData tempData = new DecorationInstanceData(tempNode);
				listDecorationInstance.Add(tempData);

				// The first sighting of a decorationId starts its count at zero, so the increment
				// below yields 1.
				if (!dictDecorationCount.ContainsKey(tempData.decorationId))
				{
					dictDecorationCount.Add(tempData.decorationId, 0);
				}

				dictDecorationCount[tempData.decorationId]++;
			}
		}

		{
			// Each room_data tile string is a comma-separated list of integers; for example,
			// "3,0,5" becomes [3, 0, 5]. StringSplitOptions.None keeps empty entries, so a doubled
			// or trailing comma makes int.Parse throw FormatException, as does any entry that is
			// not an integer.
			string floorData = (string)jsonNode["room_data"]["floor_data"];
			Debug.Log("floorData: " + floorData);

			foreach (string temp in floorData.Split(new string[] { "," }, StringSplitOptions.None))
			{
				listFloorData.Add(int.Parse(temp));
			}

			string rData = (string)jsonNode["room_data"]["wall_data_r"];

			foreach (string temp in rData.Split(new string[] { "," }, StringSplitOptions.None))
			{
				listRWallData.Add(int.Parse(temp));
			}

			string lData = (string)jsonNode["room_data"]["wall_data_l"];

			foreach (string temp in lData.Split(new string[] { "," }, StringSplitOptions.None))
			{
				listLWallData.Add(int.Parse(temp));
			}
		}
	}

	/// <summary>
	/// Applies a partial update in which each field changes only when its key is present, so
	/// omitted keys keep their current values. Facility and decoration instances are merged by id.
	/// The recipe list and the floor and wall lists are cleared and refilled whenever their key is
	/// sent.
	/// </summary>
	public virtual void UpdateUserData(JSONNode jsonNode)
	{
		if (jsonNode["id_prefix"] != null)
		{
			idPrefix = (string)jsonNode["id_prefix"];
		}

		if (jsonNode["name"] != null)
		{
			name = (string)jsonNode["name"];
		}

		if (jsonNode["level"] != null)
		{
			level = jsonNode["level"].AsInt;
		}

		if (jsonNode["carpet_id"] != null)
		{
			carpetId = jsonNode["carpet_id"].AsInt;
		}

		if (jsonNode["fb_id"] != null)
		{
			fbId = (string)jsonNode["fb_id"];
		}

		// Recipes have no merge step: a sent array replaces the whole list, and an absent one
		// leaves it untouched.
		if (jsonNode["recipe_instance_arr"] != null)
		{
			listRecipeInstance.Clear();

			foreach (JSONNode tempNode in jsonNode["recipe_instance_arr"].AsArray)
			{
				listRecipeInstance.Add(new RecipeInstanceData(tempNode));
			}
		}

		if (jsonNode["fridge_lv"] != null)
		{
			fridgeLv = jsonNode["fridge_lv"].AsInt;
		}

		if (jsonNode["inventory_lv"] != null)
		{
			inventoryLv = jsonNode["inventory_lv"].AsInt;
		}

		if (jsonNode["menu_lv"] != null)
		{
			menuLv = jsonNode["menu_lv"].AsInt;
		}

		if (jsonNode["supplier_lv"] != null)
		{
			supplierLv = jsonNode["supplier_lv"].AsInt;
		}

		// A position is replaced only when both x and y are present; a lone x or y is ignored.
		if (jsonNode["inventory_x"] != null && jsonNode["inventory_y"] != null)
		{
			inventoryPos = new Vector2(jsonNode["inventory_x"].AsInt, jsonNode["inventory_y"].AsInt);
		}

		if (jsonNode["inventory_rotation"] != null)
		{
			inventoryDirection = (DecorationDirection)jsonNode["inventory_rotation"].AsInt;
		}

		if (jsonNode["fridge_x"] != null && jsonNode["fridge_y"] != null)
		{
			frigdePos = new Vector2(jsonNode["fridge_x"].AsInt, jsonNode["fridge_y"].AsInt);
		}

		if (jsonNode["fridge_rotation"] != null)
		{
			fridgeDirection = (DecorationDirection)jsonNode["fridge_rotation"].AsInt;
		}

		if (jsonNode["supplier_x"] != null && jsonNode["supplier_y"] != null)
		{
			supplierPos = new Vector2(jsonNode["supplier_x"].AsInt, jsonNode["supplier_y"].AsInt);
		}

		if (jsonNode["supplier_rotation"] != null)
		{
			supplierDirection = (DecorationDirection)jsonNode["supplier_rotation"].AsInt;
		}

		if (jsonNode["menu_x"] != null && jsonNode["menu_y"] != null)
		{
			menuPos = new Vector2(jsonNode["menu_x"].AsInt, jsonNode["menu_y"].AsInt);
		}

		if (jsonNode["menu_rotation"] != null)
		{
			menuDirection = (DecorationDirection)jsonNode["menu_rotation"].AsInt;
		}

		// Each size is read only when its own key is present in room_data.
		if (jsonNode["room_data"] != null)
		{
			if (jsonNode["room_data"]["size_x"] != null)
			{
				maxX = jsonNode["room_data"]["size_x"].AsInt;
			}

			if (jsonNode["room_data"]["size_y"] != null)
			{
				maxY = jsonNode["room_data"]["size_y"].AsInt;
			}
		}

		if (jsonNode["facility_instance_arr"] != null)
		{
			foreach (JSONNode tempNode in jsonNode["facility_instance_arr"].AsArray)
			{
				FacilityInstanceData tempData = new FacilityInstanceData(tempNode);

				// A known id is updated field by field on the existing object rather than
				// replaced, so references held elsewhere see the new values. ItemUpdateCallback is
				// then invoked on that object.
				if (_dictFacilityInstance.ContainsKey(tempData.id))
				{
					_dictFacilityInstance[tempData.id].x = tempData.x;
					_dictFacilityInstance[tempData.id].y = tempData.y;
					_dictFacilityInstance[tempData.id].direction = tempData.direction;
					_dictFacilityInstance[tempData.id].isInventory = tempData.isInventory;
					_dictFacilityInstance[tempData.id].productionData = tempData.productionData;

					_dictFacilityInstance[tempData.id].ItemUpdateCallback();
				}
				else
				{
					// An unknown id is added to both the list and the dictionary, keeping the two
					// collections in step.
					listFacilityInstance.Add(tempData);
					_dictFacilityInstance.Add(tempData.id, tempData);
				}
			}
		}

		if (jsonNode["decoration_instance_arr"] != null)
		{
			foreach (JSONNode tempNode in jsonNode["decoration_instance_arr"].AsArray)
			{
				DecorationInstanceData decoInstance = new DecorationInstanceData(tempNode);

				// Decorations have no id index, so each incoming one is matched by a linear Find
				// over the list.
				DecorationInstanceData tempData = listDecorationInstance.Find(delegate(DecorationInstanceData d) {
						return (decoInstance.id == d.id);
					});

				// Only new instances raise dictDecorationCount. An existing one has just its
				// position, direction, inventory flag and collectTime refreshed, so its count
				// stays the same.
				if (tempData == null)
				{
					listDecorationInstance.Add(decoInstance);

					if (!dictDecorationCount.ContainsKey(decoInstance.decorationId))
					{
						dictDecorationCount.Add(decoInstance.decorationId, 0);
					}

					dictDecorationCount[decoInstance.decorationId]++;
				}
				else
				{
					tempData.x = decoInstance.x;
					tempData.y = decoInstance.y;
					tempData.direction = decoInstance.direction;
					tempData.isInventory = decoInstance.isInventory;
					tempData.collectTime = decoInstance.collectTime;
				}
			}
		}

		// Each tile list is replaced wholesale when its string is sent. It uses the same
		// comma-split parsing and FormatException behaviour as the constructor.
		if (jsonNode["room_data"]["floor_data"] != null)
		{
			listFloorData.Clear();
			string floorData = (string)jsonNode["room_data"]["floor_data"];

			foreach (string temp in floorData.Split(new string[] { "," }, StringSplitOptions.None))
			{
				listFloorData.Add(int.Parse(temp));
			}
		}

		if (jsonNode["room_data"]["wall_data_r"] != null)
		{
			listRWallData.Clear();
			string rData = (string)jsonNode["room_data"]["wall_data_r"];

			foreach (string temp in rData.Split(new string[] { "," }, StringSplitOptions.None))
			{
				listRWallData.Add(int.Parse(temp));
			}
		}

		if (jsonNode["room_data"]["wall_data_l"] != null)
		{
			listLWallData.Clear();
			string lData = (string)jsonNode["room_data"]["wall_data_l"];

			foreach (string temp in lData.Split(new string[] { "," }, StringSplitOptions.None))
			{
				listLWallData.Add(int.Parse(temp));
			}
		}
	}

	/// <summary>
	/// Copies another instance's state into this one. Scalars are copied by value, but the
	/// collections are assigned by reference. Afterwards this object and data share the same list
	/// and dictionary instances, so a change made through either is seen by both.
	/// </summary>
	public virtual void UpdateUserData(UserBaseData data)
	{
		this.id = data.id;
		this.idPrefix = data.idPrefix;
		this.name = data.name;
		this.fbId = data.fbId;
		this.level = data.level;
		this.carpetId = data.carpetId;

		this.fridgeLv = data.fridgeLv;
		this.inventoryLv = data.inventoryLv;
		this.menuLv = data.menuLv;
		this.supplierLv = data.supplierLv;

		this.inventoryPos = data.inventoryPos;
		this.inventoryDirection = data.inventoryDirection;
		this.frigdePos = data.frigdePos;
		this.fridgeDirection = data.fridgeDirection;
		this.supplierPos = data.supplierPos;
		this.supplierDirection = data.supplierDirection;
		this.menuPos = data.menuPos;
		this.menuDirection = data.menuDirection;

		this.listFacilityInstance = data.listFacilityInstance;
		this._dictFacilityInstance = data._dictFacilityInstance;

		// Matches each of data's facilities by id in _dictFacilityInstance. A match gets position,
		// direction, inventory flag and production data copied onto it; an id that is not found is
		// appended to both collections.
		foreach (FacilityInstanceData temp in data.listFacilityInstance)
		{
			if (_dictFacilityInstance.ContainsKey(temp.id))
			{
				_dictFacilityInstance[temp.id].x = temp.x;
				_dictFacilityInstance[temp.id].y = temp.y;
				_dictFacilityInstance[temp.id].direction = temp.direction;
				_dictFacilityInstance[temp.id].isInventory = temp.isInventory;
				_dictFacilityInstance[temp.id].productionData = temp.productionData;
			}
			else
			{
				listFacilityInstance.Add(temp);
				_dictFacilityInstance.Add(temp.id, temp);
			}
		}

		this.listDecorationInstance = data.listDecorationInstance;
		this.dictDecorationCount = data.dictDecorationCount;

		// Decorations are matched by id with a linear Find. A match gets only position, direction
		// and inventory flag copied, and dictDecorationCount is not changed here.
		foreach (DecorationInstanceData decoInstance in data.listDecorationInstance)
		{
			DecorationInstanceData tempData = listDecorationInstance.Find(delegate(DecorationInstanceData d) {
					return (decoInstance.id == d.id);
				});

			if (tempData == null)
			{
				listDecorationInstance.Add(decoInstance);
			}
			else
			{
				tempData.x = decoInstance.x;
				tempData.y = decoInstance.y;
				tempData.direction = decoInstance.direction;
				tempData.isInventory = decoInstance.isInventory;
			}
		}

		this.dictDecorationCount = data.dictDecorationCount;

		this.maxX = data.maxX;
		this.maxY = data.maxY;
		this.listFloorData = data.listFloorData;
		this.listLWallData = data.listLWallData;
		this.listRWallData = data.listRWallData;

		this.listRecipeInstance = data.listRecipeInstance;
	}
}
