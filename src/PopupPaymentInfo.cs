/*
 * A confirm-message popup listing what a payment item contains. Assigning data adds one prefab
 * instance per content entry to contentGrid. Each currency type has its own prefab. Staff, item,
 * decoration, facility and cloth entries share iconPrefab, and all but cloth get an icon looked up
 * by id. The scroll view is disabled in Awake and enabled once the fade-in update runs.
 */
using Dorretra.Util;
using SolneNo.Localization;
using SolneNo.UI_Page;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupPaymentInfo : SolneNo.UI_Page.ConfirmMessagePopupPage
{
    public RectTransform contentGrid;
    public GameObject coinPrefab;
    public GameObject gemPrefab;
    public GameObject goldPrefab;
    public GameObject silverPrefab;
    public GameObject copperPrefab;
    public GameObject iconPrefab;

    private PaymentItemData _data;
    public PaymentItemData data
    {
        get
        {
            return _data;
        }
        set
        {
            _data = value;
            UpdateContent();
        }
    }

    public ScrollRect scrollRect;

    protected override void Awake()
    {
        // Awake calls Init instead of base.Awake.
        Init();
        if (textTitle == null)
        {
            textTitle = transform.Find("TextTitle").GetComponent<Text>();
        }
        if (scrollRect == null)
        {
            scrollRect = transform.Find("ImageBg/ImageContentBg/ScrollRect").GetComponent<ScrollRect>();
        }
        // Scrolling stays off until FadeInAniUpdate turns it back on during the fade-in.
        scrollRect.enabled = false;
    }

    protected override void FadeInAniUpdate(PopupPage popup)
    {
        base.FadeInAniUpdate(popup);
        scrollRect.enabled = true;
    }

    private void UpdateContent()
    {
        if (data == null)
        {
            return;
        }
        // Rows are appended without clearing contentGrid, so assigning data again adds to the
        // existing rows.
        foreach (PaymentContent item in data.contentList)
        {
            GameObject go = null;
            PaymentContentUI contentUI = null;
            if (item.type == GiftData.GiftType.kCurrency)
            {
                // For currency entries the id is read as a currency type. An unlisted type creates
                // no row.
                switch ((CurrencyData.Type)item.id)
                {
                    case CurrencyData.Type.kCoin:
                        go = Instantiate(coinPrefab);
                        break;
                    case CurrencyData.Type.kRealCoin:
                        go = Instantiate(gemPrefab);
                        break;
                    case CurrencyData.Type.kCoupon1:
                        go = Instantiate(goldPrefab);
                        break;
                    case CurrencyData.Type.kCoupon2:
                        go = Instantiate(silverPrefab);
                        break;
                    case CurrencyData.Type.kCoupon3:
                        go = Instantiate(copperPrefab);
                        break;
                    default:
                        go = null;
                        break;
                }
            }
            else if (item.type == GiftData.GiftType.kCloth || item.type == GiftData.GiftType.kStaff || item.type == GiftData.GiftType.kItem
                || item.type == GiftData.GiftType.kDecoration || item.type == GiftData.GiftType.kFacility)
            {
                // kCloth shares this prefab, but no branch below sets an icon for it, so it keeps
                // the prefab's sprite.
                go = Instantiate(iconPrefab);
            }
            if (go != null)
            {
                // SetParent keeps the world transform by default, which can change local scale, so
                // the scale is reset to one afterwards.
                go.transform.SetParent(contentGrid);
                go.transform.localScale = Vector3.one;
                contentUI = go.GetComponent<PaymentContentUI>();

                if (contentUI != null)
                {
                    // Every row gets its amount text. Currency rows get no icon here, relying on
                    // their own prefab.
                    contentUI.amount = item.amount.ToString();

                    if (item.type == GiftData.GiftType.kStaff)
                    {
                        StaffData staffData = Singleton<GameDataManager>.Instance.GetStaffDataById(item.id);
                        contentUI.iconSprite = staffData.spriteIcon;
                    }
                    else if (item.type == GiftData.GiftType.kItem)
                    {
                        ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(item.id);
                        contentUI.iconSprite = itemData.spriteIcon;
                    }
                    else if (item.type == GiftData.GiftType.kDecoration)
                    {
                        DecorationData decorationData = Singleton<GameDataManager>.Instance.GetDecorationDataById(item.id);
                        contentUI.iconSprite = decorationData.spriteIcon;
                    }
                    else if (item.type == GiftData.GiftType.kFacility)
                    {
                        FacilityData facilityData = Singleton<GameDataManager>.Instance.GetFacilityDataById(item.id);
                        contentUI.iconSprite = facilityData.spriteIcon;
                    }
                }
            }
        }
        // Resets the grid's anchored position to zero after all rows are added.
        contentGrid.anchoredPosition = Vector2.zero;
    }
}
