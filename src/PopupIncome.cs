/*
 * Shows offline earnings: the total count of items sold and an income figure supplied by the
 * caller. Awake looks up both texts by hierarchy path when they are not assigned in the inspector.
 */
using SolneNo.Localization;
using SolneNo.UI_Page;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PopupIncome : PopupPage
{
    public Text textSoldItemCount;
    public Text textIncome;

    protected override void Awake()
    {
        base.Awake();
        if (textSoldItemCount == null)
        {
            textSoldItemCount = transform.Find("ImageBg/ImageDialogBg/ImageSoldItemBg/HLayoutGroup/TextSoldItemCount").GetComponent<Text>();
        }
        if (textIncome == null)
        {
            textIncome = transform.Find("ImageBg/ImageDialogBg/ImageIncomeBg/HLayoutGroup/TextIncome").GetComponent<Text>();
        }
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    public void SetContent(List<ProductionData> listSoldItem, int offlineIncome)
    {
        int soldAmount = 0;
        // Sums amount over all entries; an empty list shows "x0".
        foreach(ProductionData data in listSoldItem)
        {
            soldAmount += data.amount;
        }
        textSoldItemCount.text = "x" + soldAmount.ToString();
        // The income is displayed as passed in, not derived from the sold items.
        textIncome.text = offlineIncome.ToString();
    }
}
