/*
 * Lists a lucky draw's featured staff and then its featured items, instantiating one
 * PopupGachaDetailItem each under content. luckyDrawData has only a setter. Each assignment builds
 * rows again without removing ones made earlier.
 */
using SolneNo.UI_Page;
using UnityEngine;

public class PopupGachaDetail : PopupPage
{
    public Transform content;
    public GameObject gachaDetailItemGo;

    private LuckyDrawData _luckyDrawData;
    public LuckyDrawData luckyDrawData
    {
        set
        {
            _luckyDrawData = value;
            UpdateContent();
        }
    }

    protected override void Start()
    {
        base.Start();
    }

    private void UpdateContent()
    {
        // Staff rows are created before item rows, each group in list order, which fixes their
        // order under content.
        if (_luckyDrawData.featuredStaffIds.Count > 0)
        {
            foreach (int staffId in _luckyDrawData.featuredStaffIds)
            {
                StaffData staffData = Singleton<GameDataManager>.Instance.GetStaffDataById(staffId);

                PopupGachaDetailItem popupGachaDetailItem = Instantiate(gachaDetailItemGo).GetComponent<PopupGachaDetailItem>();
                // Assigning staffData makes the row draw itself immediately, before it is parented
                // to content.
                popupGachaDetailItem.staffData = staffData;
                popupGachaDetailItem.transform.SetParent(content, false);
            }
        }

        if (_luckyDrawData.featuredItemIds.Count > 0)
        {
            foreach (int itemId in _luckyDrawData.featuredItemIds)
            {
                ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(itemId);

                PopupGachaDetailItem popupGachaDetailItem = Instantiate(gachaDetailItemGo).GetComponent<PopupGachaDetailItem>();
                popupGachaDetailItem.itemData = itemData;
                popupGachaDetailItem.transform.SetParent(content, false);
            }
        }
    }
}
