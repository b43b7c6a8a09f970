/*
 * Shows the food street reward list from user data in RewardItem slots already placed in the
 * prefab. Every button press is forwarded to popupResultButton, and the confirm button also fades
 * the popup out.
 */
using System.Collections.Generic;
using SolneNo.Localization;
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PopupFoodStreetReward : PopupPage
{
    public Transform rewardContent;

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

    /// <summary>
    /// Fills the reward slots placed under rewardContent with the chest's rewards; spare slots hide.
    /// </summary>
    public override void UpdateContent()
    {
        List<RewardData> rewards = Singleton<GameDataManager>.Instance.userData.foodStreetData.listRewardData;
        // Passing true includes inactive slots, so slots hidden by an earlier call are found
        // again. Rewards past the slot count are not shown; for example, 3 slots with 5 rewards
        // shows the first 3.
        RewardItem[] slots = rewardContent.GetComponentsInChildren<RewardItem>(true);
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i].gameObject.SetActive(i < rewards.Count);
            if (i < rewards.Count)
            {
                slots[i].rewardData = rewards[i];
            }
        }
    }

    public override void ButtonClick(Button button)
    {
        base.ButtonClick(button);

        // The listener hears each button, including confirm, before FadeOut starts.
        if (popupResultButton != null)
        {
            popupResultButton(this, button);
        }

        if (button.name == "ButtonConfirm")
        {
            FadeOut();
        }
    }
}
