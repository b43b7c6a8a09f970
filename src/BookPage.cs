/*
 * Shows a book and, while visiting a friend, lets the player order one batch of a dish from that
 * friend as a mission. Start decides whether the order button appears and looks up any
 * request-status mission from this user to this friend. OnMenuClickback tracks one selected dish
 * icon and enables ordering when no such mission exists. ButtonOrder opens a confirmation popup,
 * and confirming sends the assign-mission request. A successful answer stores the new mission
 * locally and in the user data and disables the button again. _iconBase and _friendMissionData
 * carry state between these steps.
 */
using Dorretra.Network;
using SolneNo.UI_Page;
using SolneNo.Localization;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections.Generic;

public class BookPage : SubPage, IRequestCallBack {
    // Parameters
    public Book book;
    public Button buttonOrder;

    /// <summary>
    /// The currently selected dish icon; stays null until a dish is picked while the order button
    /// is shown.
    /// </summary>
    IconBase _iconBase;
    /// <summary>
    /// A pending mission to this friend; while non-null, selecting a dish no longer enables the
    /// order button.
    /// </summary>
    FriendMissionData _friendMissionData;

    protected override void Awake() {
        base.Awake();
    }

    protected override void Start() {
        base.Start();

        // Orders are taken from a friend's book only, and not while a mission to this friend is
        // still waiting.
        FriendUserData friend = Singleton<GameDataManager>.Instance.tempUserData;
        UserData userData = Singleton<GameDataManager>.Instance.userData;
        // Visiting means the parent scene is the friend's scene and a friend with a positive id is
        // loaded.
        bool visiting = mainPage is FriendMainScene && friend != null && friend.id > 0;
        buttonOrder.gameObject.SetActive(visiting);
        // Starts disabled even when shown, because a dish has to be selected first.
        buttonOrder.interactable = false;
        if (visiting) {
            // Picks the first mission from this user to this friend that is still in request
            // status, or null if none exists.
            _friendMissionData = userData.listFriendMission.Find(fm => fm.fromUserId == userData.id && fm.toUserId == friend.id && fm.status == FriendMissionData.FriendMissionStatus.kRequest);
        }
    }

    protected override void Update() {
        base.Update();
    }

    public override void OnTransitionEnd (PageTransitionData transitionData) {
        base.OnTransitionEnd(transitionData);

        // Item tooltips are set up once the page's opening transition has finished.
        book.SetupItemsTooltip();
    }

    // Button event
    public override void PageBtnClick(Button button) {
        base.PageBtnClick(button);

        switch (button.name) {
            case "ButtonBack":
            ClosePage(PageTransitionAniType.PlayTogether);
            break;

            case "ButtonOrder":
            // One batch of the selected dish's recipe is asked for, once confirmed.
            RecipeData recipeData = Singleton<GameDataManager>.Instance.GetRecipeData().Find(r => r.produceItemId == _iconBase.iconData.id);
            PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f) as PopupYesNo;
            popup.title = Localization.Get("btn_fdmission");
            popup.message = recipeData.name + " x" + recipeData.produceAmount;
            popup.popupResultButton = OnPopupButtonClick;
            break;
        }
    }

    public void OnMenuClickback(IconBase iconBase) {
        DessertAudio.Instance.PlayDefualtButtonClickSound();

        // Outside a friend visit the order button is hidden, so clicks only play the sound and
        // change no selection.
        if (!buttonOrder.gameObject.activeSelf) return;

        // Deselects the previous icon so only one dish is marked at a time.
        if (_iconBase != null) {
            _iconBase.selected = false;
        }
        _iconBase = iconBase;
        _iconBase.selected = true;

        if (_friendMissionData == null) {
            buttonOrder.interactable = true;
        }
    }

    public void OnPopupButtonClick (PopupPage popup, Button button) {
        if (button.name == "ButtonConfirm") {
            // The recipe is looked up again from the still-selected icon rather than kept from the
            // order click.
            RecipeData recipeData = Singleton<GameDataManager>.Instance.GetRecipeData().Find(r => r.produceItemId == _iconBase.iconData.id);
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("to_game_user_id", Singleton<GameDataManager>.Instance.tempUserData.id.ToString());
            param.Add("item_id", recipeData.produceItemId.ToString());
            param.Add("amount", recipeData.produceAmount.ToString());
            Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FRIEND_ASSIGN_MISSION_API, param, this, true, true, true);
        }
    }

    public RequestCallbackResult ProcessRequestCallback (RequestQueueItem request, JSONNode jsonNode) {
        switch (request.url) {
            case DessertURL.FRIEND_ASSIGN_MISSION_API:
            if (jsonNode["error_code"].AsInt == 0 && jsonNode["data"]["friend_mission"] != null) {
                // The mission now waits for the friend, so no second order is taken.
                _friendMissionData = new FriendMissionData(jsonNode["data"]["friend_mission"]);
                // Saving the mission in user data lets Start find it as pending the next time this
                // page opens.
                Singleton<GameDataManager>.Instance.userData.UpdateFriendMissionData(_friendMissionData);
                buttonOrder.interactable = false;
            }
            break;
        }

        return RequestCallbackResult.Continue;
    }
}
