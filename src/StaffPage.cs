/*
 * Shows the player's staff as a selectable list with a detail panel for the selected one, and
 * sends on-duty, off-duty and sell requests. Awake fills any unassigned references by path under a
 * "Content" child, maps skill rows to slots starting at 1, and starts UpdateContent, which
 * rebuilds the list from userData and selects the first row. Selection goes through
 * OnStaffItemClick into UpdateStaffDetail, which redraws the panel and the button states from
 * _staffItem. Button presses are dispatched by GameObject name in PageBtnClick, and server replies
 * arrive in ProcessRequestCallback, which refreshes the detail or removes the sold row. Several
 * steps also advance tutorial step 5 at fixed sub-steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SolneNo.Localization;
using SolneNo.UI_Page;
using Dorretra.Network;
using SimpleJSON;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class StaffPage : SubPage, IRequestCallBack
{
    public Transform staffListContent;
    public Transform staffSkillContent;
    public Image imageGrade;
    public Image imagePoster;
    public Text textStaffActiveCount;
    public Text textStaffName;
    public Text textLevel;
    public Text textPercent;
    public Text textSpeed;
    public Scrollbar scrollBarExp;
    public Button buttonOnDuty;
    public Button buttonOffDuty;
    public Button buttonFire;
    public Button buttonShowSpine;
    public Button buttonShowArt;
    public UICharacter uiCharacter;

    public GameObject staffItemGo;

    /// <summary>
    /// Currently selected list row. UpdateStaffDetail, the request handlers and the sell path all
    /// read the staff instance from it, so they need a selection to exist.
    /// </summary>
    private StaffItem _staffItem;

    /// <summary>
    /// Skill rows keyed by slot number starting at 1, matching the keys used by the staff's
    /// skillDataDic and unlockSkillDic.
    /// </summary>
    private Dictionary<int, StaffSkillItem> _dicStaffSkillItem;

    private bool _showArt;

    /// <summary>
    /// Switches the detail view between the still illustration (true) and the animated character
    /// (false); setting it toggles both objects so exactly one of them is visible.
    /// </summary>
    private bool showArt
    {
        get { return _showArt; }
        set
        {
            _showArt = value;
            imagePoster.gameObject.SetActive(value);
            uiCharacter.gameObject.SetActive(!value);
        }
    }
    
    protected override void Awake()
    {
        base.Awake();
        // Each reference below is looked up only when left unassigned, so inspector values take
        // precedence; the paths must match the page prefab's hierarchy, because Find returns null
        // otherwise and the lookup fails.
        Transform content = transform.Find("Content");
        if (staffListContent == null)
        {
            staffListContent = content.transform.Find("ImageStaffListBg/ScrollViewStaffList/Viewport/Content");
        }
        if (staffSkillContent == null)
        {
            staffSkillContent = content.transform.Find("ImageStaffDetailBg/VLayoutStaffDetail/");
        }
        if (imageGrade == null)
        {
            imageGrade = content.transform.Find("ImageStaffDetailBg/ImageGrade").GetComponent<Image>();
        }
        if(imagePoster == null)
        {
            imagePoster = content.transform.Find("ImagePoster").GetComponent<Image>();
        }
        if(textStaffActiveCount == null)
        {
            textStaffActiveCount = content.transform.Find("ImageStaffListBg/HLayoutText/TextStaffActiveCount").GetComponent<Text>();
        }
        if(textStaffName == null)
        {
            textStaffName = content.transform.Find("ImageStaffDetailBg/TextName").GetComponent<Text>();
        }
        if(textLevel == null)
        {
            textLevel = content.transform.Find("ImageStaffDetailBg/VLayoutStaffDetail/LevelContent/ScrollbarExp/ImageLevel/TextLevel").GetComponent<Text>();
        }
        if(textPercent == null)
        {
            textPercent = content.transform.Find("ImageStaffDetailBg/VLayoutStaffDetail/LevelContent/ScrollbarExp/TextPercent").GetComponent<Text>();
        }
        if(textSpeed == null)
        {
            textSpeed = content.transform.Find("ImageStaffDetailBg/VLayoutStaffDetail/StaffSpeed/DescContent/TextSpeedDesc/TextSpeed").GetComponent<Text>();
        }
        if(scrollBarExp == null)
        {
            scrollBarExp = content.transform.Find("ImageStaffDetailBg/VLayoutStaffDetail/LevelContent/ScrollbarExp").GetComponent<Scrollbar>();
        }
        if(buttonOnDuty == null)
        {
            buttonOnDuty = content.transform.Find("ButtonOnDuty").GetComponent<Button>();
        }
        if(buttonOffDuty == null)
        {
            buttonOffDuty = content.transform.Find("ButtonOffDuty").GetComponent<Button>();
        }
        if(buttonShowSpine == null)
        {
            buttonShowSpine = content.transform.Find("ButtonShowSpine").GetComponent<Button>();
        }
        if(buttonShowArt == null)
        {
            buttonShowArt = content.transform.Find("ButtonShowArt").GetComponent<Button>();
        }
        if(buttonFire == null)
        {
            buttonFire = content.transform.Find("ButtonFire").GetComponent<Button>();
        }
        if(uiCharacter == null)
        {
            uiCharacter = content.transform.Find("UICharacter").GetComponent<UICharacter>();
        }
        uiCharacter.SetAnimation("happy", false);

        if (staffItemGo == null)
        {
            staffItemGo = Resources.Load("Prefabs/Pages/StaffItem") as GameObject;
        }

        // Child order under staffSkillContent decides the slot: the first StaffSkillItem found
        // becomes slot 1, the second slot 2, and so on.
        if (_dicStaffSkillItem == null)
        {
            StaffSkillItem[] staffSkillArray = staffSkillContent.GetComponentsInChildren<StaffSkillItem>();
            _dicStaffSkillItem = new Dictionary<int, StaffSkillItem>();
            for (int i = 0; i < staffSkillArray.Length; i++)
            {
                _dicStaffSkillItem.Add(i + 1, staffSkillArray[i]);
            }
        }

        StartCoroutine(UpdateContent());
    }

    protected override void  Start()
    {
        base.Start();
        // Tutorial step 5 advances at sub-step 1 when the page starts; later sub-steps advance on
        // a row click (2), on going on duty (5) and on Back (6).
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 5 && Singleton<TutorialManager>.Instance.CurrentStep() == 1)
        {
            Singleton<TutorialManager>.Instance.TutorialNext();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    
    IEnumerator UpdateContent()
    {
        foreach (Transform child in staffListContent)
        {
            Destroy(child.gameObject);
        }
        // Destroy only takes effect at the end of the frame, so waiting one frame clears the old
        // rows before new ones are added and before GetChild(0) is read.
        yield return 0;

        foreach (StaffInstanceData staffInstanceData in Singleton<GameDataManager>.Instance.userData.listStaffInstance)
        {
            StaffItem staffItem = Instantiate(staffItemGo).GetComponent<StaffItem>();
            staffItem.staffInstnaceData = staffInstanceData;
            staffItem.callback = OnStaffItemClick;
            // A row is marked active when its instance is one of the values in dictActiveStaff.
            staffItem.active = (Singleton<GameDataManager>.Instance.userData.dictActiveStaff.ContainsValue(staffInstanceData));
            staffItem.transform.SetParent(staffListContent, false);
        }
        // Shown as active count over maximum, for example "2/3".
        textStaffActiveCount.text = Singleton<GameDataManager>.Instance.userData.dictActiveStaff.Count + "/" + Singleton<GameDataManager>.Instance.userData.maxStaffCount;
        // Only a build with no current selection picks a default, the first row; later rebuilds
        // leave _staffItem as it is.
        if (_staffItem == null)
        {
            OnStaffItemClick(staffListContent.GetChild(0).GetComponent<StaffItem>());
        }
        yield return 0;
    }

    void UpdateStaffDetail()
    {
        StaffInstanceData staffInstance = _staffItem.staffInstnaceData;
        StaffData staffData = staffInstance.staff;
        // Exp within the current level, reduced below for each unlocked skill slot by
        // GetLevelRequireExp of that slot number.
        int currentLevelExp = staffInstance.exp;
        int maxLevelExp = staffData.GetLevelRequireExp(staffInstance.level);
        // Slots beyond the staff's skill count are hidden; the others receive their skill data and
        // lock state.
        for (int i = 1; i <= _dicStaffSkillItem.Count; i++)
        {
            if (i <= staffData.skillDataDic.Count)
            {
                int skillSlot = i;
                StaffSkillData skillData = staffData.skillDataDic[i];
                var skillUnlock = staffInstance.unlockSkillDic.ContainsKey(skillSlot) && staffInstance.unlockSkillDic[skillSlot];
                if (skillUnlock)
                {
                    currentLevelExp -= (staffData.GetLevelRequireExp(skillSlot));
                }

                var item = _dicStaffSkillItem[skillSlot];
                item.staffSkill = skillData;
                item.isUnlock = skillUnlock;
                _dicStaffSkillItem[skillSlot].gameObject.SetActive(true);
            }
            else if (i > staffData.skillDataDic.Count)
            {
                _dicStaffSkillItem[i].gameObject.SetActive(false);
            }
        }

        showArt = false;
        imagePoster.sprite = staffData.GetIllustSprite();
        uiCharacter.UpdateCharacter(staffData.id, staffData.id);
        imageGrade.sprite = staffData.GetGradeSprite();
        textStaffName.text = staffData.name;
        textLevel.text = staffInstance.level.ToString();
        textSpeed.text = staffData.speed.ToString();

        // A requirement of 0 is shown as a full bar, which also avoids dividing by zero.
        // Otherwise, for example, exp 150 with a requirement of 200 and slot 1 unlocked needing 50
        // leaves 100, which shows as 50% with a bar size of 0.5.
        if (maxLevelExp == 0)
        {
            textPercent.text = "100%";
            scrollBarExp.size = 1;
        }
        else
        {
            textPercent.text = Mathf.RoundToInt((float) currentLevelExp/maxLevelExp*100f) + "%";
            scrollBarExp.size = (float) currentLevelExp/maxLevelExp;
        }
        
        // The art and animation toggles exist only for grade kA and above; because showArt was
        // just reset to false, only the art button appears at first.
        buttonShowArt.gameObject.SetActive(staffData.grade >= StaffData.Grade.kA && !showArt);
        buttonShowSpine.gameObject.SetActive(staffData.grade >= StaffData.Grade.kA && showArt);
        
        // GetStaffSlotId returns -1 for staff with no duty slot, and that value decides which of
        // the two duty buttons is shown.
        buttonOnDuty.gameObject.SetActive(Singleton<GameDataManager>.Instance.userData.GetStaffSlotId(staffInstance) == -1);
        buttonOffDuty.gameObject.SetActive(Singleton<GameDataManager>.Instance.userData.GetStaffSlotId(staffInstance) != -1);
        // Going on duty needs a free slot (active count below maxStaffCount), going off duty needs
        // more than one active staff so the last one cannot be removed, and firing is allowed only
        // when off duty.
        buttonOnDuty.interactable = (Singleton<GameDataManager>.Instance.userData.dictActiveStaff.Count <
                                     Singleton<GameDataManager>.Instance.userData.maxStaffCount &&
                                     Singleton<GameDataManager>.Instance.userData.GetStaffSlotId(staffInstance) == -1);
        buttonOffDuty.interactable = Singleton<GameDataManager>.Instance.userData.dictActiveStaff.Count > 1;
        buttonFire.interactable = (Singleton<GameDataManager>.Instance.userData.GetStaffSlotId(staffInstance) == -1);
    }

    public void OnStaffItemClick(StaffItem staffItem)
    {
        // The click sound and the tutorial check run even when the same row is clicked again; only
        // the reselection work is skipped.
        DessertAudio.Instance.PlayDefualtButtonClickSound();
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 5 && Singleton<TutorialManager>.Instance.CurrentStep() == 2)
        {
            Singleton<TutorialManager>.Instance.TutorialNext();
        }
        if(_staffItem == staffItem)
            return;
        // The previous row is deselected before switching so that only one row shows as selected.
        if(_staffItem != null)
            _staffItem.selected = false;
        _staffItem = staffItem;
        _staffItem.selected = true;
        UpdateStaffDetail();
    }

    public override  void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);
        // Cases match the clicked Button's GameObject name, so renaming a button in the prefab
        // silently drops its action.
        switch (button.name)
        {
            case "ButtonOnDuty":
                Dictionary<string, string> postDataOnDuty = new Dictionary<string, string>();
                // On-duty sends the instance id plus a free slot from GetAvaiableStaffSlotId,
                // while off-duty sends only the occupied slot to the same API. The UI is updated
                // in ProcessRequestCallback, not here.
                postDataOnDuty.Add("staff_instance_id", _staffItem.staffInstnaceData.id.ToString());
                postDataOnDuty.Add("slot_id", Singleton<GameDataManager>.Instance.userData.GetAvaiableStaffSlotId().ToString());
                Singleton<DessertRequest>.Instance.CallAPI(
                    DessertURL.STAFF_SET_ACTIVE_API, postDataOnDuty, this, true, true, true);
                if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 5 && Singleton<TutorialManager>.Instance.CurrentStep() == 5)
                {
                    Singleton<TutorialManager>.Instance.TutorialNext();
                }
                break;
            case "ButtonOffDuty":
                Dictionary<string, string> postDataOffDuty = new Dictionary<string, string>();
                postDataOffDuty.Add("slot_id", Singleton<GameDataManager>.Instance.userData.GetStaffSlotId(_staffItem.staffInstnaceData).ToString());
                Singleton<DessertRequest>.Instance.CallAPI(
                    DessertURL.STAFF_SET_ACTIVE_API, postDataOffDuty, this, true, true, true);
                break;
            case "ButtonBack":
                if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 5 && Singleton<TutorialManager>.Instance.CurrentStep() == 6)
                {
                    Singleton<TutorialManager>.Instance.TutorialNext();
                }
                ClosePage(PageTransitionAniType.PlayTogether);
                break;
            case "ButtonChangeCloth":
                // The cloth page receives the selected staff instance to work on.
                ClothPage clothPage = OpenPage(PageManager.pageResourcesPath + "ClothPage", PageTransitionAniType.PlayTogether, false) as ClothPage;
                clothPage.staffInstance = _staffItem.staffInstnaceData;
                break;
            case "ButtonFire":
                // Firing first asks for confirmation, showing the current coin and the coin after
                // adding the staff's sellPrice; the sale request itself is sent from
                // OnPopupButtonClick.
                PopupYesNo pop = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
                pop.title = Localization.Get("lblFireMsg");
                pop.priceType = CurrencyData.Type.kCoin;
                pop.SetCurrencyMessage(Singleton<GameDataManager>.Instance.userData.coin, Singleton<GameDataManager>.Instance.userData.coin+_staffItem.staffInstnaceData.staff.sellPrice);
                pop.popupResultButton = OnPopupButtonClick;
                break;
            case "ButtonShowArt":
            case "ButtonShowSpine":
                // Both toggle buttons share this case: the one pressed decides the new view, and
                // the pair then swap visibility.
                showArt = button.name == "ButtonShowArt";
                buttonShowArt.gameObject.SetActive(!showArt);
                buttonShowSpine.gameObject.SetActive(showArt);
                break;
            case "ButtonCombine":
                StaffCombinePage staffCombinePage = OpenPage(PageManager.pageResourcesPath + "StaffCombinePage", PageTransitionAniType.PlayTogether, false) as StaffCombinePage;
                // When combining finishes, OnCombineFinishCallback rebuilds the list from
                // userData.
                staffCombinePage.combineFinishCallback = OnCombineFinishCallback;
                break;
        }
    }

    public void OnCombineFinishCallback()
    {
        StartCoroutine(UpdateContent());
    }
    
    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        // Only the confirm button sends the sale request; any other button name sends nothing.
        switch (button.name)
        {
            case "ButtonConfirm":
                Dictionary<string, string> postData = new Dictionary<string, string>();
                postData.Add("staff_instance_id", _staffItem.staffInstnaceData.id.ToString());
                Singleton<DessertRequest>.Instance.CallAPI(
                    DessertURL.STAFF_SELL, postData, this, true, true, true);
                break;
        }
    }

    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
    {
        // Replies are told apart by request URL and acted on only when error_code is 0; every
        // reply returns Continue.
        switch (request.url)
        {
            case DessertURL.STAFF_SET_ACTIVE_API:
                if (jsonNode["error_code"].AsInt == 0)
                {
                    // Duty state is re-read from userData's slot lookup rather than from the
                    // response, then the detail and the active count are redrawn.
                    _staffItem.active = (Singleton<GameDataManager>.Instance.userData.GetStaffSlotId(_staffItem.staffInstnaceData) != -1);
                    UpdateStaffDetail();
                    textStaffActiveCount.text = Singleton<GameDataManager>.Instance.userData.dictActiveStaff.Count + "/" + Singleton<GameDataManager>.Instance.userData.maxStaffCount;
                }
                break;
            case DessertURL.STAFF_SELL:
                if (jsonNode["error_code"].AsInt == 0)
                {
                    // Removal runs as a coroutine so the destroyed row is gone before a new row is
                    // selected.
                    StartCoroutine(DeleteStaffItem());
                }
                break;
        }
        return RequestCallbackResult.Continue;
    }

    public void OnSubPageDestory()
    {
        // Replaces the selected row's instance with the one userData now holds under the same id,
        // then redraws the detail from it.
        _staffItem.staffInstnaceData =
            Singleton<GameDataManager>.Instance.userData.GetStaffInstanceById(_staffItem.staffInstnaceData.id);
        UpdateStaffDetail();
    }

    IEnumerator DeleteStaffItem()
    {
        // The instance is removed from userData and its row destroyed; _staffItem is cleared so
        // that OnStaffItemClick neither returns early nor touches the destroyed row.
        Singleton<GameDataManager>.Instance.userData.RemoveStaffInstance(_staffItem.staffInstnaceData);
        Destroy(_staffItem.gameObject);
        _staffItem = null;
        // Waiting one frame lets the destroy finish, so GetChild(0) returns a remaining row.
        yield return 0;
        OnStaffItemClick(staffListContent.GetChild(0).GetComponent<StaffItem>());
    }
}
