/*
 * Drives a page that shows one food truck at a time, chosen by a row of toggles, and renders it
 * from the game data manager's mission list and unlock table. UpdateContent maps the selected
 * truck to one DisplayType, ChangeDisplayType shows the matching panel, and Update counts down the
 * running and cooldown timers against server time. Player actions open yes/no popups, and their
 * names route confirmations in PopupButtonClick to server calls. ProcessRequestCallback then
 * re-renders the page. The selected index, the cached mission or unlock record and the open
 * sub-mission are shared state that these steps read and overwrite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dorretra.Network;
using Dorretra.Util;
using SolneNo.UI_Page;
using SolneNo.Audio;

public class FoodTruckMissionPage : SubPage, IRequestCallBack
{
    /// <summary>
    /// Panel states for the selected truck. WaitUpdateFoodTruck is the first member, so currDisplay
    /// holds it unless set otherwise, and it hides every panel while the page waits for fresh
    /// server data.
    /// </summary>
    public enum DisplayType
    {
        WaitUpdateFoodTruck,
        WaitFoodTruck,
        FoodTruckStart,
        CooldownTruck,
        UnlockTruck,
        LvLockTruck
    }

    // current
    public DisplayType currDisplay;

    // components
    public PageHeader pageHeader;

    /// <summary>
    /// Panel roots. ChangeDisplayType turns on only the ones that match currDisplay, and
    /// subMissionContent is shared by the running and waiting states.
    /// </summary>
    public RectTransform waitStartContent;
    public RectTransform subMissionContent;
    public RectTransform cooldownContent;
    public RectTransform unlockContent;
    public RectTransform lvLockContent;

    public Text textMissionRemainTime;
    public GameObject subMissionItemPrefab;
    /// <summary>
    /// Containers for sub-mission rows: the first five go into subMissionContent1 and any later
    /// ones into subMissionContent2.
    /// </summary>
    public RectTransform subMissionContent1;
    public RectTransform subMissionContent2;
    public FoodTruckMissionRewardItem rewardRealCoin;
    public FoodTruckMissionRewardItem rewardFriendPoint;
    public FoodTruckMissionRewardItem rewardItem;
    public Button btnDropMission;
    public Button btnFinishMission;

    /// <summary>
    /// Tooltip for one unfinished sub-mission, placed next to the row that was clicked.
    /// </summary>
    public GameObject subMissionTooltipObj;
    public RectTransform rtSubMissionTooltip;
    public Text textSubMissionItemName;
    public FoodTruckMissionRewardItem subRewardExp;
    public FoodTruckMissionRewardItem subRewardCoin;
    public Button btnCompleteSubMission;

    /// <summary>
    /// Cooldown panel: the remaining time plus the ad and paid speed-up buttons.
    /// </summary>
    public Text textCooldownTime;
    public Button btnSpeedUpAd;
    public Button btnSpeedUp;
    public Text btnSpeedUpCost;

    /// <summary>
    /// Prefab and container for the item costs of unlocking the next truck, rebuilt each time the
    /// unlock panel is rendered.
    /// </summary>
    public GameObject unlockRequireItemPrefab;
    public RectTransform unlockCostContent;
    public Button btnUnlockTruck;

    public Text textLvLock;
    public Image imageLvLockIcon;

    /// <summary>
    /// Filled by UpdateToggleContent in child order, so a list position equals the truck index and
    /// selectedTruckIndex indexes it directly.
    /// </summary>
    public List<FoodTruckToggleItem> listToggleItem = new List<FoodTruckToggleItem>();
    public ToggleGroup toggleGroup;

    /// <summary>
    /// Index of the shown truck. For owned trucks it is a position in listFoodTruckMission; for
    /// locked trucks, the index plus one is a key into dictFoodTruckUnlockData.
    /// </summary>
    public int selectedTruckIndex = 0;

    /// <summary>
    /// UpdateContent sets one of these two records and nulls the other, so actions check for null
    /// to know which kind of truck is shown.
    /// </summary>
    private FoodTruckMissionData _foodTruckMissionData;
    private FoodTruckUnlockData _foodTruckUnlockData;
    /// <summary>
    /// Sub-mission whose tooltip is open. It is null when the tooltip is closed, which makes the
    /// complete and go-to actions do nothing.
    /// </summary>
    private FoodTruckSubMissionData _subMissionData;

    #region Unity Virtual Functions
    protected override void Awake()
    {
        base.Awake();
    }
    protected override void Start()
    {
        base.Start();
        Singleton<TutorialManager>.Instance.ShowTutorialByFeature(TutorialManager.TutorialFeature.CarMission);
        // Toggles must be built before listToggleItem is indexed below.
        UpdateToggleContent();
        // Turning an off toggle on relies on the toggle item's change handling, where
        // PageToggleChange is registered, to render the content. A toggle that is already on
        // produces no change, so the content is rendered directly instead.
        if (!listToggleItem[selectedTruckIndex].toggle.isOn)
        {
            listToggleItem[selectedTruckIndex].toggle.isOn = true;
        }
        else
        {
            UpdateContent();
        }

        // Starts with the tooltip hidden and no sub-mission selected.
        CloseSubMissionTooltip();

        // freeze all unit
        ((MainScene)mainPage).mapController.FreezeAllUnit(true);
    }
    protected override void Update()
    {
        base.Update();

        // Only the two timed states tick. Every other state, including WaitUpdateFoodTruck, does
        // nothing here, which keeps the refresh below from being requested again each frame.
        switch (currDisplay)
        {
            case DisplayType.FoodTruckStart:
                // endAt and serverTime are compared in seconds.
                double seconds = _foodTruckMissionData.endAt - Singleton<GameDataManager>.Instance.serverTime;

                if (seconds >= 0)
                {
                    // The span becomes a DateTime only for formatting. For example, 3725 seconds
                    // shows 01:02:05, and 125 seconds shows 02:05 because the hour is zero.
                    TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
                    DateTime dateTime = new DateTime(timeSpan.Ticks);
                    textMissionRemainTime.text = dateTime.Hour > 0 ? dateTime.ToString("HH:mm:ss") : dateTime.ToString("mm:ss");
                }
                else
                {
                    textMissionRemainTime.text = "00:00:00";
                    // On expiry the page switches to WaitUpdateFoodTruck and asks the server for
                    // the truck's next state.
                    RequestUpdateFoodTruckData();
                }
                break;
            case DisplayType.CooldownTruck:
                // Same countdown as above, shown on the cooldown panel.
                double seconds1 = _foodTruckMissionData.endAt - Singleton<GameDataManager>.Instance.serverTime;
                if (seconds1 >= 0)
                {
                    TimeSpan timeSpan = TimeSpan.FromSeconds(seconds1);
                    DateTime dateTime = new DateTime(timeSpan.Ticks);
                    textCooldownTime.text = dateTime.Hour > 0 ? dateTime.ToString("HH:mm:ss") : dateTime.ToString("mm:ss");
                }
                else
                {
                    textCooldownTime.text = "00:00:00";
                    RequestUpdateFoodTruckData();
                }
                break;
        }
    }
    #endregion

    #region Page Rendering

    /// <summary>
    /// Plays the click sound on every toggle event but ignores the off event from the toggle being
    /// deselected, so only the newly selected truck is rendered.
    /// </summary>
    public void PageToggleChange(FoodTruckToggleItem toggleItem)
    {
        DessertAudio.Instance.PlayDefualtButtonClickSound();

        if (!toggleItem.toggle.isOn)
        {
            return;
        }

        selectedTruckIndex = toggleItem.index;
        UpdateContent();
    }

    /// <summary>
    /// Dispatches on the clicked button's GameObject name, so renaming a button in the scene
    /// silently disconnects its action.
    /// </summary>
    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);

        switch(button.name)
        {
            case "ButtonStartMission":
                StartFoodTruckMission();
                break;
            case "ButtonCancel":
                DropFoodTruckMission();
                break;
            case "ButtonFinish":
                ClaimFoodTruckMission();
                break;
            case "ButtonSpeedUpAd":
                SpeedUpFoodTruckCooldown("ad");
                break;
            case "ButtonSpeedUp":
                SpeedUpFoodTruckCooldown("real_coin");
                break;
            case "ButtonUnlock":
                UnlockTruck();
                break;
            case "ButtonCloseTooltip":
                CloseSubMissionTooltip();
                break;
            case "ButtonCompleteSubMission":
                CompleteSubMission();
                break;
            case "ButtonGoTo":
                RedirectSubMission();
                break;
            case "ButtonBack":
                ClosePage(PageTransitionAniType.PlayTogether);
                break;
        }
    }

    /// <summary>
    /// Rebuilds listToggleItem from the toggle group's children, labelling and locking each truck
    /// by its index. With two owned trucks and four children: index 0 opens at level 8 or above,
    /// index 1 is open, and indexes 2 and 3 are locked, with level labels taken from unlock keys 3
    /// and 4.
    /// </summary>
    private void UpdateToggleContent()
    {
        // Cleared first so list positions stay aligned with child indexes across repeated calls.
        listToggleItem.Clear();

        List<FoodTruckMissionData> missionDatas = Singleton<GameDataManager>.Instance.userData.listFoodTruckMission;
        Dictionary<int, FoodTruckUnlockData> unlockDatas = Singleton<GameDataManager>.Instance.dictFoodTruckUnlockData;
        int level = Singleton<GameDataManager>.Instance.userData.level;
        string lvText = string.Empty;

        for (int i = 0; i < toggleGroup.transform.childCount; i++)
        {
            Transform child = toggleGroup.transform.GetChild(i);

            // Only trucks past the owned ones that have an unlock entry, keyed by index plus one,
            // set a level label.
            if (unlockDatas.ContainsKey(i + 1) && i >= missionDatas.Count)
            {
                lvText = "Lv" + unlockDatas[i + 1].unlockLv + "解鎖";
            }

            FoodTruckToggleItem ftItem = child.GetComponent<FoodTruckToggleItem>();
            ftItem.SetContent(i, lvText);
            ftItem.callback = PageToggleChange;

            // The first truck depends only on the player's level. The others count as unlocked
            // when a mission record already exists for that index.
            if (i > 0)
            {
                ftItem.isUnlock = i < missionDatas.Count;
            }
            else
            {
                ftItem.isUnlock = level >= 8;
            }

            listToggleItem.Add(ftItem);
        }
    }

    /// <summary>
    /// Returns early when the state is unchanged, unless forced. UpdateContent forces
    /// WaitUpdateFoodTruck so the panels are hidden even when currDisplay already holds that value,
    /// as it does before the first change.
    /// </summary>
    private void ChangeDisplayType(DisplayType type, bool forceChange = false)
    {
        if (!forceChange && currDisplay == type)
        {
            return;
        }
        currDisplay = type;

        // set active
        waitStartContent.gameObject.SetActive(currDisplay == DisplayType.WaitFoodTruck);
        // WaitUpdateFoodTruck matches none of these checks, so every panel ends up hidden.
        subMissionContent.gameObject.SetActive(currDisplay == DisplayType.FoodTruckStart || currDisplay == DisplayType.WaitFoodTruck);
        cooldownContent.gameObject.SetActive(currDisplay == DisplayType.CooldownTruck);
        unlockContent.gameObject.SetActive(currDisplay == DisplayType.UnlockTruck);
        lvLockContent.gameObject.SetActive(currDisplay == DisplayType.LvLockTruck);
    }

    /// <summary>
    /// Chooses the display for selectedTruckIndex in three tiers. An owned truck has a mission
    /// record. A lockable truck has an unlock record at index plus one. A truck with neither waits
    /// for new data.
    /// </summary>
    private void UpdateContent()
    {
        List<FoodTruckMissionData> missionDatas = Singleton<GameDataManager>.Instance.userData.listFoodTruckMission;
        if (selectedTruckIndex < missionDatas.Count)
        {
            _foodTruckMissionData = missionDatas[selectedTruckIndex];
            _foodTruckUnlockData = null;
            // The unlock and level-lock panels are hidden directly because the status switch may
            // leave currDisplay unchanged. A status other than start or cd changes nothing else.
            unlockContent.gameObject.SetActive(false);
            lvLockContent.gameObject.SetActive(false);

            switch (_foodTruckMissionData.status)
            {
                case "start": // with mission
                    // A running mission whose end time has passed is not shown; the refresh asks
                    // the server for the truck's next status.
                    if (Singleton<GameDataManager>.Instance.serverTime <= _foodTruckMissionData.endAt)
                    {
                        ChangeDisplayType(DisplayType.FoodTruckStart);
                        UpdateFoodTruckMissionDetail();
                    }
                    else
                    {
                        // time end, wait for food truck display
                        RequestUpdateFoodTruckData();
                    }
                    break;
                case "cd": // mission displayed waiting for next mission
                    if (Singleton<GameDataManager>.Instance.serverTime <= _foodTruckMissionData.endAt)
                    {
                        ChangeDisplayType(DisplayType.CooldownTruck);
                        // The ad speed-up is disabled here, and the paid one costs a fixed 5 real
                        // coin; a player holding 4 coins sees it disabled.
                        btnSpeedUpAd.interactable = false;
                        btnSpeedUp.interactable = Singleton<GameDataManager>.Instance.userData.realCoin >= 5;
                        btnSpeedUpCost.text = "5";
                    }
                    else
                    {
                        // time end, wait for food truck display
                        ChangeDisplayType(DisplayType.WaitFoodTruck);
                        // Order matters: the detail refresh re-enables the rewards and the drop
                        // button, so they are hidden and disabled after it. No sub-mission rows
                        // are built in WaitFoodTruck.
                        UpdateFoodTruckMissionDetail();
                        textMissionRemainTime.text = "00:00:00";
                        rewardRealCoin.gameObject.SetActive(false);
                        rewardFriendPoint.gameObject.SetActive(false);
                        rewardItem.gameObject.SetActive(false);
                        btnDropMission.interactable = false;
                        btnFinishMission.interactable = false;
                    }
                    break;
            }
        }
        else if (Singleton<GameDataManager>.Instance.dictFoodTruckUnlockData.ContainsKey(selectedTruckIndex + 1)) // locked item
        {
            _foodTruckMissionData = null;
            _foodTruckUnlockData = Singleton<GameDataManager>.Instance.dictFoodTruckUnlockData[selectedTruckIndex + 1];

            // Only the first truck past the owned ones can be unlocked. The outer branch already
            // means selectedTruckIndex is at least the owned count, so this check requires it to
            // equal that count. With two owned trucks, index 2 can be unlocked once the level is
            // met, while index 3 gets the level-lock panel.
            if (Singleton<GameDataManager>.Instance.userData.level >= _foodTruckUnlockData.unlockLv && selectedTruckIndex < missionDatas.Count + 1)
            {
                ChangeDisplayType(DisplayType.UnlockTruck);

                // Destroy takes effect at the end of the frame, so the old cost icons disappear
                // then while the new ones are added now.
                foreach (Transform tf in unlockCostContent)
                {
                    Destroy(tf.gameObject);
                }

                bool enable = true; // unlock btn enable
                foreach (KeyValuePair<int, int> item in _foodTruckUnlockData.requireItems)
                {
                    SimpleIconBase unlockItem = Instantiate(unlockRequireItemPrefab).GetComponent<SimpleIconBase>();
                    unlockItem.iconData = Singleton<GameDataManager>.Instance.GetItemDataById(item.Key);

                    ItemInstanceData itemInstanceData = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(item.Key);
                    // The owned count includes both amount and lockAmount; an item the player
                    // lacks counts as zero.
                    int currReward = itemInstanceData != null ? itemInstanceData.amount + itemInstanceData.lockAmount : 0;
                    unlockItem.SetAmount(currReward, item.Value);
                    unlockItem.transform.SetParent(unlockCostContent, false);

                    // A single unmet cost is enough to disable the unlock button.
                    if (currReward < item.Value)
                    {
                        enable = false;
                    }
                }
                btnUnlockTruck.interactable = enable;
            }
            else 
            {
                ChangeDisplayType(DisplayType.LvLockTruck);
                // The level is met but an earlier truck is still locked, so the message points to
                // the previous truck and shows that toggle's icon, with the index clamped at zero.
                if (Singleton<GameDataManager>.Instance.userData.level >= _foodTruckUnlockData.unlockLv)
                {
                    textLvLock.text = "請先解鎖 ";
                    imageLvLockIcon.gameObject.SetActive(true);
                    imageLvLockIcon.sprite = listToggleItem[Mathf.Max(selectedTruckIndex - 1, 0)].imageIcon.sprite;
                }
                else
                {
                    textLvLock.text = "餐車於Lv" + _foodTruckUnlockData.unlockLv + "可解鎖";
                    imageLvLockIcon.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // wait for data refresh
            ChangeDisplayType(DisplayType.WaitUpdateFoodTruck, true);
        }
    }

    /// <summary>
    /// Clears both sub-mission containers, builds rows only in FoodTruckStart, and always refreshes
    /// the three reward widgets and the two action buttons from _foodTruckMissionData.
    /// </summary>
    private void UpdateFoodTruckMissionDetail()
    {
        foreach (Transform tf in subMissionContent1)
        {
            Destroy(tf.gameObject);
        }
        foreach (Transform tf in subMissionContent2)
        {
            Destroy(tf.gameObject);
        }

        if (_foodTruckMissionData != null)
        {
            // Stays true when no rows are built, either in other states or with an empty list.
            // UpdateContent's waiting branch disables the finish button again afterwards.
            bool allComplete = true;

            if (currDisplay == DisplayType.FoodTruckStart)
            {
                for (int i = 0; i < _foodTruckMissionData.listSubMission.Count; i++)
                {
                    FoodTruckSubMissionData subMissionData = _foodTruckMissionData.listSubMission[i];

                    if (!subMissionData.completed)
                    {
                        allComplete = false;
                    }

                    GameObject item = Instantiate(subMissionItemPrefab);
                    // With seven sub-missions, five rows land in the first container and two in
                    // the second. Scale and position are reset because SetParent keeps world
                    // placement.
                    item.transform.SetParent(i < 5 ? subMissionContent1 : subMissionContent2);
                    item.transform.localScale = Vector3.one;
                    item.transform.localPosition = Vector3.zero;
                    FoodTruckSubMissionItem subMissionItem = item.GetComponent<FoodTruckSubMissionItem>();
                    ItemInstanceData itemInstanceData = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(subMissionData.itemId);
                    // Progress uses the same owned count as the unlock costs: amount plus
                    // lockAmount.
                    int currReward = itemInstanceData != null ? (itemInstanceData.amount + itemInstanceData.lockAmount) : 0;
                    subMissionItem.SetContent(i, subMissionData, currReward);
                    // Row clicks come back through OnSubMissionClick, which looks up the row by
                    // its index.
                    subMissionItem.onClickCallback = OnSubMissionClick;
                }
            }

            if (_foodTruckMissionData.rewardRealCoin > 0) // 有真鑽獎勵
            {
                rewardRealCoin.gameObject.SetActive(true);
                rewardRealCoin.SetAmount(_foodTruckMissionData.rewardRealCoin);
            }
            else
            {
                rewardRealCoin.gameObject.SetActive(false);
            }
            if (_foodTruckMissionData.rewardFriendPoint > 0) // 有好友點獎勵
            {
                rewardFriendPoint.gameObject.SetActive(true);
                rewardFriendPoint.SetAmount(_foodTruckMissionData.rewardFriendPoint);
            }
            else
            {
                rewardFriendPoint.gameObject.SetActive(false);
            }
            // A value of -1 marks no item reward. Only the amount is set on this widget.
            if (_foodTruckMissionData.rewardItemId != -1) // 有物品獎勵
            {
                rewardItem.gameObject.SetActive(true);
                rewardItem.SetAmount(_foodTruckMissionData.rewardItemAmount);
            }
            else
            {
                rewardItem.gameObject.SetActive(false);
            }

            btnDropMission.interactable = true;
            btnFinishMission.interactable = allComplete;
        }
    }

    /// <summary>
    /// Looks up the clicked row's sub-mission by index; completed ones open no tooltip.
    /// </summary>
    private void OnSubMissionClick(FoodTruckSubMissionItem item)
    {
        DessertAudio.Instance.PlayDefualtButtonClickSound();

        if (_foodTruckMissionData != null)
        {
            FoodTruckSubMissionData subMissionData = _foodTruckMissionData.listSubMission[item.index];

            if (!subMissionData.completed)
            {
                ShowSubMissionTooltip(item);
            }
        }
    }

    /// <summary>
    /// Stores the sub-mission in _subMissionData, which the confirm, go-to and completion reply
    /// later read. Then places the tooltip at the clicked row in canvas space.
    /// </summary>
    private void ShowSubMissionTooltip(FoodTruckSubMissionItem item)
    {
        subMissionTooltipObj.SetActive(true);
        _subMissionData = _foodTruckMissionData.listSubMission[item.index];
        ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(_subMissionData.itemId);
        // set position;
        Vector2 newPosition = Util.GetCanvasPosition(item.GetComponent<RectTransform>(), new Vector2(0.1f, 0.6f));
        rtSubMissionTooltip.anchoredPosition = newPosition;

        textSubMissionItemName.text = itemData.name;
        subRewardExp.SetAmount(_subMissionData.rewardExp);
        subRewardCoin.SetAmount(_subMissionData.rewardCoin);
        ItemInstanceData itemInstanceData = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(_subMissionData.itemId);
        int currReward = itemInstanceData != null ? (itemInstanceData.amount + itemInstanceData.lockAmount) : 0;
        // Submitting is allowed only when the owned count covers the required amount; for example,
        // 3 owned against 5 required stays disabled.
        btnCompleteSubMission.interactable = currReward >= _subMissionData.amount;
    }

    /// <summary>
    /// Clearing the selection makes later complete or go-to clicks do nothing until a row is
    /// clicked again.
    /// </summary>
    private void CloseSubMissionTooltip()
    {
        _subMissionData = null;
        subMissionTooltipObj.SetActive(false);
    }

    /// <summary>
    /// Switching to WaitUpdateFoodTruck first hides all panels and stops Update from requesting
    /// again next frame. Rows and tooltip are cleared before the server call, whose reply arrives
    /// in ProcessRequestCallback.
    /// </summary>
    private void RequestUpdateFoodTruckData()
    {
        ChangeDisplayType(DisplayType.WaitUpdateFoodTruck);
        UpdateFoodTruckMissionDetail();
        CloseSubMissionTooltip();

        Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FOOD_TRUCK_MISSION_REFRESH_API, null, this);
    }

    #endregion

    #region API
    /// <summary>
    /// Handles the replies to every call this page makes. A non-zero error_code leaves the page
    /// unchanged, except for sub-mission completion, which refreshes either way. The request queue
    /// is always told to continue.
    /// </summary>
    public RequestCallbackResult ProcessRequestCallback(RequestQueueItem request, SimpleJSON.JSONNode jsonNode)
    {
        switch (request.url)
        {
            case DessertURL.FOOD_TRUCK_MISSION_REFRESH_API:
                if (jsonNode["error_code"].AsInt == 0)
                {
                    // The truck count may have changed, so the toggles are rebuilt before the
                    // selected truck is re-rendered, using the same pattern as Start.
                    UpdateToggleContent();
                    if (!listToggleItem[selectedTruckIndex].toggle.isOn)
                    {
                        // force update content
                        listToggleItem[selectedTruckIndex].toggle.isOn = true;
                    }
                    else
                    {
                        UpdateContent();
                    }
                }
                break;
            case DessertURL.FOOD_TRUCK_MISSION_START_API:
            case DessertURL.FOOD_TRUCK_MISSION_DROP_API:
            // These calls keep the truck count, so only the selected truck is re-rendered.
            case DessertURL.FOOD_TRUCK_MISSION_SPEED_UP_API:
                if (jsonNode["error_code"].AsInt == 0)
                    UpdateContent();
                break;
            case DessertURL.FOOD_TRUCK_UNLOCK_API:
                if (jsonNode["error_code"].AsInt == 0)
                {
                    // A newly owned truck changes which toggles are unlocked, so they are rebuilt
                    // first.
                    UpdateToggleContent();
                    if (!listToggleItem[selectedTruckIndex].toggle.isOn)
                    {
                        // force update content
                        listToggleItem[selectedTruckIndex].toggle.isOn = true;
                    }
                    else
                    {
                        UpdateContent();
                    }
                    CloseSubMissionTooltip();
                }
                break;
            case DessertURL.FOOD_TRUCK_MISSION_CLAIM_API:
                if (jsonNode["error_code"].AsInt == 0)
                {
                    // play anim
                    if (_foodTruckMissionData != null)
                    {
                        // The animations read the cached mission before UpdateContent replaces it,
                        // flying each reward from its widget to the header counter.
                        if (_foodTruckMissionData.rewardFriendPoint > 0)
                        {
                            (mainPage as MainScene).PlayReceiveCurrencyAnimation(CurrencyData.GetSpriteByType(CurrencyData.Type.kFriendPoint), rewardFriendPoint.transform.position, pageHeader.rcFriendPoint.transform.position, -1, Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_6", true), false, true);
                        }
                        if (_foodTruckMissionData.rewardRealCoin > 0)
                        {
                            (mainPage as MainScene).PlayReceiveCurrencyAnimation(CurrencyData.GetSpriteByType(CurrencyData.Type.kRealCoin), rewardRealCoin.transform.position, pageHeader.rcRealCoin.transform.position, -1, Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_6", true), false, true);
                        }
                    }

                    UpdateContent();
                }
                break;
            case DessertURL.FOOD_TRUCK_SUB_MISSION_COMPLETE_API:
                if (jsonNode["error_code"].AsInt == 0)
                {
                    // _subMissionData must be read before CloseSubMissionTooltip nulls it.
                    if (_subMissionData != null)
                    {
                        if (_subMissionData.rewardCoin > 0)
                        {
                            (mainPage as MainScene).PlayReceiveCurrencyAnimation(CurrencyData.GetSpriteByType(CurrencyData.Type.kCoin), subRewardCoin.transform.position, pageHeader.rcRealCoin.transform.position, -1, Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_6", true), false, true);
                        }
                    }
                }

                // Runs whatever the error code: the mission record is re-read from user data and
                // its rows rebuilt, so completed sub-missions and the finish button update.
                CloseSubMissionTooltip();
                _foodTruckMissionData = Singleton<GameDataManager>.Instance.userData.listFoodTruckMission[selectedTruckIndex];
                UpdateFoodTruckMissionDetail();
                break;
        }

        return RequestCallbackResult.Continue;
    }
    #endregion

    #region page logic

    /// <summary>
    /// Sends the cached truck's instance id; the page re-renders in the reply.
    /// </summary>
    private void StartFoodTruckMission()
    {
        if (_foodTruckMissionData != null)
        {
            var param = new Dictionary<string, string> { { "food_truck_instance_id", _foodTruckMissionData.id.ToString() } };
            Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FOOD_TRUCK_MISSION_START_API, param, this);
        }
    }

    /// <summary>
    /// Asks for confirmation. The popup name is the key PopupButtonClick switches on, so the two
    /// must stay in sync.
    /// </summary>
    private void DropFoodTruckMission()
    {
        if (_foodTruckMissionData != null)
        {
            PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo") as PopupYesNo;
            popup.name = "DropMissionPopup";
            popup.title = "放棄任務?";
            popup.popupResultButton = PopupButtonClick;
        }
    }

    /// <summary>
    /// Checks on the client that every sub-mission is complete, stopping at the first that is not,
    /// before asking the server to claim.
    /// </summary>
    private void ClaimFoodTruckMission()
    {
        if (_foodTruckMissionData != null)
        {
            bool allComplete = true;
            for (int i = 0; i < _foodTruckMissionData.listSubMission.Count; i++)
            {
                FoodTruckSubMissionData subMissionData = _foodTruckMissionData.listSubMission[i];

                if (!subMissionData.completed)
                {
                    allComplete = false;
                    break;
                }
            }

            if (!allComplete)
            {
                return;
            }

            var param = new Dictionary<string, string> { { "food_truck_instance_id", _foodTruckMissionData.id.ToString() } };
            Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FOOD_TRUCK_MISSION_CLAIM_API, param, this);
        }
    }

    /// <summary>
    /// The type becomes part of the popup name, giving SpeedUpTruckPopup_ad or
    /// SpeedUpTruckPopup_real_coin. PopupButtonClick maps each name back to its type parameter.
    /// </summary>
    private void SpeedUpFoodTruckCooldown(string type)
    {
        if (_foodTruckMissionData != null)
        {
            PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo") as PopupYesNo;
            popup.name = "SpeedUpTruckPopup_" + type;
            popup.title = "確定直接出車?";
            popup.popupResultButton = PopupButtonClick;
        }
    }

    /// <summary>
    /// Asks to confirm submitting goods for the sub-mission shown in the open tooltip.
    /// </summary>
    private void CompleteSubMission()
    {
        if (_subMissionData != null)
        {
            PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo") as PopupYesNo;
            popup.name = "CompleteSubMissionPopup";
            popup.title = "確定提交貨品?";
            popup.popupResultButton = PopupButtonClick;
        }
    }

    /// <summary>
    /// Sends the player to where the required item comes from. Products open the facility page on
    /// the first facility with no production running, falling back to the first facility. Materials
    /// open the supplier page with the item highlighted. Other item types do nothing, and this page
    /// stays open underneath.
    /// </summary>
    private void RedirectSubMission()
    {
        if (_subMissionData != null)
        {
            ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(_subMissionData.itemId);

            if (itemData.type == ItemData.ItemType.kProduct)
            {
                // Taking the first entry requires at least one facility.
                FacilityInstanceData selectedData = Singleton<GameDataManager>.Instance.userData.listFacilityInstance[0];
                foreach (FacilityInstanceData facilityData in Singleton<GameDataManager>.Instance.userData.listFacilityInstance)
                {
                    if (facilityData.productionData == null)
                    {
                        selectedData = facilityData;
                        break;
                    }
                }
                FacilityPage facilityPage = mainPage.OpenPage(PageManager.pageResourcesPath + "FacilityPage", PageTransitionAniType.PlayTogether, autoCloseCurrPage: false) as FacilityPage;
                facilityPage.focusOnItemId = _subMissionData.itemId;
                facilityPage.facilityInstanceData = selectedData;
            }
            else if (itemData.type == ItemData.ItemType.kMaterial)
            {
                SupplierPage supplierPage = mainPage.OpenPage(PageManager.pageResourcesPath + "SupplierPage", PageTransitionAniType.PlayTogether, autoCloseCurrPage: false) as SupplierPage;
                supplierPage.highlightMaterialId = itemData.id;
            }
        }
    }

    /// <summary>
    /// The unlock index minus one may not exceed the owned count: with two owned trucks, unlock
    /// index 3 passes and 4 does not.
    /// </summary>
    private void UnlockTruck()
    {
        if (_foodTruckUnlockData != null && _foodTruckUnlockData.index - 1 <= Singleton<GameDataManager>.Instance.userData.listFoodTruckMission.Count)
        {
            PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo") as PopupYesNo;
            popup.name = "UnlockTruckPopup";
            popup.title = "確定解鎖餐車?";
            popup.popupResultButton = PopupButtonClick;
        }
    }

    /// <summary>
    /// Acts only on PopupYesNo pages and only on ButtonConfirm. The cached records are read at
    /// confirm time, so they must still be set when the player confirms.
    /// </summary>
    public void PopupButtonClick(PopupPage popupPage, Button button)
    {
        if (popupPage.GetType() == typeof(PopupYesNo))
        {
            switch (popupPage.name)
            {
                case "DropMissionPopup":
                    if (button.name == "ButtonConfirm")
                    {
                        var param = new Dictionary<string, string> { { "food_truck_instance_id", _foodTruckMissionData.id.ToString() } };
                        Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FOOD_TRUCK_MISSION_DROP_API, param, this);
                    }
                    break;
                case "SpeedUpTruckPopup_ad":
                    if (button.name == "ButtonConfirm")
                    {
                        var param = new Dictionary<string, string> { { "food_truck_instance_id", _foodTruckMissionData.id.ToString() }, { "type", "ad" } };
                        Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FOOD_TRUCK_MISSION_SPEED_UP_API, param, this);
                    }
                    break;
                case "SpeedUpTruckPopup_real_coin":
                    if (button.name == "ButtonConfirm")
                    {
                        var param = new Dictionary<string, string> { { "food_truck_instance_id", _foodTruckMissionData.id.ToString() }, { "type", "real_coin" } };
                        Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FOOD_TRUCK_MISSION_SPEED_UP_API, param, this);
                    }
                    break;
                case "CompleteSubMissionPopup":
                    if (button.name == "ButtonConfirm")
                    {
                        var param = new Dictionary<string, string> { { "food_truck_submission_instance_id", _subMissionData.id.ToString() } };
                        Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FOOD_TRUCK_SUB_MISSION_COMPLETE_API, param, this);
                    }
                    break;
                case "UnlockTruckPopup":
                    if (button.name == "ButtonConfirm")
                    {
                        // The unlock call identifies the truck by its unlock index, sent as the
                        // level parameter.
                        var param = new Dictionary<string, string> { { "level", _foodTruckUnlockData.index.ToString() } };
                        Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FOOD_TRUCK_UNLOCK_API, param, this);
                    }
                    break;
                default:
                    break;
            }
        }
    }
    #endregion
}
