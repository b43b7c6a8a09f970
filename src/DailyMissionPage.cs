using System.Collections;
using System.Collections.Generic;
using Dorretra.Network;
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

/// <summary>
/// Lists the player's daily missions and sends the reward claim of a finished one to the server.
/// </summary>
public class DailyMissionPage : SubPage, IRequestCallBack {
    // Parameters
    public Transform content;
    public GameObject dailyMissionItemGo;

    DailyMissionItem _tempDailyMissionItem;

    protected override void Start() {
        base.Start();

        // Without user data there is nothing to list, so the content stays empty.
        if (GameDataManager.Instance.userData != null) {
            StartCoroutine(UpdateContent());
        }
    }

    // Button event
    public override void PageBtnClick(Button button) {
        base.PageBtnClick(button);

        switch (button.name) {
            case "ButtonBack":
            ClosePage(PageTransitionAniType.PlayTogether);
            break;
        }
    }

    // Content function
    IEnumerator UpdateContent() {
        foreach (Transform child in content) {
            Destroy(child.gameObject);
        }

        // Wait a frame so destroyed rows are gone before new ones are added.
        yield return 0;

        foreach (DailyMissionData dailyMissionData in GameDataManager.Instance.userData.listDailyMission) {
            DailyMissionItem dailyMissionItem = Instantiate(dailyMissionItemGo).GetComponent<DailyMissionItem>();
            dailyMissionItem.dailyMissionData = dailyMissionData;
            dailyMissionItem.transform.SetParent(content, false);
            dailyMissionItem.callback = OnDailyMissionItemButtonClick;
        }
    }

    /// <summary>
    /// Only a mission that can be claimed sends its claim; the row is updated from the answer.
    /// </summary>
    public void OnDailyMissionItemButtonClick(DailyMissionItem dailyMissionItem, Button button) {
        PageBtnClick(button);

        if (dailyMissionItem.dailyMissionData == null || !dailyMissionItem.dailyMissionData.canClaim) {
            return;
        }
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("daily_mission_id", dailyMissionItem.dailyMissionData.id.ToString());
        DessertRequest.Instance.CallAPI(DessertURL.USER_GET_DAILY_MISSION_REWARD, data, this);

        _tempDailyMissionItem = dailyMissionItem;
    }

    public RequestCallbackResult ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode) {
        switch (request.url) {
            case DessertURL.USER_GET_DAILY_MISSION_REWARD:
            if (jsonNode["error_code"].AsInt == 0 && jsonNode["data"] != null && _tempDailyMissionItem != null) {
                // The row shows the mission as the refreshed user list holds it: claimed.
                _tempDailyMissionItem.dailyMissionData = GameDataManager.Instance.userData.listDailyMission.Find((DailyMissionData data) => {
                    return data.id == _tempDailyMissionItem.dailyMissionData.id;
                });
                _tempDailyMissionItem = null;
            }
            break;
        }

        return RequestCallbackResult.Continue;
    }
}
