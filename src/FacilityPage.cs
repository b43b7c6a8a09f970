/*
 * Drives the facility screen, which either lists recipes to order, grouped by menu level through a
 * row of toggles, or shows the single production in progress with a countdown, an instant-complete
 * price and a collect button. Assigning facilityInstanceData picks the view from whether
 * productionData is set and starts UpdateContent, which rebuilds the toggles and the recipe list;
 * Awake must have resolved the UI references before that. Player actions either open a PopupYesNo
 * or PopupRedirect, whose result comes back through OnPopupButtonClick, or call the server, whose
 * reply comes back through ProcessRequestCallback keyed by URL. Orders and collections change
 * local data before the request goes out, and several branches skip the server while the facility
 * tutorial step is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SolneNo.UI_Page;
using SolneNo.Localization;
using Dorretra.Network;
using SimpleJSON;

public class FacilityPage : SubPage, IRequestCallBack
{
	/// <summary>
	/// The two views: kOrder shows orderContent with the recipe list, and kProducing shows
	/// producingContent with the running production.
	/// </summary>
	public enum PageType
	{
		kOrder,
		kProducing
	}

	/// <summary>
	/// Tutorial values. Facility is compared with tutorialStep, and the rest are compared with
	/// CurrentStep() inside that step to decide when this page advances the tutorial.
	/// </summary>
	private const int Facility = 3;
	private const int FacilityToggleGroup = 1;
	private const int FacilityToggleOrderButton = 3;
	private const int FacilityInstanceComplete = 4;
	private const int FacilityInstanceCompleteConfirm = 5;
	private const int FacilityInstanceCompleteConfirm2 = 6;

	private PageType _pageType;
	/// <summary>
	/// Assigning a new value refreshes the matching view and swaps which panel is active. Assigning
	/// the current value does nothing, so BackToMenu while already on kOrder does not rebuild the
	/// list.
	/// </summary>
	public PageType pageType
	{
		set
		{
			if (_pageType != value)
			{
				_pageType = value;

				switch (_pageType)
				{
				case PageType.kOrder:
					StartCoroutine(UpdateOrderContent());
					break;
				case PageType.kProducing:
					UpdateProducingContent();
					break;
				}

				orderContent.gameObject.SetActive(_pageType == PageType.kOrder);
				producingContent.gameObject.SetActive(_pageType == PageType.kProducing);
			}
		}
	}

	/// <summary>
	/// Holds the recipe item whose unlock or upgrade request or popup is pending, so the server
	/// reply can refresh it. It is cleared on success or on a Cancel press.
	/// </summary>
	private FacilityItem _tempFacilityItem;

	public Transform orderContent;

	public Transform recipeContent;

	public Text textRemainBuff;

	public GameObject facilityItemGO;

	public Transform facilityItemContent;

	/// <summary>
	/// Recipe items built for the selected menu level, in creation order. FocusRecipe uses an
	/// item's position in this list to work out the scroll offset.
	/// </summary>
	public List<FacilityItem> listFacilityItem = new List<FacilityItem>();

	public GameObject toggleGO;
	public Transform toggleContent;
	public List<ToggleItem> listToggle = new List<ToggleItem>();
	public ToggleGroup toggleGroup;

    /// <summary>
    /// Selected menu level, starting at 1 and matching ToggleItem.index. Levels above
    /// userData.menuLv show the unlock panel instead of recipes.
    /// </summary>
    public int _toggleIndex = 1;

	public Transform unlockContent;
	public Text textUnlockPlayerLevel;
	public Button buttonUnlock;
	public Text textUnlockPrice;

	public Transform producingContent;

	public Text textOrderedItemName;
	public Text textOrderedItemStockAmount;
	public Image imageMission;
	public Image imageOrderedItemIcon;
	public Text textOrderedItemAmount;
	public Slider sliderOrderedItemDuration;
	public Text textOrderedItemDuration;
	public Button buttonInstanceComplete;
	public Text textInstanceCompletePrice;
	public Button buttonCollect;

	/// <summary>
	/// Facility being shown. Its productionData is null when nothing is being produced, and that
	/// one check decides the view, whether ordering is allowed and whether a countdown runs.
	/// </summary>
	private FacilityInstanceData _facilityInstanceData;
	public FacilityInstanceData facilityInstanceData
	{
		set
		{
			_facilityInstanceData = value;
			// Sets the backing field directly rather than going through the pageType setter, so no
			// second refresh starts. UpdateContent below does the full rebuild for either view.
			_pageType = (_facilityInstanceData.productionData == null) ? PageType.kOrder : PageType.kProducing;
			StartCoroutine(UpdateContent());
		}
	}

	/// <summary>
	/// Seconds left on the production, clamped to the range 0 through duration, or -1 with no
	/// production. For example, collectTime 1000, serverTime 940 and duration 300 give 60; a
	/// serverTime past collectTime gives 0.
	/// </summary>
	public double remainTime
	{
		get
		{
			if (_facilityInstanceData.productionData == null)
			{
				return -1f;
			}
			else
			{
				return Mathf.Clamp((float)(_facilityInstanceData.productionData.collectTime - GameDataManager.Instance.serverTime), 0, _facilityInstanceData.productionData.duration);
			}
		}
	}

	/// <summary>
	/// True while a running production is counting down, which makes Update refresh the timer every
	/// frame.
	/// </summary>
	private bool _startCount = false;

    /// <summary>
    /// Produce item id to scroll to after the next recipe list build. A value of -1 means none, and
    /// FocusRecipe resets it to -1 once it has been used.
    /// </summary>
    public int focusOnItemId = -1;

	/// <summary>
	/// Shows exactly one of the instant-complete and collect buttons: collect when true,
	/// instant-complete when false. SetActive is only called when the state actually has to change.
	/// </summary>
	private bool _canCollect
	{
		set
		{
			if (value)
			{
				if (buttonInstanceComplete.gameObject.activeSelf)
				{
					buttonInstanceComplete.gameObject.SetActive(false);
				}

				if (!buttonCollect.gameObject.activeSelf)
				{
					buttonCollect.gameObject.SetActive(true);
				}
			}
			else
			{
				if (!buttonInstanceComplete.gameObject.activeSelf)
				{
					buttonInstanceComplete.gameObject.SetActive(true);
				}

				if (buttonCollect.gameObject.activeSelf)
				{
					buttonCollect.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Fills any reference left unassigned in the inspector by looking it up by path under this
	/// page, so these paths must match the prefab hierarchy. Later lookups depend on earlier ones;
	/// for example, recipeContent is searched under orderContent.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

        focusOnItemId = -1;

		if (orderContent == null)
		{
			orderContent = transform.Find("OrderContent");
		}

		if (recipeContent == null)
		{
			recipeContent = orderContent.transform.Find("ImageContent/RecipeContent");
		}

		if (textRemainBuff == null)
		{
			textRemainBuff = orderContent.transform.Find("ImageRemainBuff/TextRemainBuffTitle/TextRemainBuff").GetComponent<Text>();
		}

		if (facilityItemContent == null)
		{
			facilityItemContent = recipeContent.transform.Find("Viewport/Content");
		}

		if (toggleContent == null)
		{
			toggleContent = orderContent.transform.Find("ToggleGroup");
			toggleGroup = toggleContent.GetComponent<ToggleGroup>();
		}

		if (unlockContent == null)
		{
			unlockContent = orderContent.transform.Find("ImageContent/UnlockContent");
		}

		// The unlock panel starts hidden; UpdateRecipeContent shows it only for a locked menu
		// level.
		unlockContent.gameObject.SetActive(false);

		if (textUnlockPlayerLevel == null)
		{
			textUnlockPlayerLevel = unlockContent.transform.Find("VLayoutGroup/HLayoutGroup_PlayerLevel/TextPlayerLevel").GetComponent<Text>();
		}

		if (buttonUnlock == null)
		{
			buttonUnlock = unlockContent.transform.Find("ButtonUnlock").GetComponent<Button>();
		}

		if (textUnlockPrice == null)
		{
			textUnlockPrice = buttonUnlock.transform.Find("TextPrice").GetComponent<Text>();
		}

		if (producingContent == null)
		{
			producingContent = transform.Find("ProducingContent");
		}

		// The producing panel starts hidden until UpdateContent or the pageType setter picks the
		// view.
		producingContent.gameObject.SetActive(false);

		if (textOrderedItemName == null)
		{
			textOrderedItemName = producingContent.transform.Find("TextOrderedItemName").GetComponent<Text>();
		}

		if (textOrderedItemStockAmount == null)
		{
			textOrderedItemStockAmount = producingContent.transform.Find("ImageStock/TextOrderedItemStockAmount").GetComponent<Text>();
		}

		if (imageMission == null)
		{
			imageMission = producingContent.transform.Find("ImageMission").GetComponent<Image>();
		}

		if (imageOrderedItemIcon == null)
		{
			imageOrderedItemIcon = producingContent.transform.Find("ImageOrderedItemIcon").GetComponent<Image>();
		}

		if (textOrderedItemAmount == null)
		{
			textOrderedItemAmount = producingContent.transform.Find("ImageOrderedItemIcon/TextOrderedItemAmount").GetComponent<Text>();
		}

		if (sliderOrderedItemDuration == null)
		{
			sliderOrderedItemDuration = producingContent.transform.Find("SliderOrderedItemDuration").GetComponent<Slider>();
		}

		if (textOrderedItemDuration == null)
		{
			textOrderedItemDuration = sliderOrderedItemDuration.transform.Find("TextOrderedItemDuration").GetComponent<Text>();
		}

		if (buttonInstanceComplete == null)
		{
			buttonInstanceComplete = producingContent.transform.Find("ButtonComplete").GetComponent<Button>();
		}

		if (textInstanceCompletePrice == null)
		{
			textInstanceCompletePrice = buttonInstanceComplete.transform.Find("InstanceCompleteContent/TextAmount").GetComponent<Text>();
		}

		if (buttonCollect == null)
		{
			buttonCollect = producingContent.transform.Find("ButtonCollect").GetComponent<Button>();
		}
        // Subscribed here and removed in OnDestroy, so the handler stays attached for as long as
        // this page exists.
        SimpleBroadcastEvent.eventOnRequestCompleteSetup += OnRequestCompleteSetup;
	}

	protected override void Start()
	{
		base.Start();
        // Opening the page during the facility tutorial step advances the tutorial when it was
        // waiting on the toggle group step or the instant-complete step.
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == Facility)
        {
            if (Singleton<TutorialManager>.Instance.CurrentStep() == FacilityToggleGroup || Singleton<TutorialManager>.Instance.CurrentStep() == FacilityInstanceComplete)
            {
                Singleton<TutorialManager>.Instance.TutorialNext();
            }
        }
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        SimpleBroadcastEvent.eventOnRequestCompleteSetup -= OnRequestCompleteSetup;
    }

	protected override void Update()
	{
		base.Update();
        // During the facility tutorial step the countdown is frozen; UpdateProducingContent shows
        // a full slider and the whole-duration price instead.
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == Facility)
        {
            return;
        }

		if (_startCount)
		{
			double remainTime = this.remainTime;

			if (remainTime > 0)
			{
				// Shows the remaining seconds as a clock: 3725 seconds gives 01:02:05 and 125
				// seconds gives 02:05. Hours appear only from 3600 seconds up.
				textOrderedItemDuration.text = new System.DateTime(TimeSpan.FromSeconds(remainTime).Ticks).ToString((remainTime >= 3600) ? ("HH:mm:ss") : ("mm:ss"));

				// The slider falls from 1 toward 0 as time passes; for example, 60 of 300 seconds
				// left gives 0.2.
				sliderOrderedItemDuration.value = (float)remainTime / (float)_facilityInstanceData.productionData.duration;

				// Instant completion costs one unit per started 300 seconds, so 301 seconds left
				// cost 2 and 300 seconds cost 1.
				var instanceCompleteCost = Mathf.CeilToInt((float)remainTime / 300f);
				textInstanceCompletePrice.text = (instanceCompleteCost >= 0) ? (instanceCompleteCost.ToString()) : ("0");

				_canCollect = false;
			}
			else
			{
				// Time is up, so the producing view is rebuilt, which switches to the collect
				// button and stops the count.
				UpdateProducingContent();
			}
		}
	}

	/// <summary>
	/// Full rebuild used when a facility is assigned. It removes the old recipe items and toggles,
	/// shows the panel for the current view, waits a frame, then builds one toggle per menu level
	/// and fills either the recipe list or the producing view.
	/// </summary>
	private IEnumerator UpdateContent()
	{
		listFacilityItem.Clear();

		foreach (Transform child in facilityItemContent)
		{
			Destroy(child.gameObject);
		}

        listToggle.Clear();

        foreach (Transform child1 in toggleContent)
        {
            Destroy(child1.gameObject);
        }

        orderContent.gameObject.SetActive(_pageType == PageType.kOrder);
        producingContent.gameObject.SetActive(_pageType == PageType.kProducing);

        // Otherwise, the facilityItemContent will fill to the whole screen.
        yield return null;

        textRemainBuff.text = _facilityInstanceData.remainBuff.ToString();

        UserData user = GameDataManager.Instance.userData;

        // One toggle per distinct menuLv in the recipe data. Toggles are numbered from 1 up to
        // that count, so three distinct levels give toggles 1, 2 and 3.
        int ToggleCount = GameDataManager.Instance.GetRecipeData().GroupBy(rd => rd.menuLv).ToDictionary(gdc => gdc.Key).ToList().Count;
        for (int i = 1; i <= ToggleCount; i++)
        {
            ToggleItem toggleItem = Instantiate(toggleGO).GetComponent<ToggleItem>();
            // The second argument marks the toggle unlocked once the player's menu level reaches
            // its number.
            toggleItem.SetContent(i, (GameDataManager.Instance.userData.menuLv >= i), "Lv" + i.ToString());
            toggleItem.toggle.isOn = _toggleIndex == i;
            toggleItem.toggle.group = toggleGroup;
            toggleItem.callback = OnToggleClick;
            toggleItem.transform.SetParent(toggleContent, false);
            listToggle.Add(toggleItem);
        }

        if (_pageType == PageType.kOrder)
        {
            UpdateRecipeContent(_facilityInstanceData.productionData == null);
            // Waits until layout has run so the new items have their size before FocusRecipe reads
            // the content width.
            yield return new WaitForEndOfFrame();
            FocusRecipe();
        }
        else if (_pageType == PageType.kProducing)
        {
            UpdateProducingContent();
        }
        yield return null;
	}

    /// <summary>
    /// Scrolls the recipe list so the item producing focusOnItemId sits near the left edge. Each
    /// item is taken as 312 wide after a 20 offset, and the offset is capped at content width minus
    /// 786 so the list does not scroll past its end. For example, index 3 gives 956; with a
    /// 1600-wide content the cap of 814 applies, giving x of -814.
    /// </summary>
    private void FocusRecipe()
    {
        if (focusOnItemId != -1)
        {
            int index = -1;
            for (int i = 0; i < listFacilityItem.Count; i++)
            {
                if (listFacilityItem[i].recipeData.produceItemId == focusOnItemId)
                {
                    index = i;
                    break;
                }
            }

            // Stays 0 when the item is not found or the list holds two items or fewer, which
            // scrolls the list back to its start.
            float posX = 0;
            if (index != -1)
            {
                if (listFacilityItem.Count > 2)
                {
                    posX = 20 + index * 312;
                    float MaxValue = ((RectTransform)facilityItemContent).rect.width - 786;
                    if (posX > MaxValue)
                    {
                        posX = MaxValue;
                    }
                    posX *= -1;
                }
            }
            ((RectTransform)facilityItemContent).anchoredPosition = new Vector2(posX, 0);
            focusOnItemId = -1;
        }
        
    }

	/// <summary>
	/// Rebuilds the recipe list only when a different level is picked; clicking the already
	/// selected toggle does nothing.
	/// </summary>
	private void OnToggleClick(ToggleItem toggleItem)
	{
        if (_toggleIndex != toggleItem.index)
        {
            _toggleIndex = toggleItem.index;
            StartCoroutine(UpdateOrderContent());
        }
	}

	/// <summary>
	/// Lighter refresh than UpdateContent. It keeps the existing toggles, refreshes their lock
	/// state and selection, and rebuilds only the recipe list for _toggleIndex.
	/// </summary>
	private IEnumerator UpdateOrderContent()
	{
		listFacilityItem.Clear();

		foreach (Transform child in facilityItemContent)
		{
			Destroy(child.gameObject);
		}

		// Otherwise, the facilityItemContent will fill to the whole screen.
		yield return null;

        UserData user = GameDataManager.Instance.userData;

        foreach (ToggleItem toggle in listToggle)
        {
            toggle.isUnlock = GameDataManager.Instance.userData.menuLv >= toggle.index;
            toggle.toggle.isOn = _toggleIndex == toggle.index;
            // The lock background shows only for locked levels that are not the selected one.
            toggle.imageLockBg.gameObject.SetActive(GameDataManager.Instance.userData.menuLv < toggle.index && toggle.index != _toggleIndex);
        }

		UpdateRecipeContent(_facilityInstanceData.productionData == null);

		yield return new WaitForEndOfFrame();

        FocusRecipe();

		yield return null;
	}

	/// <summary>
	/// Shows the recipes of the selected level when the player's menuLv reaches it; otherwise it
	/// shows the unlock panel with that level's required player level and coin price. canOrder is
	/// passed to each item and is false while a production is running.
	/// </summary>
	private void UpdateRecipeContent(bool canOrder)
	{
        recipeContent.gameObject.SetActive(_toggleIndex <= GameDataManager.Instance.userData.menuLv);
        unlockContent.gameObject.SetActive(_toggleIndex > GameDataManager.Instance.userData.menuLv);
        if (_toggleIndex <= GameDataManager.Instance.userData.menuLv)
        {
            foreach (RecipeData rd in GameDataManager.Instance.GetRecipeDataByMenuLevel(_toggleIndex))
            {
                FacilityItem facilityItem = Instantiate(facilityItemGO).GetComponent<FacilityItem>();
                facilityItem.recipeData = rd;
                facilityItem.canOrder = canOrder;
                // Each item is told whether the facility still has remainBuff left.
                facilityItem.hasRemainBuff = (_facilityInstanceData.remainBuff > 0);
                facilityItem.orderCallback = OnOrder;
                facilityItem.unlockCallback = OnUnlockRecipe;
                facilityItem.upgradeCallback = OnUpgradeRecipe;

                facilityItem.transform.SetParent(facilityItemContent, false);

                listFacilityItem.Add(facilityItem);
            }
        }
        else
        {
            MenuInfoData mainInfoData = GameDataManager.Instance.GetMenuInfoDataByIndex(_toggleIndex);
            textUnlockPlayerLevel.text = "Lv" + mainInfoData.unlockLv.ToString();
            // The unlock button can be pressed only once the player level reaches unlockLv.
            buttonUnlock.interactable = GameDataManager.Instance.userData.level >= mainInfoData.unlockLv;
            textUnlockPrice.text = mainInfoData.coin.ToString();
        }
	}

	/// <summary>
	/// Fills the producing view from productionData and decides between the countdown and the
	/// collect state. It does nothing when there is no production.
	/// </summary>
	private void UpdateProducingContent()
	{
		if (_facilityInstanceData != null && _facilityInstanceData.productionData != null)
		{
			ItemData itemData = GameDataManager.Instance.GetItemDataById(_facilityInstanceData.productionData.itemId);
			ItemInstanceData itemInstanceData = GameDataManager.Instance.userData.GetItemInstanceDataByItemId(_facilityInstanceData.productionData.itemId);

			var amount = (itemInstanceData != null) ? itemInstanceData.amount : 0;
			var lockAmount = (itemInstanceData != null) ? itemInstanceData.lockAmount : 0;

			textOrderedItemName.text = itemData.name;
			imageOrderedItemIcon.sprite = itemData.spriteIcon;


			// Stock counts the free plus the locked amount, so 4 and 2 show x6; a missing instance
			// counts as 0.
			textOrderedItemStockAmount.text = "x" + (amount + lockAmount);

			// itemDouble doubles the shown output, so 5 shows x10. OnCollectButtonClick uses the
			// same rule for its inventory check.
			var amount1 = (_facilityInstanceData.itemDouble) ? (_facilityInstanceData.productionData.amount * 2) : (_facilityInstanceData.productionData.amount);
			textOrderedItemAmount.text = "x" + amount1;
			textOrderedItemDuration.text = new System.DateTime(TimeSpan.FromSeconds(remainTime).Ticks).ToString((remainTime >= 3600) ? ("HH:mm:ss") : ("mm:ss"));

            if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == Facility)
            {
                sliderOrderedItemDuration.value = 1;

                // The tutorial price is based on the whole duration; for example, 900 seconds cost
                // 3.
                var instanceCompleteCost = Mathf.CeilToInt(_facilityInstanceData.productionData.duration / 300f);
                textInstanceCompletePrice.text = (instanceCompleteCost >= 0) ? (instanceCompleteCost.ToString()) : ("0");

                _canCollect = false;
                _startCount = true;
            }
            else
            {
                if (remainTime > 0)
                {
                    sliderOrderedItemDuration.value = (float)remainTime / (float)_facilityInstanceData.productionData.duration;

                    var instanceCompleteCost = Mathf.CeilToInt((float)remainTime / 300f);
                    textInstanceCompletePrice.text = (instanceCompleteCost >= 0) ? (instanceCompleteCost.ToString()) : ("0");

                    _canCollect = false;
                    _startCount = true;
                }
                else if (GameDataManager.Instance.serverTime >= _facilityInstanceData.productionData.collectTime)
                {
                    sliderOrderedItemDuration.value = 0;

                    textInstanceCompletePrice.text = "0";

                    _canCollect = true;

                    _startCount = false;
                }
            }
		}
	}

	/// <summary>
	/// Routes page buttons by their GameObject name, so button names in the prefab must match these
	/// cases.
	/// </summary>
	public override void PageBtnClick(Button button)
	{
		base.PageBtnClick(button);

		switch (button.name)
		{
		case "ButtonBack":
			ClosePage();
			break;

		case "ButtonUnlock":
            OnUnlockMenu();
			break;
		case "ButtonComplete":
			// While the production is still running this opens the paid speed-up popup; otherwise
			// it returns to the order view.
			if (_facilityInstanceData.productionData != null && GameDataManager.Instance.serverTime < _facilityInstanceData.productionData.collectTime)
			{
				OnInstantCompleteClick();
			}
			else
			{
				BackToMenu();
			}
			break;
		case "ButtonCollect":
			OnCollectButtonClick();
			break;
		case "ButtonAbort":
			OnOrderDropClick();
			break;
		case "ButtonReturn":
			BackToMenu();
			break;
		}
	}
	
    /// <summary>
    /// Invoked with this page just before it closes, on every path that goes through ClosePage.
    /// </summary>
    public Action<FacilityPage> closePageCallback;
    /// <summary>
    /// Hides the main scene's item tooltip while the recipe list scrolls.
    /// </summary>
    public void OnScrollRectChanged(Vector2 pos)
    {
        if ((mainPage as MainScene).itemDataTooltip.isShown)
        {
            (mainPage as MainScene).itemDataTooltip.Hide();
        }
    }
	public override void ClosePage(PageTransitionAniType transitionType = PageTransitionAniType.PlayTogether)
	{
        if (closePageCallback != null)
        {
            closePageCallback(this);
        }

        base.ClosePage(transitionType);
	}

	/// <summary>
	/// Returns to the order view on the player's highest unlocked menu level. When the view is
	/// already kOrder the setter does nothing, so the list is not rebuilt.
	/// </summary>
	public void BackToMenu()
	{
		_toggleIndex = GameDataManager.Instance.userData.menuLv;
		pageType = PageType.kOrder;
	}

	/// <summary>
	/// Records the new production locally, finishing at serverTime plus duration. An existing
	/// production is left untouched.
	/// </summary>
	private void AddProductToSlot(RecipeData recipeData, int duration, FacilityItem facilityItem)
	{
		if (_facilityInstanceData.productionData == null)
		{
			var productionData = new ProductionData(
				recipeData.produceItemId,
				recipeData.produceAmount,
				duration,
				GameDataManager.Instance.serverTime + duration
			);

			_facilityInstanceData.productionData = productionData;
		}
	}

	/// <summary>
	/// Asks the server to unlock the selected menu level; a successful reply rebuilds the order
	/// view in ProcessRequestCallback.
	/// </summary>
	public void OnUnlockMenu()
	{
        DessertAudio.Instance.PlayDefualtButtonClickSound();
        Dictionary<string, string> keyValue = new Dictionary<string, string>();
        keyValue.Add("menu_lv", _toggleIndex.ToString());
        DessertRequest.Instance.CallAPI(DessertURL.FACILITY_UNLOCK_MENU, keyValue, this, true, true, true);
	}

	/// <summary>
	/// Starts producing a recipe. Local state is updated first (production slot, cook effect,
	/// consumed ingredients), and then the server is asked; the page closes only after a successful
	/// reply.
	/// </summary>
	public void OnOrder(FacilityItem facilityItem)
	{
        DessertAudio.Instance.PlayDefualtButtonClickSound();
		RecipeData recipeData = facilityItem.recipeData;
        // In the tutorial order step no request is sent. The ids go into stepParam for the
        // tutorial, and the page closes at once.
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == Facility && Singleton<TutorialManager>.Instance.CurrentStep() == FacilityToggleOrderButton)
        {
            AddProductToSlot(recipeData, facilityItem.duration, facilityItem);
            Singleton<TutorialManager>.Instance.stepParam["facility_instance_id"] = _facilityInstanceData.id.ToString();
            Singleton<TutorialManager>.Instance.stepParam["recipe_id"] = recipeData.id.ToString();

            (mainPage as MainScene).mapController.DoFacilityCookEffect(recipeData, _facilityInstanceData.id);

            GameDataManager.Instance.userData.ReduceItemByRecipe(recipeData);

            Singleton<TutorialManager>.Instance.TutorialNext();
            ClosePage();
        }
        else
        {
            // Ordering is ignored while a production is already running.
            if (_facilityInstanceData.productionData == null)
            {
                Dictionary<string, string> keyValue = new Dictionary<string, string>();
                keyValue.Add("facility_instance_id", _facilityInstanceData.id.ToString());
                keyValue.Add("recipe_id", recipeData.id.ToString());
                keyValue.Add("use_real_coin", "0");

                AddProductToSlot(recipeData, facilityItem.duration, facilityItem);

                (mainPage as MainScene).mapController.DoFacilityCookEffect(recipeData, _facilityInstanceData.id);

                GameDataManager.Instance.userData.ReduceItemByRecipe(recipeData);

                DessertRequest.Instance.CallAPI(DessertURL.FACILITY_PRODUCE_API, keyValue, this, false, true, false);
            }
        }
	}

	/// <summary>
	/// Remembers the item so the success reply can refresh it, then asks the server to unlock its
	/// recipe.
	/// </summary>
	public void OnUnlockRecipe(FacilityItem facilityItem)
	{
        DessertAudio.Instance.PlaySound("sound_10", 1f, false, true, null);
		_tempFacilityItem = facilityItem;
        Dictionary<string, string> keyValue = new Dictionary<string, string>();
        keyValue.Add("recipe_id", facilityItem.recipeData.id.ToString());
        DessertRequest.Instance.CallAPI(DessertURL.FACILITY_UNLOCK_RECIPE, keyValue, this, true, true, true);
	}

	/// <summary>
	/// Opens a coin-priced confirm popup named upgradeRecipe; the request itself is sent from
	/// OnPopupButtonClick after the player confirms.
	/// </summary>
	public void OnUpgradeRecipe(FacilityItem facilityItem)
	{
        DessertAudio.Instance.PlayDefualtButtonClickSound();
		RecipeData recipeData = facilityItem.recipeData;

		RecipeInstanceData recipeInstanceData = GameDataManager.Instance.userData.GetRecipeInstanceDataById(recipeData.id);

        _tempFacilityItem = facilityItem;
        PopupYesNo popupYesNo = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
        popupYesNo.title = string.Format(Localization.Get("lbl_UpgradeRecipe"), recipeData.name);
        popupYesNo.price = recipeInstanceData.upgradeCost;
        popupYesNo.priceType = CurrencyData.Type.kCoin;
        popupYesNo.name = "upgradeRecipe";
        popupYesNo.popupResultButton = OnPopupButtonClick;
	}

	/// <summary>
	/// Handles server replies by URL. An error_code of 0 applies the result and any other value is
	/// only logged; Continue is returned for every URL.
	/// </summary>
	Dorretra.Network.RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, SimpleJSON.JSONNode jsonNode)
	{
		switch (request.url)
		{
			case DessertURL.FACILITY_PRODUCE_API:
				if (jsonNode["error_code"].AsInt == 0)
				{
					ClosePage();
                    // A doubled order also plays an extra sound.
                    if (_facilityInstanceData != null && _facilityInstanceData.itemDouble)
                    {
                        DessertAudio.Instance.PlaySound("sound_8", 1f, false, true, null);
                    }
				}
				else
				{
					Debug.Log(request.url + " : " + request.apiErrorCode);
				}
				break;
			case DessertURL.FACILITY_COLLECT_API:
				if (jsonNode["error_code"].AsInt == 0)
				{
					BackToMenu();
				}
				else
				{
					Debug.Log(request.url + " : " + request.apiErrorCode);
				}
				break;
			case DessertURL.FACILITY_INSTANT_COMPLETE_API:
				if (jsonNode["error_code"].AsInt == 0)
				{
					ClosePage();
				}
				else
				{
					Debug.Log(request.url + " : " + request.apiErrorCode);
				}
				break;
			case DessertURL.FACILITY_DROP:
				if (jsonNode["error_code"].AsInt == 0)
				{
					BackToMenu();
				}
				else
				{
					Debug.Log(request.url + " : " + request.apiErrorCode);
				}
				break;
            case DessertURL.FACILITY_UNLOCK_RECIPE:
                if (jsonNode["error_code"].AsInt == 0)
                {
                    // _tempFacilityItem must still hold the item set in OnUnlockRecipe when this
                    // reply arrives.
                    _tempFacilityItem.RefreshContent();
                    _tempFacilityItem = null;
                }
                else
                {
                    Debug.Log(request.url + " : " + request.apiErrorCode);
                }
                break;
			case DessertURL.FACILITY_UPGRADE_RECIPE:
				if (jsonNode["error_code"].AsInt == 0)
				{
					// Refreshes the upgraded item and flies a real-coin animation from its upgrade
					// button to the main scene's real-coin icon.
					_tempFacilityItem.RefreshContent();                 
                    (mainPage as MainScene).PlayReceiveCurrencyAnimation(CurrencyData.GetSpriteByType(CurrencyData.Type.kRealCoin), _tempFacilityItem.buttonUpgrade.transform.position, (mainPage as MainScene).imageRealCoin.rectTransform.position, -1, SolneNo.Audio.AudioManager.Instance.LoadAudioClip("AudioClips/SFX/sound_6"));
                    _tempFacilityItem = null;
				}
				else
				{
					Debug.Log(request.url + " : " + request.apiErrorCode);
				}
				break;
            case DessertURL.FACILITY_UNLOCK_MENU:
                if (jsonNode["error_code"].AsInt == 0)
                {
                    // Rebuilds the list so the newly unlocked level shows its recipes instead of
                    // the unlock panel.
                    StartCoroutine(UpdateOrderContent());
				}
				else
				{
					Debug.Log(request.url + " : " + request.apiErrorCode);
				}
				break;
		}

		return RequestCallbackResult.Continue;
	}

	/// <summary>
	/// Asks for confirmation before dropping the running production; the popup named drop sends the
	/// request when confirmed.
	/// </summary>
	public void OnOrderDropClick()
	{
		if (_facilityInstanceData != null && _facilityInstanceData.productionData != null)
		{
			RecipeData recipeData = GameDataManager.Instance.GetRecipeDataByProduceItemId(_facilityInstanceData.productionData.itemId);

			PopupYesNo popupYesNo = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
			popupYesNo.title = string.Format(Localization.Get("lbl_DropOrder"), recipeData.name);
			popupYesNo.name = "drop";
			popupYesNo.popupResultButton = OnPopupButtonClick;
		}
	}

	/// <summary>
	/// Collects the finished production when it fits in the inventory. For example, with 95 of 100
	/// slots used, an output of 3 doubled to 6 gives 101, so the inventory-full popup opens
	/// instead.
	/// </summary>
	public void OnCollectButtonClick()
	{
        DessertAudio.Instance.PlayDefualtButtonClickSound();
		if (_facilityInstanceData.productionData != null)
		{
			var amount = (_facilityInstanceData.itemDouble) ? (_facilityInstanceData.productionData.amount * 2) : (_facilityInstanceData.productionData.amount);
		
			if (GameDataManager.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kInventory) + amount <= GameDataManager.Instance.userData.GetMaxSizeForStorageType(ItemData.StorageType.kInventory))
			{
                Dictionary<string, string> keyValue = new Dictionary<string, string>();
                keyValue.Add("facility_instance_id", _facilityInstanceData.id.ToString());
                // The request goes out, and local data is collected and broadcast at once without
                // waiting for the reply; BackToMenu runs on success.
                DessertRequest.Instance.CallAPI(DessertURL.FACILITY_COLLECT_API, keyValue, this, false, true, false);

                (mainPage as MainScene).mapController.DoInventoryCollectEffect(_facilityInstanceData.productionData.itemId);

                _facilityInstanceData.CollectProduct();
                SimpleBroadcastEvent.UserDataUpdated(GameDataManager.Instance.userData);
			}
			else
			{
				PopupRedirect popupRedirect = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
				popupRedirect.title = string.Format(Localization.Get("lblFullTitle"), Localization.Get("lblInventory"));
				popupRedirect.message = string.Format(Localization.Get("lblFullMsg"), Localization.Get("lblInventory"));
				popupRedirect.redirectText = Localization.Get("btnRedirect_Chinese");
				popupRedirect.redirectPage = "inventory";
				popupRedirect.popupResultButton = OnPopupButtonClick;
			}
		}
	}

	/// <summary>
	/// Opens the speed-up confirm priced at one unit per started 300 seconds with a minimum of 1,
	/// so a production at 0 seconds still costs 1.
	/// </summary>
	public void OnInstantCompleteClick()
	{
        DessertAudio.Instance.PlayDefualtButtonClickSound();
		int cost = Mathf.CeilToInt((float)remainTime / 300f);
		if (cost <= 0)
		{
			cost = 1;
		}

		PopupYesNo popupYesNo = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
		popupYesNo.title = Localization.Get("lblSpeedup");
		popupYesNo.price = cost;
		popupYesNo.priceType = CurrencyData.Type.kRealCoin;
		popupYesNo.popupResultButton = OnPopupButtonClick;
		popupYesNo.name = "instanceComplete";

        // In the tutorial confirm step, the tutorial is moved above the popup and then advanced.
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == Facility && Singleton<TutorialManager>.Instance.CurrentStep() == FacilityInstanceCompleteConfirm)
        {
            Singleton<TutorialManager>.Instance.OrderToTop();
            Singleton<TutorialManager>.Instance.TutorialNext();
        }
	}

	/// <summary>
	/// Handles the results of every popup this page opens, telling them apart by type and then by
	/// the name or redirectPage set when the popup was opened.
	/// </summary>
	public void OnPopupButtonClick(PopupPage popup, Button button)
	{
		if (popup.GetType() == typeof(PopupYesNo))
		{
			PopupYesNo popupYesNo = popup as PopupYesNo;
            if (button.name == "ButtonConfirm")
            {
                // In this tutorial step the price is taken locally with no request, and then the
                // page closes.
                if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == Facility && Singleton<TutorialManager>.Instance.CurrentStep() == FacilityInstanceCompleteConfirm2)
                {

                    GameDataManager.Instance.userData.realCoin -= popupYesNo.price;
                    SimpleBroadcastEvent.UserDataUpdated(GameDataManager.Instance.userData);

                    Singleton<TutorialManager>.Instance.TutorialNext();
                    ClosePage();
                }
                else
                {
                    if (popupYesNo.name == "upgradeRecipe")
                    {
                        // The coin check is local; a shortfall opens a redirect to the coin
                        // payment tab instead.
                        if (GameDataManager.Instance.userData.coin >= popupYesNo.price)
                        {
                            Dictionary<string, string> keyValue = new Dictionary<string, string>();
                            keyValue.Add("recipe_id", _tempFacilityItem.recipeData.id.ToString());
                            DessertRequest.Instance.CallAPI(DessertURL.FACILITY_UPGRADE_RECIPE, keyValue, this, true, true, true);
                        }
                        else
                        {
                            PopupRedirect popupRedirect = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
                            popupRedirect.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kCoin));
                            popupRedirect.redirectText = Localization.Get("btnRedirectPayment_Chinese");
                            popupRedirect.redirectPage = "payment_coin";
                            popupRedirect.popupResultButton = OnPopupButtonClick;
                        }
                    }
                    else if (popupYesNo.name == "drop")
                    {
                        Dictionary<string, string> keyValue = new Dictionary<string, string>();
                        keyValue.Add("facility_instance_id", _facilityInstanceData.id.ToString());
                        DessertRequest.Instance.CallAPI(DessertURL.FACILITY_DROP, keyValue, this, true, true, true);
                    }
                    else if (popupYesNo.name == "instanceComplete")
                    {
                        // The popup price is checked against real coin locally and is then sent as
                        // real_coin with the request.
                        if (GameDataManager.Instance.userData.realCoin >= popupYesNo.price)
                        {
                            Dictionary<string, string> keyValue = new Dictionary<string, string>();
                            keyValue.Add("facility_instance_id", _facilityInstanceData.id.ToString());
                            keyValue.Add("real_coin", popupYesNo.price.ToString());
                            DessertRequest.Instance.CallAPI(DessertURL.FACILITY_INSTANT_COMPLETE_API, keyValue, this, true, true, true);
                        }
                        else
                        {
                            PopupRedirect popupRedirect = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
                            popupRedirect.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kRealCoin));
                            popupRedirect.redirectText = Localization.Get("btnRedirectPayment_Chinese");
                            popupRedirect.redirectPage = "payment_gem";
                            popupRedirect.popupResultButton = OnPopupButtonClick;
                        }
                    }
                }
            }
            else if (button.name == "ButtonCancel")
            {
                // Cancel drops any pending recipe item.
                _tempFacilityItem = null;
            }
		}
		else if (popup.GetType() == typeof(PopupRedirect))
		{
			PopupRedirect popupRedirect = popup as PopupRedirect;
			if (button.name == "ButtonRedirect")
			{
				// redirectPage values containing payment open the payment page, on the real-coin
				// tab when they also contain gem and on the coin tab otherwise.
				if (popupRedirect.redirectPage.Contains("payment"))
				{
					InAppPaymentPage inAppPaymentPage = OpenPage(PageManager.pageResourcesPath + "InAppPaymentPage", PageTransitionAniType.PlayTogether, false) as InAppPaymentPage;
                    inAppPaymentPage.displayTap = (popupRedirect.redirectPage.Contains("gem")) ? (InAppPaymentPage.DisplayTab.REAL_COIN) : (InAppPaymentPage.DisplayTab.COIN);
				}
				else if (popupRedirect.redirectPage.Contains("inventory"))
				{
					OpenPage(PageManager.pageResourcesPath + "InventoryPage", PageTransitionAniType.PlayTogether, false);
				}
			}
		}
	}

    /// <summary>
    /// Event handler subscribed in Awake; plays the upgrade sound when a recipe upgrade request
    /// completes.
    /// </summary>
    public void OnRequestCompleteSetup(string url , Dictionary<string , string> parma)
    {
        if (url == DessertURL.FACILITY_UPGRADE_RECIPE)
        {
            DessertAudio.Instance.PlaySound("sound_28", 1f, false, true, null);
        }
    }
}
