/*
 * Draws one ranking reward row: its background and rank label depend on the rank range, and then
 * one RewardItem is spawned per reward under rewardContent.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PopupRankingRewardItem : MonoBehaviour
{
	public Image imageBg;
	public Image imageRankingTop3;
	public Image imageRankingBg;
	public Text textRanking;
	public Transform rewardContent;

	public Sprite spriteNo1Bg;
	public Sprite spriteNo2Bg;
	public Sprite spriteNo3Bg;
	public Sprite spriteNormalBg;
	public Sprite spriteNo1Rank;
	public Sprite spriteNo2Rank;
	public Sprite spriteNo3Rank;
	public GameObject rewardItemGO;

	public void SetContent(int fromRank, int toRank, List<RewardData> listRewardData)
	{
		// A single rank of 1, 2 or 3 gets its own background and medal sprite and hides the text
		// background; any other single rank gets the normal background and its number as text.
		if (fromRank == toRank)
		{
			if (fromRank == 1)
			{
				imageBg.sprite = spriteNo1Bg;
				imageRankingTop3.sprite = spriteNo1Rank;
				imageRankingBg.gameObject.SetActive(false);
			}
			else if (fromRank == 2)
			{
				imageBg.sprite = spriteNo2Bg;
				imageRankingTop3.sprite = spriteNo2Rank;
				imageRankingBg.gameObject.SetActive(false);
			}
			else if (fromRank == 3)
			{
				imageBg.sprite = spriteNo3Bg;
				imageRankingTop3.sprite = spriteNo3Rank;
				imageRankingBg.gameObject.SetActive(false);
			}
			else
			{
				imageBg.sprite = spriteNormalBg;
				textRanking.text = toRank.ToString();
				imageRankingTop3.gameObject.SetActive(false);
			}
		}
		else
		{
			// A toRank of -1 marks an open-ended tier, shown as ">" followed by fromRank, so 11 to
			// -1 reads ">11"; other ranges read like "4 - 10".
			if (toRank == -1)
			{
				imageBg.sprite = spriteNormalBg;
				textRanking.text = ">" + fromRank.ToString();
				imageRankingTop3.gameObject.SetActive(false);
			}
			else
			{
				imageBg.sprite = spriteNormalBg;
				textRanking.text = fromRank.ToString() + " - " + toRank.ToString();
				imageRankingTop3.gameObject.SetActive(false);
			}
		}

		foreach (RewardData rewardData in listRewardData)
		{
			RewardItem rewardItem = ((GameObject)Instantiate(rewardItemGO)).GetComponent<RewardItem>();
			rewardItem.rewardData = rewardData;
			rewardItem.transform.SetParent(rewardContent, false);
		}
	}
}
