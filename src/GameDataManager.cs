/*
 * Keeps session-wide game state in one singleton: the current user, a lazily fetched global data
 * set, config values and lists that other code fills, and an estimate of the server clock. Most
 * getters read GlobalData dictionaries and return null for a missing dictionary or id, though
 * several index directly and expect the data to be loaded. Setting userData merges new data into
 * the existing object and then checks language and food truck state, which can write PlayerPrefs,
 * broadcast events or call the refresh API. Mission "new" flags live in PlayerPrefs. NPC data is
 * read once from a bundled resource. Unity message methods keep the clock moving and handle
 * resume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dorretra.Network;
using Dorretra.Util;
using UnityEngine.UI;
using SimpleJSON;
using DG.Tweening;
using SolneNo.Localization;
using Facebook.Unity;

public class GameDataManager : Singleton<GameDataManager> {

    /// <summary>
    /// The reading is the last server value plus the seconds Update has added since then. Setting
    /// it clears that offset, so setting 1000 and letting 2.5 seconds of frames pass reads 1002.5.
    /// </summary>
    public double serverTime {
        get { return _serverTime + deltaTime; }
        set 
        {
            _serverTime = value;
            deltaTime = 0f;
        }
    }

    /// <summary>
    /// Public and writable, so any change here shifts serverTime directly.
    /// </summary>
    public float deltaTime;
    private UserData _userData;
    private double _serverTime;
    private SerializableGlobalData _globalData;

    public bool forceDisableFacebook = false;
    public bool showedNews = false;
    public int maxSupplierSlot;
    public int maxFoodTruckAdLimit;
    public int maxMarketSlot;
    public int marketSlotUnlockCost;
    public int marketRefreshPrice;
    public int helpFriendBuff;
    public int friendPointLimit;
    public int friendMissionLimit;
    public int offlineIncome;
    public List<NewsData> listNews = new List<NewsData>();
    public List<RewardData> listAdvertisementReward = new List<RewardData> ();
    public List<LuckyDrawData> listLuckyDraw = new List<LuckyDrawData>();
    public List<DailyLuckyDrawData> listDailyLuckyDraw = new List<DailyLuckyDrawData>();
    public int dailyLuckyDrawFreeTimes;
    public int dailyLuckyDrawPrice;
    public List<DailyLoginData> listDailyLogin = new List<DailyLoginData>();
    public Dictionary<int, FoodTruckUnlockData> dictFoodTruckUnlockData = new Dictionary<int, FoodTruckUnlockData>();
    public Dictionary<int, int> dictFacilityLimit = new Dictionary<int, int>();


    public List<ProductionData> listSoldItem = new List<ProductionData>();

    public FriendUserData tempUserData;
    public FriendActionData tempFriendAction;
    public FurnitureShopPage.DisplayType tempDisplyType;
    public FurnitureShopPage.StoreFilter tempStoreFilter = FurnitureShopPage.StoreFilter.Facility;
    
    public List<RankingRewardData> listScoreRankingRewardData = new List<RankingRewardData>();
    public List<RankingRewardData> listFriendPointRankingRewardData = new List<RankingRewardData>();

    public List<LevelUpData> listLevelUp = new List<LevelUpData>();

    public List<int> listStaffLevelUp = new List<int>();

    private FriendUserData _defaultFriendData;

    private Dictionary<int, NPCData> _dictSupplierNpc = new Dictionary<int, NPCData>();
    private List<NPCData> _listCustomerNpc = new List<NPCData>();
    private List<PaymentItemData> _listPaymentItem = new List<PaymentItemData>();

    public bool newFurnitures = false;

    public BaseData tempData;

    public GameDataManager() { }

    /// <summary>
    /// The first read pulls SerializableGlobalData.Instance. The setter can replace it, and
    /// assigning null makes the next read fetch Instance again.
    /// </summary>
    public SerializableGlobalData GlobalData {
        get
        {
            if (_globalData == null)
            {
                _globalData = SerializableGlobalData.Instance;
            }
            return _globalData;
        }
        set { _globalData = value; }
    }

    /// <summary>
    /// Only the first assignment stores the object; later ones merge into it through
    /// UpdateUserData, so references already held elsewhere keep pointing at the live object. Both
    /// checks run after every assignment, including the first.
    /// </summary>
    public UserData userData {
        get { return _userData; }
        set {
            if (_userData == null) {
                _userData = value;
            } else {
                _userData.UpdateUserData(value);
            }
            CheckForLanguageUpdate ();
            CheckForFoodTruckUpdate ();
        }
    }

    /// <summary>
    /// The JSON under data.friend_user in the "Default_Friend" resource is parsed only once. The
    /// name is overwritten with the localized label on every read, so it follows language changes.
    /// </summary>
    public FriendUserData defaultFriendData {
        get {
            if (_defaultFriendData == null)
            {
                TextAsset textAsset = null;
                textAsset = Resources.Load<TextAsset>("Default_Friend");
                JSONNode node = JSON.Parse(textAsset.text);
                _defaultFriendData = new FriendUserData(node["data"]["friend_user"]);
            }
            _defaultFriendData.name = Localization.Get("lbDefaultFriendName");
            return _defaultFriendData;
        }
    }

    public List<PaymentItemData> listPaymentItem {
        get { return _listPaymentItem; }
    }

    /// <summary>
    /// The list is cleared and rebuilt from the array. The first call starts the purchasing
    /// manager, and later calls only broadcast that the payment items changed.
    /// </summary>
    public void ReplaceAllPaymentItemData(JSONNode jsonNode) {
        _listPaymentItem.Clear ();
        foreach (JSONNode node in jsonNode.AsArray) {
            _listPaymentItem.Add (new PaymentItemData (node));
        }
        if (!UnityPurchasingManager.Instance.isInited) {
            UnityPurchasingManager.Instance.Init ();
        } else {
            SimpleBroadcastEvent.GameDataPaymentItemUpdate ();
        }
    }

    /// <summary>
    /// A mission is flagged by setting its PlayerPrefs key to 1 when the key is missing, when the
    /// user has no mission with that id, or when IsNewUpdateMissionData reports a change. With no
    /// user loaded, main missions are flagged only while the "SideMission" key is absent.
    /// </summary>
    public void CheckForMissionNewTag (JSONNode jsonNode) {
        bool isChange = false;
        if (jsonNode ["main_mission_arr"] != null) {
            List<MissionData> listMainMission = new List<MissionData>();
            foreach (JSONNode node in jsonNode["main_mission_arr"].AsArray) {
                listMainMission.Add (new MissionData (MissionData.MissionType.MainMission, node));
            }
            foreach (MissionData newMission in listMainMission) {
                if (userData != null) {
                    MissionData oldMission = userData.listMainMission.Find (d => d.id == newMission.id);
                    if (!PlayerPrefs.HasKey("MainMission_" + newMission.id) || oldMission == null || (oldMission.IsNewUpdateMissionData (newMission))) {
                        PlayerPrefs.SetInt ("MainMission_" + newMission.id, 1);
                        isChange = true;
                    }
                } else if (!PlayerPrefs.HasKey ("SideMission")) {
                    PlayerPrefs.SetInt ("MainMission_" + newMission.id, 1);
                    isChange = true;
                }
            }
        }
        if (jsonNode ["side_mission_arr"] != null) {
            MissionData newMission = new MissionData (MissionData.MissionType.SideMission, -1,-1,1,1, jsonNode["side_mission_arr"]);
            // The side mission is flagged when its key is missing, or when the user's current side
            // mission reports an update against the incoming one.
            if (!PlayerPrefs.HasKey ("SideMission") || (userData != null && userData.sideMission != null && userData.sideMission.IsNewUpdateMissionData (newMission))) {
                PlayerPrefs.SetInt ("SideMission", 1);
                isChange = true;
            }
        }
        if (jsonNode ["time_limit_quest"] != null) {
            TimeLimitMissionData newMission = new TimeLimitMissionData (jsonNode["time_limit_quest"]);
            // Time-limit missions get one key per id, so a new id counts as new even if an older
            // one was already flagged.
            if (!PlayerPrefs.HasKey ("TimeLimitMission_" + newMission.id) || (userData != null && userData.timeLimitMission != null && userData.timeLimitMission.IsNewUpdateMissionData (newMission))) {
                PlayerPrefs.SetInt ("TimeLimitMission_" + newMission.id, 1);
                isChange = true;
            }
        }
        // Prefs are saved once, and only when at least one key was set.
        if (isChange) {
            PlayerPrefs.Save ();
        }
    }

    /// <summary>
    /// Returns a new list of the recipe values, or null when the recipe dictionary is missing.
    /// </summary>
    public List<RecipeData> GetRecipeData() {
        if (GlobalData.dictRecipe != null) {
            return GlobalData.dictRecipe.Values.ToList ();
        }
        return null;
    }

    /// <summary>
    /// Like the other ById getters below, this returns null both for a missing dictionary and for
    /// an unknown id, so callers must check for null.
    /// </summary>
    public RecipeData GetRecipeDataById(int id) {
        if (GlobalData.dictRecipe != null && GlobalData.dictRecipe.ContainsKey(id)) {
            return GlobalData.dictRecipe [id];
        }
        return null;
    }

    /// <summary>
    /// A linear scan that returns the first recipe producing the item, in dictionary enumeration
    /// order.
    /// </summary>
    public RecipeData GetRecipeDataByProduceItemId(int produceItemId) {
        if (GlobalData.dictRecipe != null) {
            foreach (RecipeData recipeData in GlobalData.dictRecipe.Values) {
                if (recipeData.produceItemId == produceItemId) {
                    return recipeData;
                }
            }
        }
        return null;
    }

    public ClothData GetClothDataById (int id) {
        if (GlobalData.dictCloth != null && GlobalData.dictCloth.ContainsKey(id)) {
            return GlobalData.dictCloth [id];
        }
        return null;
    }

    public FacilityData GetFacilityDataById(int id) {
        if (GlobalData.dictFacility != null && GlobalData.dictFacility.ContainsKey(id)) {
            return GlobalData.dictFacility [id];
        }
        return null;
    }

    public DecorationData GetDecorationDataById(int id) {
        if (GlobalData.dictDecoration != null && GlobalData.dictDecoration.ContainsKey(id)) {
            return GlobalData.dictDecoration [id];
        }
        return null;
    }

    public ItemData GetItemDataById(int id) {
        if (GlobalData.dictItemData != null && GlobalData.dictItemData.ContainsKey(id)) {
            return GlobalData.dictItemData [id];
        }
        return null;
    }

    public StaffData GetStaffDataById(int id) {
        if (GlobalData.dictStaff != null && GlobalData.dictStaff.ContainsKey(id)) {
            return GlobalData.dictStaff [id];
        }
        return null;
    }

    /// <summary>
    /// Returns the shared dictionary itself, so changes made by callers change GlobalData.
    /// </summary>
    public Dictionary<int, SupplierInfoData> GetDicSupplierInfoData() {
        if (GlobalData.dictSupplierInfo != null) {
            return GlobalData.dictSupplierInfo;
        }
        return null;
    }

    public SupplierInfoData GetSupplierInfoDataByIndex(int index) {
        if (GlobalData.dictSupplierInfo != null && GlobalData.dictSupplierInfo.ContainsKey(index)) {
            return GlobalData.dictSupplierInfo [index];
        }
        return null;
    }

    public List<int> GetSupplierMaterialList() {
        if (GlobalData.listSupplierMaterialList != null) {
            return GlobalData.listSupplierMaterialList;
        }
        return null;
    }

    /// <summary>
    /// Each id is looked up on its own. Unknown ids add null entries, so the result always has as
    /// many entries as the input.
    /// </summary>
    public List<RecipeData> GetUnlockRecipeList(List<int> unlockList) {
        List<RecipeData> recipeList = new List<RecipeData>();
        foreach (int recipeId in unlockList) {
            recipeList.Add (GetRecipeDataById(recipeId));
        }
        return recipeList;
    }

    /// <summary>
    /// Unlike the getters above, this expects dictFacility to be loaded; the same holds for the
    /// decoration list below.
    /// </summary>
    public List<FacilityData> GetFacilityDataList() {
        return GlobalData.dictFacility.Values.ToList ();
    }

    public List<DecorationData> GetDecorationDataList() {
        return GlobalData.dictDecoration.Values.ToList ();
    }

    /// <summary>
    /// Always returns a new empty list.
    /// </summary>
    public List<LoadResourceAssetData> GetLoadResourceData() {
        List<LoadResourceAssetData> list = new List<LoadResourceAssetData> ();
        return list;
    }

    /// <summary>
    /// Returns -1 when no recipe produces the item.
    /// </summary>
    public int GetRecipeDurationByItemId(int itemId) {
        foreach (RecipeData recipeData in GlobalData.dictRecipe.Values) {
            if (recipeData.produceItemId == itemId) {
                return recipeData.duration;
            }
        }
        return -1;
    }

    /// <summary>
    /// Picks the smallest key at or above the user's level. With keys {5, 10, -1}, level 7 selects
    /// 10. At level 12 no key qualifies, targetLv stays int.MaxValue and the -1 entry is used, so
    /// the dictionary needs a -1 key for levels past the last threshold. Returns 0 when no user is
    /// loaded.
    /// </summary>
    public int GetFacilityLimit() {
        if (userData == null) {
            return 0;
        }
        int targetLv = int.MaxValue;
        foreach (int key in dictFacilityLimit.Keys) {
            if (key < targetLv && key >= userData.level) {
                targetLv = key;
            }
        }
        if (dictFacilityLimit.ContainsKey (targetLv)) {
            return dictFacilityLimit [targetLv];
        } else {
            return dictFacilityLimit [-1];
        }
    }

    /// <summary>
    /// The user's language code is converted and applied only when it differs from the current one.
    /// The choice is then stored under "Language" and a change event is broadcast.
    /// </summary>
    public void CheckForLanguageUpdate() {
        if (userData != null) {
            string lang = LanguageConfig.ConvertLangCodeToLocalizationLanguage (userData.language);
            if (Localization.language != lang) {
                Localization.language = lang;
                PlayerPrefs.SetString ("Language", lang);
                PlayerPrefs.Save ();
                SimpleBroadcastEvent.ChangeLanguage ();
            }
        }
    }

    /// <summary>
    /// Runs only from level 8 up. The refresh API is called when the user has no food truck
    /// missions, or when the first started mission found has reached its endAt. The break caps this
    /// at one call per check.
    /// </summary>
    public void CheckForFoodTruckUpdate() {
        if (userData != null && userData.level >= 8) {
            if (userData.listFoodTruckMission.Count > 0) {
                for (int i = 0; i < userData.listFoodTruckMission.Count; i++) {
                    FoodTruckMissionData data = userData.listFoodTruckMission [i];
                    if (data.status == "start" && Singleton<GameDataManager>.Instance.serverTime >= data.endAt) {
                        Singleton<DessertRequest>.Instance.CallAPI (DessertURL.FOOD_TRUCK_MISSION_REFRESH_API, null, null, true, false, true);
                        break;
                    }
                }
            } else  {
                Singleton<DessertRequest>.Instance.CallAPI (DessertURL.FOOD_TRUCK_MISSION_REFRESH_API, null, null, true, false, true);
            }
        }
    }

    /// <summary>
    /// Matches menuLv exactly and returns an empty list when nothing matches.
    /// </summary>
    public List<RecipeData> GetRecipeDataByMenuLevel(int menuLevel) {
        List<RecipeData> recipeList = new List<RecipeData>();
        foreach (RecipeData recipe in GlobalData.dictRecipe.Values) {
            if (menuLevel == recipe.menuLv) {
                recipeList.Add (recipe);
            }
        }
        return recipeList;
    }

    /// <summary>
    /// Facilities, recipes, then decorations. Every facility or decoration match also raises
    /// newFurnitures.
    /// </summary>
    public List<Sprite> GetUnlockItemSpriteByLevelUpData(List<LevelUpData> _listLevelup) {
        // Each level is checked against every facility, so a facility unlocking at a level listed
        // twice appears twice. This method only ever sets newFurnitures to true; it never clears
        // it.
        List<Sprite> list = new List<Sprite> ();
        foreach (LevelUpData levelup in _listLevelup) {
            foreach (FacilityData data in GlobalData.dictFacility.Values) {
                if (levelup.level == data.unlockLv) {
                    list.Add (data.spriteIcon);
                    newFurnitures = true;
                }
            }
        }
        foreach (LevelUpData levelup in _listLevelup) {
            foreach (RecipeData data in GlobalData.dictRecipe.Values) {
                if (levelup.level == data.unlockLv) {
                    // Recipes show the icon of the item they produce.
                    list.Add (data.produceItem.spriteIcon);
                }
            }
        }
        foreach (LevelUpData levelup in _listLevelup) {
            foreach (DecorationData data in GlobalData.dictDecoration.Values) {
                if (levelup.level == data.unlockLv) {
                    list.Add (data.spriteIcon);
                    newFurnitures = true;
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Same order and matching as above for a single level, but newFurnitures is left unchanged.
    /// </summary>
    public List<Sprite> GetUnlockItemSpriteByLevel(int level) {
        List<Sprite> list = new List<Sprite> ();
        foreach (FacilityData data in GlobalData.dictFacility.Values) {
            if (level == data.unlockLv) {
                list.Add (data.spriteIcon);
            }
        }
        foreach (RecipeData data in GlobalData.dictRecipe.Values) {
            if (level == data.unlockLv) {
                list.Add (data.produceItem.spriteIcon);
            }
        }
        foreach (DecorationData data in GlobalData.dictDecoration.Values) {
            if (level == data.unlockLv) {
                list.Add (data.spriteIcon);
            }
        }
        return list;
    }

    /// <summary>
    /// These indexers do not check the key, so a missing index throws KeyNotFoundException.
    /// </summary>
    public int GetSupplierSlotUnlockPriceByIndex(int index) {
        return GlobalData.dicSupplierSlotUnlockPrice [index];
    }

    public float GetReciptLevelExpMultiplyByIndex(int index) {
        return GlobalData.dicRecipeLevelExpMultiply [index];
    }

    public float GetReciptLevelIncomeMultiplyByIndex(int index) {
        return GlobalData.dicRecipeLevelIncomeMultiply [index];
    }

    /// <summary>
    /// from never advances past 1, so each entry covers ranks 1 to its own to, and the first entry
    /// with to at or above the rank wins. The list must therefore be sorted by ascending to. An
    /// entry with to == -1 catches any rank that reaches it. With entries to=1, to=3, to=-1, rank 2
    /// gets the second entry and rank 10 gets the third.
    /// </summary>
    public RankingRewardData GetRankReward(RankingPage.RankingType type, int rank) {
        List<RankingRewardData> dataList = type == RankingPage.RankingType.kScore ? Singleton<GameDataManager>.Instance.listScoreRankingRewardData : Singleton<GameDataManager>.Instance.listFriendPointRankingRewardData;
        int from = 1;
        foreach (RankingRewardData data in dataList) {
            int to = data.to;
            if (rank >= from && rank <= to) {
                return data;
            } else if (to == -1) {
                return data;
            }
        }
        return null;
    }

    public MenuInfoData GetMenuInfoDataByIndex(int index) {
        if (GlobalData.dicMenuInfo != null && GlobalData.dicMenuInfo.ContainsKey(index)) {
            return GlobalData.dicMenuInfo [index];
        }
        return null;
    }

    /// <summary>
    /// Loads only while both collections are empty, so repeated calls do nothing. Suppliers are
    /// keyed by supplier_index, and Dictionary.Add throws on a repeated index.
    /// </summary>
    public void InitNpcData() {
        if (_listCustomerNpc.Count == 0 && _dictSupplierNpc.Count == 0) {
            TextAsset textAsset = null;
            textAsset = Resources.Load<TextAsset>("npc_data");
            JSONNode node = JSON.Parse(textAsset.text);
            foreach (JSONNode customerNode in node ["customer"].AsArray) {
                NPCData customerData = new NPCData (customerNode);
                _listCustomerNpc.Add (customerData);
            }
            foreach (JSONNode supplierNode in node ["supplier"].AsArray) {
                NPCData supplierData = new NPCData (supplierNode);
                _dictSupplierNpc.Add (supplierNode ["supplier_index"].AsInt, supplierData);
            }
        }
    }

    public NPCData RandomCustomerNpcData() {
        // Random.Range with int arguments excludes the maximum, so the index falls in [0, Count).
        // At least one customer must have been loaded by InitNpcData.
        return _listCustomerNpc.ElementAt (UnityEngine.Random.Range (0, _listCustomerNpc.Count));
    }

    /// <summary>
    /// Keeps drawing random staff until it finds a non-null entry whose customer window contains
    /// serverTime. A -1 start or end leaves that side open. The loop only ends when at least one
    /// staff entry qualifies.
    /// </summary>
    public StaffData RandomValidStaffData() {
        int[] staffIds = GlobalData.dictStaff.Keys.ToArray ();
        if (staffIds != null && staffIds.Length > 0) {
            int index = UnityEngine.Random.Range (0, staffIds.Length);
            StaffData data = GlobalData.dictStaff [staffIds [index]];
            while (data == null || (data.customerStartAt != -1 && (serverTime < data.customerStartAt)) || (data.customerEndAt != -1 && (serverTime > data.customerEndAt))) {
                index = UnityEngine.Random.Range (0, staffIds.Length);
                data = GlobalData.dictStaff [staffIds [index]];
            }
            return data;
        }
        return null;
    }

    /// <summary>
    /// Scans sub-missions of the main missions, the side mission, and the time-limit mission unless
    /// its status is "cd". For type 6 the requirement is parsed as a staff id, so it must be
    /// numeric. For type 7 it is checked with ContainsFeature on this staff. Returns true at the
    /// first match, and false for an unknown staff id or when no user is loaded.
    /// </summary>
    public bool CheckClickCustomerMission(int staffId) {
        if (userData != null) {
            if (!GlobalData.dictStaff.ContainsKey (staffId)) {
                return false;
            }
            StaffData staffData = GlobalData.dictStaff [staffId];
            foreach (MissionData data in userData.listMainMission) {
                foreach (SubMissionData subData in data.subMissionList) {
                    string requirement = subData.requirement;
                    if (string.IsNullOrEmpty (requirement)) {
                        continue;
                    }
                    switch (subData.missionType) {
                    case 6:
                        if (Int32.Parse (requirement) == staffId) {
                            return true;
                        }
                        break;
                    case 7:
                        if (staffData.ContainsFeature(requirement)) {
                            return true;
                        }
                        break;
                    }
                }
            }
            if (userData.sideMission != null) {
                foreach (SubMissionData subData in userData.sideMission.subMissionList) {
                    string requirement = subData.requirement;
                    if (string.IsNullOrEmpty (requirement)) {
                        continue;
                    }
                    switch (subData.missionType) {
                    case 6:
                        if (Int32.Parse (requirement) == staffId) {
                            return true;
                        }
                        break;
                    case 7:
                        if (staffData.ContainsFeature(requirement)) {
                            return true;
                        }
                        break;
                    }
                }
            }
            if (userData.timeLimitMission != null && userData.timeLimitMission.status != "cd" && userData.timeLimitMission.subMissionList != null) {
                foreach (SubMissionData subData in userData.timeLimitMission.subMissionList) {
                    string requirement = subData.requirement;
                    if (string.IsNullOrEmpty (requirement)) {
                        continue;
                    }
                    switch (subData.missionType) {
                    case 6:
                        if (Int32.Parse (requirement) == staffId) {
                            return true;
                        }
                        break;
                    case 7:
                        if (staffData.ContainsFeature(requirement)) {
                            return true;
                        }
                        break;
                    }
                }
            }
        }
        return false;
    }

    void Awake() {
        // -1 is Unity's SleepTimeout.NeverSleep, so the screen does not dim while the game runs.
        Screen.sleepTimeout = -1;
    }

    void Update() {
        // Time.deltaTime is scaled by Time.timeScale, so lowering timeScale slows the serverTime
        // estimate.
        deltaTime += Time.deltaTime;
    }

    void OnApplicationPause(bool pause) {
        // Only on resume with a user loaded: the badge is reset and pending notifications are
        // cancelled.
        if (userData != null && !pause) {
            Notification.ResetAppBadgeIcon ();
            Notification.CancelNotiifcation ();
        }
    }
}
