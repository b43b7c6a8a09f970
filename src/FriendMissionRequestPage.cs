/*
 * Lets the player pick a recipe from a friend's data held in tempUserData and ask that friend for
 * its item. UpdateContent shows one row per recipe instance, or during tutorial step 10 a single
 * fixed recipe. Picking a row opens a popup whose callback sends the assign request. A successful
 * response stores the new mission, closes the popup and then closes the page.
 */
using UnityEngine;
using SolneNo.UI_Page;
using UnityEngine.UI;
using SimpleJSON;
using Dorretra.Network;
using UnityEngine.EventSystems;
using System.Collections.Generic;


public class FriendMissionRequestPage : SubPage, IRequestCallBack {
    public GameObject friendMissionRequestItemGO;

    public Transform content;

    private PopupFriendMissionRequest tempPopup;

    protected override void Awake() {
        base.Awake();
    }

    // Use this for initialization
    protected override void Start() {
        base.Start();

        // With no friend data loaded, the list is not built.
        if (Singleton<GameDataManager>.Instance.tempUserData != null) {
            UpdateContent();
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    protected override void Update() {
        base.Update();
    }

    public override void PageBtnClick(Button button) {
        base.PageBtnClick(button);

        switch (button.name) {
            case "ButtonBack":
                // In tutorial step 10, closing the page at sub-step 9 advances the tutorial before
                // the page closes.
                if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 10
                    && Singleton<TutorialManager>.Instance.CurrentStep() == 9) {
                    Singleton<TutorialManager>.Instance.TutorialNext();
                }
                ClosePage(PageTransitionAniType.PlayTogether);
                break;
        }
    }

    public void UpdateContent() {
        foreach (Transform child in content) {
            Destroy(child.gameObject);
        }       

        // During tutorial step 10 the friend's recipes are never shown. At sub-step 6 a single row
        // for recipe 1 appears without a callback, so tapping it does nothing.
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 10) {
            if (Singleton<TutorialManager>.Instance.CurrentStep() == 6) {
                FriendMissionRequestItem item = Instantiate(friendMissionRequestItemGO).GetComponent<FriendMissionRequestItem>();
                item.recipeData = Singleton<GameDataManager>.Instance.GetRecipeDataById(1);
                item.transform.SetParent(content, false);
            }
            return;
        }

        FriendUserData friendUserData = Singleton<GameDataManager>.Instance.tempUserData;
        foreach (RecipeInstanceData rid in friendUserData.listRecipeInstance) {
            FriendMissionRequestItem item = Instantiate(friendMissionRequestItemGO).GetComponent<FriendMissionRequestItem>();
            item.recipeData = Singleton<GameDataManager>.Instance.GetRecipeDataById(rid.recipeId);
            item.callback = OnFriendMissionRequestItemClick;

            item.transform.SetParent(content, false);
        }  
    }

    public void OnFriendMissionRequestItemClick(FriendMissionRequestItem friendMissionRequestItem) {
        // Opens the popup only when tempPopup holds none, so further row clicks do nothing while
        // one is held.
        if (tempPopup == null) {
            tempPopup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupFriendMissionRequest", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as PopupFriendMissionRequest;
            tempPopup.callback = OnPopupRequestButton;
            tempPopup.recipeData = friendMissionRequestItem.recipeData;
        }
    }

    /// <summary>
    /// Called by the popup with the chosen item id and amount. The recipient is the friend held in
    /// tempUserData.
    /// </summary>
    public void OnPopupRequestButton(int itemId, int amount) {
        Dictionary<string, string> parma = new Dictionary<string, string>();
        parma.Add("to_game_user_id", Singleton<GameDataManager>.Instance.tempUserData.id.ToString());
        parma.Add("item_id", itemId.ToString());
        parma.Add("amount", amount.ToString());
        Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FRIEND_ASSIGN_MISSION_API, parma, this, true, true, true);       
    }

    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode) {
        switch (request.url) {
            case DessertURL.FRIEND_ASSIGN_MISSION_API:
                // The new mission from data.friend_mission is added to the player's mission list
                // before the popup and page close. On failure, both stay open.
                if (jsonNode["error_code"].AsInt == 0 && jsonNode["data"] != null) {
                    FriendMissionData friendMissionData = new FriendMissionData(jsonNode["data"]["friend_mission"]);
                    Singleton<GameDataManager>.Instance.userData.UpdateFriendMissionData(friendMissionData);
                    PageManager.ClosePopup(tempPopup, 0.3f);
                    ClosePage(PageTransitionAniType.PlayTogether);
                }
                break;
        }
        return RequestCallbackResult.Continue;
    }



}
