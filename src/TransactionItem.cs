/*
 * Draws one market stall from its MarketSlotData and the showUnlockContent flag, with its icon,
 * amount and price taken from the game data. Exactly one of the locked, empty and sale views is
 * active, and the sold-out view lies over the sale view. Clicks go to callback with the stall and
 * the pressed button. Both setters redraw at once. Awake looks up any unassigned parts by child
 * name, so it must run before either setter is used.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One market stall. With slot data it shows the goods on sale, a sold-out stall ready to collect,
/// or an empty stall; without data it is locked, and the first locked stall offers its unlock price.
/// </summary>
public class TransactionItem : MonoBehaviour
{
    public Transform saleContent;
    public Image imageIcon;
    public Text textAmount;
    public Text textPrice;
    public Transform soldOutContent;
    public Transform emptyContent;
    public Transform lockContent;
    public Transform unlockContent;
    public Text textUnlockPrice;

    public Action<TransactionItem, Button> callback;

    private MarketSlotData _marketSlotData;
    public MarketSlotData marketSlotData
    {
        get
        {
            return _marketSlotData;
        }
        set
        {
            _marketSlotData = value;
            UpdateContent();
        }
    }

    private bool _showUnlockContent;
    /// <summary>
    /// Has no getter, and the flag matters only while marketSlotData is null.
    /// </summary>
    public bool showUnlockContent
    {
        set
        {
            _showUnlockContent = value;
            UpdateContent();
        }
    }

    void Awake()
    {
        if (saleContent == null) saleContent = transform.Find("SaleContent");
        if (imageIcon == null) imageIcon = saleContent.Find("ImageIcon").GetComponent<Image>();
        if (textAmount == null) textAmount = saleContent.Find("TextAmount").GetComponent<Text>();
        if (textPrice == null) textPrice = saleContent.Find("TextPrice").GetComponent<Text>();
        if (soldOutContent == null) soldOutContent = transform.Find("SoldOutContent");
        if (emptyContent == null) emptyContent = transform.Find("EmptyContent");
        if (lockContent == null) lockContent = transform.Find("LockContent");
        // Looked up inside LockContent, so the unlock view is also hidden whenever the lock view
        // is off.
        if (unlockContent == null) unlockContent = lockContent.Find("UnlockContent");
        if (textUnlockPrice == null) textUnlockPrice = unlockContent.Find("TextUnlockPrice").GetComponent<Text>();
    }

    void Start()
    {
        ((RectTransform)transform).localRotation = Quaternion.identity;
        ((RectTransform)transform).localScale = Vector3.one;
    }

    /// <summary>
    /// A sold-out stall keeps showing what was sold, with the sold-out mark over it, until the
    /// money is collected.
    /// </summary>
    private void UpdateContent()
    {
        bool hasData = _marketSlotData != null;
        // Null data means locked and kEmpty means empty; any other status, kSoldOut included,
        // counts as goods. For example, a kSoldOut slot turns on the sale view and the sold-out
        // view together.
        bool hasGoods = hasData && _marketSlotData.status != MarketSlotData.SlotStatus.kEmpty;

        lockContent.gameObject.SetActive(!hasData);
        unlockContent.gameObject.SetActive(!hasData && _showUnlockContent);
        emptyContent.gameObject.SetActive(hasData && !hasGoods);
        saleContent.gameObject.SetActive(hasGoods);
        soldOutContent.gameObject.SetActive(hasData && _marketSlotData.status == MarketSlotData.SlotStatus.kSoldOut);

        if (!hasData && _showUnlockContent)
        {
            textUnlockPrice.text = Singleton<GameDataManager>.Instance.marketSlotUnlockCost.ToString();
        }

        if (hasGoods)
        {
            ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(_marketSlotData.itemId);
            // An unknown item id keeps whatever sprite the icon had before, while the amount and
            // the price still update.
            if (itemData != null)
            {
                imageIcon.sprite = itemData.spriteIcon;
            }
            // For example, amount 5 and price 120 show "x5" and "120".
            textAmount.text = "x" + _marketSlotData.amount.ToString();
            textPrice.text = _marketSlotData.price.ToString();
        }
    }

    public void OnButtonClick(Button button)
    {
        if (callback != null)
        {
            callback(this, button);
        }
    }
}
