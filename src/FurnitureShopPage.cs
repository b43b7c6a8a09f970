/*
 * Drives the furniture shop and storage page. It flattens the facility and decoration catalogues
 * and the player's stored instances into one list of display entries. A coroutine then rebuilds
 * the scrolling item grid for the chosen mode (shop or storage) and category tab. Row buttons
 * start placement through the input controller, open buy, sell or top-up popups, or send expand,
 * buy and sell requests, and OnPopupButtonClick and ProcessRequestCallback finish those flows.
 * _tempItem and _tempSellIds carry the pending row and instance ids from the click, through the
 * popup, to the server reply, where local user data is updated and the list rebuilt. A shop-score
 * panel shows progress and any claimable reward for the base or event score, and fixed tutorial
 * steps force certain tabs and shortcut buying.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Dorretra.Network;
using SolneNo.UI_Page;
using SimpleJSON;
using SolneNo.Audio;
using SolneNo.Localization;

/// <summary>
/// Implements IRequestCallBack so every request sent from here with forceCallback reports back to
/// ProcessRequestCallback.
/// </summary>
public class FurnitureShopPage : SubPage, IRequestCallBack
{
    /// <summary>
    /// Category tabs. Values start at 1, so Table is 2 and Expand is 10. Start subtracts one to get
    /// the tab position, while OnScrollRectStopCallback casts the reported index straight to this
    /// type. Event is not a furniture kind: it selects entries flagged isEvent from any category.
    /// </summary>
    public enum StoreFilter
    {
        Facility = 1,
        Table,
        Chair,
        Decoration,
        WallDecoration,
        WallPaper,
        Floor,
        Carpet,
        Event,
        Expand
    };



    /// <summary>
    /// Shop lists catalogue entries and Inventory lists stored instances, though wallpaper, floor
    /// and carpet storage entries also appear in Shop mode.
    /// </summary>
    public enum DisplayType
    {
        Shop = 0,
        Inventory
    };

    /// <summary>
    /// Read by UpdateFilterList and UpdateScoreReward. Start writes it directly from the remembered
    /// value, so the setter's rebuild does not run there and UpdateDisplayType starts the single
    /// rebuild instead.
    /// </summary>
    protected StoreFilter _displayFilter = StoreFilter.Facility;
    public StoreFilter displayFilter
    {
        get
        {
            return _displayFilter;
        }
        set
        {
            _displayFilter = value;
            // Also stored in GameDataManager, which Start reads back, so reopening the page
            // returns to the same tab.
            GameDataManager.Instance.tempStoreFilter = value;
            // A rebuild that is still running is stopped first; otherwise two coroutines would add
            // rows into the same content at once.
            if (_coroUpdateFilterList != null)
            {
                StopCoroutine(_coroUpdateFilterList);
            }
            _coroUpdateFilterList = StartCoroutine(UpdateFilterList());
        }
    }

    private DisplayType _displayType = DisplayType.Shop;
    public DisplayType displayType
    {
        get
        {
            return _displayType;
        }
        set
        {
            // The setter does not assign _displayType; UpdateDisplayType does that. Because
            // UpdateDisplayType skips all work when the type is unchanged, setting the current
            // value only updates the stored copy.
            GameDataManager.Instance.tempDisplyType = value;
            UpdateDisplayType(value);
        }
    }

    public Text titleText;
    public Button showShopBtn;
    public Button showInventoryBtn;
    public Sprite inventoryBg;
    public Sprite shopBg;

    public Sprite score1Bg;
    public Sprite score2Bg;
    public Image scoreBgImage;
    public Slider scoreProgressBar;

    public Sprite scoreTypeSprite1;
    public Sprite scoreTypeSprite2;
    public Image scoreTypeIcon;
    public Text scoreProgressText;
    public Sprite fullStar;
    public Sprite emptyStar;
    public Image scoreStar1;
    public Image scoreStar2;
    public Image scoreStar3;
    public Image scoreStar4;
    public Image scoreStar5;

    public CurrencyAmountUI scoreRewardUI;
    public Button claimScoreRewardBtn;

    public GameObject scoreInfoObj;
    public GameObject finishScoreInfoObj;
    public Image finishStar1;
    public Image finishStar2;
    public Image finishStar3;
    public Image finishStar4;
    public Image finishStar5;

    public Image imageContentBg;
    public Text textEmpty;
    public AutoPositionScrollRectVertrial autoScrollRect;
    public RectTransform scrollContentRt;
    public GameObject shopItemPrefab;
    /// <summary>
    /// Every entry the page can show, across both modes and all tabs. UpdateDisplayItemDataList
    /// rebuilds it, and UpdateFilterList only filters it.
    /// </summary>
    List<DisplayItemData> _displayItemDataList = new List<DisplayItemData>();

    /// <summary>
    /// The row whose popup or request is pending. Buy and sell clicks set it, and
    /// OnPopupButtonClick and the buy reply read it.
    /// </summary>
    FurnitureShopItem _tempItem;
    InputController input;
    /// <summary>
    /// Instance ids sent in the current sell request. ProcessRequestCallback removes them from
    /// local user data only when the server reports success.
    /// </summary>
    List<int> _tempSellIds = new List<int>();

    protected override void Awake()
    {
        base.Awake();
        // Prefers the input controller owned by the main page when that page's exact type is
        // MainScene, and falls back to a scene-wide search otherwise.
        if (input == null)
        {
            if (mainPage.GetType() == typeof(MainScene))
            {
                MainScene ms = mainPage as MainScene;
                if (ms.inputController != null)
                {
                    input = ms.inputController;
                }
            }

            if (input == null)
            {
                input = FindObjectOfType<InputController>();
            }
        }
        // The entry list is built once here. After this it is rebuilt only after a successful sale
        // or purchase reply.
        UpdateDisplayItemDataList();
    }

    /// <summary>
    /// Tab objects handed to the auto-positioning scroll rect in Start; their order gives the index
    /// that reaches OnScrollRectStopCallback.
    /// </summary>
    public List<GameObject> listTypeGo = new List<GameObject>();
    /// <summary>
    /// Runs when the tab scroller settles, comparing the index with the StoreFilter value itself.
    /// During the shop tutorial the scrolled index is ignored: steps 3, 8 and 12 force Facility,
    /// Table or Chair, and at any other step the tab stays as it was. The score panel is refreshed
    /// in every case where the index differs.
    /// </summary>
    public void OnScrollRectStopCallback(int index)
    {
        if ((int)displayFilter != index)
        {
            if (TutorialManager.Instance.IsTutorial() &&
                TutorialManager.Instance.tutorialStep == (int)TutorialManager.TutorialStep.Shop)
            {
                if (TutorialManager.Instance.CurrentStep() == 3)
                {
                    displayFilter = StoreFilter.Facility;
                }
                else if (TutorialManager.Instance.CurrentStep() == 8)
                {
                    displayFilter = StoreFilter.Table;
                }
                else if (TutorialManager.Instance.CurrentStep() == 12)
                {
                    displayFilter = StoreFilter.Chair;
                }
            }
            else
            {
                displayFilter = (StoreFilter)index;
            }

            UpdateScoreReward();
        }
    }

    protected override void Start()
    {
        // Mode and tab are restored from the values remembered in GameDataManager.
        // UpdateDisplayType must be forced because _displayType already equals the target, so an
        // unforced call would return early and build no list.
        _displayType = GameDataManager.Instance.tempDisplyType;
        _displayFilter = GameDataManager.Instance.tempStoreFilter;
        UpdateDisplayType(displayType, true);

        base.Start();
        // Tab positions are zero-based while StoreFilter starts at 1, hence the minus one: a
        // remembered Table (2) scrolls to position 1.
        autoScrollRect.SetContent(listTypeGo, ((int)(GameDataManager.Instance.tempStoreFilter - 1)), 89, onStopCallback: OnScrollRectStopCallback);

        // Tutorial hooks. Step 2 only advances. Steps 7 and 11 pass Table or Chair to
        // OnScrollRectStopCallback, which changes tabs during the tutorial only at steps 3, 8 and
        // 12. At these steps the call therefore refreshes the score panel before the tutorial
        // advances.
        if (TutorialManager.Instance.IsTutorial() &&
            TutorialManager.Instance.tutorialStep == (int)TutorialManager.TutorialStep.Shop)
        {
            if (TutorialManager.Instance.CurrentStep() == 2)
            {
                TutorialManager.Instance.TutorialNext();
            }
            else if (TutorialManager.Instance.CurrentStep() == 7)
            {
                OnScrollRectStopCallback((int)StoreFilter.Table);
                TutorialManager.Instance.TutorialNext();
            }
            else if (TutorialManager.Instance.CurrentStep() == 11)
            {
                OnScrollRectStopCallback((int)StoreFilter.Chair);
                TutorialManager.Instance.TutorialNext();
            }
        }
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);

        // Only page-level buttons are matched here. Row buttons forwarded from ItemButtonClick
        // match none of these cases, so only base.PageBtnClick sees them.
        switch (button.name)
        {
            case "ButtonShowShop":
                displayType = DisplayType.Shop;
                break;
            case "ButtonShowInventory":
                displayType = DisplayType.Inventory;
                break;
            case "ButtonClaimReward":
                // The id stays empty unless the Event tab is shown and an event score exists. In
                // that case the first event score's shopId is sent, which is the same score that
                // UpdateScoreReward displays.
                string shopScoreId = string.Empty;
                UserData userData = GameDataManager.Instance.userData;
                if (displayFilter == StoreFilter.Event && userData.eventShopScoreList.Count > 0)
                {
                    shopScoreId = userData.eventShopScoreList[0].shopId.ToString();
                }

                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("shop_score_id", shopScoreId);
                // The reply only redraws the score panel, whatever its error code.
                DessertRequest.Instance.CallAPI(DessertURL.USER_CLAIM_SHOP_SCORE_REWARD, param, this, forceCallback: true);
                break;
            case "ButtonBack":
                ClosePage();
                break;
        }
    }

    /// <summary>
    /// Re-applies the current mode without forcing, so the grid is rebuilt only if the mode
    /// changed. The score panel is always refreshed.
    /// </summary>
    public override void UpdatePageContent()
    {
        base.UpdatePageContent();
        UpdateDisplayType(displayType);
        UpdateScoreReward();
    }

    /// <summary>
    /// Rebuilds the flat entry list from scratch. Each facility or decoration, taken in ascending
    /// unlockLv order (ties keep catalogue order), can give two entries. One is a storage entry for
    /// all of its stored instances: its data is the first instance and its countInInventory is
    /// their total. The other is a shop entry, added if canShow is set. The staff-position item and
    /// the room expansion entries are appended at the end.
    /// </summary>
    void UpdateDisplayItemDataList()
    {
        _displayItemDataList.Clear();

        IEnumerable<FacilityData> sortedFacilityList = GameDataManager.Instance.GetFacilityDataList().OrderBy(data => data.unlockLv);
        foreach (FacilityData facility in sortedFacilityList)
        {
            // Only instances flagged isInventory count, so placed copies never appear as storage
            // entries.
            List<FacilityInstanceData> inventoryFacilityList = GameDataManager.Instance.userData.listFacilityInstance.FindAll(d => d.facilityId == facility.id && d.isInventory);
            int countInInventory = 0;
            if (inventoryFacilityList != null && inventoryFacilityList.Count > 0)
            {
                countInInventory = inventoryFacilityList.Count;
                DisplayItemData inventoryItem = new DisplayItemData();
                inventoryItem.filterType = StoreFilter.Facility;
                inventoryItem.data = inventoryFacilityList[0];
                inventoryItem.isInventoryItem = true;
                inventoryItem.countInInventory = countInInventory;
                // An entry counts as an event item whenever its catalogue shopScoreId is not -1;
                // the Event tab uses only this flag.
                inventoryItem.isEvent = facility.shopScoreId != -1;
                _displayItemDataList.Add(inventoryItem);
            }

            if (facility.canShow)
            {
                DisplayItemData displayItem = new DisplayItemData();
                displayItem.filterType = StoreFilter.Facility;
                displayItem.data = facility;
                displayItem.isInventoryItem = false;
                // The shop entry carries the same stored count, which is 0 when nothing is stored.
                displayItem.countInInventory = countInInventory;
                displayItem.isEvent = facility.shopScoreId != -1;
                _displayItemDataList.Add(displayItem);
            }
        }

        IEnumerable<DecorationData> sortedDecorationList = GameDataManager.Instance.GetDecorationDataList().OrderBy(data => data.unlockLv);
        DecorationData expandStaffPosDeco = null;
        foreach (DecorationData decoration in sortedDecorationList)
        {
            List<DecorationInstanceData> inventoryDecoList = GameDataManager.Instance.userData.listDecorationInstance.FindAll(d => d.decorationId == decoration.id && d.isInventory);
            int countInInventory = 0;
            if (inventoryDecoList != null && inventoryDecoList.Count > 0)
            {
                countInInventory = inventoryDecoList.Count;
                DisplayItemData inventoryItem = new DisplayItemData();
                // Both kDecoration and kFDecoration go under the Decoration tab, and stored
                // kStaffPos instances go under Expand.
                switch (decoration.type)
                {
                    case DecorationData.DecorationType.kTable:
                        inventoryItem.filterType = StoreFilter.Table;
                        break;
                    case DecorationData.DecorationType.kChair:
                        inventoryItem.filterType = StoreFilter.Chair;
                        break;
                    case DecorationData.DecorationType.kDecoration:
                        inventoryItem.filterType = StoreFilter.Decoration;
                        break;
                    case DecorationData.DecorationType.kFDecoration:
                        inventoryItem.filterType = StoreFilter.Decoration;
                        break;
                    case DecorationData.DecorationType.kWallDecoration:
                        inventoryItem.filterType = StoreFilter.WallDecoration;
                        break;
                    case DecorationData.DecorationType.kWallPaper:
                        inventoryItem.filterType = StoreFilter.WallPaper;
                        break;
                    case DecorationData.DecorationType.kFloor:
                        inventoryItem.filterType = StoreFilter.Floor;
                        break;
                    case DecorationData.DecorationType.kCarpet:
                        inventoryItem.filterType = StoreFilter.Carpet;
                        break;
                    case DecorationData.DecorationType.kStaffPos:
                        inventoryItem.filterType = StoreFilter.Expand;
                        break;
                }
                inventoryItem.data = inventoryDecoList[0];
                inventoryItem.isInventoryItem = true;
                inventoryItem.countInInventory = countInInventory;
                inventoryItem.isEvent = decoration.shopScoreId != -1;
                _displayItemDataList.Add(inventoryItem);
            }

            if (decoration.canShow)
            {
                DisplayItemData displayItem = new DisplayItemData();
                switch (decoration.type)
                {
                    case DecorationData.DecorationType.kTable:
                        displayItem.filterType = StoreFilter.Table;
                        break;
                    case DecorationData.DecorationType.kChair:
                        displayItem.filterType = StoreFilter.Chair;
                        break;
                    case DecorationData.DecorationType.kDecoration:
                        displayItem.filterType = StoreFilter.Decoration;
                        break;
                    case DecorationData.DecorationType.kFDecoration:
                        displayItem.filterType = StoreFilter.Decoration;
                        break;
                    case DecorationData.DecorationType.kWallDecoration:
                        displayItem.filterType = StoreFilter.WallDecoration;
                        break;
                    case DecorationData.DecorationType.kWallPaper:
                        displayItem.filterType = StoreFilter.WallPaper;
                        // Wallpaper, floor and carpet leave the shop once the owned count reaches
                        // ownLimit; with ownLimit 1 and one owned, the shop entry is skipped. This
                        // continue leaves the switch and moves to the next decoration, so nothing
                        // is added.
                        if (GameDataManager.Instance.userData.GetDecorationCount(decoration.id) >= decoration.ownLimit)
                        {
                            continue;
                        }
                        break;
                    case DecorationData.DecorationType.kFloor:
                        displayItem.filterType = StoreFilter.Floor;
                        if (GameDataManager.Instance.userData.GetDecorationCount(decoration.id) >= decoration.ownLimit)
                        {
                            continue;
                        }
                        break;
                    case DecorationData.DecorationType.kCarpet:
                        displayItem.filterType = StoreFilter.Carpet;
                        if (GameDataManager.Instance.userData.GetDecorationCount(decoration.id) >= decoration.ownLimit)
                        {
                            continue;
                        }
                        break;
                    case DecorationData.DecorationType.kStaffPos:
                        //特大的庫存位置只可以購買最低一級的，所以額外查找，不先add到displayitemlist
                        if (GameDataManager.Instance.userData.GetDecorationCount(decoration.id) == 0)
                        {
                            // Among staff-position decorations the player owns none of, the one
                            // with the lowest unlockLv is kept. The comparison is strict, so a tie
                            // keeps the one seen first.
                            if (expandStaffPosDeco != null)
                            {
                                //当前的等级低于已知的最低等级，则替换
                                if (decoration.unlockLv < expandStaffPosDeco.unlockLv)
                                {
                                    expandStaffPosDeco = decoration;
                                }
                            }
                            else
                            {
                                expandStaffPosDeco = decoration;
                            }
                        }
                        //独立if ,不add 显示
                        continue;
                }
                displayItem.data = decoration;
                displayItem.isInventoryItem = false;
                displayItem.countInInventory = countInInventory;
                displayItem.isEvent = decoration.shopScoreId != -1;
                _displayItemDataList.Add(displayItem);
            }
        }

        // The chosen staff-position decoration is added once, after the loop, as the only shop
        // entry for that type.
        if (expandStaffPosDeco != null)
        {
            DisplayItemData displayItem = new DisplayItemData();
            displayItem.filterType = StoreFilter.Expand;
            displayItem.data = expandStaffPosDeco;
            displayItem.isInventoryItem = false;
            displayItem.countInInventory = 0;
            displayItem.isEvent = expandStaffPosDeco.shopScoreId != -1;
            _displayItemDataList.Add(displayItem);
        }

        UserData userData = GameDataManager.Instance.userData;
        // Room expansion entries are built here rather than read from the catalogue.
        // countInInventory -1 marks them, and id 0 or 1 records whether coin or real coin pays;
        // ItemButtonClick sends that id as is_real_coin. Each entry appears only when
        // roomUnlockRequire holds its price key.
        if (userData.roomUnlockRequire.ContainsKey("coin"))
        {
            DisplayItemData expandData1 = new DisplayItemData();
            expandData1.filterType = StoreFilter.Expand;
            expandData1.countInInventory = -1;
            FurnitureShopItemData shopItemData1 = new FurnitureShopItemData();
            shopItemData1.id = 0;
            shopItemData1.name = "擴展店面";
            // The target size grows Y when the room is square and X otherwise: 4x4 shows 4x5, and
            // 4x5 shows 5x5.
            shopItemData1.desc = string.Format("擴展至{0}x{1}", userData.maxX + (userData.maxX == userData.maxY ? 0 : 1), userData.maxY + (userData.maxX == userData.maxY ? 1 : 0));
            shopItemData1.SetIcon(null);
            shopItemData1.priceType = CurrencyData.Type.kCoin;
            shopItemData1.price = userData.roomUnlockRequire["coin"];
            // Requires a level key whenever a coin key is present, since this lookup throws on a
            // missing key.
            shopItemData1.unlockLv = userData.roomUnlockRequire["level"];
            expandData1.data = shopItemData1;
            _displayItemDataList.Add(expandData1);
        }
        if (userData.roomUnlockRequire.ContainsKey("realCoin"))
        {
            DisplayItemData expandData2 = new DisplayItemData();
            expandData2.filterType = StoreFilter.Expand;
            expandData2.countInInventory = -1;
            FurnitureShopItemData shopItemData2 = new FurnitureShopItemData();
            shopItemData2.id = 1;
            shopItemData2.name = "擴展店面";
            shopItemData2.desc = string.Format("擴展至{0}x{1}", userData.maxX + (userData.maxX == userData.maxY ? 0 : 1), userData.maxY + (userData.maxX == userData.maxY ? 1 : 0));
            shopItemData2.SetIcon(null);
            shopItemData2.priceType = CurrencyData.Type.kRealCoin;
            shopItemData2.price = userData.roomUnlockRequire["realCoin"];
            // The real-coin option is open from level 1.
            shopItemData2.unlockLv = 1;
            expandData2.data = shopItemData2;
            _displayItemDataList.Add(expandData2);
        }
    }

    /// <summary>
    /// Picks the score to show: the base shop score, or on the Event tab the first event score,
    /// with the base score as fallback. A shopId of -1 selects the base background and icon, and
    /// any other value selects the event ones.
    /// </summary>
    void UpdateScoreReward()
    {
        UserData userData = GameDataManager.Instance.userData;
        ShopScoreData showScoreData = null;
        if (displayFilter != StoreFilter.Event)
        {
            showScoreData = userData.baseShopScore;
        }
        else
        {
            if (userData.eventShopScoreList.Count > 0)
            {
                showScoreData = userData.eventShopScoreList[0];
            }

            if (showScoreData == null)
            {
                //无事件的时候用默认的
                showScoreData = userData.baseShopScore;
            }
        }

        if (showScoreData.shopId == -1)
        {
            scoreBgImage.sprite = score1Bg;
            scoreTypeIcon.sprite = scoreTypeSprite1;
        }
        else
        {
            scoreBgImage.sprite = score2Bg;
            scoreTypeIcon.sprite = scoreTypeSprite2;
        }
        // Progress is score over requireScore; for example, 30 of 120 sets the bar to 0.25.
        scoreProgressBar.value = (float)showScoreData.score / (float)showScoreData.requireScore;
        scoreProgressText.text = showScoreData.score + "/" + showScoreData.requireScore;
        // A non-null rewardData means a reward remains. The claim button shows once score reaches
        // requireScore; before that, the star row shows instead.
        if (showScoreData.rewardData != null)
        {
            if (showScoreData.score >= showScoreData.requireScore)
            {
                scoreInfoObj.SetActive(false);
                claimScoreRewardBtn.gameObject.SetActive(true);
            }
            else
            {
                scoreInfoObj.SetActive(true);
                claimScoreRewardBtn.gameObject.SetActive(false);
                // Stars 1 to maxLevel are visible and stars 1 to level are filled. For example,
                // maxLevel 3 with level 1 shows three stars, the first one full. At most five
                // stars are drawn.
                scoreStar1.gameObject.SetActive(showScoreData.maxLevel >= 1);
                scoreStar2.gameObject.SetActive(showScoreData.maxLevel >= 2);
                scoreStar3.gameObject.SetActive(showScoreData.maxLevel >= 3);
                scoreStar4.gameObject.SetActive(showScoreData.maxLevel >= 4);
                scoreStar5.gameObject.SetActive(showScoreData.maxLevel >= 5);
                scoreStar1.sprite = showScoreData.level >= 1 ? fullStar : emptyStar;
                scoreStar2.sprite = showScoreData.level >= 2 ? fullStar : emptyStar;
                scoreStar3.sprite = showScoreData.level >= 3 ? fullStar : emptyStar;
                scoreStar4.sprite = showScoreData.level >= 4 ? fullStar : emptyStar;
                scoreStar5.sprite = showScoreData.level >= 5 ? fullStar : emptyStar;
            }
            scoreRewardUI.gameObject.SetActive(true);
            scoreRewardUI.SetRewardData(showScoreData.rewardData);

            finishScoreInfoObj.SetActive(false);
        }
        else
        {
            // With no reward left, the finished panel shows maxLevel stars, and the claim button
            // and reward display are hidden.
            scoreInfoObj.SetActive(false);
            scoreRewardUI.gameObject.SetActive(false);
            claimScoreRewardBtn.gameObject.SetActive(false);
            finishScoreInfoObj.SetActive(true);
            finishStar1.gameObject.SetActive(showScoreData.maxLevel >= 1);
            finishStar2.gameObject.SetActive(showScoreData.maxLevel >= 2);
            finishStar3.gameObject.SetActive(showScoreData.maxLevel >= 3);
            finishStar4.gameObject.SetActive(showScoreData.maxLevel >= 4);
            finishStar5.gameObject.SetActive(showScoreData.maxLevel >= 5);
        }
    }

    /// <summary>
    /// Applies a mode and rebuilds the grid. An unforced call with the current mode does nothing;
    /// Start and the request callbacks force it so the grid is rebuilt after data changes. Each
    /// mode shows only the button for switching to the other mode.
    /// </summary>
    void UpdateDisplayType(DisplayType targetType, bool forceUpdate = false)
    {
        if (!forceUpdate && displayType == targetType)
        {
            return;
        }
        _displayType = targetType;
        titleText.text = displayType == DisplayType.Shop ? "傢俱" : "傢俱倉庫";
        imageContentBg.sprite = displayType == DisplayType.Shop ? shopBg : inventoryBg;
        showShopBtn.gameObject.SetActive(displayType == DisplayType.Inventory);
        showInventoryBtn.gameObject.SetActive(displayType == DisplayType.Shop);

        if (_coroUpdateFilterList != null)
        {
            StopCoroutine(_coroUpdateFilterList);
        }
        _coroUpdateFilterList = StartCoroutine(UpdateFilterList());
    }

    /// <summary>
    /// Handle of the running rebuild, so a later mode or tab change can stop it before starting
    /// another.
    /// </summary>
    Coroutine _coroUpdateFilterList;
    /// <summary>
    /// Rebuilds the grid by filtering _displayItemDataList by mode and tab. It spawns a row for
    /// each match and waits for that row's UpdateContent plus one more frame, so rows appear one by
    /// one. If a new change stops it midway, the next run removes the partial rows as its first
    /// step.
    /// </summary>
    IEnumerator UpdateFilterList()
    {
        // Destroy takes effect only at the end of the frame. That is why the loop can walk the
        // children while destroying them, and why the next step waits one frame before adding
        // rows.
        foreach (Transform child in scrollContentRt)
        {
            Destroy(child.gameObject);
        }

        yield return 0;

        // Advances the shop tutorial when the tab required at step 3, 8 or 12 is the one now
        // shown.
        if (TutorialManager.Instance.IsTutorial() &&
           TutorialManager.Instance.tutorialStep == (int)TutorialManager.TutorialStep.Shop)
        {
            if (TutorialManager.Instance.CurrentStep() == 3)
            {
                if (displayFilter == StoreFilter.Facility)
                    TutorialManager.Instance.TutorialNext();
            }
            else if (TutorialManager.Instance.CurrentStep() == 8)
            {
                if (displayFilter == StoreFilter.Table)
                    TutorialManager.Instance.TutorialNext();
            }
            else if (TutorialManager.Instance.CurrentStep() == 12)
            {
                if (displayFilter == StoreFilter.Chair)
                    TutorialManager.Instance.TutorialNext();
            }
        }

        // The empty label shows first and is hidden once the first row is spawned, so it stays
        // visible only if no entry passes the filters.
        textEmpty.gameObject.SetActive(true);
        for (int i = 0; i < _displayItemDataList.Count; i++)
        {
            DisplayItemData data = _displayItemDataList[i];

            // Wallpaper, floor and carpet storage entries show in both modes, but their shop
            // entries show only in Shop mode. Every other entry must match the mode exactly.
            if (data.filterType == StoreFilter.WallPaper || data.filterType == StoreFilter.Floor || data.filterType == StoreFilter.Carpet)
            {
                if (displayType == DisplayType.Inventory && !data.isInventoryItem)
                {
                    continue;
                }
            }//对于其他项目
            else
            {
                if ((displayType == DisplayType.Inventory && !data.isInventoryItem) ||
                (displayType == DisplayType.Shop && data.isInventoryItem))
                {
                    continue;
                }
            }

            // Each furniture tab needs an exact filterType match; the Event tab instead accepts
            // any entry with isEvent, from any category.
            switch (displayFilter)
            {
                case StoreFilter.Facility:
                    {
                        if (data.filterType != StoreFilter.Facility)
                        {
                            continue;
                        }
                    }
                    break;
                case StoreFilter.Table:
                    {
                        if (data.filterType != StoreFilter.Table)
                        {
                            continue;
                        }
                    }
                    break;
                case StoreFilter.Chair:
                    {
                        if (data.filterType != StoreFilter.Chair)
                        {
                            continue;
                        }
                    }
                    break;
                case StoreFilter.Decoration:
                    {
                        if (data.filterType != StoreFilter.Decoration)
                        {
                            continue;
                        }
                    }
                    break;
                case StoreFilter.WallDecoration:
                    {
                        if (data.filterType != StoreFilter.WallDecoration)
                        {
                            continue;
                        }
                    }
                    break;
                case StoreFilter.WallPaper:
                    {
                        if (data.filterType != StoreFilter.WallPaper)
                        {
                            continue;
                        }
                    }
                    break;
                case StoreFilter.Floor:
                    {
                        if (data.filterType != StoreFilter.Floor)
                        {
                            continue;
                        }
                    }
                    break;
                case StoreFilter.Carpet:
                    {
                        if (data.filterType != StoreFilter.Carpet)
                        {
                            continue;
                        }
                    }
                    break;
                case StoreFilter.Event:
                    {
                        if (!data.isEvent)
                        {
                            continue;
                        }
                    }
                    break;
                case StoreFilter.Expand:
                    {
                        if (data.filterType != StoreFilter.Expand)
                        {
                            continue;
                        }
                    }
                    break;
            }

            GameObject cloneObj = Instantiate(shopItemPrefab);
            cloneObj.transform.SetParent(scrollContentRt, false);
            FurnitureShopItem item = cloneObj.GetComponent<FurnitureShopItem>();
            // Each row reports its button clicks to ItemButtonClick.
            item.onButtonClick += ItemButtonClick;
            yield return item.StartCoroutine(item.UpdateContent(data));
            yield return 0;
            if (textEmpty.gameObject.activeSelf)
            {
                textEmpty.gameObject.SetActive(false);
            }
        }

        yield return 0;
    }

    /// <summary>
    /// Handles a button on one row. Buy checks the balance, then starts placement, asks for
    /// confirmation or sends an expand request. Sell queues ids and opens a quantity or yes/no
    /// popup. Place starts placement for anything except room expansion entries. Apart from the
    /// tutorial buy path, the button is then passed to PageBtnClick.
    /// </summary>
    void ItemButtonClick(FurnitureShopItem item, Button button)
    {
        Debug.Log(string.Format("ItemButtonClick item:{0} button:{1}", item.nameText.text, button.name));
        switch (button.name)
        {
            case "ButtonBuy":
                UserData userData = GameDataManager.Instance.userData;

                //教學中的特殊情況，直接進一步
                if (TutorialManager.Instance.IsTutorial() &&
                    TutorialManager.Instance.tutorialStep == (int)TutorialManager.TutorialStep.Shop)
                {
                    // During the shop tutorial, buying skips the server. The object is added
                    // through the tutorial hook, and coin is deducted locally only at step 5
                    // (facility) or steps 9 and 13 (decoration). The page then closes and returns
                    // before reaching PageBtnClick.
                    input.AddTutorialIsoGameObject(TutorialManager.TutorialStep.Shop, TutorialManager.Instance.CurrentStep());
                    if (TutorialManager.Instance.CurrentStep() == 5)
                    {
                        FacilityData facilityData = item.data.data as FacilityData;
                        userData.coin -= facilityData.price;
                    }
                    else if (TutorialManager.Instance.CurrentStep() == 9 || TutorialManager.Instance.CurrentStep() == 13)
                    {
                        DecorationData decorationData = item.data.data as DecorationData;
                        userData.coin -= decorationData.price;
                    }

                    SimpleBroadcastEvent.UserDataUpdated(userData);
                    TutorialManager.Instance.TutorialNext();
                    ClosePage();
                    return;
                }

                // Balance in the row's price currency. Any currency not listed leaves 0, so every
                // positive price counts as unaffordable.
                int myCurrency = 0;
                switch (item.priceType)
                {
                    case CurrencyData.Type.kCoin:
                        myCurrency = userData.coin;
                        break;
                    case CurrencyData.Type.kRealCoin:
                        myCurrency = userData.realCoin;
                        break;
                    case CurrencyData.Type.kCoupon1:
                        myCurrency = userData.coupon1;
                        break;
                    case CurrencyData.Type.kCoupon2:
                        myCurrency = userData.coupon2;
                        break;
                    case CurrencyData.Type.kCoupon3:
                        myCurrency = userData.coupon3;
                        break;
                }
                // Coin and real-coin shortfalls offer a top-up page, and OnPopupButtonClick later
                // matches the redirectPage text on payment and gem. A coupon shortfall does
                // nothing.
                if (myCurrency < item.price)
                {
                    if (item.priceType == CurrencyData.Type.kCoin || item.priceType == CurrencyData.Type.kRealCoin)
                    {
                        PopupRedirect popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect") as PopupRedirect;
                        popup.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(item.priceType));
                        popup.redirectText = Localization.Get("btnRedirectPayment_Chinese");
                        popup.redirectPage = item.priceType == CurrencyData.Type.kCoin ? "payment_coin" : "payment_gem";
                        popup.popupResultButton = OnPopupButtonClick;
                    }
                }
                else
                {
                    // Among expansion entries, the staff-position decoration is placed like
                    // furniture. The synthetic room entries instead send the expand request, whose
                    // successful reply reloads the Main scene.
                    if (item.data.filterType == StoreFilter.Expand)
                    {
                        if (item.data.data.GetType() == typeof(DecorationData) &&
                            ((DecorationData)item.data.data).type == DecorationData.DecorationType.kStaffPos)
                        {
                            input.AddIsoGameObject(item.data.data);
                            ClosePage();
                        }
                        else
                        {
                            Dictionary<string, string> param = new Dictionary<string, string>();
                            // id 0 is the coin entry and 1 the real-coin entry, as set in
                            // UpdateDisplayItemDataList.
                            param.Add("is_real_coin", item.data.data.id.ToString());
                            DessertRequest.Instance.CallAPI(DessertURL.USER_EXPAND_ROOM, param, this, forceCallback: true);
                        }
                    }
                    else if (item.data.filterType == StoreFilter.Facility)
                    {
                        input.AddIsoGameObject(item.data.data);
                        ClosePage();
                    }
                    else if (item.data.data.GetType() == typeof(DecorationInstanceData))
                    {
                        // A stored decoration instance is placed straight from storage, without
                        // any purchase popup.
                        input.AddIsoGameObject(item.data.data);
                        ClosePage();
                    }
                    else
                    {
                        DecorationData decorationData = item.data.data as DecorationData;
                        // Wallpaper, floor and carpet are bought through a confirmation popup
                        // instead of placement. Unlike the sale popup, this one is not given the
                        // name sell, so its confirm reaches the buy branch in OnPopupButtonClick.
                        if (decorationData.type == DecorationData.DecorationType.kWallPaper ||
                            decorationData.type == DecorationData.DecorationType.kFloor ||
                            decorationData.type == DecorationData.DecorationType.kCarpet)
                        {
                            _tempItem = item;
                            PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo") as PopupYesNo;
                            popup.title = string.Format(Localization.Get("lblConfirmBuy"), decorationData.name);
                            popup.price = decorationData.price;
                            popup.priceType = decorationData.priceType;
                            popup.popupResultButton = OnPopupButtonClick;
                        }
                        else
                        {
                            input.AddIsoGameObject(item.data.data);
                            ClosePage();
                        }
                    }
                }
                break;
            case "ButtonSell":
                // Only storage entries can be sold, because shop entries hold catalogue data and
                // fail the instance type checks, and expansion entries are excluded. _tempSellIds
                // is cleared before each sale, so ids left from an earlier failed request are not
                // removed on the next success.
                if (item.data.filterType == StoreFilter.Facility)
                {
                    if (item.data.data.GetType() == typeof(FacilityInstanceData))
                    {
                        _tempSellIds.Clear();
                        // Several stored copies open the quantity popup, which picks the ids
                        // later. A single copy queues its own id and asks yes or no in a popup
                        // named sell.
                        if (item.data.countInInventory > 1)
                        {
                            _tempItem = item;
                            PopupFurnitureSell popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupFurnitureSell") as PopupFurnitureSell;
                            popup.displayData = item.data;
                            popup.popupResultButton = OnPopupButtonClick;
                        }
                        else
                        {
                            FacilityData facility = (item.data.data as FacilityInstanceData).facility;
                            _tempSellIds.Add((item.data.data as FacilityInstanceData).id);
                            _tempItem = item;
                            PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo") as PopupYesNo;
                            popup.title = string.Format(Localization.Get("lblConfirmSell"), facility.name);
                            popup.price = facility.sellPrice;
                            popup.priceType = CurrencyData.Type.kCoin;
                            popup.popupResultButton = OnPopupButtonClick;
                            popup.name = "sell";
                        }
                    }
                }
                else if (item.data.filterType != StoreFilter.Expand)
                {
                    if (item.data.data.GetType() == typeof(DecorationInstanceData))
                    {
                        _tempSellIds.Clear();
                        if (item.data.countInInventory > 1)
                        {
                            _tempItem = item;
                            PopupFurnitureSell popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupFurnitureSell") as PopupFurnitureSell;
                            popup.displayData = item.data;
                            popup.popupResultButton = OnPopupButtonClick;
                        }
                        else
                        {
                            DecorationData decoration = (item.data.data as DecorationInstanceData).decoration;
                            _tempSellIds.Add((item.data.data as DecorationInstanceData).id);
                            _tempItem = item;
                            PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo") as PopupYesNo;
                            popup.title = string.Format(Localization.Get("lblConfirmSell"), decoration.name);
                            popup.price = decoration.sellPrice;
                            popup.priceType = CurrencyData.Type.kCoin;
                            popup.popupResultButton = OnPopupButtonClick;
                            popup.name = "sell";
                        }
                    }
                }
                break;
            case "ButtonPlace":
                {
                    // Everything except the synthetic room expansion data can be placed directly.
                    if (item.data.data.GetType() != typeof(FurnitureShopItemData))
                    {
                        input.AddIsoGameObject(item.data.data);
                        ClosePage();
                    }
                }
                break;
        }

        PageBtnClick(button);
    }

    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        // Finishes the flows started by row clicks, telling popups apart by type and, for the
        // yes/no popup, by name. Coin animations start as soon as a sale is confirmed, before the
        // server replies, while local data changes wait for ProcessRequestCallback.
        Debug.Log(string.Format("OnPopupButtonClick:{0} , button:{1}", popup.GetType().ToString(), button.name));

        if (popup.GetType() == typeof(PopupYesNo))
        {
            if (button.name == "ButtonConfirm")
            {
                if (popup.name == "expand")
                {

                }
                else if (popup.name == "sell")
                {
                    // A single sale drops any pending placement edit for the instance from the map
                    // controller and sends the sale request. The coin animation then flies from
                    // the popup's price icon to the coin counter, showing the item's sellPrice.
                    int price = 0;
                    if (_tempItem.data.data.GetType() == typeof(FacilityInstanceData))
                    {
                        FacilityInstanceData facilityInstance = _tempItem.data.data as FacilityInstanceData;
                        (mainPage as MainScene).mapController.RemoveTempEditByInstanceId(facilityInstance.id);
                        price = facilityInstance.facility.sellPrice;

                        Dictionary<string, string> param = new Dictionary<string, string>();
                        param.Add("facility_instance_ids", facilityInstance.id.ToString());
                        DessertRequest.Instance.CallAPI(DessertURL.FACILITY_SELL_API, param, this, forceCallback: true);
                    }
                    else if (_tempItem.data.data.GetType() == typeof(DecorationInstanceData))
                    {
                        DecorationInstanceData decoInstance = _tempItem.data.data as DecorationInstanceData;
                        (mainPage as MainScene).mapController.RemoveTempEditByInstanceId(decoInstance.id);
                        price = decoInstance.decoration.sellPrice;

                        Dictionary<string, string> param = new Dictionary<string, string>();
                        param.Add("decoration_instance_ids", decoInstance.id.ToString());
                        DessertRequest.Instance.CallAPI(DessertURL.DECORATION_SELL_API, param, this, forceCallback: true);
                    }
                    PopupYesNo popupYesNo = popup as PopupYesNo;
                    (mainPage as MainScene).PlayReceiveCurrencyAnimation(CurrencyData.GetSpriteByType(CurrencyData.Type.kCoin), popupYesNo.imagePriceType.rectTransform.position, (mainPage as MainScene).imageCoin.rectTransform.position, price, AudioManager.Instance.LoadAudioClip("AudioClips/SFX/sound_6"), false, true);
                }
                else if (_tempItem.data.data.GetType() == typeof(DecorationData))
                {
                    // Purchase confirm for wallpaper, floor or carpet. The item is bought straight
                    // into storage with in_inventory 1 and fixed x, y and rotation, and the reply
                    // swaps the row's data for the new instance.
                    DecorationData decorationData = _tempItem.data.data as DecorationData;

                    Dictionary<string, string> param = new Dictionary<string, string>();
                    param.Add("decoration_id", decorationData.id.ToString());
                    param.Add("x", "1");
                    param.Add("y", "1");
                    param.Add("rotation", "1");
                    param.Add("in_inventory", "1");
                    DessertRequest.Instance.CallAPI(DessertURL.DECORATION_BUY_API, param, this, forceCallback: true);
                }
            }
        }

        else if (popup.GetType() == typeof(PopupFurnitureSell))
        {
            if (button.name == "ButtonSell")
            {
                PopupFurnitureSell popupFurnitureSell = popup as PopupFurnitureSell;
                // Quantity sale: the ids are taken from the stored instances of the same catalogue
                // item as the pending row.
                int sellCount = popupFurnitureSell.selectSellCount;

                string api = string.Empty;
                Dictionary<string, string> param = new Dictionary<string, string>();
                if (_tempItem.data.data.GetType() == typeof(FacilityInstanceData))
                {
                    FacilityInstanceData facilityData = _tempItem.data.data as FacilityInstanceData;
                    List<FacilityInstanceData> facilityInventoryList = GameDataManager.Instance.userData.listFacilityInstance.FindAll(d => d.facilityId == facilityData.facilityId && d.isInventory);
                    // The chosen count is capped by what is still stored; for example, 5 chosen
                    // with 3 stored sells 3.
                    if (sellCount > facilityInventoryList.Count)
                    {
                        sellCount = facilityInventoryList.Count;
                    }

                    // Builds a comma-separated id list such as 12,15,19. Each id is also queued
                    // for local removal, and any pending map edit for it is dropped.
                    string removeIds = string.Empty;
                    for (int i = 0; i < sellCount; i++)
                    {
                        if (i > 0)
                        {
                            removeIds += ",";
                        }
                        _tempSellIds.Add(facilityInventoryList[i].id);
                        removeIds += facilityInventoryList[i].id.ToString();
                        (mainPage as MainScene).mapController.RemoveTempEditByInstanceId(facilityInventoryList[i].id);
                    }
                    param.Add("facility_instance_ids", removeIds);
                    api = DessertURL.FACILITY_SELL_API;
                }
                else if (_tempItem.data.data.GetType() == typeof(DecorationInstanceData))
                {
                    DecorationInstanceData decoData = _tempItem.data.data as DecorationInstanceData;
                    List<DecorationInstanceData> decoInventoryList = GameDataManager.Instance.userData.listDecorationInstance.FindAll(d => d.decorationId == decoData.decorationId && d.isInventory);
                    if (sellCount > decoInventoryList.Count)
                    {
                        sellCount = decoInventoryList.Count;
                    }

                    string removeIds = string.Empty;
                    for (int i = 0; i < sellCount; i++)
                    {
                        if (i > 0)
                        {
                            removeIds += ",";
                        }
                        _tempSellIds.Add(decoInventoryList[i].id);
                        removeIds += decoInventoryList[i].id.ToString();
                        (mainPage as MainScene).mapController.RemoveTempEditByInstanceId(decoInventoryList[i].id);
                    }
                    param.Add("decoration_instance_ids", removeIds);
                    api = DessertURL.DECORATION_SELL_API;
                }
                // The coin animation uses the popup's computed sellCost amount rather than a
                // per-item sellPrice.
                DessertRequest.Instance.CallAPI(api, param, this, forceCallback: true);
                (mainPage as MainScene).PlayReceiveCurrencyAnimation(CurrencyData.GetSpriteByType(CurrencyData.Type.kCoin), popupFurnitureSell.sellCost.currencyImage.rectTransform.position, (mainPage as MainScene).imageCoin.rectTransform.position, (int)popupFurnitureSell.sellCost.amount, AudioManager.Instance.LoadAudioClip("AudioClips/SFX/sound_6"), false, true);
            }
            else
            {
                // Cancelling the quantity popup forgets the pending row; the queued ids were
                // already cleared when Sell was clicked.
                _tempItem = null;
            }
        }
        else if (popup.GetType() == typeof(PopupRedirect))
        {
            PopupRedirect popupRedirect = popup as PopupRedirect;
            if (button.name == "ButtonRedirect")
            {
                // The redirect text set in ItemButtonClick chooses the payment tab: a gem page
                // opens the real-coin tab, and anything else opens the coin tab.
                if (popupRedirect.redirectPage.Contains("payment"))
                {
                    InAppPaymentPage ipPage = OpenPage(PageManager.pageResourcesPath + "InAppPaymentPage", PageTransitionAniType.PlayTogether) as InAppPaymentPage;
                    ipPage.displayTap = popupRedirect.redirectPage.Contains("gem") ? InAppPaymentPage.DisplayTab.REAL_COIN : InAppPaymentPage.DisplayTab.COIN;
                }
            }
        }
    }

    /// <summary>
    /// Applies server replies for requests sent from this page, matched by URL; every reply returns
    /// Continue.
    /// </summary>
    public RequestCallbackResult ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
    {
        switch (request.url)
        {
            case DessertURL.USER_EXPAND_ROOM:
                // A successful expansion reloads the Main scene with fresh resource data from
                // GameDataManager; a failure is only logged.
                if (jsonNode["error_code"].AsInt == 0)
                {
                    AssetManager.Instance.ReleaseAndLoadScene("Main", GameDataManager.Instance.GetLoadResourceData());
                }
                else
                {
                    Debug.Log(DessertURL.USER_EXPAND_ROOM + " : " + request.apiErrorCode);
                }
                break;
            case DessertURL.USER_CLAIM_SHOP_SCORE_REWARD:
                // The claim reply only redraws the score panel and does not check error_code here.
                UpdateScoreReward();
                break;
            case DessertURL.FACILITY_SELL_API:
                // On success, each queued id is removed from local user data and the outcome is
                // logged. The list is then rebuilt, the grid forced to redraw and the score
                // refreshed. On failure nothing changes, and the ids stay queued until the next
                // Sell click clears them.
                if (jsonNode["error_code"].AsInt == 0)
                {
                    string debugSellStr = "FACILITY_SELL_API RemoveFacilityInstance:";
                    foreach (int sellId in _tempSellIds)
                    {
                        bool removeFacilitySuccess = GameDataManager.Instance.userData.RemoveFacilityInstance(sellId);
                        debugSellStr += sellId + "success:" + removeFacilitySuccess + "/ ";
                    }
                    Debug.Log(debugSellStr);
                    _tempSellIds.Clear();

                    _tempItem = null;
                    UpdateDisplayItemDataList();
                    UpdateDisplayType(displayType, true);
                    UpdateScoreReward();
                }
                break;
            case DessertURL.DECORATION_SELL_API:
                if (jsonNode["error_code"].AsInt == 0)
                {
                    // Same steps as the facility sale, applied to decoration instances.
                    string debugSellStr = "DECORATION_SELL_API RemoveDecorationInstance:";
                    foreach (int sellId in _tempSellIds)
                    {
                        bool removeSuccess = GameDataManager.Instance.userData.RemoveDecorationInstance(sellId);
                        debugSellStr += sellId + "success:" + removeSuccess + "" ;
                    }
                    Debug.Log(debugSellStr);
                    _tempSellIds.Clear();

                    _tempItem = null;
                    UpdateDisplayItemDataList();
                    UpdateDisplayType(displayType, true);
                    UpdateScoreReward();
                }
                break;
            case DessertURL.DECORATION_BUY_API:
                if (jsonNode["error_code"].AsInt == 0)
                {
                    // When the reply holds the new instance, it is added to user data and the
                    // pending row is pointed at it before _tempItem is released.
                    if (jsonNode["data"]["new_instance"] != null)
                    {
                        UserData userData = GameDataManager.Instance.userData;
                        DecorationInstanceData decoInstance = userData.AddDecorationInstance(jsonNode["data"]["new_instance"]);
                        SimpleBroadcastEvent.UserDataUpdated(userData);
                        _tempItem.data.data = decoInstance;
                        _tempItem = null;
                    }

                    // The list is rebuilt and the grid redrawn even when the reply has no new
                    // instance.
                    UpdateDisplayItemDataList();
                    UpdateDisplayType(displayType, true);
                    UpdateScoreReward();
                }
                break;
        }
        return RequestCallbackResult.Continue;
    }

}
