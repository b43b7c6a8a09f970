/*
 * Lists the user's achievements and handles claiming their rewards. Start builds the rows only
 * when user data is loaded, with claimable rows placed first, and each row's claim button is
 * routed to OnAchievementItemButtonClick. That method sends a reward request and remembers the
 * clicked row in _tempAchievementItem. When the server reports success, ProcessRequestCallback
 * refreshes that row from the user's achievement list by matching type, or removes the row if no
 * entry of that type is left. _tempAchievementItem is the only link between request and answer; a
 * second click before the answer replaces it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dorretra.Network;
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class AchievementPage : SubPage, IRequestCallBack {
    // Parameters
    public Transform content;
    public GameObject achievementItemGo;

    /// <summary>
    /// The row whose claim request is in flight; read back in ProcessRequestCallback.
    /// </summary>
    AchievementItem _tempAchievementItem;

    protected override void Awake() {
        base.Awake();

        if (content == null) {
            content = this.transform.Find("ImageBg/ImageContenBg/ScrollView/Viewport/Content");
        }
    }

    protected override void Start() {
        base.Start();

        // Without loaded user data no rows are built, and the list stays empty.
        if (GameDataManager.Instance.userData != null) {
            StartCoroutine(UpdateContent());
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    protected override void Update() {
        base.Update();
    }

    // Button event
    public override void PageBtnClick(Button button) {
        base.PageBtnClick(button);

        // Only the back button is handled here; a row's claim button passes through the base
        // handling only.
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

        yield return 0;

        List<AchievementData> listAchievementData = GameDataManager.Instance.userData.listAchievement;
        // Sorts the shared user list in place by !canClaim. Since false sorts before true,
        // claimable entries come first; e.g. [no, yes, no] becomes [yes, no, no].
        listAchievementData.Sort((a, b) => (!a.canClaim).CompareTo(!b.canClaim));
        foreach(AchievementData achievementData in listAchievementData) {
            AchievementItem achievementItem = Instantiate(achievementItemGo).GetComponent<AchievementItem>();
            achievementItem.achievementData = achievementData;
            achievementItem.transform.SetParent(content, false);
            achievementItem.callback = OnAchievementItemButtonClick;
        }

        yield return 0;
    }

    public void OnAchievementItemButtonClick (AchievementItem achievementItem, Button button) {
        // Lets the base page react to the row's claim button as it does to its own buttons.
        PageBtnClick (button);

        // Achievement reward API
        Dictionary<string, string> data = new Dictionary<string, string>();
        string url = string.Empty;
        // The URL and id are filled in only when the row holds data.
        if (achievementItem.achievementData != null) {
            url = DessertURL.USER_GET_ACHIEVEMENT_REWARD;
            data.Add("achievement_id", achievementItem.achievementData.id.ToString());
        }
        DessertRequest.Instance.CallAPI(url, data, this);

        _tempAchievementItem = achievementItem;
    }

    public RequestCallbackResult ProcessRequestCallback (RequestQueueItem request, JSONNode jsonNode) {
        switch (request.url) {
            case DessertURL.USER_GET_ACHIEVEMENT_REWARD:
            if (jsonNode["error_code"].AsInt == 0 && jsonNode["data"] != null) {
                // The row is matched by type rather than id, so it takes whatever entry of that
                // type the user list now holds.
                AchievementData achievementData = GameDataManager.Instance.userData.listAchievement.Find((AchievementData data) => {
                    return data.type == _tempAchievementItem.achievementData.type;
                });
                if (achievementData != null) {
                    _tempAchievementItem.achievementData = achievementData;
                } else {
                    // No remaining entry of that type means the row has nothing left to show, so
                    // it is removed.
                    Destroy(_tempAchievementItem.gameObject);
                    _tempAchievementItem = null;
                }
            }
            break;
        }

        // Every URL, handled or not, lets the request queue carry on.
        return RequestCallbackResult.Continue;
    }
}
