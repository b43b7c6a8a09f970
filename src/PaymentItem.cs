/*
 * Shop row for one purchasable product. Assigning data runs UpdateContent, which shows at most one
 * of the three tag objects, switches between a countdown and the description based on endAt, and
 * fills the price from the store product. Update redraws the countdown every frame from data.endAt
 * and the game's server time and destroys the row once a limited item runs out. Clicks on the row
 * go out through onItemClick, and clicks on its child buttons go out through onItemBtnClick, for
 * the owning popup to handle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using SolneNo.Localization;

using UnityEngine.EventSystems;

public class PaymentItem : MonoBehaviour, IPointerClickHandler
{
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

    public bool disableInfoClick = false;
    public GameObject eventTagObject;
    public GameObject hotTagObject;
    public GameObject newTagObject;

    public Text nameText;
    public string itemName
    {
        set
        {
            if (nameText != null)
            {
                nameText.text = value;
            }
        }
    }

    public Text descText;
    public string itemDesc
    {
        set
        {
            if (descText != null)
            {
                descText.text = value;
            }
        }
    }
    
    public GameObject remainTimeGameObject;
    public Text remainTimeText;
    /// <summary>
    /// Seconds left, computed as endAt minus serverTime, e.g. 1000 minus 400 gives 600; returns -1
    /// when no data is bound.
    /// </summary>
    public double remainTime
    {
        get
        {
            if (data == null)
            {
                return -1;
            }

            return (float)(data.endAt - Singleton<GameDataManager>.Instance.serverTime);
        }
    }

    public Text priceText;
    
    public Action<PaymentItem> onItemClick;
    public Action<PaymentItem, Button> onItemBtnClick;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (remainTimeText != null)
        {
            if (remainTime > 0)
            {
                // Example: 90061 seconds is 1 day and 01:01:01, shown as "1 ", the lblDay text, a
                // space and "01:01:01"; DateTime formats only the time of day, so the day count is
                // prefixed separately, using lblDays when it exceeds 1.
                TimeSpan t = TimeSpan.FromSeconds(remainTime);

                int days = t.Days;

                remainTimeText.text = (days > 0 ? days + " " + (days > 1 ? Localization.Get("lblDays") + " " : Localization.Get("lblDay") + " "): string.Empty) + new DateTime(t.Ticks).ToString("HH:mm:ss");
            }
            else
            {
                remainTimeText.text = "00:00:00";

                // An endAt of -1 marks an item with no end time, which just shows 00:00:00; any
                // other endAt with no time left destroys this row.
                if (data.endAt != -1)
                {
                    // Destroy if is limit time item
                    Destroy(gameObject);
                }
            }
        }
    }

    public virtual void UpdateContent()
    {
        if(_data == null)
        {
            return;
        }

        if (eventTagObject != null)
        {
            eventTagObject.SetActive(data.tagType == PaymentItemData.TagType.Event);
        }

        if (hotTagObject != null)
        {
            hotTagObject.SetActive(data.tagType == PaymentItemData.TagType.Hot);
        }

        if (newTagObject != null)
        {
            newTagObject.SetActive(data.tagType == PaymentItemData.TagType.New);
        }

        if (remainTimeGameObject != null)
        {
            // A positive endAt shows the countdown and hides the description; otherwise the
            // reverse.
            remainTimeGameObject.SetActive(data.endAt > 0);
        }

        if (descText != null)
        {
            descText.gameObject.SetActive(data.endAt <= 0);
        }

        // The price comes from the store's localized string; "----" is shown when either the
        // product or its metadata is missing.
        UnityEngine.Purchasing.Product product = UnityPurchasingManager.Instance.GetProductByID(data.productID);
        if (product != null)
        {
            if(product.metadata != null)
            {
                priceText.text = product.metadata.localizedPriceString;
            }
            else
            {
                priceText.text = "----";
            }
        }
        else
        {
            priceText.text = "----";
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onItemClick != null)
        {
            onItemClick(this);
        }
    }

    /// <summary>
    /// Passes the pressed button along with this item so the listener can tell buttons apart, as
    /// OnItemInfoClick does by name.
    /// </summary>
    public void ButtonClick(Button button)
    {
        if (onItemBtnClick != null)
        {
            onItemBtnClick(this, button);
        }
    }
}
