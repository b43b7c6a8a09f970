/*
 * Displays one sub-mission row: its requirement, its progress as "(progress/amount)", and only the
 * reward groups whose amount is above zero. The action area shows one of three states: unfinished
 * with optional redirect and skip buttons, finished and claimable, or already claimed. Button
 * presses are passed to onButtonClicked along with this row.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SubMissionItem : MonoBehaviour {
	
	public Image iconImage;
	public Text requirementText;
	public Text progressText;
	
	public GameObject expGroup;
	public Text rewardExpText;
	public GameObject realCoinGroup;
	public Text rewardRealCoinText;
	public GameObject coinGroup;
	public Text rewardCoinText;
	
	public Button buttonClaimReward;
	public GameObject buttonsContent;
	public Button buttonRedirect;
	public Button buttonCanSkip;
	public Text skipCostText;
	public Text claimedRewardText;
	
	private SubMissionData _missionData;

	/// <summary>
	/// Receives this row with the clicked button, so a single listener can serve many rows.
	/// </summary>
	public Action<SubMissionItem, Button> onButtonClicked;
	
	public SubMissionData missionData
	{
		get { return _missionData; }
		set
		{
			// Every assignment redraws the row.
			_missionData = value;
			UpdateContent();
		}
	}

	void Start () {
	
	}
	
	void Update () {
	
	}

	void UpdateContent()
	{
		iconImage.sprite = missionData.GetRequirementSprite();
		requirementText.text = missionData.GetMissionRequirementText();
		// For example, 3 done out of 10 required shows as "(3/10)".
		progressText.text = string.Format("({0}/{1})", missionData.progress, missionData.requirementAmount);
		// Each reward group is hidden when its amount is 0 or less, so only the rewards that are
		// actually granted appear.
		if (missionData.rewardExp > 0)
		{
			expGroup.SetActive(true);
			rewardExpText.text = "x" + missionData.rewardExp;
		}
		else
		{
			expGroup.SetActive(false);
		}
		if (missionData.rewardRealCoin > 0)
		{
			realCoinGroup.SetActive(true);
			rewardRealCoinText.text = "x" + missionData.rewardRealCoin;
		}
		else
		{
			realCoinGroup.SetActive(false);
		}
		if (missionData.rewardCoin > 0)
		{
			coinGroup.SetActive(true);
			rewardCoinText.text = "x" + missionData.rewardCoin;
		}
		else
		{
			coinGroup.SetActive(false);
		}

		// Unfinished: the claim button is hidden, and the button container is shown only if
		// redirect or skip is possible; the skip cost text is updated only when skipping is
		// possible.
		if (!missionData.finishMission)
		{
			buttonClaimReward.gameObject.SetActive(false);
			buttonsContent.SetActive(missionData.CanRedirect() || missionData.CanSkip());
			buttonRedirect.gameObject.SetActive(missionData.CanRedirect());
			buttonCanSkip.gameObject.SetActive(missionData.CanSkip());
			if (missionData.CanSkip())
			{
				skipCostText.text = missionData.SkipCost().ToString();
			}
			claimedRewardText.gameObject.SetActive(false);
		}
		else if (missionData.finishMission && !missionData.isClaimed)
		{
			buttonClaimReward.gameObject.SetActive(true);
			buttonsContent.SetActive(false);
			claimedRewardText.gameObject.SetActive(false);
		}
		else
		{
			// Finished and claimed: only the claimed label is shown.
			buttonClaimReward.gameObject.SetActive(false);
			buttonsContent.SetActive(false);
			claimedRewardText.gameObject.SetActive(true);
		}
	}

	public void OnButtonClicked(Button button)
	{
		// With no listener assigned, clicks do nothing.
		if (onButtonClicked != null)
		{
			onButtonClicked(this, button);
		}
	}
}
