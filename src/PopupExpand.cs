/*
 * Fills the inventory-expansion prompt with the size gained, the coin price and up to three
 * required items shown as owned against needed. SetContent also totals shortfalls into public
 * fields. realCoinCost gets 10 per missing item unit plus 1 per started 2000 coins the user lacks.
 * These totals are added to and never reset, so each further call stacks onto earlier results.
 */
using SolneNo.Localization;
using SolneNo.UI_Page;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PopupExpand : PopupPage
{
    public Text textNextSize;
    public Image imagePriceType;
    public Text textPrice;

    public int notEnoughCoin = 0;
    public int notEnoughRequireItemCount = 0;
    public int coinCost = 0;
    public int realCoinCost = 0;

    public List<SimpleIconBase> listRequireItem = new List<SimpleIconBase>();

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

    public void SetContent(InventoryInfoData data)
    {
        Dictionary<int, int> dicRequireItems = data.requireItems;
        int expandAmount = data.nextSize - data.size;

        coinCost = data.coin;

        // Dictionary Keys and Values enumerate in the same order, so listItemId[i] and listCost[i]
        // describe the same requirement.
        List<int> listItemId = dicRequireItems.Keys.ToList<int>();
        List<int> listCost = dicRequireItems.Values.ToList<int>();

        // There are always three slots, so listRequireItem needs at least three entries.
        // Requirements past the third are neither shown nor counted.
        for (int i = 0; i < 3; i++)
        {
            if (i < dicRequireItems.Count)
            {
                int itemId = listItemId[i];
                int cost = listCost[i];

                ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(itemId);

                ItemInstanceData instanceData = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(itemId);
                int itemCount = instanceData != null ? instanceData.amount : 0;

                // Example: needing 5 while owning 2 gives countDiff 3, added to the shortfall.
                // Owning more than needed adds nothing.
                int countDiff = cost - itemCount;
                if (countDiff > 0)
                {
                    notEnoughRequireItemCount += countDiff;
                }

                listRequireItem[i].sprite = itemData.spriteIcon;
                listRequireItem[i].SetAmount(itemCount, cost);
            }
            else
            {
                listRequireItem[i].gameObject.SetActive(false);
            }
        }

        textNextSize.text = "+" + expandAmount.ToString();
        imagePriceType.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kCoin);
        textPrice.text = coinCost.ToString();

        if (notEnoughRequireItemCount > 0)
        {
            // Example: 3 missing item units add 30 to realCoinCost.
            realCoinCost += notEnoughRequireItemCount * 10;
        }

        if (Singleton<GameDataManager>.Instance.userData.coin < data.coin)
        {
            notEnoughCoin = data.coin - Singleton<GameDataManager>.Instance.userData.coin;
            // Example: 4500 coins short gives 4500 / 2000 = 2.25, rounded up to 3.
            realCoinCost += Mathf.CeilToInt((float)notEnoughCoin / 2000.0f);
        }
    }
}
