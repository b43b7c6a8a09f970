using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// List row for one daily mission: its name, description, progress and rewards, and a claim
/// button while it can be claimed.
/// </summary>
public class DailyMissionItem : MonoBehaviour {
    // Parameters
    public Transform rewardContent;
    public Text textTitle;
    public Text textDescription;
    public Slider sliderProgressBar;
    public Text textProgress;
    public Button buttonClaim;
    public GameObject rewardItemGo;
    public Action<DailyMissionItem, Button> callback;

    DailyMissionData _dailyMissionData;
    public DailyMissionData dailyMissionData {
        get {
            return _dailyMissionData;
        }
        set {
            // Null is ignored, so the row keeps showing its previous data.
            if (value != null) {
                _dailyMissionData = value;
                StartCoroutine(UpdateContent());
            }
        }
    }

    IEnumerator UpdateContent() {
        foreach (Transform child in rewardContent) {
            Destroy(child.gameObject);
        }

        // Wait a frame so the old reward icons are gone before the new ones are added.
        yield return 0;

        textTitle.text = _dailyMissionData.name;
        textDescription.text = _dailyMissionData.description;
        sliderProgressBar.value = _dailyMissionData.progress / (float)_dailyMissionData.amount;
        textProgress.text = _dailyMissionData.progress + "/" + _dailyMissionData.amount;
        buttonClaim.gameObject.SetActive(_dailyMissionData.canClaim);

        foreach (RewardData rewardData in _dailyMissionData.listRewardData) {
            RewardItem rewardItem = Instantiate(rewardItemGo).GetComponent<RewardItem>();
            rewardItem.rewardData = rewardData;
            rewardItem.transform.SetParent(rewardContent, false);
        }
    }

    // Button event
    public void OnButtonClick(Button button) {
        if (callback != null)
            callback(this, button);
    }
}
