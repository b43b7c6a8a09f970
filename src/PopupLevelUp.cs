/*
 * Builds the level-up popup from the level-up entries queued in the game data manager.
 * UpdateContent copies that queue and clears it, then shows the player's current level as digit
 * sprites and picks the matching intro animation. It then totals coin, real-coin and item rewards
 * across all queued entries and spawns one icon per reward and per unlocked item under two layout
 * containers. Start plays the popup sound when it appears.
 */
using UnityEngine;
using System.Collections.Generic;
using SolneNo.UI_Page;
using DG.Tweening;
using UnityEngine.UI;

public class PopupLevelUp : PopupPage
{
	public GameObject iconBasePrefab;
	/// <summary>
	/// Digit sprites looked up by a digit value, so index 0 is the sprite for zero; the hundreds
	/// slot uses level / 100 directly as its index.
	/// </summary>
	public List<Sprite> numberSprite = new List<Sprite>();
	public Image imageHundreds;
	public Image imageTens;
	public Image imageUnits;
	public Animator animator;
	public Transform rewardContent;
	public Transform unlockContent;
	public Button btnShare;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		DessertAudio.Instance.PlaySound("sound_12");
	}

	protected override void Update()
	{
		base.Update();
	}

	public override void UpdateContent()
	{
		UserData userData = Singleton<GameDataManager>.Instance.userData;
		// The queue is copied and then cleared so each batch of level-ups is shown once;
		// everything below reads the copy.
		List<LevelUpData> listLevelUp = new List<LevelUpData>(Singleton<GameDataManager>.Instance.listLevelUp);
		Singleton<GameDataManager>.Instance.listLevelUp.Clear();

		// Set Level
		imageHundreds.gameObject.SetActive(userData.level >= 100);
		// Each digit image shows only when the level has that many digits: level 123 gives sprites
		// 1, 2 and 3, level 7 shows only the units image, and level 0 hides all three.
		if (imageHundreds.gameObject.activeSelf)
			imageHundreds.sprite = numberSprite[userData.level / 100];

		imageTens.gameObject.SetActive(userData.level >= 10);
		if (imageTens.gameObject.activeSelf)
			imageTens.sprite = numberSprite[userData.level / 10 % 10];

		imageUnits.gameObject.SetActive(userData.level >= 1);
		if (imageUnits.gameObject.activeSelf)
			imageUnits.sprite = numberSprite[userData.level % 10];

		// The clip is chosen by the highest digit that is shown, so at level 0 the one-digit clip
		// still plays.
		if (imageHundreds.gameObject.activeSelf)
			animator.Play("3Digi_Start");
		else if (imageTens.gameObject.activeSelf)
			animator.Play("2Digi_Start");
		else
			animator.Play("1Digi_Start");

		// Set Reward
		SerializableGlobalData globalData = Singleton<GameDataManager>.Instance.GlobalData;
		int minLevel = 99999;
		int maxLevel = 0;
		int rewardCoin = 0;
		int rewardRealCoin = 0;
		Dictionary<string, int> dicRewardItem = new Dictionary<string, int>();
		// Rewards from every queued entry are totalled, and item amounts are merged by key, so two
		// entries giving key "5" amounts 2 and 3 become one entry of 5.
		foreach (LevelUpData data in listLevelUp)
		{
			if (minLevel > data.level)
				minLevel = data.level;

			if (maxLevel < data.level)
				maxLevel = data.level;

			rewardCoin += data.rewardCoin;
			rewardRealCoin += data.rewardRealCoin;

			foreach (string key in data.dicRewardItem.Keys)
			{
				if (dicRewardItem.ContainsKey(key))
					dicRewardItem[key] += data.dicRewardItem[key];
				else
					dicRewardItem.Add(key, data.dicRewardItem[key]);
			}
		}

		// The coin and real-coin icons are added even when their total is 0, and each icon gets a
		// preferred size of 75 by 75 in the container's layout.
		GameObject iconBase = (GameObject)Instantiate (iconBasePrefab);
		SimpleIconBase simpleIconBase = iconBase.GetComponent<SimpleIconBase>();
		iconBase.transform.SetParent(rewardContent);
		iconBase.transform.localPosition = Vector3.zero;
		simpleIconBase.SetSprite(CurrencyData.GetSpriteByType(CurrencyData.Type.kCoin));
		simpleIconBase.SetAmount(rewardCoin);
		LayoutElement layoutElement = simpleIconBase.GetComponent<LayoutElement>();
		layoutElement.preferredWidth = 75f;
		layoutElement.preferredHeight = 75f;
		Debug.Log("rewardCoin: " + rewardCoin);

		iconBase = (GameObject)Instantiate (iconBasePrefab);
		simpleIconBase = iconBase.GetComponent<SimpleIconBase>();
		iconBase.transform.SetParent(rewardContent);
		iconBase.transform.localPosition = Vector3.zero;
		simpleIconBase.SetSprite(CurrencyData.GetSpriteByType(CurrencyData.Type.kRealCoin));
		simpleIconBase.SetAmount(rewardRealCoin);
		layoutElement = simpleIconBase.GetComponent<LayoutElement>();
		layoutElement.preferredWidth = 75f;
		layoutElement.preferredHeight = 75f;
		Debug.Log("rewardRealCoin: " + rewardRealCoin);

		string s = "dicRewardItems";
		foreach (string key in dicRewardItem.Keys)
		{
			s += ", (" + key + ":" + dicRewardItem[key] + ")";
			// Keys are parsed as item ids; a key with no entry in the global item table is still
			// logged but gets no icon.
			if (globalData.dictItemData.ContainsKey(int.Parse(key)))
			{
				iconBase = (GameObject)Instantiate (iconBasePrefab);
				simpleIconBase = iconBase.GetComponent<SimpleIconBase>();
				iconBase.transform.SetParent(rewardContent);
				iconBase.transform.localPosition = Vector3.zero;
				simpleIconBase.iconData = globalData.dictItemData[int.Parse(key)];
				simpleIconBase.SetAmount(dicRewardItem[key]);
				layoutElement = simpleIconBase.GetComponent<LayoutElement>();
				layoutElement.preferredWidth = 75f;
				layoutElement.preferredHeight = 75f;
			}
		}
		Debug.Log(s);

		// Set Unlock
		List<Sprite> listItemSprite = Singleton<GameDataManager>.Instance.GetUnlockItemSpriteByLevelUpData(listLevelUp);
		foreach (Sprite sprite in listItemSprite)
		{
			iconBase = (GameObject)Instantiate (iconBasePrefab);
			simpleIconBase = iconBase.GetComponent<SimpleIconBase>();
			iconBase.transform.SetParent(unlockContent);
			iconBase.transform.localPosition = Vector3.zero;
			simpleIconBase.SetSprite(sprite);
			layoutElement = simpleIconBase.GetComponent<LayoutElement>();
			layoutElement.preferredWidth = 75f;
			layoutElement.preferredHeight = 75f;
		}
	}

	public override void ButtonClick(Button button)
	{
		Debug.Log("ButtonClick:" + button.name);
		base.ButtonClick(button);
	}
}
