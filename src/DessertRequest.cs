/*
 * Builds and sends the game's API requests and applies the server's answers to shared game state
 * in the GameDataManager singleton. CallAPI merges the standard identity fields into each call's
 * parameters, drops a repeated login or friend-data call while the same one is the current
 * request, and attaches pending sales before queuing. UpdateGameData takes a parsed answer, copies
 * each key present in it into the singleton, and finishes with CheckResponseURL for per-endpoint
 * follow-up. Failed calls go through CheckErrorAndShowErrorPopup. The close handler of each popup
 * decides what comes next, from opening the store to wiping saved prefs and returning to the
 * Landing scene.
 */
using System.Collections.Generic;
using UnityEngine;
using Dorretra.Network;
using Dorretra.Config;
using SolneNo.Localization;
using SimpleJSON;
using UnityEngine.SceneManagement;
using SolneNo.UI_Page;
using UnityEngine.UI;

/// <summary>
/// Fills in the overrides of the generic Request base for this game's server.
/// </summary>
public class DessertRequest : Request<DessertRequest>
{
    public DessertRequest()
        : base()
    {

    }

    /// <summary>
    /// Builds a new dictionary on every read, so CallAPI can copy from it without one call's
    /// changes reaching the next. The user id falls back to "-1" when no id has been saved in
    /// PlayerPrefs.
    /// </summary>
    protected override Dictionary<string, string> GetBaseParam
    {
        get
        {
            return new Dictionary<string, string>()
                {
                    { "user_id", PlayerPrefs.GetString(DorretraSDKConfig.USER_ID_PREF, "-1") },
                    { "token", GetPassword() },
                    { "device_type", GetAPIPlatformFromUnityPlatform() },
                    { "device_id", SystemInfo.deviceUniqueIdentifier },
                    { "app_version", Dorretra.Util.Util.GetAppVersion() }
                };
        }
    }

    /// <summary>
    /// Returns the base token unchanged; GetBaseParam sends it as "token".
    /// </summary>
    protected override string GetPassword()
    {
        return base.GetPassword();
    }


    /// <summary>
    /// Built from BASE_URL at read time rather than kept in DessertURL, so it follows any change to
    /// that constant.
    /// </summary>
    public override string updatePushTokenAPI
    {
        get
        {
            return DessertURL.BASE_URL + "user/update-notification-token";
        }
    }

    /// <summary>
    /// Returns null when the call is dropped as a duplicate, so callers of this overload must check
    /// the result before using it.
    /// </summary>
    public override RequestQueueItem CallAPI(string url, Dictionary<string, string> parameters,
        IRequestCallBack callbackListener, bool showLoadingPopup = true, bool showErrorPopup = true, bool autoCloseLoadingPopup = true)
    {
        Dictionary<string, string> baseParam = GetBaseParam;


        // Base values only fill keys the caller left out, and they are written into the caller's
        // own dictionary. For example, passing {"user_id": "5"} keeps "5" and adds token,
        // device_type, device_id and app_version.
        if (parameters != null)
        {
            foreach (string key in baseParam.Keys)
            {
                if (!parameters.ContainsKey(key))
                {
                    parameters.Add(key, baseParam[key]);
                }
            }
        }
        else
        {
            // A null argument gets a fresh dictionary holding just the five base fields.
            parameters = new Dictionary<string, string>();
            foreach (string key in baseParam.Keys)
            {
                parameters.Add(key, baseParam[key]);
            }
        }

        // Only login and friend-data calls are de-duplicated; any other url may be queued several
        // times.
        switch (url)
        {
            case DessertURL.USER_LOGIN_API:
            case DessertURL.FRIEND_GET_FRIEND_DATA:
                for (int i = 0; i < _queueRequestList.Count; i++)
                {
                    RequestQueueItem tmpItem = _queueRequestList[i];

                    // Drops the call only when the current request is itself in the queue, has
                    // this same url and is not done. An identical call that is merely waiting in
                    // the queue does not block a new one.
                    if ((currRequestItem == tmpItem) && tmpItem.url == url && !tmpItem.isDone)
                    {
                        return null;
                    }

                }
                break;
            default:
                break;
        }

        // Sales are sent with the next request of any kind and the local list is then emptied, so
        // each sale is reported once. A call dropped as a duplicate above leaves them for the next.
        if (Singleton<GameDataManager>.Instance.userData != null && Singleton<GameDataManager>.Instance.userData.listRealTimeSoldItem.Count > 0)
        {
            // Builds one JSON object keyed by item id as text. For example, items 12 and 40 sold 3
            // and 1 times give an object with keys "12" and "40" holding 3 and 1.
            JSONNode jsonNode = JSON.Parse("{}");
            foreach (ProductionData item in Singleton<GameDataManager>.Instance.userData.listRealTimeSoldItem)
            {
                jsonNode[item.itemId.ToString()].AsInt = item.amount;
            }

            // Dictionary.Add throws if the caller already passed a sold_item_arr key. That happens
            // before the list is cleared, so the sales stay pending.
            parameters.Add("sold_item_arr", jsonNode.ToString());

            Singleton<GameDataManager>.Instance.userData.listRealTimeSoldItem.Clear();
        }

        // Wraps the final parameters and popup flags into a queue item for the base overload.
        RequestQueueItem requestItem = new RequestQueueItem(url, parameters, callbackListener, showLoadingPopup, showErrorPopup, autoCloseLoadingPopup);
        return CallAPI(requestItem);
    }

    /// <summary>
    /// forceCallback: the listener also gets the answers with an error code, and no error popup is shown.
    /// </summary>
    public RequestQueueItem CallAPI(string url, Dictionary<string, string> parameters, IRequestCallBack callbackListener, bool forceCallback)
    {
        // Always passes true for all three popup flags, then sets forceCallback on the returned
        // item.
        RequestQueueItem requestItem = CallAPI(url, parameters, callbackListener, true, true, true);
        requestItem.forceCallback = forceCallback;
        return requestItem;
    }

    /// <summary>
    /// Shows nothing when the item's showErrorPopup is false. A connection error takes precedence
    /// over any API error code, and a code of zero or below with no connection error opens no
    /// popup. Each popup comes from the configured popupAPIError prefab, which must be a
    /// ConfirmMessagePopupPage for the casts to succeed. Its close callback decides what happens
    /// after the player dismisses it.
    /// </summary>
    protected override void CheckErrorAndShowErrorPopup(RequestQueueItem requestItem)
    {
        if (requestItem.showErrorPopup)
        {
            string errorTitle = string.Empty;
            string errorMsg = string.Empty;

            if (!string.IsNullOrEmpty(requestItem.connectionError))
            {
                errorTitle = Localization.Get("lbRequestErrorTitle");
                errorMsg = Localization.Get("lbRequestErrorRecallMsg");
                if (Debug.isDebugBuild)
                {
                    // Only debug builds show the raw connection error, in parentheses after the
                    // localized retry text.
                    errorMsg += "(" + requestItem.connectionError + ")";
                }

                // Closes through the base OnCloseErrorPopupAniFinish, so what follows a connection
                // error is decided there.
                _popupPageError = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal);
				((ConfirmMessagePopupPage)_popupPageError).title = errorTitle;
				((ConfirmMessagePopupPage)_popupPageError).message = errorMsg;
				((ConfirmMessagePopupPage)_popupPageError).popupFadeOutResultButton = OnCloseErrorPopupAniFinish;

            }
            else
            {
                if (requestItem.apiErrorCode > 0)
                {
                    switch (requestItem.apiErrorCode)
                    {
                        // Code 7 shows only a title; its close handler opens the store link before
                        // running the base close handler.
                        case 7: //App Out Dated
                            _popupPageError = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal);
                            ((ConfirmMessagePopupPage)_popupPageError).title = Localization.Get("lbOldAppVersion");
                            ((ConfirmMessagePopupPage)_popupPageError).message = string.Empty;
                            ((ConfirmMessagePopupPage)_popupPageError).popupFadeOutResultButton = OnOldAppVersionErrorPopupAniFinish;

                            break;

                        // The title is the localized label with the server's description appended
                        // directly; no separator is added here.
                        case 8: //maintenance
                            _popupPageError = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal);
                            ((ConfirmMessagePopupPage)_popupPageError).title = Localization.Get("lbMaintenance") + requestItem.apiErrorDescription;
                            ((ConfirmMessagePopupPage)_popupPageError).message = string.Empty;
                            ((ConfirmMessagePopupPage)_popupPageError).popupFadeOutResultButton = OnMaintenanceErrorPopupAniFinish;

                            break;

						// This title is the literal "Error" rather than a localized string, and
						// closing it wipes all saved prefs through OnClosePwdErrorPopupAniFinish.
						case 9: //transferred
							_popupPageError = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal);
							((ConfirmMessagePopupPage)_popupPageError).title = "Error";
                            ((ConfirmMessagePopupPage)_popupPageError).message = Localization.Get("lbAccountTransferred");
							((ConfirmMessagePopupPage)_popupPageError).popupFadeOutResultButton = OnClosePwdErrorPopupAniFinish;

							break;
                        

                        default:


                            // Any other positive code is formatted into the localized message, so
                            // code 12 fills the text's {0} placeholder with 12. Closing it returns
                            // to Landing.
                            _popupPageError = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal);
							((ConfirmMessagePopupPage)_popupPageError).title = Localization.Get("lbRequestErrorTitle");
							((ConfirmMessagePopupPage)_popupPageError).message = string.Format(Localization.Get("lbRequestErrorMsg"), requestItem.apiErrorCode);
							((ConfirmMessagePopupPage)_popupPageError).popupFadeOutResultButton = OnDefaultPopupErrorPopupAniFinish;


                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Skips the store link when GetAppStoreUrl gives null or empty, then closes the popup the same
    /// way a connection-error popup closes.
    /// </summary>
    public void OnOldAppVersionErrorPopupAniFinish(PopupPage popup, Button button)
    {
        string url = Dorretra.Util.Util.GetAppStoreUrl();
        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
        }

        OnCloseErrorPopupAniFinish(popup, button);

    }

    /// <summary>
    /// Returns to Landing without clearing the request queue or PlayerPrefs. LoadScene completes on
    /// a later frame, so ReleaseAll runs while the current scene is still loaded.
    /// </summary>
    public void OnMaintenanceErrorPopupAniFinish(PopupPage popup, Button button)
    {
        DestroyErrorPopup();
        SceneManager.LoadScene("Landing");
        AssetManager.Instance.ReleaseAll();
    }

    /// <summary>
    /// Used for code 9 by CheckErrorAndShowErrorPopup.
    /// </summary>
    public override void OnClosePwdErrorPopupAniFinish(PopupPage popup, Button button)
    {
        DestroyErrorPopup();
        // Deletes every PlayerPrefs key, including the saved user id, and drops the held requests,
        // so the next request goes out with "-1".
        PlayerPrefs.DeleteAll();
        _queueRequestList.Clear();
        SceneManager.LoadScene("Landing");
        AssetManager.Instance.ReleaseAll();
    }

    /// <summary>
    /// Clears the queued requests but keeps PlayerPrefs, so the saved user id survives the return
    /// to Landing.
    /// </summary>
    public void OnDefaultPopupErrorPopupAniFinish(PopupPage popup, Button button)
    {
        DestroyErrorPopup();
        _queueRequestList.Clear();
        SceneManager.LoadScene("Landing");
        AssetManager.Instance.ReleaseAll();
    }

    /// <summary>
    /// Every block below runs only when its key is present, so a key missing from an answer leaves
    /// the earlier value in place. serverTime is set before the base update runs.
    /// </summary>
    public override void UpdateGameData(string url, Dictionary<string, string> parma, JSONNode jsonNode)
    {
        if (jsonNode["time"] != null)
        {
            Singleton<GameDataManager>.Instance.serverTime = jsonNode["time"].AsDouble;
        }

        base.UpdateGameData(url, parma, jsonNode);

        // Listeners notified here still see the previous values of everything assigned below this
        // line.
        SimpleBroadcastEvent.RequestCompleteSetup(url, parma);

        if (jsonNode["max_supplier_slot"] != null)
        {
            Singleton<GameDataManager>.Instance.maxSupplierSlot = jsonNode["max_supplier_slot"].AsInt;
        }

        if (jsonNode["food_truck_ad_limit"] != null)
        {
            Singleton<GameDataManager>.Instance.maxFoodTruckAdLimit = jsonNode["food_truck_ad_limit"].AsInt;
        }

        if (jsonNode["market_slot_max"] != null)
        {
            Singleton<GameDataManager>.Instance.maxMarketSlot = jsonNode["market_slot_max"].AsInt;
        }

        if (jsonNode["unlock_market_slot_real_coin"] != null)
        {
            Singleton<GameDataManager>.Instance.marketSlotUnlockCost = jsonNode["unlock_market_slot_real_coin"].AsInt;
        }

        if (jsonNode["market_refresh_price"] != null)
        {
            Singleton<GameDataManager>.Instance.marketRefreshPrice = jsonNode["market_refresh_price"].AsInt;
        }

        if (jsonNode["help_friend_buff_limit"] != null)
        {
            Singleton<GameDataManager>.Instance.helpFriendBuff = jsonNode["help_friend_buff_limit"].AsInt;
        }

        if (jsonNode["friend_point_limit"] != null)
        {
            Singleton<GameDataManager>.Instance.friendPointLimit = jsonNode["friend_point_limit"].AsInt;
        }

        if (jsonNode["friend_mission_limit"] != null)
        {
            Singleton<GameDataManager>.Instance.friendMissionLimit = jsonNode["friend_mission_limit"].AsInt;
        }

        // Replaces the whole map from an array of {"to": facility id, "l": limit} entries, and a
        // repeated id keeps its last limit. For example, [{"to":3,"l":2},{"to":3,"l":4}] leaves 3
        // mapped to 4.
        if (jsonNode["facility_limit"] != null)
        {
            Singleton<GameDataManager>.Instance.dictFacilityLimit.Clear();

            foreach (JSONNode jsonData in jsonNode["facility_limit"].AsArray)
            {
                int toFacilityId = jsonData["to"].AsInt;
                int limit = jsonData["l"].AsInt;

                if (!Singleton<GameDataManager>.Instance.dictFacilityLimit.ContainsKey(toFacilityId))
                {
                    Singleton<GameDataManager>.Instance.dictFacilityLimit.Add(toFacilityId, limit);
                }
                else
                {
                    Singleton<GameDataManager>.Instance.dictFacilityLimit[toFacilityId] = limit;
                }
            }
        }

        if (jsonNode["offline_income"] != null)
        {
            // AsObject gives null when the value is not an object, and the check below then skips
            // it.
            JSONClass offlineIncome = jsonNode["offline_income"].AsObject;

            if (offlineIncome != null)
            {
                Singleton<GameDataManager>.Instance.offlineIncome = offlineIncome["income"].AsInt;

                // listSoldItem is replaced only when sold_item_array is present. Its keys are item
                // ids as text, so {"12": 5} becomes ProductionData(12, 5, 0, 0); a key that is not
                // an integer makes int.Parse throw.
                if (offlineIncome["sold_item_array"] != null)
                {
                    Singleton<GameDataManager>.Instance.listSoldItem.Clear();

                    JSONClass arrSoldItem = offlineIncome["sold_item_array"].AsObject;

                    if (arrSoldItem != null)
                    {
                        foreach (string jsonItemId in arrSoldItem.GetKeys())
                        {
                            ProductionData data = new ProductionData(int.Parse(jsonItemId), arrSoldItem[jsonItemId].AsInt, 0, 0);
                            Singleton<GameDataManager>.Instance.listSoldItem.Add(data);
                        }
                    }
                }

            }
        }

        // The lists filled here and in the level-up block are never cleared first, so each answer
        // carrying these keys adds its entries after the existing ones.
        if (jsonNode["score_ranking_reward"] != null)
        {
            foreach (JSONNode jsonData in jsonNode["score_ranking_reward"].AsArray)
            {
                RankingRewardData rankingReward = new RankingRewardData(jsonData);
                Singleton<GameDataManager>.Instance.listScoreRankingRewardData.Add(rankingReward);
            }
        }

        if (jsonNode["friend_point_ranking_reward"] != null)
        {
            foreach (JSONNode jsonData in jsonNode["friend_point_ranking_reward"].AsArray)
            {
                RankingRewardData rankingReward = new RankingRewardData(jsonData);
                Singleton<GameDataManager>.Instance.listFriendPointRankingRewardData.Add(rankingReward);
            }
        }


        if (jsonNode["payment_arr"] != null)
        {
            Singleton<GameDataManager>.Instance.ReplaceAllPaymentItemData(jsonNode["payment_arr"]);
        }

        if (jsonNode["levelup_exp_arr"] != null)
        {
            if (jsonNode["levelup_exp_arr"]["user"] != null)
            {
                foreach (JSONNode jsonData in jsonNode["levelup_exp_arr"]["user"].AsArray)
                {
                    LevelUpData levelup = new LevelUpData(jsonData);
                    Singleton<GameDataManager>.Instance.listLevelUp.Add(levelup);
                }
            }

            if (jsonNode["levelup_exp_arr"]["staff"] != null)
            {
                foreach (JSONNode jsonData in jsonNode["levelup_exp_arr"]["staff"].AsArray)
                {
                    Singleton<GameDataManager>.Instance.listStaffLevelUp.Add(jsonData.AsInt);
                }
            }
        }

        if (jsonNode["daily_news_arr"] != null)
        {
            Singleton<GameDataManager>.Instance.listNews.Clear();

            foreach (JSONNode jsonData in jsonNode["daily_news_arr"].AsArray)
            {
                NewsData news = new NewsData(jsonData);
                Singleton<GameDataManager>.Instance.listNews.Add(news);
            }
        }

        // Each array element is an object whose keys name currencies. Every key-value pair becomes
        // one kCurrency reward, so an element with two keys yields two rewards.
        if (jsonNode["ads_reward"] != null)
        {
            Singleton<GameDataManager>.Instance.listAdvertisementReward.Clear();

            foreach (JSONNode jsonData in jsonNode["ads_reward"].AsArray)
            {
                JSONClass adsReward = jsonData.AsObject;

                if (adsReward != null)
                {
                    foreach (string adsRewardKey in adsReward.GetKeys())
                    {
                        RewardData data = new RewardData(RewardData.RewardType.kCurrency, (int)CurrencyData.GetTypeByString(adsRewardKey), adsReward[adsRewardKey].AsInt);
                        Singleton<GameDataManager>.Instance.listAdvertisementReward.Add(data);
                    }
                }
            }
        }

        // Truck 1 never comes from the server object: it is added with the fixed values (1, 8, 0)
        // only while there is no user data or the user's level is under 8. Trucks 2 to 5 are read
        // from keys "2" to "5", and any other key is ignored.
        if (jsonNode["food_truck_unlock_info"] != null)
        {
            Singleton<GameDataManager>.Instance.dictFoodTruckUnlockData.Clear();

            if (Singleton<GameDataManager>.Instance.userData == null || Singleton<GameDataManager>.Instance.userData.level < 8)
            {
                Singleton<GameDataManager>.Instance.dictFoodTruckUnlockData.Add(1, new FoodTruckUnlockData(1, 8, 0));
            }

            for (int i = 2; i <= 5; i++)
            {
                if (jsonNode["food_truck_unlock_info"][i.ToString()] != null)
                {

                    FoodTruckUnlockData truckUnlockData = new FoodTruckUnlockData(i, jsonNode["food_truck_unlock_info"][i.ToString()]);
                    if (!Singleton<GameDataManager>.Instance.dictFoodTruckUnlockData.ContainsKey(i))
                    {
                        Singleton<GameDataManager>.Instance.dictFoodTruckUnlockData.Add(i, truckUnlockData);
                    }
                    else
                    {
                        Singleton<GameDataManager>.Instance.dictFoodTruckUnlockData[i] = truckUnlockData;
                    }
                }
            }

        }

        if (jsonNode["lucky_draw_arr"] != null)
        {
            Singleton<GameDataManager>.Instance.listLuckyDraw.Clear();

            foreach (JSONNode jsonData in jsonNode["lucky_draw_arr"].AsArray)
            {
                LuckyDrawData luckyDraw = new LuckyDrawData(jsonData);
                Singleton<GameDataManager>.Instance.listLuckyDraw.Add(luckyDraw);
            }
        }


        // Reads free_times, price and arr from the same object and rebuilds the daily list from
        // arr.
        if (jsonNode["daily_lucky_draw"] != null)
        {
            Singleton<GameDataManager>.Instance.dailyLuckyDrawFreeTimes = jsonNode["daily_lucky_draw"]["free_times"].AsInt;
            Singleton<GameDataManager>.Instance.dailyLuckyDrawPrice = jsonNode["daily_lucky_draw"]["price"].AsInt;
            Singleton<GameDataManager>.Instance.listDailyLuckyDraw.Clear();

            foreach (JSONNode jsonData in jsonNode["daily_lucky_draw"]["arr"].AsArray)
            {
                Singleton<GameDataManager>.Instance.listDailyLuckyDraw.Add(new DailyLuckyDrawData(jsonData));
            }
        }

        if (jsonNode["daily_login_arr"] != null)
        {
            Singleton<GameDataManager>.Instance.listDailyLogin.Clear();

            foreach (JSONNode jsonData in jsonNode["daily_login_arr"].AsArray)
            {
                Singleton<GameDataManager>.Instance.listDailyLogin.Add(new DailyLoginData(jsonData));
            }
        }

        // CheckForMissionNewTag runs while userData still holds the previous object, before the
        // new one replaces it and is broadcast.
        if (jsonNode["user"] != null)
        {
            Singleton<GameDataManager>.Instance.CheckForMissionNewTag(jsonNode["user"]);
            Singleton<GameDataManager>.Instance.userData = new UserData(jsonNode["user"]);

            SimpleBroadcastEvent.UserDataUpdated(Singleton<GameDataManager>.Instance.userData);
        }

        // Handled after "user", so an answer carrying both applies the update to the freshly built
        // object. userData must already exist here, since UpdateUserData is called on it.
        if (jsonNode["user_update"] != null)
        {
            // Applies the partial update only when at most one queued request has this url. With
            // two or more queued, this answer's user_update is skipped, leaving a later answer to
            // apply one.
            if (RequestInQueue(url) <= 1)
            {
                Singleton<GameDataManager>.Instance.CheckForMissionNewTag(jsonNode["user_update"]);
                Singleton<GameDataManager>.Instance.userData.UpdateUserData(jsonNode["user_update"]);
                SimpleBroadcastEvent.UserDataUpdated(Singleton<GameDataManager>.Instance.userData);

                Singleton<GameDataManager>.Instance.CheckForFoodTruckUpdate();
            }
        }

        CheckResponseURL(url);
    }

    /// <summary>
    /// Counts queued items whose url is equal, whether or not they are done, and returns 0 for a
    /// url that is not queued.
    /// </summary>
    public int RequestInQueue(string url)
    {
        int total = 0;
        foreach (RequestQueueItem item in _queueRequestList)
        {
            if (item.url == url)
            {
                total++;
            }
        }

        return total;
    }

    /// <summary>
    /// Runs last, after all game data from the answer has been applied.
    /// </summary>
    void CheckResponseURL(string url)
    {
        switch (url)
        {
            case DessertURL.SUPPLIER_COLLECT_API:
                // The Count check keeps Dequeue from throwing on an empty queue, so each supplier
                // collect answer removes at most one waiting entry. userData must not be null
                // here.
                if (Singleton<GameDataManager>.Instance.userData.waitingRemoveSupplierProductionQueue.Count > 0)
                {
                    Singleton<GameDataManager>.Instance.userData.waitingRemoveSupplierProductionQueue.Dequeue();
                }

                break;
        }
    }
}
