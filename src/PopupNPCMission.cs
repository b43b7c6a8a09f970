/*
 * Shows one NPC mission: the requested item with its held and required amounts, the coin reward,
 * and the NPC's head and body. UpdateContent fills the view and sets isRealCoin, and the agree
 * button is passed to popupResultButton when one is set.
 */
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;
using SimpleJSON;
using Dorretra.Network;

public class PopupNPCMission : PopupPage {
	public IconBase iconBase;
	public Text textReward;
	public Button buttonAgree;
	public UICharacter uiCharacter;

	public bool isRealCoin;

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

	public void UpdateContent(NPCMissionData _npcMissionData, Spine.Unity.SkeletonDataAsset _head, Spine.Unity.SkeletonDataAsset _body)
	{
		int currentAmount = 0;
		ItemInstanceData itemInstanceData = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(_npcMissionData.itemId);
		ItemData itemData;
		// Without an owned instance the item data comes from the catalog and the held amount stays
		// 0.
		if (itemInstanceData != null)
		{
			itemData = itemInstanceData.item;
			currentAmount = itemInstanceData.amount;
		}
		else
		{
			itemData = Singleton<GameDataManager>.Instance.GetItemDataById(_npcMissionData.itemId);
		}
		iconBase.iconData = itemData;
		iconBase.SetAmount(currentAmount, _npcMissionData.amount);
		iconBase.needBackground = true;
		((MainScene)Singleton<PageManager>.Instance.currMainPage).RegistItemDataTooltip(iconBase);
		textReward.text = _npcMissionData.rewardCoin.ToString();

		uiCharacter.UpdateCharacter(_head, _body);


		// True when the player holds fewer than the mission needs: needing 5 while holding 3 sets
		// it true, and holding 5 or more sets it false.
		isRealCoin = _npcMissionData.amount > currentAmount;
	}

	public override void ButtonClick (Button button)
	{
		base.ButtonClick (button);

		string buttonName = button.name;
		switch (buttonName)
		{
		case "ButtonAgree":
			if (popupResultButton != null)
				popupResultButton(this, button);
			break;
		}
	}

	public override void FadeOut(float duration)
	{
		base.FadeOut(duration);
	}
}
