/*
 * Lists the player's staff below grade S as selectable cards, lets the player pick a set of one
 * grade, and sends that set to the server to be combined into one staff of the next grade. The
 * properties selectedGrade and filterGrade re-run UpdateContent whenever their value changes.
 * UpdateContent keeps the count and cost labels, card visibility and the combine button in step
 * with listSelectedStaffItem. A combine passes through a confirm popup, a second confirm popup,
 * then the API call. On success the result overlay is shown, the consumed staff are removed from
 * user data and the card list is rebuilt.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dorretra.Config;
using Dorretra.Network;
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.UI;
using Localization = SolneNo.Localization;

public class StaffCombinePage : SubPage, IRequestCallBack
{
    /// <summary>
    /// Kept as a const so it can serve as a case label when matching request.url in the request
    /// callback.
    /// </summary>
    private const string StaffCombineUrl = DessertURL.STAFF_COMBINE;

    public GameObject staffCombineItem;
    public GameObject staffCombineResultItem;
    public Transform content;

    public Text textRequirementCount;
    public Text textCost;

    public Button buttonCombine;

    public Dropdown filterDropdown;

    /// <summary>
    /// kNone means nothing is picked; otherwise every item in listSelectedStaffItem has this grade.
    /// Setting it to kNone is how the page clears the whole selection, because UpdateContent then
    /// empties the list.
    /// </summary>
    private StaffData.Grade _selectedGrade = StaffData.Grade.kNone;
    private StaffData.Grade selectedGrade
    {
        get { return _selectedGrade; }
        set
        {
            if (_selectedGrade != value)
            {
                _selectedGrade = value;
                UpdateContent();
            }
        }
    }
    /// <summary>
    /// kNone shows all cards and any other value shows only cards of that grade; changing it does
    /// not touch the selection by itself.
    /// </summary>
    private StaffData.Grade _filterGrade = StaffData.Grade.kNone;
    private StaffData.Grade filterGrade
    {
        get { return _filterGrade; }
        set
        {
            if (_filterGrade != value)
            {
                _filterGrade = value;
                UpdateContent();
            }
        }
    }

    /// <summary>
    /// Filled by UpdateContent from the selected grade and -1 until a grade has been picked;
    /// OnClickCombine reads cost, so it holds the value for the current selection.
    /// </summary>
    private int cost = -1;
    private int requirementCount = -1;

    /// <summary>
    /// listStaffItem holds every card built by SetupContent; listSelectedStaffItem holds the picked
    /// ones in click order, and that order is the order of ids sent to the server.
    /// </summary>
    public List<StaffCombineItem> listStaffItem = new List<StaffCombineItem>();
    public List<StaffCombineItem> listSelectedStaffItem = new List<StaffCombineItem>();

    /// <summary>
    /// Raised once the result overlay is dismissed after a successful combine.
    /// </summary>
    public System.Action combineFinishCallback;

    protected override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        StartCoroutine(SetupContent());
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// The dropdown index is cast straight to a grade, so option order must match the enum values.
    /// The selection is dropped afterwards so no picked card can stay hidden by the new filter; if
    /// the filter changed, UpdateContent runs once for each assignment.
    /// </summary>
    public void OnDropdownValueChange(Dropdown change)
    {
        filterGrade = (StaffData.Grade)change.value;

        selectedGrade = StaffData.Grade.kNone;
    }

    /// <summary>
    /// Rebuilds the cards from the user's staff list. Waiting one frame after Destroy lets Unity
    /// actually remove the old children, since Destroy is deferred to the end of the frame.
    /// </summary>
    private IEnumerator SetupContent()
    {
        listStaffItem.Clear();

        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
        yield return 0;

        foreach (StaffInstanceData instanceData in GameDataManager.Instance.userData.listStaffInstance)
        {
            // S-grade staff can't be combined further, so they get no card.
            if (instanceData.staff.grade >= StaffData.Grade.kS)
                continue;

            StaffCombineItem newItem = Instantiate(staffCombineItem).GetComponent<StaffCombineItem>();
            newItem.staffInstanceData = instanceData;
            newItem.callback = OnStaffCombineItemClick;
            newItem.selected = false;
            newItem.transform.SetParent(content, false);

            listStaffItem.Add(newItem);
        }

        // Applies the current filter and selection to the freshly built cards.
        UpdateContent();

        yield return 0;
    }

    private void UpdateContent()
    {
        // With no grade picked, every card is deselected, the selection list emptied and the
        // labels reset, so the combine button stays off.
        if (selectedGrade == StaffData.Grade.kNone)
        {
            listSelectedStaffItem.Clear();

            foreach (StaffCombineItem item in listStaffItem)
            {
                item.selected = false;
                item.gameObject.SetActive(filterGrade == StaffData.Grade.kNone || filterGrade == item.staffInstanceData.staff.grade);
            }

            textRequirementCount.text = "-/-";
            textCost.text = "0";

            buttonCombine.interactable = false;
        }
        else
        {
            // Only visibility is refreshed here; selection flags are left as they are.
            foreach (StaffCombineItem item in listStaffItem)
            {
                item.gameObject.SetActive(filterGrade == StaffData.Grade.kNone || filterGrade == item.staffInstanceData.staff.grade);
            }

            // Cost and count per input grade, e.g. three D-grade staff for 5000 coins or ten
            // A-grade for 300000. A grade not listed keeps the previous cost and requirementCount.
            switch (selectedGrade)
            {
                case StaffData.Grade.kA:
                    cost = 300000;
                    requirementCount = 10;
                    break;
                case StaffData.Grade.kB:
                    cost = 100000;
                    requirementCount = 7;
                    break;
                case StaffData.Grade.kC:
                    cost = 50000;
                    requirementCount = 5;
                    break;
                case StaffData.Grade.kD:
                    cost = 5000;
                    requirementCount = 3;
                    break;
            }

            textRequirementCount.text = listSelectedStaffItem.Count.ToString() + "/" + requirementCount.ToString();
            // N0 formats with group separators and no decimals, e.g. 300000 becomes 300,000 in an
            // English culture.
            textCost.text = cost.ToString("N0");

            // Combine is only enabled with exactly the required number picked.
            buttonCombine.interactable = (listSelectedStaffItem.Count == requirementCount);
        }
    }

    /// <summary>
    /// Routes a card click through three cases: first pick into an empty selection, un-pick of a
    /// picked card, or pick of a further card of the same grade while below the count. Cards of
    /// another grade, picks past the count and cards flagged isWorking are ignored.
    /// </summary>
    public void OnStaffCombineItemClick(StaffCombineItem staffCombineItem)
    {
        DessertAudio.Instance.PlayDefualtButtonClickSound();

        if (staffCombineItem.isWorking)
            return;

        if (selectedGrade == StaffData.Grade.kNone)
        {
            // The card is added before the grade is set, so the UpdateContent run triggered by the
            // setter already counts it: picking a C-grade card shows 1/5 and a cost of 50,000.
            staffCombineItem.selected = true;
            listSelectedStaffItem.Add(staffCombineItem);
            selectedGrade = staffCombineItem.staffInstanceData.staff.grade;
        }
        else if (staffCombineItem.selected)
        {
            staffCombineItem.selected = false;
            listSelectedStaffItem.Remove(staffCombineItem);

            // Removing the last picked card resets the grade, which clears the labels and lets any
            // grade be picked next.
            if (listSelectedStaffItem.Count == 0)
                selectedGrade = StaffData.Grade.kNone;
            else
            {
                // Labels are updated directly because selectedGrade does not change here, so its
                // setter won't refresh them.
                textRequirementCount.text = listSelectedStaffItem.Count.ToString() + "/" + requirementCount.ToString();
                buttonCombine.interactable = (listSelectedStaffItem.Count == requirementCount);
            }
        }
        else if (listSelectedStaffItem.Count < requirementCount && staffCombineItem.staffInstanceData.staff.grade == selectedGrade)
        {
            staffCombineItem.selected = true;
            listSelectedStaffItem.Add(staffCombineItem);

            textRequirementCount.text = listSelectedStaffItem.Count.ToString() + "/" + requirementCount.ToString();
            buttonCombine.interactable = (listSelectedStaffItem.Count == requirementCount);
        }
    }

    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);

        // Buttons are matched by their GameObject name, so renaming them in the scene stops these
        // cases from matching.
        switch (button.name)
        {
            case "ButtonBack":
                ClosePage(PageTransitionAniType.PlayTogether);
                break;
            case "ButtonInfo":
                OnClickInfo();
                break;
            case "ButtonCombine":
                OnClickCombine();
                break;
            case "ButtonCancelAll":
                // Setting kNone empties the selection through UpdateContent; nothing happens if
                // nothing is picked.
                selectedGrade = StaffData.Grade.kNone;
                break;
        }
    }

    public void OnClickInfo()
    {
        ConfirmMessagePopupPage popup = PageManager.OpenPopup(DorretraConfigManager.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal) as ConfirmMessagePopupPage;
        popup.title = Localization.Localization.Get("lbl_StaffCombineDescTitle");
        popup.message = Localization.Localization.Get("lbl_StaffCombineDesc");
    }

    /// <summary>
    /// Compares coins with the cost of the current selection. Enough coins opens the first confirm
    /// popup named "combine"; too few opens a redirect popup to the coin payment page. Both popups
    /// report back to OnPopupButtonClick.
    /// </summary>
    public void OnClickCombine()
    {
        if (GameDataManager.Instance.userData.coin >= cost)
        {
            // The result grade is the next enum value after the input grade, and it is shown as
            // the target in the confirm title.
            StaffData.Grade resultGrade = (StaffData.Grade)((int)selectedGrade + 1);

            PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
            popup.title = string.Format(Localization.Localization.Get("lbl_StaffCombineConfirm"),
                    requirementCount,
                    StaffData.GetStringByGrade(selectedGrade).ToUpper(),
                    StaffData.GetStringByGrade(resultGrade).ToUpper());
            popup.price = cost;
            popup.priceType = CurrencyData.Type.kCoin;
            // The popup's name tells OnPopupButtonClick which confirm step is answering.
            popup.name = "combine";

            popup.popupResultButton = OnPopupButtonClick;
        }
        else
        {
            PopupRedirect popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
            popup.title = string.Format(Localization.Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kCoin));
            popup.redirectText = Localization.Localization.Get("btnRedirectPayment_Chinese");
            popup.redirectPage = "payment_coin";
            popup.popupResultButton = OnPopupButtonClick;
        }
    }

    /// <summary>
    /// Drives the two-step confirmation by popup name: confirming "combine" opens the
    /// "doubleConfirm" popup, and confirming that one sends the combine request. Any other button
    /// does nothing here.
    /// </summary>
    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        if (popup.GetType() == typeof(PopupYesNo))
        {
            PopupYesNo popupYesNo = popup as PopupYesNo;
            if (button.name == "ButtonConfirm")
            {
                if (popupYesNo.name == "combine")
                {
                    PopupYesNo doubleCheck = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
                    doubleCheck.title = Localization.Localization.Get("lbl_StaffCombineDoubleConfirm");
                    doubleCheck.name = "doubleConfirm";

                    doubleCheck.popupResultButton = OnPopupButtonClick;
                }
                else if (popupYesNo.name == "doubleConfirm")
                {
                    Dictionary<string, string> dict = new Dictionary<string, string>();
                    // Instance ids of the picked staff, joined in pick order, e.g. ids 12, 15 and
                    // 20 become "12,15,20".
                    dict.Add("staff_ids", string.Join(",", listSelectedStaffItem.Select(ssi => ssi.staffInstanceData.id.ToString()).ToArray()));

                    DessertRequest.Instance.CallAPI(StaffCombineUrl, dict, this, true, true, true);
                }
            }
        }
        else if (popup.GetType() == typeof(PopupRedirect))
        {
            PopupRedirect popupRedirect = popup as PopupRedirect;
            if (button.name == "ButtonRedirect" && popupRedirect.redirectPage.Contains("payment"))
            {
                InAppPaymentPage inAppPaymentPage = OpenPage(PageManager.pageResourcesPath + "InAppPaymentPage", PageTransitionAniType.PlayTogether, false) as InAppPaymentPage;
                // The redirect set in OnClickCombine is "payment_coin", which contains "payment"
                // but not "gem", so the coin tab opens.
                inAppPaymentPage.displayTap = popupRedirect.redirectPage.Contains("gem")
                    ? InAppPaymentPage.DisplayTab.REAL_COIN :
                    InAppPaymentPage.DisplayTab.COIN;
            }
        }
    }

    /// <summary>
    /// Handles only the combine URL. On error_code 0 with a result, order matters: the overlay
    /// reads the picked cards, the staff are removed from user data, then the selection is cleared
    /// and the cards rebuilt. Clearing first would empty listSelectedStaffItem before it is used.
    /// </summary>
    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, SimpleJSON.JSONNode jsonNode)
    {
        switch (request.url)
        {
            case StaffCombineUrl:
                if (jsonNode["error_code"].AsInt == 0)
                {
                    if (jsonNode["data"] != null && jsonNode["data"]["result"] != null)
                    {
                        StaffInstanceData data = new StaffInstanceData(jsonNode["data"]["result"]);

                        StaffCombineResultItem resultItem = Instantiate(staffCombineResultItem).GetComponent<StaffCombineResultItem>();
                        // Passes the staff template ids of the consumed staff, not the instance
                        // ids sent to the server.
                        resultItem.SetResult(data, listSelectedStaffItem.Select(ssi => ssi.staffInstanceData.staff.id).ToList());
                        resultItem.animFinishCallback = OnCombineFinish;
                        resultItem.transform.SetParent(transform, false);

                        // StartCoroutine runs the coroutine up to its first yield at once, so the
                        // removals finish before selectedGrade is reset below.
                        StartCoroutine(DeleteSelectedStaffItems());
                        selectedGrade = StaffData.Grade.kNone;
                        StartCoroutine(SetupContent());
                    }
                }
                else
                {
                    Debug.Log(StaffCombineUrl + " : " + request.apiErrorCode);
                }
                break;
        }


        // Returns Continue whatever the outcome.
        return RequestCallbackResult.Continue;
    }

    private IEnumerator DeleteSelectedStaffItems()
    {
        foreach (StaffCombineItem item in listSelectedStaffItem)
        {
            GameDataManager.Instance.userData.RemoveStaffInstance(item.staffInstanceData);
        }

        yield return 0;
    }

    /// <summary>
    /// Invoked by the result overlay when the player closes it.
    /// </summary>
    public void OnCombineFinish()
    {
        if (combineFinishCallback != null)
            combineFinishCallback();
    }
}
