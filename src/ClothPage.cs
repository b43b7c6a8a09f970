/*
 * Lets the player choose one of the unlocked clothes for a staff member. Setting staffInstance
 * builds one character preview per unlocked cloth and hands the previews to an auto-positioning
 * scroll view, starting at the equipped cloth. The scroll's stop callback records the chosen
 * position. Confirm sends a set-cloth request with the cloth id at that position. A successful
 * answer, or the back button, notifies a StaffPage parent and closes the page. The order of
 * listUnlockCloth ties preview position, stored index and cloth id together.
 */
using System;
using System.Collections.Generic;
using Dorretra.Network;
using SolneNo.UI_Page;
using SolneNo.Localization;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class ClothPage : SubPage, IRequestCallBack {
    // Parameters
    public AutoPositionScrollRect autoScrollRect;
    public GameObject uiCharacterGo;

    StaffInstanceData _staffInstance;
    /// <summary>
    /// Write-only; each assignment builds the previews and sets up the scroll view at once.
    /// </summary>
    public StaffInstanceData staffInstance {
        set {
            _staffInstance = value;
            UpdateContent();
        }
    }

    /// <summary>
    /// Previews in the same order as listUnlockCloth, so a scroll position maps straight to a cloth
    /// id.
    /// </summary>
    List<GameObject> _listUICharacter = new List<GameObject>();
    int _clothIndex;

    protected override void Awake() {
        base.Awake();
    }

    protected override void Start() {
        base.Start();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    private void UpdateContent() {
        foreach(int clothId in GameDataManager.Instance.userData.listUnlockCloth) {
            UICharacter uiCharacter = Instantiate(uiCharacterGo).GetComponent<UICharacter>();
            uiCharacter.UpdateCharacter(_staffInstance.staffId, clothId);
            _listUICharacter.Add(uiCharacter.gameObject);
        }

        // _clothIndex is one-based here, e.g. the equipped cloth at list index 2 gives 3; an
        // equipped cloth not in the list gives 1, the first unlocked cloth.
        _clothIndex = Mathf.Max(1, GameDataManager.Instance.userData.listUnlockCloth.IndexOf(_staffInstance.equippedClothId) + 1);
        // The scroll takes a zero-based start index, hence the minus one, e.g. _clothIndex 3
        // starts on preview 2.
        autoScrollRect.SetContent(_listUICharacter, _clothIndex - 1, 150, 0.8f, OnStopCallback, null, DessertAudio.Instance.defualtButtonClickSound);
    }

    public void OnStopCallback(int index) {
        // Stored as passed; Confirm reads it as one-based by subtracting one before indexing the
        // unlocked list.
        _clothIndex = index;
    }

    // Button event
    public override void PageBtnClick(Button button) {
        base.PageBtnClick(button);

        switch (button.name) {
            case "ButtonConfirm":
            
            // API
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("staff_instance_id", _staffInstance.id.ToString());
            // E.g. _clothIndex 3 sends listUnlockCloth[2], the third unlocked cloth.
            data.Add("cloth_id", GameDataManager.Instance.userData.listUnlockCloth[_clothIndex - 1].ToString());
            DessertRequest.Instance.CallAPI(DessertURL.STAFF_SET_CLOTH, data, this);
            break;

            case "ButtonMore":
            OpenPage(PageManager.pageResourcesPath + "LuckyDrawPage", PageTransitionAniType.PlayTogether, true);
            break;

            case "ButtonBack":
            // An exact type check, so a parent of a type derived from StaffPage is not notified.
            if (parentPage.GetType() == typeof(StaffPage)) {
                var staffPage = parentPage as StaffPage;
                staffPage.OnSubPageDestory();
            }
            ClosePage(PageTransitionAniType.PlayTogether);
            break;
        }
    }

    public RequestCallbackResult ProcessRequestCallback (RequestQueueItem request, JSONNode jsonNode) {
        switch (request.url) {
            case DessertURL.STAFF_SET_CLOTH:
            // On a non-zero error code the page stays open and the player can try again.
            if (jsonNode["error_code"].AsInt == 0) {
                if (parentPage.GetType() == typeof(StaffPage)) {
                    var staffPage = parentPage as StaffPage;
                    staffPage.OnSubPageDestory();
                }
                ClosePage(PageTransitionAniType.PlayTogether);
            } else {

            }
            break;
        }

        return RequestCallbackResult.Continue;
    }
}
