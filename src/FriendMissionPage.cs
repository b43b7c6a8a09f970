/*
 * Lists the missions that friends have sent to the player and sends the player's choice for each
 * one to the server. UpdateContent rebuilds the list from kRequest missions addressed to the
 * player, or shows the empty panel when there are none. A click either opens the facility page on
 * the mission's item, or posts a complete or reject request with the sender's id and remembers the
 * clicked item. The setup event then copies that item's reward text positions to the main scene
 * before the item is forgotten, and a successful response rebuilds the list.
 */
using UnityEngine;
using SolneNo.UI_Page;
using UnityEngine.UI;
using Dorretra.Network;
using SimpleJSON;
using System.Collections.Generic;

public class FriendMissionPage : SubPage, IRequestCallBack {
    public Transform content;
    public Transform noMissionContent;
    public GameObject missionItemGO;

    private FriendMissionItem _tempFriendMissionItem;

    protected override void Awake() {
        base.Awake();
    }

    protected override void Start() {
        base.Start();
        // References left empty in the inspector are found by hierarchy path, and the prefab is
        // loaded from Resources, before UpdateContent needs them.
        if (content == null) {
            content = transform.Find("ImageBg/ScrollView/Viewport/Content");
        }
        if (noMissionContent == null) {
            noMissionContent = transform.Find("Panel");
        }
        if (missionItemGO == null) {
            missionItemGO = Resources.Load("Prefabs/Pages/FriendMissionItem") as GameObject;
        }

        // Subscribed here and removed in OnDestroy.
        SimpleBroadcastEvent.eventOnRequestCompleteSetup += OnRequestCompleteSetup;

        UpdateContent();
    }

    protected override void OnDestroy() {
        base.OnDestroy();

        SimpleBroadcastEvent.eventOnRequestCompleteSetup -= OnRequestCompleteSetup;
    }

    public override void PageBtnClick(Button button) {
        base.PageBtnClick(button);

        switch (button.name) {
            case "ButtonBack":
                ClosePage(PageTransitionAniType.PlayTogether);
                break;
        }
    }

    public void UpdateContent() {
        // All existing rows are destroyed first so that repeated calls do not stack duplicates.
        // Destroy only takes effect at the end of the frame.
        foreach (Transform child in content) {
            Destroy(child.gameObject);
        }

        // Lists only missions addressed to the player that are still in the kRequest state.
        List<FriendMissionData> listRequestFriendMissionData = Singleton<GameDataManager>.Instance.userData.listFriendMission.FindAll(
            fm => fm.toUserId == Singleton<GameDataManager>.Instance.userData.id && fm.status == FriendMissionData.FriendMissionStatus.kRequest
        );
        if (listRequestFriendMissionData.Count > 0) {
            foreach (FriendMissionData friendMissionData in listRequestFriendMissionData) {
                FriendMissionItem friendMissionItem = Instantiate(missionItemGO).GetComponent<FriendMissionItem>();
                friendMissionItem.friendMissionData = friendMissionData;
                friendMissionItem.callback = OnMissionItemCallback;

                // Passing false keeps the prefab's local layout instead of preserving its world
                // position.
                friendMissionItem.transform.SetParent(content, false);
            }

            noMissionContent.gameObject.SetActive(false);
            content.gameObject.SetActive(true);
        }
        else {
            noMissionContent.gameObject.SetActive(true);
            content.gameObject.SetActive(false);
        }       
    }

    public void OnMissionItemCallback(Button button, FriendMissionItem friendMissionItem) {
        string url = null;
        Dictionary<string, string> parma = new Dictionary<string, string>();
        // ButtonRealCoin and ButtonComplete call the same API and differ only in use_real_coin (1
        // or 0). ButtonGoto makes no request, and any other button name leaves url null, so
        // nothing is sent.
        switch (button.name) {
            case "ButtonRealCoin":
                url = DessertURL.FRIEND_COMPLETE_MISSION_API;
                parma.Add("use_real_coin", "1");
                break;
            case "ButtonComplete":
                url = DessertURL.FRIEND_COMPLETE_MISSION_API;
                parma.Add("use_real_coin", "0");
                break;
            case "ButtonGoto":
                ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(friendMissionItem.friendMissionData.itemId);
                if (itemData != null) {
                    // Picks the first facility with no productionData, and falls back to the first
                    // facility when every facility has one.
                    FacilityInstanceData facilityInstanceData = Singleton<GameDataManager>.Instance.userData.listFacilityInstance[0];
                    foreach (FacilityInstanceData fi in Singleton<GameDataManager>.Instance.userData.listFacilityInstance) {
                        if (fi.productionData == null) {
                            facilityInstanceData = fi;
                            break;
                        }
                    }

                    FacilityPage facilityPage = mainPage.OpenPage(PageManager.pageResourcesPath + "FacilityPage", PageTransitionAniType.PlayTogether, false) as FacilityPage;
                    facilityPage.focusOnItemId = itemData.id;
                    facilityPage.facilityInstanceData = facilityInstanceData;
                }
                break;
            case "ButtonDropMission":
                url = DessertURL.FRIEND_REJECT_MISSION_API;
                break;
        }

        // Every request names the mission's sender. The clicked item is kept so that
        // OnRequestCompleteSetup can read its reward text positions.
        if (url != null) {
            parma.Add("from_game_user_id", friendMissionItem.friendMissionData.fromUserId.ToString());
            Singleton<DessertRequest>.Instance.CallAPI(url, parma, this, true, true, true);

            _tempFriendMissionItem = friendMissionItem;
        }
    }

    /// <summary>
    /// For the complete API, stores the screen positions of the remembered item's coin and
    /// friend-point reward texts in the main scene as start positions. This assumes mainPage is a
    /// MainScene. The remembered item is cleared in every case.
    /// </summary>
    public void OnRequestCompleteSetup(string url, Dictionary<string, string> parma) {
        if (url == DessertURL.FRIEND_COMPLETE_MISSION_API) {
            MainScene mainScene = mainPage as MainScene;
            mainScene.startCoinPos = _tempFriendMissionItem.textRewardCoin.GetComponent<RectTransform>().position;
            mainScene.startFriendPointPos = _tempFriendMissionItem.textRewardFriendPoint.GetComponent<RectTransform>().position;
        }

        _tempFriendMissionItem = null;
    }

    /// <summary>
    /// On error_code 0 either request rebuilds the list from the current mission data, and errors
    /// are only logged. Continue is returned in every case.
    /// </summary>
    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode) {
        switch (request.url) {
            case DessertURL.FRIEND_COMPLETE_MISSION_API:
                if (jsonNode["error_code"].AsInt == 0) {
                    UpdateContent();
                }
                else {
                    Debug.Log("https://game-server.example/api/friend/complete-mission : " + request.apiErrorCode);
                }
                break;
            case DessertURL.FRIEND_REJECT_MISSION_API:
                if (jsonNode["error_code"].AsInt == 0) {
                    UpdateContent();
                }
                else {
                    Debug.Log("https://game-server.example/api/friend/cancel-mission : " + request.apiErrorCode);
                }
                break;
        }

        return RequestCallbackResult.Continue;
    }


}
