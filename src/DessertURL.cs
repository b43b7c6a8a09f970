/*
 * Holds the server endpoint addresses as string constants shared by the request code. All but
 * BASE_URL and REDEEM_URL are formed by appending a path to BASE_URL, and they are grouped by the
 * first path segment. DessertRequest passes these strings as the url of each call and compares
 * them in switch statements, which works because they are constants.
 */
using UnityEngine;

/// <summary>
/// Members are const, so they can serve as case labels, as in DessertRequest.CallAPI and
/// CheckResponseURL.
/// </summary>
public class DessertURL
{
    /// <summary>
    /// Ends with a slash because every path below is appended without a leading one;
    /// USER_LOGIN_API, for instance, is this value with "user/login" added directly. Changing the
    /// host here moves every endpoint except REDEEM_URL and keeps their paths.
    /// </summary>
    public const string BASE_URL = "https://dessert.example/api/";

    /// <summary>
    /// A separate full address, not a path under BASE_URL, so it stays as written when BASE_URL
    /// changes.
    /// </summary>
    public const string REDEEM_URL = "https://dessert.example/redeemcode/";

    public const string CHECK_AAA = BASE_URL + "user/aaa";

    public const string LIST_GLOBAL_DATA = BASE_URL + "user/list-global-data";

    public const string CHECK_USER_TOKEN_API = BASE_URL + "user/check-game-user-token";

    public const string UPDATE_USER_TOKEN_API = BASE_URL + "user/update-game-user-token";

    public const string USER_TRANSFER_DEVICE_FACEBOOK_API = BASE_URL + "user/transfer-device-facebook";

    /// <summary>
    /// One of the two urls de-duplicated in DessertRequest.CallAPI: a second login call is dropped
    /// while a login call is the current unfinished request.
    /// </summary>
    public const string USER_LOGIN_API = BASE_URL + "user/login";
    /// <summary>
    /// Relogin, update-status and create are not in that duplicate check, so repeats of them are
    /// all queued.
    /// </summary>
    public const string USER_RELOGIN_API = BASE_URL + "user/relogin";
    public const string USER_UPDATE_STATUS_API = BASE_URL + "user/update-status";
    public const string USER_CREATE_API = BASE_URL + "user/create";

    public const string USER_SET_LANGUAGE = BASE_URL + "user/set-language";

    public const string USER_LOCK_ITEM_API = BASE_URL + "user/lock-item";

    public const string USER_UNLOCK_API = BASE_URL + "user/unlock";


    public const string USER_EDIT_SPECIAL_FACILITY = BASE_URL + "user/edit-special-facility";

    public const string USER_SET_ROOM_DATA = BASE_URL + "user/set-room-data";


    public const string USER_EXPAND_ROOM = BASE_URL + "user/expand";

    public const string USER_BATCH_EDIT = BASE_URL + "user/batch-edit";

    public const string USER_EDIT_NAME = BASE_URL + "user/edit-name";

    public const string USER_COLLECT_CUSTOMER_REWARD = BASE_URL + "user/collect-customer-reward";

    public const string USER_COLLECT_REAL_COIN_REWARD = BASE_URL + "user/collect-real-coin-reward";

    public const string USER_HIRE_STAFF = BASE_URL + "user/hire-staff";
    public const string USER_REJECT_STAFF = BASE_URL + "user/reject-staff";

    public const string USER_EDIT_BANNER = BASE_URL + "user/edit-banner";
    public const string USER_EDIT_CARPET = BASE_URL + "user/edit-carpet";
    public const string USER_LIST_RANKING = BASE_URL + "user/list-ranking";

    public const string USER_GET_LUCKY_DRAW_LIST = BASE_URL + "user/get-lucky-draw-list";
    public const string USER_DAILY_LUCKYDRAW = BASE_URL + "user/daily-lucky-draw";

    public const string USER_GET_DAILY_MISSION_REWARD = BASE_URL + "user/get-daily-mission-reward";
    public const string USER_GET_ACHIEVEMENT_REWARD = BASE_URL + "user/get-achievement-reward";
    public const string USER_LIST_COMPLETED_ACHIEVEMENT = BASE_URL + "user/list-completed-achievement";
    public const string USER_LOG_FACEBOOK_INVITE = BASE_URL + "user/log-facebook-invite";

    public const string USER_CLAIM_RATING_REWARD = BASE_URL + "user/claim-rating-reward";

    public const string USER_CLAIM_SHOP_SCORE_REWARD = BASE_URL + "user/claim-shop-score-reward";

    public const string USER_CLICK_CUSTOMER = BASE_URL + "user/click-customer";

    public const string API_UPDATE_UNITY_ADS = BASE_URL + "user/update-unity-ads";

    public const string MYCARD_GET_TRADE_SEQ = BASE_URL + "my-card/get-trade-seq";

    /// <summary>
    /// Each facility constant is BASE_URL plus "facility/" and an action. DessertRequest matches
    /// full urls by exact string equality, not by prefix.
    /// </summary>
    public const string FACILITY_PRODUCE_API = BASE_URL + "facility/produce";

    public const string FACILITY_COLLECT_API = BASE_URL + "facility/collect";

    public const string FACILITY_EDIT_API = BASE_URL + "facility/edit";

    public const string FACILITY_BUY_API = BASE_URL + "facility/buy";

    public const string FACILITY_SELL_API = BASE_URL + "facility/sell";

    public const string FACILITY_INSTANT_COMPLETE_API = BASE_URL + "facility/instant-complete";

    public const string FACILITY_LEVEL_UP = BASE_URL + "facility/levelup";

    public const string FACILITY_DROP = BASE_URL + "facility/drop";

    public const string FACILITY_UNLOCK_RECIPE = BASE_URL + "facility/unlock-recipe";

    public const string FACILITY_UPGRADE_RECIPE = BASE_URL + "facility/upgrade-recipe";

    public const string FACILITY_UNLOCK_MENU = BASE_URL + "facility/unlock-menu";

    public const string DECORATION_BUY_API = BASE_URL + "decoration/buy";
    public const string DECORATION_SELL_API = BASE_URL + "decoration/sell";
    public const string DECORATION_EDIT_API = BASE_URL + "decoration/edit";

    public const string DECORATION_COLLECT_DROP_ITEM = BASE_URL + "decoration/collect-drop-item";

    public const string SUPPLIER_PRODUCE_API = BASE_URL + "supplier/produce";

    /// <summary>
    /// Answers to this url also reach CheckResponseURL in DessertRequest, which dequeues one
    /// waiting supplier production entry.
    /// </summary>
    public const string SUPPLIER_COLLECT_API = BASE_URL + "supplier/collect";

    public const string SUPPLIER_UNLOCK_SLOT_API = BASE_URL + "supplier/unlock-slot";

    public const string SUPPLIER_INSTANT_COMPLETE_API = BASE_URL + "supplier/instant-complete";

    public const string SUPPLIER_UNLOCK_API = BASE_URL + "supplier/unlock";

    public const string MAIN_MISSION_CLAIM_MAIN = BASE_URL + "main-mission/claim-main-mission";
    public const string MAIN_MISSION_CLAIM_SUB = BASE_URL + "main-mission/claim-sub-mission";
    public const string MAIN_MISSION_REAL_COIN_COMPLETE = BASE_URL + "main-mission/real-coin-complete";

    public const string SIDE_MISSION_CLAIM_SIDE_MISSION = BASE_URL + "side-mission/claim-side-mission";

    public const string SIDE_MISSION_REAL_COIN_COMPLETE = BASE_URL + "side-mission/real-coin-complete";

    public const string SIDE_MISSION_START_TIME_LIMIT_QUEST = BASE_URL + "side-mission/start-time-limit-quest";

    public const string SIDE_MISSION_CLAIM_TIME_LIMIT_QUEST = BASE_URL + "side-mission/claim-time-limit-quest";

    public const string SIDE_MISSION_CLAIM_TIME_LIMIT_SUBMISSION = BASE_URL + "side-mission/claim-time-limit-submission";

    public const string SIDE_MISSION_TIME_LIMIT_SUBMISSION_REAL_COIN_COMPLETE = BASE_URL + "side-mission/real-coin-complete-time-limit-submission";

    public const string FOOD_STREET_COMPLETE_API = BASE_URL + "food-street/complete";
    public const string FOOD_STREET_CANCEL_API = BASE_URL + "food-street/cancel";
    public const string FOOD_STREET_CLAIM_REWARD_API = BASE_URL + "food-street/claim-reward";
    public const string FOOD_TRUCK_MISSION_REFRESH_API = BASE_URL + "food-truck/refresh";

    public const string FOOD_TRUCK_MISSION_START_API = BASE_URL + "food-truck/start";

    public const string FOOD_TRUCK_MISSION_DROP_API = BASE_URL + "food-truck/drop";

    public const string FOOD_TRUCK_MISSION_CLAIM_API = BASE_URL + "food-truck/claim-food-truck";

    public const string FOOD_TRUCK_MISSION_SPEED_UP_API = BASE_URL + "food-truck/speed-up";
    public const string FOOD_TRUCK_SUB_MISSION_COMPLETE_API = BASE_URL + "food-truck/submission-complete";
    public const string FOOD_TRUCK_UNLOCK_API = BASE_URL + "food-truck/unlock";

    public const string FRIEND_REQUEST_API = BASE_URL + "friend/request";


    public const string FRIEND_REPLY_API = BASE_URL + "friend/reply";


    public const string FRIEND_CONFIRM_API = BASE_URL + "friend/confirm";

    public const string FRIEND_SEARCH_API = BASE_URL + "friend/search";

    public const string FRIEND_ASSIGN_MISSION_API = BASE_URL + "friend/assign-mission";
    public const string FRIEND_COMPLETE_MISSION_API = BASE_URL + "friend/complete-mission";

    public const string FRIEND_CANCEL_MISSION_API = BASE_URL + "friend/cancel-mission";

    public const string FRIEND_REJECT_MISSION_API = BASE_URL + "friend/reject-mission";

    public const string FRIEND_LIST_API = BASE_URL + "friend/list";

    /// <summary>
    /// The other url de-duplicated in DessertRequest.CallAPI, so a repeat is dropped while the same
    /// call is the current request.
    /// </summary>
    public const string FRIEND_GET_FRIEND_DATA = BASE_URL + "friend/get-friend-data";

    public const string FRIEND_HELP_FACILITY = BASE_URL + "friend/help-facility";

    public const string FRIEND_LEAVE_ROOM = BASE_URL + "friend/leave-room";


    public const string FRIEND_LEAVE_NPC_ROOM = BASE_URL + "friend/leave-npc-room";

    public const string GIFT_CLAIM_API = BASE_URL + "gift/claim";

    public const string MARKET_UNLOCK_SLOT_API = BASE_URL + "market/unlock-slot";

    public const string MARKET_SET_ITEM_API = BASE_URL + "market/set-item";

    public const string MARKET_BUY_ITEM_API = BASE_URL + "market/buy-item";

    public const string MARKET_COLLECT_MONEY_API = BASE_URL + "market/collect-money";

    public const string MARKET_LIST_API = BASE_URL + "market/list";

    public const string MARKET_REFRESH_MARKET = BASE_URL + "market/refresh-market";

    public const string STAFF_SET_ACTIVE_API = BASE_URL + "staff/set-active";
    public const string STAFF_SET_CLOTH = BASE_URL + "staff/set-cloth";
    public const string STAFF_SELL = BASE_URL + "staff/sell";
    public const string STAFF_COLLECT = BASE_URL + "staff/collect";
    public const string STAFF_COMBINE = BASE_URL + "staff/combine";

    public const string LUCKY_DRAW_GACHA = BASE_URL + "lucky-draw/gacha";

    public const string API_PAYMENT_VERIFY_RECEIPT = BASE_URL + "payment/verify-receipt";

    public const string TUTORIAL_COMLETE = BASE_URL + "tutorial/complete";

}
