/*
 * Drives a mission screen with two classes. MissionItem is a card that counts down a timer, fades
 * its paper image and passes button presses to a callback. MissionPage shows a scrolling list of
 * main missions and, for the selected one, its sub mission rows and first reward. It also sends
 * claim and realCoin-skip requests to the server. Selecting a list item sets currMission and
 * rebuilds the detail panel. Each button handler picks a URL and form key by mission kind and
 * passes the page as request callback. ProcessRequestCallback then either closes the page or
 * reloads currMission by id and rebuilds the list and panel. _tempSubMission and _willClosePage
 * carry state from a click to the server reply, so they are set before the request goes out.
 */
using Dorretra.Network;
using SolneNo.Localization;
using SolneNo.UI_Page;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using DG.Tweening;
using System;

using SimpleJSON;

/// <summary>
/// Card for one mission or friend mission: holds inspector-assigned visuals, runs a countdown that
/// triggers a content refresh when it reaches zero, and blocks clicks while its reset tween plays.
/// </summary>
public class MissionItem : MonoBehaviour
{
    public List<GameObject> listChangeColorGO = new List<GameObject>();
    public Sprite friendMissionBgSprite;
    public Sprite friendMissionPaperSprite;

    public Sprite excellentServe;
    public Sprite goodServe;

    public Sprite normalServe;
    public Color excellentColor;
    public Color goodColor;
    public Color normalColor;
    public Sprite excellentCancel;
    public Sprite goodCancel;

    public Sprite normalCancel;

    public bool canServe = true;

    public GameObject missionRequireItemGO;

    public Button buttonCancel;
    public Button buttonServe;
    public Text textName;
    public Text textFriendName;
    public Text textReward;
    public Text textExp;


    public Text textNextMissionTime;

    public Image imageBg;

    public Image imagePaper;
    public Image imageLine;

    public Transform requirementContent;
    public Transform missionContent;

    private Dictionary<int, MissionRequireItem> _dicRequire = new Dictionary<int, MissionRequireItem>();

    private MissionData _missionData;
    private FriendMissionData _friendMissionData;

    /// <summary>
    /// Assigning null destroys this card's GameObject instead of storing it, and the previous value
    /// is kept; Reset relies on this by passing the stored value back through the setter.
    /// </summary>
    public MissionData missionData
    {
        get
        {
            return _missionData;
        }
        set
        {
            if (value != null)
            {
                _missionData = value;
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Any assignment, null included, is stored and then followed by UpdateFriendMissionContent.
    /// </summary>
    public FriendMissionData friendMissionData
    {
        get
        {
            return _friendMissionData;
        }
        set
        {
            _friendMissionData = value;
            UpdateFriendMissionContent();
        }
    }
    public int rewardExp = -1;

    /// <summary>
    /// Seconds left on the countdown; Update only counts it down while it is above zero.
    /// </summary>
    private float remainTime;
    /// <summary>
    /// While true, the countdown number is shown, OnButtonClick ignores presses and Refresh does
    /// nothing.
    /// </summary>
    private bool showNextMission;


    /// <summary>
    /// Receives the pressed button and this card; invoked from OnButtonClick when set.
    /// </summary>
    public Action<Button, MissionItem> callback;

    /// <summary>
    /// CanvasGroup on imagePaper, looked up in Start when not assigned; both Update and
    /// MissionAnimation fade it.
    /// </summary>
    private CanvasGroup canvasGroupImageBg;

    private Color currentColor = Color.white;

    public Outline outlineServe;

    /// <summary>
    /// True from the start of MissionAnimation until its sequence completes; OnButtonClick ignores
    /// presses meanwhile.
    /// </summary>
    private bool isAnimating = false;

    /// <summary>
    /// Each reference left empty in the inspector is found by child path, so the prefab must
    /// contain these paths; a missing path makes Find return null and the GetComponent call on it
    /// throws.
    /// </summary>
    void Start()
    {
        if (textName == null)
        {
            textName = transform.Find("TopContent/VLayout/TextName").GetComponent<Text>();
        }
        if (textReward == null)
        {
            textReward = transform.Find("RewardContent/TextReward").GetComponent<Text>();
        }
        if (textExp == null)
        {
            textExp = transform.Find("RewardContent/TextExp").GetComponent<Text>();
        }
        if (textNextMissionTime == null)
        {
            textNextMissionTime = transform.Find("TextNextMissionTime").GetComponent<Text>();
        }
        if (requirementContent == null)
        {
            requirementContent = transform.Find("RequirementContent");
        }
        if (buttonServe == null)
        {
            buttonServe = transform.Find("ButtonContent/ButtonServing").GetComponent<Button>();
        }
        if (canvasGroupImageBg == null)
        {
            canvasGroupImageBg = imagePaper.GetComponent<CanvasGroup>();
        }


        // Resets rotation and scale so the card is upright and unscaled whatever parent it was
        // instantiated under.
        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale = Vector3.one;

        // OnDestroy removes this handler, so the static event stops calling the card once it is
        // destroyed.
        SimpleBroadcastEvent.eventOnReLoginUpdate += ReLoginUpdate;
    }

    void Update()
    {
        // The branch where the time crosses zero runs once, because the next frame fails the outer
        // check; e.g. remainTime 0.01 and deltaTime 0.016 give -0.006, the fade and coroutine
        // start, and counting stops.
        if (remainTime > 0)
        {
            remainTime -= Time.deltaTime;
            if (showNextMission)
            {
                // RoundToInt rounds to the nearest whole second, so 2.4 shows "2" and 2.6 shows
                // "3".
                textNextMissionTime.text = Mathf.RoundToInt(remainTime).ToString();
            }
            if (remainTime <= 0)
            {
                if (showNextMission)
                {
                    // Alpha is forced to 0 first so the fade always runs from fully transparent to
                    // opaque over half a second.
                    canvasGroupImageBg.alpha = 0;
                    canvasGroupImageBg.DOFade(1, 0.5f);
                }
                StartCoroutine(UpdateMissionContent());
            }
        }
    }

    private void OnDestroy()
    {
        SimpleBroadcastEvent.eventOnReLoginUpdate -= ReLoginUpdate;
    }

    void UpdateFriendMissionContent()
    {
    }


    IEnumerator UpdateMissionContent()
    {
        yield return 0;
    }

    /// <summary>
    /// Presses are dropped while the reset tween plays or the next-mission countdown is shown;
    /// otherwise the button goes to callback if one is set.
    /// </summary>
    public void OnButtonClick(Button button)
    {
        if (isAnimating)
        {
            return;
        }
        if (callback != null && showNextMission == false)
        {
            callback(button, this);
        }
    }

    #region Reset Animation
    /// <summary>
    /// Stores data straight into the field, skipping the setter's null check, then plays about one
    /// second of tweening: the paper tilts to -5 degrees in 0.2s, then to -20 by 0.5s. From 0.2s to
    /// 0.5s it also slides to (-50, -160) and fades out. At 0.5s Reset snaps it back while
    /// invisible, and it fades in until 1.0s, when isAnimating clears.
    /// </summary>
    public void MissionAnimation(MissionData data)
    {
        _missionData = data;
        isAnimating = true;
        Sequence s = DOTween.Sequence();
        s.Append(imagePaper.rectTransform.DORotate(new Vector3(0, 0, -5), 0.2f))
            .Append(imagePaper.rectTransform.DORotate(new Vector3(0, 0, -20), 0.3f))
            .Insert(0.2f, imagePaper.rectTransform.DOAnchorPos(new Vector3(-50, -160, 0), 0.3f))
            .Insert(0.2f, canvasGroupImageBg.DOFade(0, 0.3f))
            .AppendCallback(Reset)
            .Append(canvasGroupImageBg.DOFade(1, 0.5f))
            .OnComplete(() =>
            {
                isAnimating = false;
            });
    }
    /// <summary>
    /// Called by the sequence while the paper is invisible; moves it back to its resting anchored
    /// position, then reassigns missionData through the setter, so a null passed to
    /// MissionAnimation destroys the card here.
    /// </summary>
    void Reset()
    {
        imagePaper.rectTransform.anchoredPosition = new Vector3(2, -67, 0);
        imagePaper.rectTransform.localRotation = new Quaternion(0, 0, 0, 0);

        missionData = _missionData;
    }
    #endregion

    /// <summary>
    /// Does nothing while the countdown is shown; otherwise re-enables serving when a mission is
    /// held.
    /// </summary>
    public void Refresh()
    {
        if (!showNextMission)
        {
            if (_missionData != null)
            {
                canServe = true;
            }
            if (_friendMissionData != null)
            {
            }
        }
    }

    /// <summary>
    /// After a re-login the content coroutine is rerun, but only for cards holding a mission.
    /// </summary>
    private void ReLoginUpdate()
    {
        if (_missionData != null)
        {
            StartCoroutine(UpdateMissionContent());
        }
    }
}

/// <summary>
/// Sub page with the main mission list and the selected mission's details; implements
/// IRequestCallBack so the server replies to requests it sends come back to ProcessRequestCallback.
/// </summary>
public class MissionPage : SubPage, IRequestCallBack
{
    public MainMissionList mainMissionList;
    public GameObject subMissionItemPrefab;
    public RectTransform subMissionContent;
    public Sprite unfinishRewardBg;
    public Sprite finishRewardBg;
    public Image imageMissionRewardBg;
    public Text rewardText;

    public Image rewardImage;
    public Text rewardAmountText;
    public Button claimRewardButton;
    public GameObject reaminTimeObj;

    /// <summary>
    /// Sub mission picked for a realCoin skip; set when the confirm popup opens, read when confirm
    /// is pressed, cleared after a successful reply.
    /// </summary>
    private SubMissionData _tempSubMission;
    /// <summary>
    /// Decided when a sub mission reward claim is sent; read in that claim's reply to choose
    /// between closing the page and refreshing it.
    /// </summary>
    private bool _willClosePage = false;

    public MainMissionItem currMissionItem;
    /// <summary>
    /// If set before the page starts, InitMainMissionList marks the matching list item as selected.
    /// </summary>
    public MissionData currMission;

    /// <summary>
    /// Wires the list's click handler and two broadcast events; OnDestroy removes both event
    /// handlers.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        mainMissionList.onMissionItemClicked = OnMissionItemClicked;
        SimpleBroadcastEvent.eventOnUserDataUpdate += OnUserDataUpdate;
        SimpleBroadcastEvent.eventOnRequestCompleteSetup += OnRequestCompleteSetup;
    }

    protected override void Start()
    {
        base.Start();
        StartCoroutine(InitMainMissionList());
    }

    /// <summary>
    /// Before base teardown, refreshes the main scene's own mission list and copies this page's
    /// scroll offset to it, so that list shows the same position.
    /// </summary>
    protected override void OnDestroy()
    {
        ((MainScene)mainPage).missionList.UpdateMissionList();
        ((MainScene)mainPage).missionList.scrollRect.content.anchoredPosition = mainMissionList.scrollRect.content.anchoredPosition;
        base.OnDestroy();
        SimpleBroadcastEvent.eventOnUserDataUpdate -= OnUserDataUpdate;
        SimpleBroadcastEvent.eventOnRequestCompleteSetup -= OnRequestCompleteSetup;
    }

    /// <summary>
    /// Refreshes the main scene's mission list before the base class closes the page.
    /// </summary>
    public override void ClosePage(PageTransitionAniType transitionType = PageTransitionAniType.PlayTogether)
    {
        ((MainScene)mainPage).missionList.UpdateMissionList();
        base.ClosePage(transitionType);
    }

    /// <summary>
    /// Fades the list background in from transparent when this page is the transition target, and
    /// out from opaque when it is the source, over the transition's whole duration.
    /// </summary>
    public override void OnTransitionStart(PageTransitionData transitionData)
    {
        base.OnTransitionStart(transitionData);
        if (transitionData.toPage == this)
        {
            mainMissionList.bgImage.color = new Color(1, 1, 1, 0);
            mainMissionList.FadeBg(1, transitionData.GetTotalDuration());
        }
        else if (transitionData.fromPage == this)
        {
            mainMissionList.bgImage.color = new Color(1, 1, 1, 1);
            mainMissionList.FadeBg(0, transitionData.GetTotalDuration());
        }
    }

    /// <summary>
    /// Dispatches on the pressed button's GameObject name.
    /// </summary>
    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);
        switch (button.name)
        {
            case "ButtonClaimMissionReward":
                {
                    // A claim is sent only for a finished mission; time-limited side missions use
                    // their own id field and URL, every other type uses the main mission id and
                    // URL.
                    if (currMission != null && currMission.IsFinish())
                    {
                        string selectUrl = DessertURL.MAIN_MISSION_CLAIM_MAIN;
                        Dictionary<string, string> form = new Dictionary<string, string>();

                        switch (currMission.missionType)
                        {
                            case MissionData.MissionType.TimeLimitSideMission:
                                {
                                    form.Add("time_limit_quest_instance_id", currMission.id.ToString());
                                    selectUrl = DessertURL.SIDE_MISSION_CLAIM_TIME_LIMIT_QUEST;

                                    break;
                                }
                            default:
                                {
                                    form.Add("main_mission_instance_id", currMission.id.ToString());
                                    selectUrl = DessertURL.MAIN_MISSION_CLAIM_MAIN;

                                    break;
                                }
                        }


                        // The page is passed as callback, so the reply arrives in
                        // ProcessRequestCallback.
                        DessertRequest.Instance.CallAPI(selectUrl, form, this);
                    }
                    break;
                }
            case "ButtonBack":
                {
                    ClosePage();
                    break;
                }
        }
    }

    public void OnScrollRectChanged(Vector2 pos)
    {
    }

    void OnUserDataUpdate(UserData userData)
    {

    }

    /// <summary>
    /// Rebuilds the list and copies the main scene list's scroll offset. The offset is applied
    /// again after the frame ends, so any position layout sets during that frame is overwritten
    /// with the saved one.
    /// </summary>
    IEnumerator InitMainMissionList()
    {
        mainMissionList.UpdateMissionList();
        MainMissionList _tempList = ((MainScene)mainPage).missionList;
        mainMissionList.scrollRect.content.anchoredPosition = _tempList.scrollRect.content.anchoredPosition;
        yield return new WaitForEndOfFrame();
        mainMissionList.scrollRect.content.anchoredPosition = _tempList.scrollRect.content.anchoredPosition;

        if (currMission != null)
        {
            // Marks the first list item whose mission id matches currMission as selected.
            var missionItems = mainMissionList.GetComponentsInChildren<MainMissionItem>();
            foreach (var item in missionItems)
            {
                if (item.missionData.id == currMission.id)
                {
                    currMissionItem = item;
                    currMissionItem.isSelected = true;
                    break;
                }
            }
        }
    }

    public override void UpdatePageContent()
    {
        base.UpdatePageContent();

        UpdateMissionContent();
    }

    /// <summary>
    /// Clears the old sub mission rows and rebuilds the panel; Unity's Destroy is deferred to the
    /// end of the frame, so old and new rows exist together until then.
    /// </summary>
    void UpdateMissionContent()
    {
        foreach (RectTransform rt in subMissionContent)
        {
            Destroy(rt.gameObject);
        }

        // The reward panel is hidden when no mission is selected or the user's level is below the
        // mission's unlockLv.
        if (currMission == null)
        {
            imageMissionRewardBg.gameObject.SetActive(false);
        }
        else
        {
            UserData userData = GameDataManager.Instance.userData;
            if (userData.level < currMission.unlockLv)
            {
                imageMissionRewardBg.gameObject.SetActive(false);
            }
            else
            {
                // Viewing an unlocked mission clears its new tag.
                if (currMission.HasNewTag())
                {
                    currMission.MarkAsOldTag();
                }
                if (currMission.subMissionList != null)
                {
                    for (int i = 0; i < currMission.subMissionList.Count; i++)
                    {
                        // One row per sub mission, with scale reset and click handler wired to
                        // OnSubMissionItemBtnClicked.
                        GameObject missionItemGo = GameObject.Instantiate(subMissionItemPrefab, subMissionContent) as GameObject;
                        missionItemGo.transform.localScale = Vector3.one;
                        SubMissionItem item = missionItemGo.GetComponent<SubMissionItem>();
                        item.missionData = currMission.subMissionList[i];
                        item.onButtonClicked = OnSubMissionItemBtnClicked;
                    }
                }

                // Only the first reward in the list is displayed; an empty or null list hides the
                // panel.
                if (currMission.rewardList != null && currMission.rewardList.Count > 0)
                {
                    imageMissionRewardBg.gameObject.SetActive(true);
                    var rewardData = currMission.rewardList[0];
                    rewardImage.sprite = rewardData.GetSprite();
                    if (rewardData.amount > 0)
                    {
                        rewardAmountText.text = "x" + rewardData.amount;
                    }
                    else
                    {//不隱藏數字 讓介面不會抖動
                        rewardAmountText.text = string.Empty;
                    }

                    // A finished mission shows the claim button, enabled only when every sub
                    // mission is claimed. With three sub missions and the second unclaimed, the
                    // loop stops at index 1 and the button is visible but disabled. With no sub
                    // missions the flag stays true.
                    if (currMission.IsFinish())
                    {
                        rewardText.text = Localization.Get("lbl_MissionFinish");
                        imageMissionRewardBg.sprite = finishRewardBg;
                        bool allSubMissionClaimed = true;
                        if (currMission.subMissionList.Count >= 0)
                        {
                            for (int i = 0; i < currMission.subMissionList.Count; i++)
                            {
                                if (!currMission.subMissionList[i].isClaimed)
                                {
                                    allSubMissionClaimed = false;
                                    break;
                                }
                            }
                        }
                        claimRewardButton.gameObject.SetActive(true);
                        claimRewardButton.interactable = allSubMissionClaimed;
                    }
                    else
                    {
                        rewardText.text = Localization.Get("lbl_MissionNotFinish");
                        imageMissionRewardBg.sprite = unfinishRewardBg;
                        claimRewardButton.gameObject.SetActive(false);
                    }
                }
                else
                {
                    imageMissionRewardBg.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Locked missions only play the click sound; otherwise the old selection is cleared, the new
    /// item selected, and the panel rebuilt.
    /// </summary>
    void OnMissionItemClicked(MainMissionList missionList, MainMissionItem item)
    {
        DessertAudio.Instance.PlayDefualtButtonClickSound();

        UserData userData = GameDataManager.Instance.userData;
        if (userData.level >= item.missionData.unlockLv)
        {
            if (currMissionItem != null)
            {
                currMissionItem.isSelected = false;
            }
            currMissionItem = item;
            currMissionItem.isSelected = true;
            currMission = item.missionData;
            UpdateMissionContent();
        }
    }

    /// <summary>
    /// Handles row buttons by name for the row's sub mission.
    /// </summary>
    void OnSubMissionItemBtnClicked(SubMissionItem item, Button button)
    {
        SubMissionData missionData = item.missionData;
        switch (button.name)
        {
            case "ButtonSkip":
                {
                    DessertAudio.Instance.PlayDefualtButtonClickSound();

                    // With enough realCoin for SkipCost, the sub mission is remembered and a
                    // confirm popup opens; otherwise a popup offers a redirect to the gem payment
                    // page.
                    if (GameDataManager.Instance.userData.realCoin >= missionData.SkipCost())
                    {
                        _tempSubMission = missionData;
                        // Both popups report back to OnPopupButtonClick, which sends the skip
                        // request on confirm.
                        PopupYesNo popupYesNo = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo") as PopupYesNo;
                        popupYesNo.title = Localization.Get("lbl_PopupMsgConfirmUseGem");
                        popupYesNo.price = missionData.SkipCost();
                        popupYesNo.priceType = CurrencyData.Type.kRealCoin;
                        popupYesNo.name = "unlock";
                        popupYesNo.popupResultButton = OnPopupButtonClick;
                    }
                    else
                    {
                        PopupRedirect redirectPopup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect") as PopupRedirect;
                        redirectPopup.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kRealCoin));
                        redirectPopup.redirectText = Localization.Get("btnRedirectPayment_Chinese");
                        redirectPopup.redirectPage = "payment_gem";
                        redirectPopup.popupResultButton = OnPopupButtonClick;
                    }
                    break;
                }
            case "ButtonRedirect":
                {
                    DessertAudio.Instance.PlayDefualtButtonClickSound();

                    // Opens the page matching the sub mission type, using requirement to focus or
                    // filter it.
                    switch (missionData.missionType)
                    {
                        case 1: // Recipe
                        case 3: // Ingredient
                        case 11: // StepItem
                            {
                                if (!string.IsNullOrEmpty(missionData.requirement))
                                {
                                    // requirement is parsed as an id; a parse failure is logged
                                    // and leaves itemId at 0, so the redirect proceeds only if
                                    // dictRecipe holds key 0.
                                    int itemId = 0;
                                    try
                                    {
                                        itemId = int.Parse(missionData.requirement);
                                    }
                                    catch (Exception e)
                                    {
                                        Debug.LogException(e);
                                    }
                                    if (GameDataManager.Instance.GlobalData.dictRecipe.ContainsKey(itemId))
                                    {
                                        // Starts from the first facility and takes the first one
                                        // with no productionData; if every facility is busy, the
                                        // first one is used.
                                        FacilityInstanceData facilityInstanceData = GameDataManager.Instance.userData.listFacilityInstance[0];
                                        foreach (FacilityInstanceData data in GameDataManager.Instance.userData.listFacilityInstance)
                                        {
                                            if (data.productionData == null)
                                            {
                                                facilityInstanceData = data;
                                                break;
                                            }
                                        }
                                        FacilityPage page = mainPage.OpenPage(PageManager.pageResourcesPath + "FacilityPage") as FacilityPage;
                                        // The facility page focuses on what the recipe produces,
                                        // not on the recipe id itself.
                                        page.focusOnItemId = GameDataManager.Instance.GlobalData.dictRecipe[itemId].produceItemId;
                                        page.facilityInstanceData = facilityInstanceData;
                                    }
                                }
                                break;
                            }
                        case 2: // Purchase
                            {
                                // A parse failure is logged and -1 is passed as the highlight id.
                                int itemId = -1;
                                try
                                {
                                    itemId = int.Parse(missionData.requirement);
                                }
                                catch (Exception e)
                                {
                                    Debug.LogException(e);
                                }
                                SupplierPage supplierPage = mainPage.OpenPage(PageManager.pageResourcesPath + "SupplierPage") as SupplierPage;
                                supplierPage.highlightMaterialId = itemId;
                                break;
                            }
                        case 10: // TransferItem
                            {
                                // Only the exact string "fridge" opens the fridge page; any other
                                // value, null included, opens the inventory.
                                if (missionData.requirement == "fridge")
                                {
                                    mainPage.OpenPage(PageManager.pageResourcesPath + "FridgePage");
                                }
                                else
                                {
                                    mainPage.OpenPage(PageManager.pageResourcesPath + "InventoryPage");
                                }
                                break;
                            }
                        case 15: // HelpFriend
                        case 16: // VisitFriend
                        case 17: // BeHelped
                            {
                                mainPage.OpenPage(PageManager.pageResourcesPath + "FriendPage");
                                break;
                            }
                        case 14: // Furniture
                            {
                                FurnitureShopPage page = mainPage.OpenPage(PageManager.pageResourcesPath + "FurnitureShopPage") as FurnitureShopPage;
                                // An unmatched requirement leaves the shop filter at its existing
                                // value.
                                switch (missionData.requirement)
                                {
                                    case "decoration":
                                        page.displayFilter = FurnitureShopPage.StoreFilter.Decoration;
                                        break;
                                    case "wall_decoration":
                                        page.displayFilter = FurnitureShopPage.StoreFilter.WallDecoration;
                                        break;
                                    case "facility":
                                        page.displayFilter = FurnitureShopPage.StoreFilter.Facility;
                                        break;
                                    case "table":
                                        page.displayFilter = FurnitureShopPage.StoreFilter.Table;
                                        break;
                                    case "chair":
                                        page.displayFilter = FurnitureShopPage.StoreFilter.Chair;
                                        break;
                                }
                                break;
                            }
                        case 18: // Feed
                            {
                                mainPage.OpenPage(PageManager.pageResourcesPath + "RankingPage");
                                break;
                            }
                        case 19: // SellItem
                        case 20: // GetItem
                        case 21: // AutoSellItem
                            {
                                mainPage.OpenPage(PageManager.pageResourcesPath + "TransactionPage");
                                break;
                            }
                        case 22: // FoodTruck
                            {
                                mainPage.OpenPage(PageManager.pageResourcesPath + "FoodTruckMissionPage");
                                break;
                            }
                    }
                    break;
                }
            case "ButtonClaimReward":
                {
                    // Claims are sent only for finished sub missions.
                    if (missionData.finishMission)
                    {
                        // For a finished parent without its own reward, the flag turns false when
                        // another sub mission is still unclaimed. Siblings A claimed and B
                        // unclaimed while claiming C give false, so the page refreshes. If all
                        // others are claimed it stays true and the page closes on reply.
                        if (missionData.parentMission.rewardList.Count == 0 && missionData.parentMission.IsFinish())
                        {
                            bool someoneLeft = true;
                            for (int i = 0; i < missionData.parentMission.subMissionList.Count; i++)
                            {
                                if (missionData.parentMission.subMissionList[i].id != missionData.id && !missionData.parentMission.subMissionList[i].isClaimed)
                                {
                                    someoneLeft = false;
                                    break;
                                }
                            }
                            _willClosePage = someoneLeft;
                        }

                        string selectUrl = DessertURL.MAIN_MISSION_CLAIM_SUB;
                        Dictionary<string, string> form = new Dictionary<string, string>();
                        // Form key and URL follow the parent's type: side, time-limited side, or
                        // otherwise main sub mission.
                        if (missionData.parentMission.missionType == MissionData.MissionType.SideMission)
                        {
                            form.Add("side_mission_instance_id", missionData.id.ToString());
                            selectUrl = DessertURL.SIDE_MISSION_CLAIM_SIDE_MISSION;
                        }
                        else if (missionData.parentMission.missionType == MissionData.MissionType.TimeLimitSideMission)
                        {
                            form.Add("time_limit_submission_instance_id", missionData.id.ToString());
                            selectUrl = DessertURL.SIDE_MISSION_CLAIM_TIME_LIMIT_SUBMISSION;
                        }
                        else
                        {
                            form.Add("sub_mission_instance_id", missionData.id.ToString());
                            selectUrl = DessertURL.MAIN_MISSION_CLAIM_SUB;
                        }

                        DessertRequest.Instance.CallAPI(selectUrl, form, this);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Handles results from both popup kinds by comparing the exact runtime type.
    /// </summary>
    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        if (popup.GetType() == typeof(PopupYesNo))
        {
            PopupYesNo popupYesNo = popup as PopupYesNo;
            if (button.name == "ButtonConfirm")
            {
                UserData userData = GameDataManager.Instance.userData;
                // The balance is read again at confirm, so if it fell below the price since the
                // popup opened, the redirect popup appears instead.
                if (userData.realCoin >= popupYesNo.price)
                {
                    string url = DessertURL.MAIN_MISSION_REAL_COIN_COMPLETE;
                    Dictionary<string, string> form = new Dictionary<string, string>();
                    // Same type-based choice of form key as claiming, but with the
                    // realCoin-complete endpoints.
                    if (_tempSubMission.parentMission.missionType == MissionData.MissionType.SideMission)
                    {
                        form.Add("side_mission_instance_id", _tempSubMission.id.ToString());
                        url = DessertURL.SIDE_MISSION_REAL_COIN_COMPLETE;
                    }
                    else if (_tempSubMission.parentMission.missionType == MissionData.MissionType.TimeLimitSideMission)
                    {
                        form.Add("time_limit_submission_instance_id", _tempSubMission.id.ToString());
                        url = DessertURL.SIDE_MISSION_TIME_LIMIT_SUBMISSION_REAL_COIN_COMPLETE;
                    }
                    else
                    {
                        form.Add("sub_mission_instance_id", _tempSubMission.id.ToString());
                        url = DessertURL.MAIN_MISSION_REAL_COIN_COMPLETE;
                    }

                    DessertRequest.Instance.CallAPI(url, form, this);
                }
                else
                {
                    PopupRedirect redirectPopup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect") as PopupRedirect;
                    redirectPopup.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kRealCoin));
                    redirectPopup.redirectText = Localization.Get("btnRedirectPayment_Chinese");
                    redirectPopup.redirectPage = "payment_gem";
                    redirectPopup.popupResultButton = OnPopupButtonClick;
                }
            }
        }
        else if (popup.GetType() == typeof(PopupRedirect))
        {
            PopupRedirect popupRedirect = popup as PopupRedirect;
            if (button.name == "ButtonRedirect")
            {
                // A redirectPage containing "payment" opens the payment page; containing "gem"
                // picks the REAL_COIN tab, otherwise COIN, so "payment_gem" gives REAL_COIN.
                if (popupRedirect.redirectPage.Contains("payment"))
                {
                    InAppPaymentPage page = OpenPage(PageManager.pageResourcesPath + "InAppPaymentPage") as InAppPaymentPage;
                    page.displayTap = popupRedirect.redirectPage.Contains("gem") ? InAppPaymentPage.DisplayTab.REAL_COIN : InAppPaymentPage.DisplayTab.COIN;
                }
            }
        }
    }

    void UpdateMissionItem(int effectMissionId)
    {
    }

    /// <summary>
    /// Plays the claim sound for three claim URLs; the time-limited claim URLs are not in the
    /// check.
    /// </summary>
    public void OnRequestCompleteSetup(string url, Dictionary<string, string> parma)
    {
        if (url == DessertURL.MAIN_MISSION_CLAIM_MAIN ||
            url == DessertURL.SIDE_MISSION_CLAIM_SIDE_MISSION ||
            url == DessertURL.MAIN_MISSION_CLAIM_SUB)
        {
            DessertAudio.Instance.PlaySound("sound_25", 1, false, true);
        }
    }

    /// <summary>
    /// Each handled URL counts as success only when error_code is 0; any other value leaves the
    /// page as it is.
    /// </summary>
    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
    {
        switch (request.url)
        {
            case DessertURL.MAIN_MISSION_CLAIM_MAIN:
                {
                    if (jsonNode["error_code"].AsInt == 0)
                    {
                        // currMission is replaced by the copy looked up by id in user data, so the
                        // panel reflects the state after the claim.
                        currMission = GameDataManager.Instance.userData.GetMainMissionById(currMission.id);
                        mainMissionList.UpdateMissionList();
                        UpdateMissionContent();
                    }
                    break;
                }
            case DessertURL.SIDE_MISSION_CLAIM_TIME_LIMIT_QUEST:
                {
                    if (jsonNode["error_code"].AsInt == 0)
                    {
                        // A successful time-limited quest claim closes the page without
                        // refreshing.
                        ClosePage();
                    }
                    break;
                }
            case DessertURL.MAIN_MISSION_CLAIM_SUB:
            case DessertURL.SIDE_MISSION_CLAIM_SIDE_MISSION:
            case DessertURL.SIDE_MISSION_CLAIM_TIME_LIMIT_SUBMISSION:
                {
                    if (jsonNode["error_code"].AsInt == 0)
                    {
                        // Uses the decision made in OnSubMissionItemBtnClicked when the claim was
                        // sent.
                        if (_willClosePage)
                        {
                            ClosePage();
                        }
                        else
                        {
                            currMission = GameDataManager.Instance.userData.GetMainMissionById(currMission.id);
                            mainMissionList.UpdateMissionList();
                            UpdateMissionContent();
                        }
                    }
                    break;
                }
            case DessertURL.MAIN_MISSION_REAL_COIN_COMPLETE:
            case DessertURL.SIDE_MISSION_REAL_COIN_COMPLETE:
            case DessertURL.SIDE_MISSION_TIME_LIMIT_SUBMISSION_REAL_COIN_COMPLETE:
                {
                    if (jsonNode["error_code"].AsInt == 0)
                    {
                        // The remembered skip target is cleared before the panel is rebuilt from
                        // fresh user data.
                        _tempSubMission = null;
                        currMission = GameDataManager.Instance.userData.GetMainMissionById(currMission.id);
                        mainMissionList.UpdateMissionList();
                        UpdateMissionContent();
                    }
                    break;
                }
        }
        // Returns Continue for every URL and outcome, handled or not.
        return RequestCallbackResult.Continue;
    }
}
