/*
 * Shows one achievement as a list row. Assigning a non-null achievementData starts a coroutine
 * that clears the old reward icons, waits a frame, and fills in the icon, title, requirement,
 * progress bar and claim button. It then adds one reward item per reward entry. Start looks up any
 * unassigned references by child path and resets the row's local rotation and scale. A click on
 * the claim button is passed to callback together with this row, so the owning page decides what
 * the claim does.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Dorretra.Network;
using SimpleJSON;
using SolneNo.UI_Page;

public class AchievementItem : MonoBehaviour {
    // Parameters
    public Image imageAchievementIcon;
    public Transform rewardContent;
    public Text textTitle;
    public Text textRequirement;
    public Slider sliderProgressBar;
    public Text textProgress;
    public Button buttonClaim;
    public GameObject rewardItemGo;
    /// <summary>
    /// Set by the owning page; OnButtonClick does nothing while it is null.
    /// </summary>
    public Action<AchievementItem, Button> callback;

    AchievementData _achievementData;
    public AchievementData achievementData {
        get {
            return _achievementData;
        }
        // A null value is ignored, so the row keeps showing its previous data and no refresh
        // starts.
        set {
            if (value != null) {
                _achievementData = value;
                StartCoroutine(UpdateContent());
            }
        }
    }

    void Start() {
        if (imageAchievementIcon == null) {
            imageAchievementIcon = this.transform.Find("ImageAchievementIcon").GetComponent<Image>();
        }
        if (rewardContent == null) {
            rewardContent = this.transform.Find("RewardContent");
        }
        if (textTitle == null) {
            textTitle = this.transform.Find("TextTitle").GetComponent<Text>();
        }
        if (textRequirement == null) {
            textRequirement = this.transform.Find("ImageRequirementBg/TextRequirement").GetComponent<Text>();
        }
        if (sliderProgressBar == null) {
            sliderProgressBar = this.transform.Find("SliderProgressBarBg").GetComponent<Slider>();
        }
        if (textProgress == null) {
            textProgress = this.transform.Find("SliderProgressBarBg/TextProgress").GetComponent<Text>();
        }
        if (buttonClaim == null) {
            buttonClaim = this.transform.Find("ButtonCliam").GetComponent<Button>();
        }

        // Resets rotation and scale so the row matches its parent's layout, whatever transform the
        // prefab carried.
        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    IEnumerator UpdateContent() {
        foreach (Transform child in rewardContent) {
            Destroy(child.gameObject);
        }

        // Destroy only takes effect at the end of the frame, so the wait lets old rewards
        // disappear before new ones are added.
        yield return 0;

        // Display information
        if (_achievementData.spriteIcon != null) {
            imageAchievementIcon.sprite = _achievementData.spriteIcon;
        } else {
            // With no sprite, the icon object is hidden rather than left showing an empty or stale
            // image.
            imageAchievementIcon.gameObject.SetActive(false);
        }
        textTitle.text = _achievementData.name;
        textRequirement.text = _achievementData.description;
        // Fraction of the requirement done, e.g. progress 3 of amount 10 gives 0.3 on the slider.
        sliderProgressBar.value = _achievementData.progress / (float)_achievementData.amount;
        textProgress.text = _achievementData.progress.ToString() + "/" + _achievementData.amount.ToString();
        // Claiming is enabled only when progress exactly equals amount, e.g. 10/10; 9/10 leaves
        // the button greyed.
        buttonClaim.interactable = _achievementData.progress == _achievementData.amount;
        // Once isCompleted is set, the claim button is hidden entirely, not just disabled.
        buttonClaim.gameObject.SetActive(!_achievementData.isCompleted);

        foreach (RewardData rewardData in _achievementData.listRewardData) {
            RewardItem rewardItem = Instantiate(rewardItemGo).GetComponent<RewardItem>();
            rewardItem.rewardData = rewardData;
            // Passing false keeps the prefab's local position and scale, so the layout group
            // places the icon.
            rewardItem.transform.SetParent(rewardContent, false);
        }

        yield return 0;
    }

    // Button event
    public void OnButtonClick(Button button) {
        if (callback != null)
            callback(this, button);
    }
}
