/*
 * Lists the reward tiers of the score or friend-point ranking: SetContent starts a coroutine that
 * clears the old rows, waits a frame, then adds one PopupRankingRewardItem per tier.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolneNo.UI_Page;

public class PopupRankingReward : PopupPage
{
	public Transform content;
	public GameObject popupRankingRewardItemGO;

	protected override void Awake ()
	{
		base.Awake ();
	}

	protected override void Start ()
	{
		base.Start ();
	}

	protected override void Update ()
	{
		base.Update ();
	}

	public void SetContent(RankingPage.RankingType rankingType)
	{
		StartCoroutine(UpdateContent(rankingType));
	}

	private IEnumerator UpdateContent(RankingPage.RankingType rankingType)
	{
		foreach (Transform child in content)
		{
			Destroy(child.gameObject);
		}

		// Destroy takes effect at the end of the frame, so waiting one frame lets the old rows go
		// before new ones are added.
		yield return 0;

		List<RankingRewardData> listRankingRewardData = (rankingType == RankingPage.RankingType.kScore) ? Singleton<GameDataManager>.Instance.listScoreRankingRewardData : Singleton<GameDataManager>.Instance.listFriendPointRankingRewardData;
		// Each tier stores only its last rank, and its first rank is the previous tier's last plus
		// one, so ends 1, 3 and 10 give ranges 1-1, 2-3 and 4-10.
		int fromRank = 1;
		foreach (RankingRewardData rankingRewardData in listRankingRewardData)
		{
			int toRank = rankingRewardData.to;
			PopupRankingRewardItem popupRankingRewardItem = ((GameObject)Instantiate(popupRankingRewardItemGO)).GetComponent<PopupRankingRewardItem>();
			popupRankingRewardItem.SetContent(fromRank, toRank, rankingRewardData.listRewardData);
			popupRankingRewardItem.transform.SetParent(content, false);
			fromRank = toRank + 1;
		}

		yield return 0;
	}
}
