/*
 * A Unity UI row that shows one recipe: assigning recipeData looks up the produced item, the
 * player's stock of it and the player's record for the recipe through the GameDataManager
 * singleton, then fills in texts, sprites and requirement icons. A recipe the player holds a
 * record for shows the production panel (level, exp bar, earnings, duration); one without a record
 * shows the lock panel with either an unlock button or the prerequisite recipe condition. Each
 * user-data broadcast calls RefreshContent, which redraws only stock, panels and numbers, so
 * recipeData has to be assigned before the first broadcast reaches the row. Clicks are routed by
 * button name to the order, unlock or upgrade callback, each receiving this row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SolneNo.UI_Page;
using UnityEngine.EventSystems;

public class FacilityItem : MonoBehaviour
{
    /// <summary>
    /// Every reference below may be set in the Inspector; any left null is found by child path in
    /// Start.
    /// </summary>
    public Text textName;
    public Text textStockAmount;
    public Image imageMission;

    public Button buttonUpgrade;

    public Image imageIcon;
    public Text textAmount;
    public Transform recipeContent;

    public GameObject simpleIconBaseGO;

    public Transform requireItemContent;
    public Slider sliderExp;
    public Text textRecipeLv;
    public Text textRecipeExp;

    public Text textEarnExp;
    public Image imageEarnPriceType;
    public Text textEarnPrice;

    public Text textDuration;

    public Transform remainBuff;

    public Button buttonOrder;

    public Transform lockContent;
    public Button buttonUnlock;
    public Image imageUnlockPriceType;
    public Text textUnlockPrice;
    public Transform unlockCondition;
    public Text textUnlockRecipeName;
    public Text textUnlockRecipeLv;

    /// <summary>
    /// Skill-adjusted recipe time, recomputed by UpdateContent and RefreshContent; the duration
    /// text shows the unadjusted _recipeData.duration instead.
    /// </summary>
    [HideInInspector]
    public int duration;

    private RecipeData _recipeData;
    /// <summary>
    /// Result of the most recent canOrder assignment.
    /// </summary>
    private bool _canOrder;

    /// <summary>
    /// Icons currently parented under requireItemContent, kept so UpdateContent can destroy them
    /// before building a new set.
    /// </summary>
    public List<SimpleIconBase> listRequireItem = new List<SimpleIconBase>();
    /// <summary>
    /// Assigning runs the full UpdateContent, so setting the same recipe again still rebuilds every
    /// requirement icon.
    /// </summary>
    public RecipeData recipeData
    {
        get
        {
            return _recipeData;
        }
        set
        {
            _recipeData = value;
            UpdateContent();
        }
    }

    /// <summary>
    /// Write-only. Assigning true enables the order button only if a recipe is set and each
    /// requirement is covered by the owned amount (lockAmount is not counted); assigning false
    /// disables it unconditionally.
    /// </summary>
    public bool canOrder
    {
        set
        {
            if (value)
            {
                // Starts true only when a recipe is set, so a recipe whose dictRequirement is
                // empty stays orderable.
                _canOrder = _recipeData != null;
                if (_recipeData != null)
                {
                    foreach (KeyValuePair<int, int> pair in _recipeData.dictRequirement)
                    {
                        ItemInstanceData itemInstanceData = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(pair.Key);
                        int amount = itemInstanceData == null ? 0 : itemInstanceData.amount;
                        // A missing item record fails even for a requirement of 0. Example:
                        // requirement {5: 3} with an owned amount of 2 gives 3 > 2, so ordering is
                        // off.
                        if (itemInstanceData == null || pair.Value > amount)
                        {
                            _canOrder = false;
                        }
                    }
                }
                buttonOrder.interactable = _canOrder;
            }
            else
            {
                buttonOrder.interactable = value;
            }
        }
    }

    /// <summary>
    /// Write-only switch for the remaining-buff badge.
    /// </summary>
    public bool hasRemainBuff
    {
        set
        {
            remainBuff.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Invoked from OnButtonClick with this row; a null callback is skipped.
    /// </summary>
    public System.Action<FacilityItem> orderCallback;
    public System.Action<FacilityItem> unlockCallback;
    public System.Action<FacilityItem> upgradeCallback;

    private void Awake()
    {
        // Paired with the removal in OnDestroy so a destroyed row no longer receives user-data
        // updates.
        SimpleBroadcastEvent.eventOnUserDataUpdate += OnUserDataUpdate;
    }

    private void Start()
    {
        // Lookups depend on earlier ones (textAmount sits under imageIcon, the recipe parts under
        // recipeContent, the unlock parts under lockContent and buttonUnlock), so their order
        // matters. Start runs after Awake, so if recipeData is assigned before the row's first
        // frame, these fields need Inspector values.
        if (textName == null)
        {
            textName = transform.Find("TextName").GetComponent<Text>();
        }
        if (textStockAmount == null)
        {
            textStockAmount = transform.Find("ImageStock/TextStockAmount").GetComponent<Text>();
        }
        if (imageMission == null)
        {
            imageMission = transform.Find("ImageMission").GetComponent<Image>();
        }
        if (buttonUpgrade == null)
        {
            buttonUpgrade = transform.Find("ButtonUpgrade").GetComponent<Button>();
        }
        if (imageIcon == null)
        {
            imageIcon = transform.Find("ImageIcon").GetComponent<Image>();
        }
        if (textAmount == null)
        {
            textAmount = imageIcon.transform.Find("TextAmount").GetComponent<Text>();
        }
        if (recipeContent == null)
        {
            recipeContent = transform.Find("RecipeContent");
        }
        if (requireItemContent == null)
        {
            requireItemContent = recipeContent.transform.Find("RequireItemContent");
        }
        if (sliderExp == null)
        {
            sliderExp = recipeContent.transform.Find("SliderRecipeLevelExp").GetComponent<Slider>();
        }
        if (textRecipeLv == null)
        {
            textRecipeLv = sliderExp.transform.Find("TextLevel").GetComponent<Text>();
        }
        if (textRecipeExp == null)
        {
            textRecipeExp = sliderExp.transform.Find("TextExp").GetComponent<Text>();
        }
        if (textEarnExp == null)
        {
            textEarnExp = recipeContent.transform.Find("ExpPriceContent/Exp/TextExp").GetComponent<Text>();
        }
        if (imageEarnPriceType == null)
        {
            imageEarnPriceType = recipeContent.transform.Find("ExpPriceContent/Price/ImagePriceType").GetComponent<Image>();
        }
        if (textEarnPrice == null)
        {
            textEarnPrice = recipeContent.transform.Find("ExpPriceContent/Price/TextPrice").GetComponent<Text>();
        }
        if (textDuration == null)
        {
            textDuration = recipeContent.transform.Find("HLayoutGroup_Duration/TextDuration").GetComponent<Text>();
        }
        if (remainBuff == null)
        {
            remainBuff = recipeContent.transform.Find("ImageRemainBuffBg");
        }
        if (buttonOrder == null)
        {
            buttonOrder = recipeContent.transform.Find("ButtonOrder").GetComponent<Button>();
        }

        if (lockContent == null)
        {
            lockContent = transform.Find("LockContent");
        }
        if (buttonUnlock == null)
        {
            buttonUnlock = lockContent.transform.Find("ButtonUnlock").GetComponent<Button>();
        }
        if (imageUnlockPriceType == null)
        {
            imageUnlockPriceType = buttonUnlock.transform.Find("ImageIcon").GetComponent<Image>();
        }
        if (textUnlockPrice == null)
        {
            textUnlockPrice = buttonUnlock.transform.Find("TextPrice").GetComponent<Text>();
        }
        if (unlockCondition == null)
        {
            unlockCondition = lockContent.transform.Find("UnlockCondition");
        }
        if (textUnlockRecipeName == null)
        {
            textUnlockRecipeName = unlockCondition.Find("HLayoutGroup_RecipeName/TextRecipeName").GetComponent<Text>();
        }
        if (textUnlockRecipeLv == null)
        {
            textUnlockRecipeLv = unlockCondition.Find("HLayoutGroup_RecipeLevel/TextRecipeLevel").GetComponent<Text>();
        }
        // Forces identity rotation and unit scale on the row regardless of how it was parented.
        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    private void Update()
    {
        
    }

    private void OnDestroy()
    {
        SimpleBroadcastEvent.eventOnUserDataUpdate -= OnUserDataUpdate;
    }

    /// <summary>
    /// The argument is ignored; RefreshContent reads current data through the singleton.
    /// </summary>
    private void OnUserDataUpdate(UserData userData)
    {
        RefreshContent();
    }

    /// <summary>
    /// Full redraw: a null recipeInstanceData marks the recipe as locked and decides which panel
    /// and which branch below are used.
    /// </summary>
    private void UpdateContent()
    {
        ItemData producedItemData = Singleton<GameDataManager>.Instance.GetItemDataById(_recipeData.produceItemId);
        ItemInstanceData producedItemInstanceData = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(_recipeData.produceItemId);
        RecipeInstanceData recipeInstanceData = Singleton<GameDataManager>.Instance.userData.GetRecipeInstanceDataById(_recipeData.id);
        textName.text = _recipeData.name;
        // Stock counts both owned and locked amounts: amount 4 and lockAmount 2 give "x6"; no
        // record gives "x0".
        textStockAmount.text = producedItemInstanceData != null ? "x" + (producedItemInstanceData.amount + producedItemInstanceData.lockAmount).ToString() : "x0";
        imageIcon.sprite = _recipeData.produceItem.spriteIcon;
        textAmount.text = "x" + _recipeData.produceAmount.ToString();

        // Requirement icons from an earlier call are destroyed, then a fresh set is instantiated
        // and appended to listRequireItem under requireItemContent.
        foreach (SimpleIconBase oldIcon in listRequireItem)
        {
            if (oldIcon != null)
            {
                Destroy(oldIcon.gameObject);
            }
        }
        listRequireItem.Clear();
        foreach (KeyValuePair<int, int> pair in _recipeData.dictRequirement)
        {
            ItemInstanceData itemInstanceData = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(pair.Key);
            int amount = itemInstanceData == null ? 0 : itemInstanceData.amount;
            // Each icon shows the owned amount against the required amount for one requirement.
            SimpleIconBase simpleIconBase = Instantiate(simpleIconBaseGO).GetComponent<SimpleIconBase>();
            simpleIconBase.iconData = Singleton<GameDataManager>.Instance.GetItemDataById(pair.Key);
            simpleIconBase.SetAmount(amount, pair.Value);
            simpleIconBase.transform.SetParent(requireItemContent, false);
            listRequireItem.Add(simpleIconBase);
            EventTrigger eventTrigger = simpleIconBase.imageIcon.GetComponent<EventTrigger>();
            if (eventTrigger == null)
            {
                eventTrigger = simpleIconBase.imageIcon.gameObject.AddComponent<EventTrigger>();
            }
            // Drops any entries the instantiated icon's EventTrigger already carries, so only the
            // tooltip registered next remains.
            eventTrigger.triggers.Clear();
            ((MainScene)(object)Singleton<PageManager>.Instance.currMainPage).RegistItemDataTooltip(eventTrigger, pair.Key);
        }
        // Exactly one of the production and lock panels is visible.
        recipeContent.gameObject.SetActive(recipeInstanceData != null);
        lockContent.gameObject.SetActive(recipeInstanceData == null);

        duration = Singleton<GameDataManager>.Instance.userData.GetAfterSkillRecipeDuration(_recipeData);

        if (recipeInstanceData != null)
        {
            // Upgrade is offered once exp reaches requireExp.
            buttonUpgrade.gameObject.SetActive(recipeInstanceData.exp >= recipeInstanceData.requireExp);
            textRecipeLv.text = "Lv" + recipeInstanceData.level.ToString();
            // Exp above requireExp yields a ratio over 1, which the Slider clamps to its maxValue.
            sliderExp.value = (float)recipeInstanceData.exp / (float)recipeInstanceData.requireExp;
            // Displayed exp is capped at the requirement: exp 130 with requireExp 100 shows
            // "100/100"; exp 80 shows "80/100".
            if (recipeInstanceData.exp > recipeInstanceData.requireExp)
            {
                textRecipeExp.text = recipeInstanceData.requireExp.ToString() + "/" + recipeInstanceData.requireExp.ToString();
            }
            else
            {
                textRecipeExp.text = recipeInstanceData.exp.ToString() + "/" + recipeInstanceData.requireExp.ToString();
            }
            // Skill-adjusted base exp times the level multiplier, rounded by Mathf.RoundToInt,
            // which sends halves to the even integer: 10 × 1.25 = 12.5 shows "12".
            textEarnExp.text = Mathf.RoundToInt(Singleton<GameDataManager>.Instance.userData.GetAfterSkillEarnExp(_recipeData.exp) * Singleton<GameDataManager>.Instance.GetReciptLevelExpMultiplyByIndex(recipeInstanceData.level)).ToString();
            imageEarnPriceType.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kCoin);
            // Same scheme for coins, starting from the produced item's price.
            textEarnPrice.text = Mathf.RoundToInt(Singleton<GameDataManager>.Instance.userData.GetAfterSkillEarnCoin(producedItemData.price) * Singleton<GameDataManager>.Instance.GetReciptLevelIncomeMultiplyByIndex(recipeInstanceData.level)).ToString();
            // Seconds become a DateTime from their tick count and are formatted; under an hour
            // uses minutes and seconds only: 90 gives "01:30", 3725 gives "01:02:05".
            textDuration.text = new DateTime(TimeSpan.FromSeconds(_recipeData.duration).Ticks).ToString(_recipeData.duration >= 3600 ? "HH:mm:ss" : "mm:ss");

            // The mission marker is keyed by the recipe id as a string; the locked branch passes a
            // different first argument.
            imageMission.gameObject.SetActive(Singleton<GameDataManager>.Instance.userData.ShowMissionImage(3, _recipeData.id.ToString()));
        }
        else
        {
            // A locked recipe is never upgradeable.
            buttonUpgrade.gameObject.SetActive(false);
            bool checkRequestRecipe = false;
            RecipeData requestRecipeData = Singleton<GameDataManager>.Instance.GetRecipeDataById(_recipeData.unlockRequireRecipeId);
            RecipeInstanceData requestRecipeInstanceData = Singleton<GameDataManager>.Instance.userData.GetRecipeInstanceDataById(_recipeData.unlockRequireRecipeId);
            // Unlocking is offered only when the prerequisite recipe is held at or above the
            // required level: required Lv3 with the prerequisite at Lv2 shows the condition panel
            // instead of the button, as does having no prerequisite record.
            if (requestRecipeInstanceData != null && requestRecipeInstanceData.level >= _recipeData.unlockRequireRecipeLv)
            {
                checkRequestRecipe = true;
            }

            buttonUnlock.gameObject.SetActive(checkRequestRecipe);
            unlockCondition.gameObject.SetActive(!checkRequestRecipe);
            imageUnlockPriceType.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kCoin);
            textUnlockPrice.text = _recipeData.unlockPrice.ToString();
            // The prerequisite name is filled only when the player holds that recipe; otherwise it
            // stays blank.
            textUnlockRecipeName.text = requestRecipeInstanceData != null ? requestRecipeData.name : string.Empty;
            // A required level of -1 leaves the level text empty.
            textUnlockRecipeLv.text = _recipeData.unlockRequireRecipeLv != -1 ? "Lv" + _recipeData.unlockRequireRecipeLv.ToString() : string.Empty;

            imageMission.gameObject.SetActive(Singleton<GameDataManager>.Instance.userData.ShowMissionImage(1, _recipeData.id.ToString()));
        }
    }

    /// <summary>
    /// Partial redraw run on every user-data broadcast: updates stock, panels, level, exp,
    /// earnings, duration and unlock state, but leaves name, icons, requirement icons, currency
    /// sprites, unlock price, condition texts and the mission marker as the last UpdateContent set
    /// them.
    /// </summary>
    public void RefreshContent()
    {
        ItemData producedItemData = Singleton<GameDataManager>.Instance.GetItemDataById(_recipeData.produceItemId);
        ItemInstanceData producedItemInstanceData = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(_recipeData.produceItemId);
        RecipeInstanceData recipeInstanceData = Singleton<GameDataManager>.Instance.userData.GetRecipeInstanceDataById(_recipeData.id);
        textStockAmount.text = producedItemInstanceData != null ? "x" + (producedItemInstanceData.amount + producedItemInstanceData.lockAmount).ToString() : "x0";
        recipeContent.gameObject.SetActive(recipeInstanceData != null);
        lockContent.gameObject.SetActive(recipeInstanceData == null);

        duration = Singleton<GameDataManager>.Instance.userData.GetAfterSkillRecipeDuration(_recipeData);

        if (recipeInstanceData != null)
        {
            buttonUpgrade.gameObject.SetActive(recipeInstanceData.exp >= recipeInstanceData.requireExp);
            textRecipeLv.text = "Lv" + recipeInstanceData.level.ToString();
            sliderExp.value = (float)recipeInstanceData.exp / (float)recipeInstanceData.requireExp;
            if (recipeInstanceData.exp > recipeInstanceData.requireExp)
            {
                textRecipeExp.text = recipeInstanceData.requireExp.ToString() + "/" + recipeInstanceData.requireExp.ToString();
            }
            else
            {
                textRecipeExp.text = recipeInstanceData.exp.ToString() + "/" + recipeInstanceData.requireExp.ToString();
            }
            textEarnExp.text = Mathf.RoundToInt(Singleton<GameDataManager>.Instance.userData.GetAfterSkillEarnExp(_recipeData.exp) * Singleton<GameDataManager>.Instance.GetReciptLevelExpMultiplyByIndex(recipeInstanceData.level)).ToString();
            textEarnPrice.text = Mathf.RoundToInt(Singleton<GameDataManager>.Instance.userData.GetAfterSkillEarnCoin(producedItemData.price) * Singleton<GameDataManager>.Instance.GetReciptLevelIncomeMultiplyByIndex(recipeInstanceData.level)).ToString();
            textDuration.text = new DateTime(TimeSpan.FromSeconds(_recipeData.duration).Ticks).ToString(_recipeData.duration >= 3600 ? "HH:mm:ss" : "mm:ss");
        }
        else
        {
            // Same unlock check as UpdateContent, without re-reading the prerequisite's recipe
            // data.
            bool checkRequestRecipe = false;
            RecipeInstanceData requestRecipeInstanceData = Singleton<GameDataManager>.Instance.userData.GetRecipeInstanceDataById(_recipeData.unlockRequireRecipeId);
            if (requestRecipeInstanceData != null && requestRecipeInstanceData.level >= _recipeData.unlockRequireRecipeLv)
            {
                checkRequestRecipe = true;
            }

            buttonUnlock.gameObject.SetActive(checkRequestRecipe);
            unlockCondition.gameObject.SetActive(!checkRequestRecipe);
        }
    }

    /// <summary>
    /// Routing depends on the clicked button's GameObject name, so renaming a button silently stops
    /// its callback; names outside the three cases do nothing.
    /// </summary>
    public void OnButtonClick(Button button)
    {
        switch (button.name)
        {
            case "ButtonOrder":
                if (orderCallback != null)
                {
                    orderCallback(this);
                }
                break;
            case "ButtonUnlock":
                if (unlockCallback != null)
                {
                    unlockCallback(this);
                }
                break;
            case "ButtonUpgrade":
                if (upgradeCallback != null)
                {
                    upgradeCallback(this);
                }
                break;
        }
    }
}
