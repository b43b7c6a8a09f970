using Dorretra.Network;
using SolneNo.UI_Page;
using SolneNo.Localization;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

/// <summary>
/// Recipe book page; selecting a menu icon marks it and enables ordering.
/// </summary>
public class BookPage : SubPage, IRequestCallBack {
    // Parameters
    public Book book;
    public Button buttonOrder;

    IconBase _iconBase;
    FriendMissionData _friendMissionData;

    protected override void Awake() {
        base.Awake();
    }

    protected override void Start() {
        base.Start();
    }

    protected override void Update() {
        base.Update();
    }

    public override void OnTransitionEnd (PageTransitionData transitionData) {
        base.OnTransitionEnd(transitionData);

        // Tooltips are set up once the page transition has finished.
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
            break;
        }
    }

    public void OnMenuClickback(IconBase iconBase) {
        DessertAudio.Instance.PlayDefualtButtonClickSound();

        // Selection is ignored while the order button is hidden.
        if (!buttonOrder.gameObject.activeSelf) return;

        // Only one icon stays selected: the previous one is cleared first.
        if (_iconBase != null) {
            _iconBase.selected = false;
        }
        _iconBase = iconBase;
        _iconBase.selected = true;

        // Ordering becomes possible only while no friend mission is held.
        if (_friendMissionData == null) {
            buttonOrder.interactable = true;
        }
    }

    public void OnPopupButtonClick (PopupPage popup, Button button) {
        if (button.name == "ButtonConfirm") {
        }
    }

    public RequestCallbackResult ProcessRequestCallback (RequestQueueItem request, JSONNode jsonNode) {
        switch (request.url) {
            case DessertURL.FRIEND_ASSIGN_MISSION_API:
            if (jsonNode["error_code"].AsInt == 0 && jsonNode["data"]["friend_mission"] != null) {
            }
            break;
        }

        return RequestCallbackResult.Continue;
    }
}
