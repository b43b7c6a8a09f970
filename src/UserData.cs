/*
 * Holds one player's game state as parsed from server JSON and keeps it current. The JSONNode
 * constructor builds everything from a full payload. UpdateUserData(JSONNode) applies a partial
 * payload key by key: it merges items, staff and suppliers into their existing objects and
 * replaces the other arrays wholesale. UpdateUserData(UserData) takes over another instance's
 * fields and collections. Staff and friends are kept both in lists and in id dictionaries, and the
 * methods here that add or remove them change both together. Query helpers read this state for
 * item and storage counts, mission ordering, mail and achievement badges, staff slots, and
 * staff-skill bonuses on durations and earnings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Extends UserBaseData with currencies, inventory, missions, staff, suppliers, social lists and
/// shop data. Members used below such as name, level, id, dictActiveStaff and the facility,
/// decoration and recipe collections come from UserBaseData.
/// </summary>
[System.Serializable]
public class UserData : UserBaseData
{
    public int coin;                // 遊戲金幣
    public int realCoin;            // 遊戲重要貨幣
    public int friendPoint;         // 友情點數
    public int exp;                 // 經驗值
    public int requireExp;          // 需要經驗值
    public string language;         // 語系
    public string transferId;       // 轉移id，用於轉移帳號之用
    public double lastIncomeTime;   // 最後一次收入時間，用於計算離線收益使用

    public InventoryInfoData inventoryInfo; // 倉庫空間資訊
    public InventoryInfoData fridgeInfo; // 冰箱空間資訊

    // 以下為Friend拜訪時使用
    public int coupon1; // 木板
    public int coupon2; // 瓦片
    public int coupon3; // 壁紙

    public string genRewardCode;  // 產生獎勵的code

    public int todayFriendMissionCount; // 今天好友任務次數
    public int todayAdvertisementCount; // 今天看廣告的次數
    public int todayFoodTruckAdCount; // 今天看路邊攤廣告的次數

    public MissionData sideMission; // 支線任務
    public TimeLimitMissionData timeLimitMission; // 期間限定任務
    /// <summary>
    /// Filled only from room_unlock_require, using the keys "level", "coin" and "realCoin". A key
    /// is absent when the payload carries no matching requirement, so readers should test
    /// ContainsKey rather than index directly.
    /// </summary>
    public Dictionary<string, int> roomUnlockRequire = new Dictionary<string, int>();

    /// <summary>
    /// Keyed by item id. AddItemAmount stores new entries under the itemID it is given, and
    /// GetItemInstanceDataByItemId looks up by the same key, so each item id has at most one
    /// instance here.
    /// </summary>
    public Dictionary<int, ItemInstanceData> dicItemInstance = new Dictionary<int, ItemInstanceData>(); // 物品
    public List<MissionData> listMainMission = new List<MissionData>(); // 主線任務
    public List<SupplierInstanceData> listSupplierInstance = new List<SupplierInstanceData>(); // 供應商
    public List<StaffInstanceData> listStaffInstance = new List<StaffInstanceData>(); // 員工
    /// <summary>
    /// Stays -1 until global_market_refresh_time is read. The JSON constructor always overwrites
    /// it, while UpdateUserData overwrites it only when the key is present.
    /// </summary>
    public int marketRefreshTime = -1; // 交易市場刷新時間
    /// <summary>
    /// The default of 2 holds until a staff_active_arr arrives. The array's length then becomes the
    /// slot count, and GetAvaiableStaffSlotId scans slots 1 to maxStaffCount.
    /// </summary>
    public int maxStaffCount = 2; // 當前可派遣人數上限
    public int tutorialStep = 0; // 教學階段

    /// <summary>
    /// baseShopScore is replaced whole from basic_shop_score_instance, and eventShopScoreList is
    /// refilled from event_shop_score.
    /// </summary>
    public ShopScoreData baseShopScore;
    public List<ShopScoreData> eventShopScoreList = new List<ShopScoreData>();

    public List<MarketSlotData> listMarketSlot = new List<MarketSlotData>(); // 交易市場物品

    public int rankingScore;
    public int rankingFriendPoint;

    /// <summary>
    /// Index over listStaffInstance by staff instance id; the constructor, UpdateStaffInstance and
    /// RemoveStaffInstance change both together. Active-staff parsing resolves staff_instance_id
    /// through this dictionary, so it must be filled before staff_active_arr is read.
    /// </summary>
    protected Dictionary<int, StaffInstanceData> _dictStaffInstance = new Dictionary<int, StaffInstanceData>(); // 員工id和instance對應字典
    public Queue<ProductionData> waitingRemoveSupplierProductionQueue = new Queue<ProductionData>(); // 產生待移除供應商產品的佇列
    /// <summary>
    /// AddRealTimeSoldItem merges into an existing entry with the same itemId rather than adding a
    /// second one.
    /// </summary>
    public List<ProductionData> listRealTimeSoldItem = new List<ProductionData>(); // 即時出售的道具

    // 好友資訊
    public List<FriendData> listFriend = new List<FriendData>(); // 好友清單
    /// <summary>
    /// Mirror of listFriend keyed by friend id, used by GetFriendData. It is rebuilt together with
    /// the list whenever friend_arr is parsed.
    /// </summary>
    private Dictionary<int, FriendData> _dictFriend = new Dictionary<int, FriendData>(); // 好友id和資訊對應字典
    /// <summary>
    /// Parsed from global_market_arr as FriendData records.
    /// </summary>
    public List<FriendData> listGlobal = new List<FriendData>(); // 派遣清單
    public List<GiftData> listGift = new List<GiftData>(); // 禮物
    public List<FriendData> listFriendMail = new List<FriendData>(); // 好友郵件列表

    public List<int> listUnlockCloth = new List<int>(); // 解鎖有的服裝id
    public List<FriendMissionData> listFriendMission = new List<FriendMissionData>(); // 好友任務
    public List<FoodTruckMissionData> listFoodTruckMission = new List<FoodTruckMissionData>(); // 路邊攤任務

    public List<AchievementData> listAchievement = new List<AchievementData>(); // 成就
    public List<DailyMissionData> listDailyMission = new List<DailyMissionData>(); // daily missions

    public NpcFriendActionData npcFriendActionData;
    public FoodStreetData foodStreetData; // 美食街

    /// <summary>
    /// Leaves every field at its initializer value.
    /// </summary>
    public UserData() : base()
    {

    }

    /// <summary>
    /// Builds the full state from a complete server payload. Scalars are read without presence
    /// checks. Each object or array is parsed only when its key is present, so a missing array
    /// leaves its collection empty and a missing object leaves its field null.
    /// </summary>
    public UserData(JSONNode jsonNode) : base(jsonNode)
    {
        coin = jsonNode["coin"].AsInt;
        realCoin = jsonNode["real_coin"].AsInt;
        friendPoint = jsonNode["friend_point"].AsInt;
        exp = jsonNode["exp"].AsInt;
        requireExp = jsonNode["exp_to_next_level"].AsInt;

        language = jsonNode["language"];
        // Writes the converted language under the PlayerPrefs key "Language" and saves at once, so
        // the choice is stored on the device as soon as this payload is parsed.
        PlayerPrefs.SetString("Language", LanguageConfig.ConvertLangCodeToLocalizationLanguage(language));
        PlayerPrefs.Save();

        transferId = jsonNode["transfer_id"];
        lastIncomeTime = jsonNode["last_income_time"].AsDouble;

        coupon1 = jsonNode["coupon_1"].AsInt;
        coupon2 = jsonNode["coupon_2"].AsInt;
        coupon3 = jsonNode["coupon_3"].AsInt;
        genRewardCode = jsonNode["gen_reward_code"];
        todayFriendMissionCount = jsonNode["friend_mission_request_count"].AsInt;
        todayAdvertisementCount = jsonNode["today_ad_count"].AsInt;
        todayFoodTruckAdCount = jsonNode["today_food_truck_ad_count"].AsInt;

        marketRefreshTime = jsonNode["global_market_refresh_time"].AsInt;

        rankingScore = jsonNode["ranking_score"].AsInt;
        rankingFriendPoint = jsonNode["ranking_friend_point"].AsInt;

        tutorialStep = jsonNode["tutorial_step"].AsInt;

        if (jsonNode["inventory_info"] != null)
        {
            inventoryInfo = new InventoryInfoData(jsonNode["inventory_info"]);
        }

        if (jsonNode["fridge_info"] != null)
        {
            fridgeInfo = new InventoryInfoData(jsonNode["fridge_info"]);
        }

        if (jsonNode["item_instance_arr"] != null)
        {
            // A repeated item id in the array makes Dictionary.Add throw, so the payload is
            // expected to hold each item once.
            foreach (JSONNode itemNode in jsonNode["item_instance_arr"].AsArray)
            {
                ItemInstanceData itemInstanceData = new ItemInstanceData(itemNode);
                dicItemInstance.Add(itemInstanceData.id, itemInstanceData);
            }
        }

        // Only the requirements sent are stored. Level is read only when coin is present, and
        // real_coin is handled separately, so a room can require coin, real currency, both or
        // neither.
        if (jsonNode["room_unlock_require"] != null)
        {
            if (jsonNode["room_unlock_require"]["coin"] != null)
            {
                roomUnlockRequire.Add("level", jsonNode["room_unlock_require"]["level"].AsInt);
                roomUnlockRequire.Add("coin", jsonNode["room_unlock_require"]["coin"].AsInt);
            }
            else
            {
                if (roomUnlockRequire.ContainsKey("level"))
                {
                    roomUnlockRequire.Remove("level");
                }

                if (roomUnlockRequire.ContainsKey("coin"))
                {
                    roomUnlockRequire.Remove("coin");
                }
            }

            if (jsonNode["room_unlock_require"]["real_coin"] != null)
            {
                roomUnlockRequire.Add("realCoin", jsonNode["room_unlock_require"]["real_coin"].AsInt);
            }
            else
            {
                if (roomUnlockRequire.ContainsKey("realCoin"))
                {
                    roomUnlockRequire.Remove("realCoin");
                }
            }
        }

        if (jsonNode["supplier_slot_arr"] != null)
        {
            foreach (JSONNode supplierNode in jsonNode["supplier_slot_arr"].AsArray)
            {
                SupplierInstanceData supplierInstanceData = new SupplierInstanceData(supplierNode);
                listSupplierInstance.Add(supplierInstanceData);
            }
        }

        // Staff must be parsed before staff_active_arr below, because active slots resolve their
        // staff through _dictStaffInstance.
        if (jsonNode["staff_instance_arr"] != null)
        {
            foreach (JSONNode staffNode in jsonNode["staff_instance_arr"].AsArray)
            {
                StaffInstanceData staffInstanceData = new StaffInstanceData(staffNode);
                listStaffInstance.Add(staffInstanceData);
                _dictStaffInstance.Add(staffInstanceData.id, staffInstanceData);
            }
        }

        if (jsonNode["staff_active_arr"] != null)
        {
            // Some entries are skipped, leaving their slot out of dictActiveStaff: those lacking
            // slot_id or staff_instance_id, and those naming a staff id that is not in
            // _dictStaffInstance.
            foreach (JSONNode activeNode in jsonNode["staff_active_arr"].AsArray)
            {
                if (activeNode["slot_id"] != null && activeNode["staff_instance_id"] != null)
                {
                    int instanceId = activeNode["staff_instance_id"].AsInt;
                    if (_dictStaffInstance.ContainsKey(instanceId))
                    {
                        dictActiveStaff.Add(activeNode["slot_id"].AsInt, _dictStaffInstance[instanceId]);
                    }
                }
            }

            // The slot count is the array length, including skipped entries. Example: with three
            // entries of which one has no staff_instance_id, two slots are filled and
            // maxStaffCount is 3.
            maxStaffCount = jsonNode["staff_active_arr"].AsArray.Count;
        }

        if (jsonNode["friend_arr"] != null)
        {
            foreach (JSONNode friendNode in jsonNode["friend_arr"].AsArray)
            {
                // listFriend and _dictFriend receive the same object, so an edit through either is
                // seen by both. A repeated friend id throws from Add.
                FriendData friendData = new FriendData(friendNode);
                listFriend.Add(friendData);
                _dictFriend.Add(friendData.id, friendData);
            }
        }

        if (jsonNode["global_market_arr"] != null)
        {
            foreach (JSONNode marketNode in jsonNode["global_market_arr"].AsArray)
            {
                FriendData marketData = new FriendData(marketNode);
                listGlobal.Add(marketData);
            }
        }

        if (jsonNode["gift_arr"] != null)
        {
            foreach (JSONNode giftNode in jsonNode["gift_arr"].AsArray)
            {
                GiftData giftData = new GiftData(giftNode);
                listGift.Add(giftData);
            }
        }

        if (jsonNode["friend_mail_arr"] != null)
        {
            foreach (JSONNode mailNode in jsonNode["friend_mail_arr"].AsArray)
            {
                FriendData fm = new FriendData(mailNode);
                listFriendMail.Add(fm);
            }
        }

        if (jsonNode["unlock_cloth_arr"] != null)
        {
            foreach (JSONNode unlockNode in jsonNode["unlock_cloth_arr"].AsArray)
            {
                int fd = unlockNode.AsInt;
                listUnlockCloth.Add(fd);
            }
        }

        if (jsonNode["main_mission_arr"] != null)
        {
            foreach (JSONNode missionNode in jsonNode["main_mission_arr"].AsArray)
            {
                // Each main mission is built with MissionType.MainMission, whose integer value
                // GetAllMissionList later uses for ordering.
                listMainMission.Add(new MissionData(MissionData.MissionType.MainMission, missionNode));
            }
        }

        if (jsonNode["side_mission_arr"] != null)
        {
            // The whole side_mission_arr is handed to a single MissionData. UpdateUserData later
            // replaces only its subMissionList, and GetMainMissionById returns it for id -1, so
            // this object must exist by then.
            sideMission = new MissionData(MissionData.MissionType.SideMission, -1, -1, 1, 1, jsonNode["side_mission_arr"]);
        }

        if (jsonNode["time_limit_quest"] != null)
        {
            timeLimitMission = new TimeLimitMissionData(jsonNode["time_limit_quest"]);
        }

        if (jsonNode["friend_mission"] != null)
        {
            listFriendMission.Clear();
            foreach (JSONNode missionNode in jsonNode["friend_mission"].AsArray)
            {
                FriendMissionData missionData = new FriendMissionData(missionNode);
                listFriendMission.Add(missionData);
            }
        }

        if (jsonNode["food_truck_instance_arr"] != null)
        {
            listFoodTruckMission.Clear();
            foreach (JSONNode missionNode in jsonNode["food_truck_instance_arr"].AsArray)
            {
                FoodTruckMissionData missionData = new FoodTruckMissionData(missionNode);
                listFoodTruckMission.Add(missionData);
            }
        }

        if (jsonNode["achievement_arr"] != null)
        {
            listAchievement.Clear();
            foreach (JSONNode missionNode in jsonNode["achievement_arr"].AsArray)
            {
                AchievementData achievementData = new AchievementData(missionNode);
                listAchievement.Add(achievementData);
            }
        }

        if (jsonNode["daily_mission_arr"] != null)
        {
            listDailyMission.Clear();
            foreach (JSONNode missionNode in jsonNode["daily_mission_arr"].AsArray)
            {
                listDailyMission.Add(new DailyMissionData(missionNode));
            }
        }

        if (jsonNode["basic_shop_score_instance"] != null)
        {
            baseShopScore = new ShopScoreData(jsonNode["basic_shop_score_instance"]);
        }

        eventShopScoreList.Clear();
        if (jsonNode["event_shop_score"] != null)
        {
            foreach (JSONNode eventShopScore in jsonNode["event_shop_score"].AsArray)
            {
                eventShopScoreList.Add(new ShopScoreData(eventShopScore));
            }
        }

        if (jsonNode["market_slot_arr"] != null)
        {
            listMarketSlot.Clear();
            foreach (JSONNode marketNode in jsonNode["market_slot_arr"].AsArray)
            {
                listMarketSlot.Add(new MarketSlotData(marketNode));
            }
        }

        if (jsonNode["npc_friend_action"] != null)
        {
            npcFriendActionData = new NpcFriendActionData(jsonNode["npc_friend_action"]);
        }

        if (jsonNode["food_street"] != null)
        {
            foodStreetData = new FoodStreetData(jsonNode["food_street"]);
        }
    }

    /// <summary>
    /// Applies a partial payload in which every key is optional and only the keys present change
    /// state. Items, suppliers and staff are merged into their existing objects, so references held
    /// elsewhere stay valid. The other arrays replace their collection wholesale, so an empty array
    /// clears it.
    /// </summary>
    public override void UpdateUserData(JSONNode jsonNode)
    {
        base.UpdateUserData(jsonNode);

        if (jsonNode["coin"] != null)
        {
            coin = jsonNode["coin"].AsInt;
        }

        if (jsonNode["real_coin"] != null)
        {
            realCoin = jsonNode["real_coin"].AsInt;
        }

        if (jsonNode["friend_point"] != null)
        {
            friendPoint = jsonNode["friend_point"].AsInt;
        }

        if (jsonNode["exp"] != null)
        {
            exp = jsonNode["exp"].AsInt;
        }

        if (jsonNode["exp_to_next_level"] != null)
        {
            requireExp = jsonNode["exp_to_next_level"].AsInt;
        }

        if (jsonNode["language"] != null)
        {
            language = jsonNode["language"];
            // Unlike the constructor, which writes PlayerPrefs directly, a language change here
            // assigns the field and then calls GameDataManager.Instance.CheckForLanguageUpdate.
            GameDataManager.Instance.CheckForLanguageUpdate();
        }

        if (jsonNode["transfer_id"] != null)
        {
            transferId = jsonNode["transfer_id"];
        }

        if (jsonNode["last_income_time"] != null)
        {
            lastIncomeTime = jsonNode["last_income_time"].AsDouble;
        }

        if (jsonNode["coupon_1"] != null)
        {
            coupon1 = jsonNode["coupon_1"].AsInt;
        }

        if (jsonNode["coupon_2"] != null)
        {
            coupon2 = jsonNode["coupon_2"].AsInt;
        }

        if (jsonNode["coupon_3"] != null)
        {
            coupon3 = jsonNode["coupon_3"].AsInt;
        }

        if (jsonNode["gen_reward_code"] != null)
        {
            genRewardCode = jsonNode["gen_reward_code"];
        }

        if (jsonNode["friend_mission_request_count"] != null)
        {
            todayFriendMissionCount = jsonNode["friend_mission_request_count"].AsInt;
        }

        if (jsonNode["today_ad_count"] != null)
        {
            todayAdvertisementCount = jsonNode["today_ad_count"].AsInt;
        }

        if (jsonNode["today_food_truck_ad_count"] != null)
        {
            todayFoodTruckAdCount = jsonNode["today_food_truck_ad_count"].AsInt;
        }

        if (jsonNode["global_market_refresh_time"] != null)
        {
            marketRefreshTime = jsonNode["global_market_refresh_time"].AsInt;
        }

        if (jsonNode["ranking_score"] != null)
        {
            rankingScore = jsonNode["ranking_score"].AsInt;
        }

        if (jsonNode["ranking_friend_point"] != null)
        {
            rankingFriendPoint = jsonNode["ranking_friend_point"].AsInt;
        }

        if (jsonNode["tutorial_step"] != null)
        {
            tutorialStep = jsonNode["tutorial_step"].AsInt;
        }

        if (jsonNode["inventory_info"] != null)
        {
            inventoryInfo = new InventoryInfoData(jsonNode["inventory_info"]);
        }

        if (jsonNode["fridge_info"] != null)
        {
            fridgeInfo = new InventoryInfoData(jsonNode["fridge_info"]);
        }

        // Merged rather than replaced, so items missing from the array keep their current amounts.
        if (jsonNode["item_instance_arr"] != null)
        {
            UpdateItemInstance(jsonNode["item_instance_arr"]);
        }

        if (jsonNode["main_mission_arr"] != null)
        {
            listMainMission.Clear();
            foreach (JSONNode missionNode in jsonNode["main_mission_arr"].AsArray)
            {
                listMainMission.Add(new MissionData(MissionData.MissionType.MainMission, missionNode));
            }
        }

        // Only the sub-missions of the existing sideMission are replaced, each built with -1 as
        // its first argument. sideMission must have been set by an earlier full payload.
        if (jsonNode["side_mission_arr"] != null)
        {
            sideMission.subMissionList.Clear();
            foreach (JSONNode missionNode in jsonNode["side_mission_arr"].AsArray)
            {
                sideMission.subMissionList.Add(new SubMissionData(-1, missionNode));
            }
        }

        if (jsonNode["time_limit_quest"] != null)
        {
            timeLimitMission = new TimeLimitMissionData(jsonNode["time_limit_quest"]);
        }

        // Upserts or removes each requirement key so the dictionary matches the payload. When coin
        // is present, level and coin are set or added; otherwise both are removed. realCoin is set
        // or removed from real_coin independently. Example: a payload carrying only real_coin 50
        // leaves just realCoin = 50.
        if (jsonNode["room_unlock_require"] != null)
        {
            if (jsonNode["room_unlock_require"]["coin"] != null)
            {
                if (roomUnlockRequire.ContainsKey("level"))
                {
                    roomUnlockRequire["level"] = jsonNode["room_unlock_require"]["level"].AsInt;
                }
                else
                {
                    roomUnlockRequire.Add("level", jsonNode["room_unlock_require"]["level"].AsInt);
                }

                if (roomUnlockRequire.ContainsKey("coin"))
                {
                    roomUnlockRequire["coin"] = jsonNode["room_unlock_require"]["coin"].AsInt;
                }
                else
                {
                    roomUnlockRequire.Add("coin", jsonNode["room_unlock_require"]["coin"].AsInt);
                }
            }
            else
            {
                if (roomUnlockRequire.ContainsKey("level"))
                {
                    roomUnlockRequire.Remove("level");
                }

                if (roomUnlockRequire.ContainsKey("coin"))
                {
                    roomUnlockRequire.Remove("coin");
                }
            }

            if (jsonNode["room_unlock_require"]["real_coin"] != null)
            {
                if (roomUnlockRequire.ContainsKey("realCoin"))
                {
                    roomUnlockRequire["realCoin"] = jsonNode["room_unlock_require"]["real_coin"].AsInt;
                }
                else
                {
                    roomUnlockRequire.Add("realCoin", jsonNode["room_unlock_require"]["real_coin"].AsInt);
                }
            }
            else
            {
                if (roomUnlockRequire.ContainsKey("realCoin"))
                {
                    roomUnlockRequire.Remove("realCoin");
                }
            }
        }

        if (jsonNode["supplier_slot_arr"] != null)
        {
            UpdateSupplierInstance(jsonNode["supplier_slot_arr"]);
        }

        // Staff are merged before staff_active_arr is rebuilt below, so staff sent in the same
        // payload can be placed into slots.
        if (jsonNode["staff_instance_arr"] != null)
        {
            UpdateStaffInstance(jsonNode["staff_instance_arr"]);
        }

        if (jsonNode["staff_active_arr"] != null)
        {
            // Active slots are rebuilt from scratch, so a staff member absent from the array
            // leaves its slot. maxStaffCount again equals the array length.
            dictActiveStaff.Clear();
            foreach (JSONNode activeNode in jsonNode["staff_active_arr"].AsArray)
            {
                if (activeNode["slot_id"] != null && activeNode["staff_instance_id"] != null)
                {
                    int instanceId = activeNode["staff_instance_id"].AsInt;
                    if (_dictStaffInstance.ContainsKey(instanceId))
                    {
                        dictActiveStaff.Add(activeNode["slot_id"].AsInt, _dictStaffInstance[instanceId]);
                    }
                }
            }

            maxStaffCount = jsonNode["staff_active_arr"].AsArray.Count;
        }

        if (jsonNode["friend_arr"] != null)
        {
            // Both friend collections are cleared together so they stay in step.
            listFriend.Clear();
            _dictFriend.Clear();
            foreach (JSONNode friendNode in jsonNode["friend_arr"].AsArray)
            {
                FriendData friendData = new FriendData(friendNode);
                listFriend.Add(friendData);
                _dictFriend.Add(friendData.id, friendData);
            }
        }

        if (jsonNode["global_market_arr"] != null)
        {
            listGlobal.Clear();
            foreach (JSONNode marketNode in jsonNode["global_market_arr"].AsArray)
            {
                FriendData marketData = new FriendData(marketNode);
                listGlobal.Add(marketData);
            }
        }

        if (jsonNode["gift_arr"] != null)
        {
            listGift.Clear();
            foreach (JSONNode giftNode in jsonNode["gift_arr"].AsArray)
            {
                GiftData giftData = new GiftData(giftNode);
                listGift.Add(giftData);
            }
        }
        
        if (jsonNode["friend_mail_arr"] != null)
        {
            listFriendMail.Clear();
            foreach (JSONNode mailNode in jsonNode["friend_mail_arr"].AsArray)
            {
                FriendData fm = new FriendData(mailNode);
                listFriendMail.Add(fm);
            }
        }

        if (jsonNode["unlock_cloth_arr"] != null)
        {
            listUnlockCloth.Clear();
            foreach (JSONNode unlockNode in jsonNode["unlock_cloth_arr"].AsArray)
            {
                int fd = unlockNode.AsInt;
                listUnlockCloth.Add(fd);
            }
        }
        
        if (jsonNode["friend_mission"] != null)
        {
            listFriendMission.Clear();
            foreach (JSONNode missionNode in jsonNode["friend_mission"].AsArray)
            {
                FriendMissionData missionData = new FriendMissionData(missionNode);
                listFriendMission.Add(missionData);
            }
        }

        if (jsonNode["food_truck_instance_arr"] != null)
        {
            listFoodTruckMission.Clear();
            foreach (JSONNode missionNode in jsonNode["food_truck_instance_arr"].AsArray)
            {
                FoodTruckMissionData missionData = new FoodTruckMissionData(missionNode);
                listFoodTruckMission.Add(missionData);
            }
        }

        if (jsonNode["achievement_arr"] != null)
        {
            listAchievement.Clear();
            foreach (JSONNode missionNode in jsonNode["achievement_arr"].AsArray)
            {
                AchievementData achievementData = new AchievementData(missionNode);
                listAchievement.Add(achievementData);
            }
        }

        if (jsonNode["daily_mission_arr"] != null)
        {
            listDailyMission.Clear();
            foreach (JSONNode missionNode in jsonNode["daily_mission_arr"].AsArray)
            {
                listDailyMission.Add(new DailyMissionData(missionNode));
            }
        }

        if (jsonNode["basic_shop_score_instance"] != null)
        {
            baseShopScore = new ShopScoreData(jsonNode["basic_shop_score_instance"]);
        }

        if (jsonNode["event_shop_score"] != null)
        {
            eventShopScoreList.Clear();
            foreach (JSONNode eventShopScore in jsonNode["event_shop_score"].AsArray)
            {
                eventShopScoreList.Add(new ShopScoreData(eventShopScore));
            }
        }

        if (jsonNode["market_slot_arr"] != null)
        {
            listMarketSlot.Clear();
            foreach (JSONNode marketNode in jsonNode["market_slot_arr"].AsArray)
            {
                listMarketSlot.Add(new MarketSlotData(marketNode));
            }
        }

        if (jsonNode["npc_friend_action"] != null)
        {
            npcFriendActionData = new NpcFriendActionData(jsonNode["npc_friend_action"]);
        }

        if (jsonNode["food_street"] != null)
        {
            foodStreetData = new FoodStreetData(jsonNode["food_street"]);
        }
    }

    /// <summary>
    /// Takes over another UserData. Scalars are copied, while lists, dictionaries and nested
    /// objects are assigned by reference. Afterwards this object and data share those collections,
    /// so a change through one shows in the other.
    /// </summary>
    public void UpdateUserData(UserData data)
    {
        base.UpdateUserData(data);

        name = data.name;
        coin = data.coin;
        realCoin = data.realCoin;
        friendPoint = data.friendPoint;
        exp = data.exp;
        requireExp = data.requireExp;
        language = data.language;
        transferId = data.transferId;
        lastIncomeTime = data.lastIncomeTime;
        coupon1 = data.coupon1;
        coupon2 = data.coupon2;
        coupon3 = data.coupon3;
        genRewardCode = data.genRewardCode;
        todayFriendMissionCount = data.todayFriendMissionCount;
        todayAdvertisementCount = data.todayAdvertisementCount;
        marketRefreshTime = data.marketRefreshTime;
        inventoryInfo = data.inventoryInfo;
        fridgeInfo = data.fridgeInfo;
        rankingScore = data.rankingScore;
        rankingFriendPoint = data.rankingFriendPoint;
        tutorialStep = data.tutorialStep;

        dicItemInstance = data.dicItemInstance;

        listMainMission = data.listMainMission;
        sideMission = data.sideMission;
        timeLimitMission = data.timeLimitMission;

        roomUnlockRequire = data.roomUnlockRequire;

        listSupplierInstance = data.listSupplierInstance;

        listStaffInstance = data.listStaffInstance;
        _dictStaffInstance = data._dictStaffInstance;

        foreach (StaffInstanceData newStaffInstance in data.listStaffInstance)
        {
            if (_dictStaffInstance.ContainsKey(newStaffInstance.id))
            {
                StaffInstanceData originStaffInstance = _dictStaffInstance[newStaffInstance.id];
                originStaffInstance.equippedClothId = newStaffInstance.equippedClothId;
                originStaffInstance.exp = newStaffInstance.exp;

                foreach (int key in newStaffInstance.unlockSkillDic.Keys.ToList())
                {
                    originStaffInstance.unlockSkillDic[key] = newStaffInstance.unlockSkillDic[key];
                }

                foreach (int key in newStaffInstance.dropItemDic.Keys.ToList())
                {
                    originStaffInstance.dropItemDic[key] = newStaffInstance.dropItemDic[key];
                }
            }
            else
            {
                listStaffInstance.Add(newStaffInstance);
                _dictStaffInstance.Add(newStaffInstance.id, newStaffInstance);
            }
        }
        
        dictActiveStaff = data.dictActiveStaff;
        maxStaffCount = data.maxStaffCount;
        listFriend = data.listFriend;
        _dictFriend = data._dictFriend;

        listGlobal = data.listGlobal;

        listGift = data.listGift;

        listFriendMail = data.listFriendMail;
        listFriendMission = data.listFriendMission;
        listAchievement = data.listAchievement;
        listDailyMission = data.listDailyMission;
        listUnlockCloth = data.listUnlockCloth;

        baseShopScore = data.baseShopScore;
        npcFriendActionData = data.npcFriendActionData;
        foodStreetData = data.foodStreetData;
    }

    /// <summary>
    /// Returns null for an unknown id instead of throwing, so callers must check the result.
    /// </summary>
    public FriendData GetFriendData(int friendID)
    {
        if (!_dictFriend.ContainsKey(friendID))
        {
            return null;
        }
        return _dictFriend[friendID];
    }

    /// <summary>
    /// Merges an item array. An id already present keeps its object and takes only the new amount
    /// and lockAmount; a new id is added as the parsed instance. Items not in the array are left
    /// untouched, so this never removes an item. Example: holding item 7 with amount 3, an entry
    /// for 7 with amount 5 sets 5 on the same object.
    /// </summary>
    public void UpdateItemInstance(JSONNode jsonNode)
    {
        foreach (JSONNode jsonData in jsonNode.AsArray)
        {
            ItemInstanceData newItemInstance = new ItemInstanceData(jsonData);

            if (dicItemInstance.ContainsKey(newItemInstance.id))
            {
                ItemInstanceData originItemInstance = dicItemInstance[newItemInstance.id];
                originItemInstance.amount = newItemInstance.amount;
                originItemInstance.lockAmount = newItemInstance.lockAmount;
            }
            else
            {
                dicItemInstance.Add(newItemInstance.id, newItemInstance);
            }
        }
    }

    /// <summary>
    /// Merges staff the same way. A known id keeps its object and takes equippedClothId and exp,
    /// and its unlockSkillDic and dropItemDic gain or overwrite the keys sent while keeping any key
    /// not sent. A new id is added to both listStaffInstance and _dictStaffInstance.
    /// </summary>
    public void UpdateStaffInstance(JSONNode jsonNode)
    {
        foreach (JSONNode jsonData in jsonNode.AsArray)
        {
            StaffInstanceData newStaffInstance = new StaffInstanceData(jsonData);

            if (_dictStaffInstance.ContainsKey(newStaffInstance.id))
            {
                StaffInstanceData originStaffInstance = _dictStaffInstance[newStaffInstance.id];
                originStaffInstance.equippedClothId = newStaffInstance.equippedClothId;
                originStaffInstance.exp = newStaffInstance.exp;

                foreach (KeyValuePair<int, bool> keyValuePair in newStaffInstance.unlockSkillDic)
                {
                    originStaffInstance.unlockSkillDic[keyValuePair.Key] = keyValuePair.Value;
                }

                foreach (KeyValuePair<int, int> keyValuePair in newStaffInstance.dropItemDic)
                {
                    originStaffInstance.dropItemDic[keyValuePair.Key] = keyValuePair.Value;
                }
            }
            else
            {
                listStaffInstance.Add(newStaffInstance);
                _dictStaffInstance.Add(newStaffInstance.id, newStaffInstance);
            }
        }
    }

    /// <summary>
    /// Looks the staff up by id and removes the stored object, so the list removal works even when
    /// the argument is a different object with the same id. An unknown id does nothing.
    /// </summary>
    public void RemoveStaffInstance(StaffInstanceData staffInstanceData)
    {
        if (_dictStaffInstance.ContainsKey(staffInstanceData.id))
        {
            listStaffInstance.Remove(_dictStaffInstance[staffInstanceData.id]);
            _dictStaffInstance.Remove(staffInstanceData.id);
        }
    }

    /// <summary>
    /// Matches each entry to an existing supplier by comparing its idx with
    /// SupplierInstanceData.index. A match has its production updated through
    /// SetSupplierInstanceProduction; otherwise a new supplier is built and appended. Suppliers
    /// absent from the array are kept.
    /// </summary>
    public void UpdateSupplierInstance(JSONNode jsonNode)
    {
        foreach (JSONNode data in jsonNode.AsArray)
        {
            SupplierInstanceData newInstance = listSupplierInstance.Find(s => data["idx"].AsInt == s.index);
            
            if (newInstance != null)
            {
                newInstance.index = data["idx"].AsInt;
                newInstance.SetSupplierInstanceProduction(data);
            }
            else
            {
                SupplierInstanceData instance = new SupplierInstanceData(data);
                listSupplierInstance.Add(instance);
            }
        }
    }

    /// <summary>
    /// Replaces the whole friend list with the array and rebuilds _dictFriend alongside it. An
    /// empty array leaves no friends, and a repeated id throws from Add.
    /// </summary>
    public void UpdateFriendData(JSONNode jsonNode)
    {
        listFriend.Clear();
        _dictFriend.Clear();

        foreach (JSONNode friendNode in jsonNode.AsArray)
        {
            FriendData friendData = new FriendData(friendNode);
            listFriend.Add(friendData);
            _dictFriend.Add(friendData.id, friendData);
        }
    }
    
    /// <summary>
    /// Replaces all achievements with the array contents, so an empty array clears them.
    /// </summary>
    public void UpdateAchievement(JSONNode jsonNode)
    {
        listAchievement.Clear();
        foreach (JSONNode missionNode in jsonNode.AsArray)
        {
            AchievementData newAchievement = new AchievementData(missionNode);
            listAchievement.Add(newAchievement);
        }
    }

    /// <summary>
    /// Returns a new list, so sorting it leaves listMainMission in its stored order. The time-limit
    /// mission is added only when it exists, its status is not "cd" and
    /// GameDataManager.Instance.serverTime is before its endAt. The side mission is added only when
    /// it has sub-missions.
    /// </summary>
    public List<MissionData> GetAllMissionList()
    {
        List<MissionData> allMissionList = new List<MissionData>(listMainMission);
        if (timeLimitMission != null && timeLimitMission.status != "cd")
        {
            if (GameDataManager.Instance.serverTime < timeLimitMission.endAt)
            {
                allMissionList.Add(timeLimitMission);
            }
        }

        if (sideMission.subMissionList.Count > 0)
        {
            allMissionList.Add(sideMission);
        }

        allMissionList.Sort((x, y) =>
        {
            // If either mission is still above the player's level, order by unlockLv alone.
            // Example: at level 5, unlockLv 3 against 8 gives 3 - 8 = -5, so the level-3 mission
            // sorts first.
            if (level < x.unlockLv || level < y.unlockLv)
            {
                return x.unlockLv - y.unlockLv;
            }
            
            // When both are within the player's level, group by missionType's integer value, then
            // by id within a type.
            if (x.missionType == y.missionType)
            {
                return x.id - y.id;
            }
            
            return (int)x.missionType - (int)y.missionType;
        });

        return allMissionList;
    }

    /// <summary>
    /// Returns null when the player holds no entry for the item.
    /// </summary>
    public ItemInstanceData GetItemInstanceDataByItemId(int itemId)
    {
        if (dicItemInstance.ContainsKey(itemId))
        {
            return dicItemInstance[itemId];
        }

        return null;
    }

    public FacilityInstanceData GetFacilityInstanceData(int instanceId)
    {
        if (_dictFacilityInstance.ContainsKey(instanceId))
        {
            return _dictFacilityInstance[instanceId];
        }

        return null;
    }

    /// <summary>
    /// Subtracts each requirement amount from the held item. Every required item id must already be
    /// in dicItemInstance, since a missing one yields null here and the subtraction would throw.
    /// Amounts are subtracted as given, with no lower limit.
    /// </summary>
    public void ReduceItemByRecipe(RecipeData recipeData)
    {
        foreach (KeyValuePair<int, int> keyValuePair in recipeData.dictRequirement)
        {
            ItemInstanceData itemInstanceData = GetItemInstanceDataByItemId(keyValuePair.Key);
            itemInstanceData.amount -= keyValuePair.Value;
        }
    }

    /// <summary>
    /// Builds a facility from JSON and registers it in listFacilityInstance and
    /// _dictFacilityInstance when its id is new. It then counts it under its facilityId in
    /// dictFacilityCount, starting a missing counter at 0 so the first facility of a kind yields 1.
    /// Returns the newly parsed object.
    /// </summary>
    public FacilityInstanceData AddFacilityInstance(JSONNode jsonNode)
    {
        FacilityInstanceData facilityInstanceData = new FacilityInstanceData(jsonNode);
        if (!_dictFacilityInstance.ContainsKey(facilityInstanceData.id))
        {
            listFacilityInstance.Add(facilityInstanceData);
            _dictFacilityInstance.Add(facilityInstanceData.id, facilityInstanceData);

        }

        if (!dictFacilityCount.ContainsKey(facilityInstanceData.facilityId))
        {
            dictFacilityCount.Add(facilityInstanceData.facilityId, 0);
        }

        dictFacilityCount[facilityInstanceData.facilityId]++;

        return facilityInstanceData;
    }

    /// <summary>
    /// Returns false for an unknown instance id. Otherwise lowers the facilityId counter, deleting
    /// the key instead of storing 0 so GetFacilityCount falls back to 0, then removes the instance
    /// from both collections. Example: a count of 2 becomes 1; a count of 1 removes the key.
    /// </summary>
    public bool RemoveFacilityInstance(int facilityInstanceId)
    {
        if (_dictFacilityInstance.ContainsKey(facilityInstanceId))
        {
            FacilityInstanceData facilityInstanceData = _dictFacilityInstance[facilityInstanceId];

            if (dictFacilityCount.ContainsKey(facilityInstanceData.facilityId))
            {
                if (dictFacilityCount[facilityInstanceData.facilityId] > 1)
                {
                    dictFacilityCount[facilityInstanceData.facilityId]--;
                }
                else
                {
                    dictFacilityCount.Remove(facilityInstanceData.facilityId);
                }
            }

            listFacilityInstance.Remove(facilityInstanceData);
            _dictFacilityInstance.Remove(facilityInstanceId);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Decorations have no id dictionary here. Each call appends to listDecorationInstance and
    /// raises dictDecorationCount for its decorationId, starting a missing counter at 0.
    /// </summary>
    public DecorationInstanceData AddDecorationInstance(JSONNode jsonNode)
    {
        DecorationInstanceData instanceData = new DecorationInstanceData(jsonNode);
        listDecorationInstance.Add(instanceData);

        if (!dictDecorationCount.ContainsKey(instanceData.decorationId))
        {
            dictDecorationCount.Add(instanceData.decorationId, 0);
        }

        dictDecorationCount[instanceData.decorationId]++;

        return instanceData;
    }

    /// <summary>
    /// Finds the decoration by instance id with a linear search, then adjusts dictDecorationCount
    /// as RemoveFacilityInstance does, removing the key rather than storing 0. Returns false if no
    /// decoration has that id.
    /// </summary>
    public bool RemoveDecorationInstance(int decorationInstanceId)
    {
        DecorationInstanceData instanceData = listDecorationInstance.Find(instance => instance.id == decorationInstanceId);
        if (instanceData != null)
        {
            if (dictDecorationCount.ContainsKey(instanceData.decorationId))
            {
                if (dictDecorationCount[instanceData.decorationId] > 1)
                {
                    dictDecorationCount[instanceData.decorationId]--;
                }
                else
                {
                    dictDecorationCount.Remove(instanceData.decorationId);
                }
            }

            listDecorationInstance.Remove(instanceData);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the first placed facility whose facilityId equals facility.id, or null when the
    /// player has none of that kind.
    /// </summary>
    public FacilityInstanceData CheckFacilityIsExist(FacilityData facility)
    {
        foreach (FacilityInstanceData facilityInstance in listFacilityInstance)
        {
            if (facilityInstance.facilityId == facility.id)
            {
                return facilityInstance;
            }
        }

        return null;
    }

    /// <summary>
    /// Adds to the held amount, or creates an instance with that amount when the item is not yet
    /// held. The default adds one, and a negative amount is added as given.
    /// </summary>
    public void AddItemAmount(int itemID, int amount = 1)
    {
        ItemInstanceData itemInstanceData = GetItemInstanceDataByItemId(itemID);
        if (itemInstanceData == null)
        {
            itemInstanceData = new ItemInstanceData();
            itemInstanceData.id = itemID;
            itemInstanceData.amount = amount;
            dicItemInstance.Add(itemInstanceData.id, itemInstanceData);
        }
        else
        {
            itemInstanceData.amount += amount;
        }
    }
    
    /// <summary>
    /// Collects held products with at least amount units and a star rating of at least rarity. The
    /// switch accepts only ItemType.kProduct, so items of any other type are skipped. Example:
    /// rarity 2 and amount 3 keep a 3-star product with 4 units but not a 2-star product with 2
    /// units.
    /// </summary>
    public List<ItemInstanceData> GetItemInstanceListBySubMissionRequirement(int rarity, int amount)
    {
        List<ItemInstanceData> retList = new List<ItemInstanceData>();
        
        foreach (ItemInstanceData itemInstance in dicItemInstance.Values)
        {
            if (itemInstance.amount >= amount)
            {
                if (itemInstance.item.star >= rarity)
                {
                    switch (itemInstance.item.type)
                    {
                        case ItemData.ItemType.kProduct:
                            retList.Add(itemInstance);
                            break;
                    }
                }
            }
        }

        return retList;
    }

    /// <summary>
    /// A friend mission is identified by its fromUserId and toUserId pair. An unknown pair is
    /// added; a known one has itemId, amount and status copied onto the stored object, so existing
    /// references see the change.
    /// </summary>
    public void UpdateFriendMissionData(FriendMissionData fmData)
    {
        FriendMissionData data = listFriendMission.Find(fm => fm.fromUserId == fmData.fromUserId && fm.toUserId == fmData.toUserId);
        if (data == null)
        {
            listFriendMission.Add(fmData);
        }
        else
        {
            data.itemId = fmData.itemId;
            data.amount = fmData.amount;
            data.status = fmData.status;
        }
    }

    /// <summary>
    /// Sums three groups: friend mails whose status is neither kRequestFrom nor
    /// kFacebookRequestFrom, every gift, and friend missions this user sent (fromUserId equals id)
    /// that were rejected. Example: four mails with one kRequestFrom, two gifts and one rejected
    /// mission give 3 + 2 + 1 = 6.
    /// </summary>
    public int GetMailCount()
    {
        int count = 0;
        count += listFriendMail.FindAll(f => f.status != FriendData.FriendStatus.kRequestFrom && f.status != FriendData.FriendStatus.kFacebookRequestFrom).Count;
        count += listGift.Count;
        count += listFriendMission.FindAll(fm => fm.fromUserId == id && fm.status == FriendMissionData.FriendMissionStatus.kReject).Count;

        return count;
    }
    
    /// <summary>
    /// Counts achievements not yet completed whose progress equals amount exactly; an achievement
    /// with progress above amount is not counted.
    /// </summary>
    public int GetCanClaimAchievementCount()
    {
        int count = 0;
        foreach (AchievementData achievementData in listAchievement)
        {
            if (!achievementData.isCompleted && achievementData.progress == achievementData.amount)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Inventory-stored items with a positive amount. lockAmount is not considered, so an item
    /// holding only locked units is left out.
    /// </summary>
    public List<ItemInstanceData> GetInventoryItemInstanceWithoutStorage()
    {
        return dicItemInstance.Values.Where(ii => ii.item.storageType == ItemData.StorageType.kInventory && ii.amount > 0).ToList();
    }

    /// <summary>
    /// Sums amount over items of the given storage type. For kInventory the locked units are added
    /// too, unless withoutStorge is true; other types never add lockAmount. Example: an inventory
    /// item with amount 5 and lockAmount 2 counts 7, or 5 with withoutStorge set.
    /// </summary>
    public int GetItemInstanceTotalCount(ItemData.StorageType sType, bool withoutStorge = false)
    {
        int count = 0;
        foreach (ItemInstanceData itemInstance in dicItemInstance.Values)
        {
            if (itemInstance.item.storageType == sType)
            {
                count += itemInstance.amount;
                if (sType == ItemData.StorageType.kInventory && !withoutStorge)
                {
                    count += itemInstance.lockAmount;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Gives the fridge and inventory sizes from their parsed info objects and 99999 for any other
    /// type. The matching info object must have been parsed before this is called.
    /// </summary>
    public int GetMaxSizeForStorageType(ItemData.StorageType sType)
    {
        if (sType == ItemData.StorageType.kFridge)
        {
            return fridgeInfo.size;
        }
        else if (sType == ItemData.StorageType.kInventory)
        {
            return inventoryInfo.size;
        }

        return 99999;
    }

    /// <summary>
    /// Stores a floor id at index. index must lie within listFloorData, as there is no bounds check
    /// here.
    /// </summary>
    public void UpdateFloor(int index, int id)
    {
        listFloorData[index] = id;
    }

    /// <summary>
    /// Returns the lowest slot number from 1 to maxStaffCount with no active staff, or -1 when
    /// every slot is filled. Example: maxStaffCount 3 with slots 1 and 3 filled returns 2; with
    /// three staff active it returns -1 at once.
    /// </summary>
    public int GetAvaiableStaffSlotId()
    {
        if (dictActiveStaff.Count >= maxStaffCount)
        {
            return -1;
        }

        for (int slotIndex = 1; slotIndex <= maxStaffCount; slotIndex++)
        {
            if (!dictActiveStaff.ContainsKey(slotIndex))
            {
                return slotIndex;
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns the slot key holding a staff member with the same id, compared by id rather than by
    /// reference, or -1 if that staff member is not active.
    /// </summary>
    public int GetStaffSlotId(StaffInstanceData staffInstance)
    {
        foreach (KeyValuePair<int, StaffInstanceData> keyValuePair in dictActiveStaff)
        {
            if (keyValuePair.Value.id == staffInstance.id)
            {
                return keyValuePair.Key;
            }
        }

        return -1;
    }

    /// <summary>
    /// Null for an unknown staff instance id.
    /// </summary>
    public StaffInstanceData GetStaffInstanceById(int id)
    {
        if (_dictStaffInstance.ContainsKey(id))
        {
            return _dictStaffInstance[id];
        }

        return null;
    }

    /// <summary>
    /// Matches on recipeId rather than on the recipe instance's own id, and returns the first match
    /// or null.
    /// </summary>
    public RecipeInstanceData GetRecipeInstanceDataById(int id)
    {
        foreach (RecipeInstanceData recipeInstanceData in listRecipeInstance)
        {
            if (recipeInstanceData.recipeId == id)
            {
                return recipeInstanceData;
            }
        }

        return null;
    }

    /// <summary>
    /// An id of -1 selects sideMission. Otherwise main missions are searched first, then the
    /// time-limit mission, and null is returned when none matches.
    /// </summary>
    public MissionData GetMainMissionById(int id)
    {
        if (id == -1)
        {
            return sideMission;
        }

        foreach (MissionData mainMission in listMainMission)
        {
            if (mainMission.id == id)
            {
                return mainMission;
            }
        }

        if (timeLimitMission != null && timeLimitMission.id == id)
        {
            return timeLimitMission;
        }

        return null;
    }

    /// <summary>
    /// Only the first sub-mission with the same missionType and requirement is considered. Returns
    /// true when it is unfinished, and false when it is finished or no sub-mission matches.
    /// </summary>
    public bool ShowMissionImage(int missionType, string requirement)
    {
        foreach (MissionData mainMission in listMainMission)
        {
            foreach (SubMissionData subMission in mainMission.subMissionList)
            {
                if (subMission.missionType == missionType && subMission.requirement == requirement)
                {
                    return !subMission.finishMission;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Totals the unlocked skills of every active staff member, keyed by the skill's iconId; a
    /// skill counts only when unlockSkillDic holds true for its key. The first skill for an iconId
    /// is copied into a new StaffSkillData and later ones add to that copy, so staff skill data is
    /// left unchanged. Example: two unlocked value-10 skills with iconId 4 yield one entry of 20.
    /// </summary>
    public Dictionary<int, StaffSkillData> GetStaffActiveSkill()
    {
        Dictionary<int, StaffSkillData> dictStaffSkillData = new Dictionary<int, StaffSkillData>();

        foreach (StaffInstanceData staffInstance in dictActiveStaff.Values)
        {
            foreach (KeyValuePair<int, StaffSkillData> keyValuePair in staffInstance.staff.skillDataDic)
            {
                int skillKey = keyValuePair.Key;
                StaffSkillData staffSkillData = keyValuePair.Value;

                bool skillIsUnlock = staffInstance.unlockSkillDic.ContainsKey(skillKey) && staffInstance.unlockSkillDic[skillKey];
                
                if (skillIsUnlock)
                {
                    if (dictStaffSkillData.ContainsKey(staffSkillData.iconId))
                    {
                        dictStaffSkillData[staffSkillData.iconId].value += staffSkillData.value;
                    }
                    else
                    {
                        dictStaffSkillData.Add(staffSkillData.iconId,
                            new StaffSkillData(staffSkillData.skillType, staffSkillData.value, staffSkillData.unlockExp));
                    }
                }
            }
        }

        return dictStaffSkillData;
    }

    /// <summary>
    /// Shortens a recipe's duration by the first kDecreaseFacilityTime total found, read as a
    /// percentage. Example: duration 60 with a total of 20 gives 60 * (1 - 0.2) = 48, rounded to
    /// the nearest integer.
    /// </summary>
    public int GetAfterSkillRecipeDuration(RecipeData recipeData)
    {
        float decreaseRate = 0.0f;
        float initDuration = recipeData.duration;

        Dictionary<int, StaffSkillData> dictStaffSkillData = GetStaffActiveSkill();
        foreach (StaffSkillData staffSkillData in dictStaffSkillData.Values)
        {
            if (staffSkillData.skillType == StaffSkillData.SkillType.kDecreaseFacilityTime)
            {
                decreaseRate += staffSkillData.value / 100f;
                break;
            }
        }

        return Mathf.RoundToInt(initDuration * (1f - decreaseRate));
    }

    /// <summary>
    /// Applies the same calculation to supplier durations using kDecreaseSupplierTime. Example:
    /// duration 50 with a total of 10 gives 50 * 0.9 = 45.
    /// </summary>
    public int GetAfterSkillSupplierDuration(SupplierInfoData supplierInfoData)
    {
        float decreaseRate = 0.0f;
        float initDuration = supplierInfoData.duration;

        Dictionary<int, StaffSkillData> dictStaffSkillData = GetStaffActiveSkill();
        foreach (StaffSkillData staffSkillData in dictStaffSkillData.Values)
        {
            if (staffSkillData.skillType == StaffSkillData.SkillType.kDecreaseSupplierTime)
            {
                decreaseRate += staffSkillData.value / 100f;
                break;
            }
        }

        return Mathf.RoundToInt(initDuration * (1f - decreaseRate));
    }

    /// <summary>
    /// Raises coins by the first kIncreaseCoin total found, read as a percentage, and returns an
    /// unrounded float. Example: 100 coins with a total of 25 gives 100 * 1.25 = 125.
    /// </summary>
    public float GetAfterSkillEarnCoin(int originEarnCoin)
    {
        float increaseRate = 0.0f;

        Dictionary<int, StaffSkillData> dictStaffSkillData = GetStaffActiveSkill();
        foreach (StaffSkillData staffSkillData in dictStaffSkillData.Values)
        {
            if (staffSkillData.skillType == StaffSkillData.SkillType.kIncreaseCoin)
            {
                increaseRate += staffSkillData.value / 100f;
                break;
            }
        }

        return originEarnCoin * (1 + increaseRate);
    }

    /// <summary>
    /// Works like GetAfterSkillEarnCoin but with kIncreaseExp, and the result is also left
    /// unrounded for the caller.
    /// </summary>
    public float GetAfterSkillEarnExp(int originEarnExp)
    {
        float increaseRate = 0.0f;

        Dictionary<int, StaffSkillData> dictStaffSkillData = GetStaffActiveSkill();
        foreach (StaffSkillData staffSkillData in dictStaffSkillData.Values)
        {
            if (staffSkillData.skillType == StaffSkillData.SkillType.kIncreaseExp)
            {
                increaseRate += staffSkillData.value / 100f;
                break;
            }
        }

        return originEarnExp * (1 + increaseRate);
    }
    
    /// <summary>
    /// Number of placed facilities with this facility id, or 0 when none are counted.
    /// </summary>
    public int GetFacilityCount(int id)
    {
        if (dictFacilityCount.ContainsKey(id))
        {
            return dictFacilityCount[id];
        }

        return 0;
    }

    /// <summary>
    /// Number of placed decorations with this decoration id, or 0 when none are counted.
    /// </summary>
    public int GetDecorationCount(int id)
    {
        if (dictDecorationCount.ContainsKey(id))
        {
            return dictDecorationCount[id];
        }

        return 0;
    }

    /// <summary>
    /// Adds sold units to an existing entry for the item, or starts a new entry with the amount and
    /// zeros for the remaining constructor values.
    /// </summary>
    public void AddRealTimeSoldItem(int itemId, int amount)
    {
        ProductionData productionData = listRealTimeSoldItem.Find(p => p.itemId == itemId);
        if (productionData != null)
        {
            productionData.amount += amount;
        }
        else
        {
            listRealTimeSoldItem.Add(new ProductionData(itemId, amount, 0, 0));    
        }
    }
}
