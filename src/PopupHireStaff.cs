/*
 * Shows a candidate staff member and reports the player's hire or refuse choice to
 * popupResultButton. Hire buttons report at once. Refuse buttons first open a yes/no popup, and
 * the original refuse button is reported only when that popup's confirm button is pressed. Buttons
 * are recognised by substrings of their names.
 */
using SolneNo.Localization;
using SolneNo.UI_Page;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PopupHireStaff : PopupPage
{
    public Sprite coinSprite;
    public Sprite realCoinSprite;

    public Text textName;
    public Text textDesc;
    public Text textPrice;
    public Image imagePrice;

    public Transform staffSkillContent;

    public UICharacter uiCharacter;

    private Dictionary<int, StaffSkillItem> _dicStaffSkillItem;

    public StaffData staffData;

    private Button _button;

    protected override void Awake()
    {
        base.Awake();
        if(_dicStaffSkillItem == null)
        {
            // Only active StaffSkillItem components are found, and they are keyed from 1 in
            // hierarchy order; for example, three slots become keys 1, 2 and 3.
            StaffSkillItem[] skillItem = staffSkillContent.GetComponentsInChildren<StaffSkillItem>();
            _dicStaffSkillItem = new Dictionary<int, StaffSkillItem>();
            for (int i = 0; i < skillItem.Length; i++)
            {
                _dicStaffSkillItem.Add(i + 1, skillItem[i]);
            }
        }
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    public void UpdateContent(StaffData _staffData, SkeletonDataAsset _head, SkeletonDataAsset _body)
    {
        staffData = _staffData;

        textName.text = staffData.name;
        // The skeleton assets come from the caller, not from staffData.
        uiCharacter.UpdateCharacter(_head, _body);
    }

    public override void ButtonClick(Button button)
    {
        base.ButtonClick(button);
        // Hire is tested first, so a name containing both "Hire" and "Refuse" counts as hire.
        if (button.name.Contains("Hire"))
        {
            if (popupResultButton != null)
            {
                popupResultButton(this, button);
            }
        }
        else if(button.name.Contains("Refuse"))
        {
            // The refuse button is kept so the confirmation can report it, rather than the yes/no
            // popup's own button.
            _button = button;

            PopupYesNo popupYesNo = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f) as PopupYesNo;
            popupYesNo.title = Localization.Get("lblRejectHireStaffMsg");
            popupYesNo.popupResultButton = OnPopupButtonClick;
        }
    }

    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        // Any other button in the yes/no popup reports nothing, leaving this popup open.
        if (button.name.Contains("ButtonConfirm"))
        {
            if (popupResultButton != null)
            {
                popupResultButton(this, _button);
            }
        }
    }
}
