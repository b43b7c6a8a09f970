/*
 * Lets the player choose how many of an item to move: from the inventory the limit is the held
 * amount, and from storage it is the locked amount. The slider and the plus and minus buttons all
 * update amount, keep it between 1 and that limit, and snap the slider to the chosen whole number.
 */
using UnityEngine;
using SolneNo.UI_Page;
using UnityEngine.UI;

public class PopupSelectItemAmount : PopupPage
{
	public Text textName;
	public Image imageIcon;
	public Text textMessage;
	public Text textComfirmMessage;
	public Text textAmount;
	public Text textTotal;
	public Slider slider;
	public InventoryPage.PageType pageType;
	public ItemInstanceData itemInstanceData;

	private int total;
	/// <summary>
	/// Keeps its value across SetContent calls; only null item data resets it, to 0.
	/// </summary>
	public int amount = 1;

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

	public void SetContent(InventoryPage.PageType _pageType, ItemInstanceData _itemInstanceData)
	{
		pageType = _pageType;
		itemInstanceData = _itemInstanceData;
		UpdateContent ();
	}

	private void UpdateContent()
	{
		if (itemInstanceData != null) 
		{
			textName.text = itemInstanceData.item.name;
			imageIcon.sprite = itemInstanceData.item.spriteIcon;

			if (pageType == InventoryPage.PageType.kInventory)
				total = itemInstanceData.amount;
			else if (pageType == InventoryPage.PageType.kStorage)
				total = itemInstanceData.lockAmount;
		} 
		else 
		{
			amount = 0;
		}

		if (pageType == InventoryPage.PageType.kInventory)
		{
			textMessage.text = "選擇放入倉庫的數量";
			textComfirmMessage.text = "放入倉庫";
		}
		else if (pageType == InventoryPage.PageType.kStorage)
		{
			textMessage.text = "選擇放入出品枱的數量";
			textComfirmMessage.text = "放入出品枱";
		}

		textAmount.text = amount.ToString ();
		textTotal.text = "/" + total.ToString ();
		if (total > 0) 
		{
			slider.value = (float)amount / (float)total;
		} 
		else 
		{
			slider.value = 0;
		}
	}

	public void OnSliderValueChange ()
	{
		if (total > 0) {
			// The slider position is rounded to a whole count and the slider then snaps to it:
			// with total 8, 0.4 gives 3.2, so amount is 3 and the slider moves to 0.375.
			amount = (int)Mathf.Round (total * slider.value);
			if (amount < 1)
				amount = 1;
			textAmount.text = amount.ToString ();
			slider.value = (float)amount/ (float)total;
		}
	}

	public override void ButtonClick(Button button)
	{
		base.ButtonClick(button);
		

		// With nothing to move, the plus and minus buttons do nothing.
		if (total <= 0)
			return;

		string buttonName = button.name;
		switch (buttonName)
		{
		case "ButtonItemPlus":
			amount ++;
			if (amount > total)
				amount = total;
			textAmount.text = amount.ToString ();
			slider.value = (float)amount/ (float)total;

			// Pressing plus advances the tutorial only in the one tutorial state checked here.
			if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 6 && Singleton<TutorialManager>.Instance.CurrentStep() == 7)
				Singleton<TutorialManager>.Instance.TutorialNext();


			break;

		case "ButtonItemMinus":
			amount --;
			if (amount < 1)
				amount = 1;
			textAmount.text = amount.ToString ();
			slider.value = (float)amount/ (float)total;
			break;
		}
	}
}
