/*
 * Shows the daily login rewards, one DailyLoginItem per day. Assigning a non-null dailyLoginData
 * rebuilds the list, giving each item the player's progress, and the item for the current day
 * calls SetPlayedFinish when its animation ends. The back button closes the page only after that
 * call. After building the list, PlayerPrefs records under this data's id that the page was shown,
 * along with the current day of the month.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dorretra.Network;
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class DailyLoginPage : SubPage {
    // Parameters
    public Transform content;
    public GameObject dailyLoginItemGo;

    DailyLoginData _dailyLoginData;
    public DailyLoginData dailyLoginData {
        get {
            return _dailyLoginData;
        }
        set {
            if (value != null) {
                _dailyLoginData = value;
                StartCoroutine(UpdateContent());
            }
        }
    }

    /// <summary>
    /// Set only by a day item whose finish animation has ended; until then the back button does
    /// nothing.
    /// </summary>
    bool playedFinish = false;
    
    protected override void Awake() {
        base.Awake();

        if (content == null) {
            content = this.transform.Find("ImageBg/ScrollView/Viewport/Content");
        }
    }

    protected override void Start() {
        base.Start();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    protected override void Update() {
        base.Update();
    }

    // Button event
    public override void PageBtnClick(Button button) {
        base.PageBtnClick(button);

        switch (button.name) {
            case "ButtonBack":

            if (playedFinish) {
                ClosePage(PageTransitionAniType.PlayTogether);
            }

            break;
        }
    }

    // Content function
    IEnumerator UpdateContent() {
        foreach (Transform child in content) {
            Destroy(child.gameObject);
        }

        yield return 0;

        if (_dailyLoginData != null) {
            // Each key is a day number and its value holds that day's rewards.
            foreach(KeyValuePair<int, List<DailyLoginRewardData>> keyValuePair in _dailyLoginData.dictDailyLoginRewardData) {
                List<DailyLoginRewardData> listDailyLoginRewardData = keyValuePair.Value;
                int day = keyValuePair.Key;
                
                DailyLoginItem rewardItem = Instantiate(dailyLoginItemGo).GetComponent<DailyLoginItem>();
                rewardItem.UpdateContent(_dailyLoginData.progress, day, listDailyLoginRewardData);
                rewardItem.transform.SetParent(content, false);
                // Every item gets the callback, but only the one that plays its finish animation
                // invokes it.
                rewardItem.callback = SetPlayedFinish;
            }

            // Show only once a day
            PlayerPrefs.SetInt("DailyLoginNotShowToday_" + _dailyLoginData.id.ToString(), 1);
            // Only the day of the month is saved, e.g. 15, not the full date.
            PlayerPrefs.SetInt("DailyLoginNotShowTodayDate_" + _dailyLoginData.id.ToString(), System.DateTime.Now.Day);
            // Writes the preferences to storage now rather than waiting for the application to
            // quit.
            PlayerPrefs.Save();
        }

        yield return 0;
    }

    public void SetPlayedFinish () {
        playedFinish = true;
    }
}
