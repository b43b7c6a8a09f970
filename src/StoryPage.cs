/*
 * Plays a mission's story as a sequence of localized lines in a talking panel next to a staff
 * portrait. Assigning missionData picks the portrait and loads the lines, and each Next press
 * either finishes the line being typed or shows the next one. After the last line, the story is
 * recorded as shown in PlayerPrefs, the page closes, and storyFinishCallback receives the mission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneNo.UI_Page;
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;

public class StoryPage : SubPage
{
    public Image imageNpc;
    public UICharacter uiCharacter;
    public TalkingPanel talkingPanel;
    
    private List<string> listStoryString = new List<string>();
    private MissionData _missionData;
    private int currentStep;

    public MissionData missionData
    {
        get { return _missionData; }
        // Assigning a mission immediately builds the page content and shows the first line.
        set
        {
            _missionData = value;
            SetContent();
        }
    }

    public Action<MissionData> storyFinishCallback;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void SetContent()
    {
        StaffData staffData = Singleton<GameDataManager>.Instance.GetStaffDataById(_missionData.staffIconId);
        if (staffData != null)
        {
            // Staff below grade kA appear as the animated character, while kA and above use the
            // still illustration; if no staff matches the id, neither object is changed.
            if (staffData.grade < StaffData.Grade.kA)
            {
                uiCharacter.UpdateCharacter(staffData.id, staffData.id);
                uiCharacter.gameObject.SetActive(true);
                imageNpc.gameObject.SetActive(false);
            }
            else
            {
                imageNpc.sprite = staffData.GetIllustSprite();
                imageNpc.gameObject.SetActive(true);
                uiCharacter.gameObject.SetActive(false);
            }
        }

        // Lines are loaded under the key missionType_storyId.
        listStoryString = SolneNo.Localization.Localization.GetList(_missionData.missionType + "_" + _missionData.storyId);
        NextStep();
    }

    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);
        switch (button.name)
        {
            case "ButtonNext":
                NextStep();
                break;
        }
    }

    public void NextStep()
    {
        // A press while text is still being typed only completes that line and does not advance.
        if (talkingPanel.isUpdateText)
        {
            talkingPanel.SkipText();
            return;
        }
        if (currentStep < listStoryString.Count)
        {
            talkingPanel.InputText(listStoryString[currentStep], "");
            currentStep++;
        }
        else
        {
            // The key is missionType_storyId followed by "_StoryShowed", set to 1 and saved at
            // once.
            string missionPleyerPrefKey = _missionData.missionType + "_" + _missionData.storyId + "_StoryShowed";
            PlayerPrefs.SetInt(missionPleyerPrefKey, 1);
            PlayerPrefs.Save();
            ClosePage(PageTransitionAniType.PlayTogether);
            if (storyFinishCallback != null)
            {
                storyFinishCallback(_missionData);
            }
        }
    }
}
