/*
 * Draws one mission row: staff icon, level lock, progress bar, a countdown for time-limited
 * missions and an optional new or complete tag. Assigning missionData redraws the row at once, and
 * while the countdown object is active Update refreshes the remaining time every frame; a click is
 * forwarded through onItemclicked.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MainMissionItem : MonoBehaviour
{
    public Image iconImage;
    public Slider progressSlider;
    public GameObject lockObj;
    public Text unlockLvText;
    public GameObject timeLimitObj;
    public Text reaminTimeText;
    public Image imageSelected;

    public bool showTag;
    public Sprite spriteNewTag;
    public Sprite spriteCompleteTag;
    public Image imageTag;

    private MissionData _missionData;
    public Action<MainMissionItem> onItemclicked;

    /// <summary>
    /// Setting the mission is what draws the row; UpdateContent reads _missionData without a null
    /// check.
    /// </summary>
    public MissionData missionData
    {
        set
        {
            _missionData = value;
            UpdateContent();
        }
        get
        {
            return _missionData;
        }
    }

    /// <summary>
    /// Write-only: it toggles the highlight image and keeps no state.
    /// </summary>
    public bool isSelected
    {
        set
        {
            imageSelected.gameObject.SetActive(value);
        }
    }

    void Start()
    {
	
    }

    void Update()
    {
        if (timeLimitObj.activeSelf)
        {
            UpdateReaminTime();
        }
    }

    public void UpdateContent()
    {
        StaffData staffData = Singleton<GameDataManager>.Instance.GetStaffDataById(_missionData.staffIconId);
        if (staffData != null)
        {
            iconImage.sprite = staffData.spriteIcon;
        }
        if (Singleton<GameDataManager>.Instance.userData.level < _missionData.unlockLv)
        {
            lockObj.SetActive(true);
            unlockLvText.text = "Lv" + _missionData.unlockLv;
        }
        else
        {
            lockObj.SetActive(false);
        }
        // Exact type match, so a subclass of TimeLimitMissionData gets no countdown. This is the
        // only place timeLimitObj is switched on, which is what keeps the cast in UpdateReaminTime
        // valid.
        if (_missionData.GetType() == typeof(TimeLimitMissionData))
        {
            TimeLimitMissionData tmData = (TimeLimitMissionData)_missionData;

            progressSlider.value = tmData.GetProgress();

            timeLimitObj.SetActive(true);
        }
        else
        {
            progressSlider.value = _missionData.GetProgress();
            timeLimitObj.SetActive(false);
        }

        // The new tag takes precedence over the complete tag; both need showTag and an unlocked
        // mission, so a locked row never shows a tag.
        if (showTag && Singleton<GameDataManager>.Instance.userData.level >= missionData.unlockLv && missionData.HasNewTag())
        {
            imageTag.gameObject.SetActive(true);
            imageTag.sprite = spriteNewTag;
            imageTag.SetNativeSize();
        }
        else if(showTag && Singleton<GameDataManager>.Instance.userData.level >= missionData.unlockLv && (missionData.GetUnclaimedSubmissionCount() > 0 || missionData.IsFinish()))
        {
            imageTag.gameObject.SetActive(true);
            imageTag.sprite = spriteCompleteTag;
            imageTag.SetNativeSize();
        }
        else
        {
            imageTag.gameObject.SetActive(false);
        }
    }

    public void OnItemClicked()
    {
        if (onItemclicked != null)
        {
            onItemclicked(this);
        }
    }

    public void UpdateReaminTime()
    {
        // Only called while timeLimitObj is active, which UpdateContent allows only for
        // TimeLimitMissionData.
        TimeLimitMissionData tmData = (TimeLimitMissionData)_missionData;

        // Seconds left, measured against GameDataManager.serverTime rather than the device clock.
        double endTime = tmData.endAt - Singleton<GameDataManager>.Instance.serverTime;

        TimeSpan ts = TimeSpan.FromSeconds(endTime);

        // Whole hours are read from TotalHours, so 26 hours left shows "26h"; under one minute, or
        // past the end, shows "1m".
        if (ts.TotalHours >= 1)
        {
            reaminTimeText.text = (int)ts.TotalHours + "h";
        }
        else
        {
            if (ts.Minutes > 0)
            {
                reaminTimeText.text = ts.Minutes + "m";
            }
            else
            {
                reaminTimeText.text = "1m";
            }
        }
    }
}
