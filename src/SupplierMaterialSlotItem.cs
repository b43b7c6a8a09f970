/*
 * Shows one material entry: its icon, its name, the quantity assigned through SetContent or
 * SetAmount, and the player's current stock of that item. An optional looping punch-scale
 * highlight draws attention to the icon. Clicking the entry stops the highlight and passes the
 * entry to callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class SupplierMaterialSlotItem : MonoBehaviour
{
    public int index;
    private int amount;
    public int itemId;

    /// <summary>
    /// Looked up again on every access rather than cached, so it always reflects the current
    /// itemId.
    /// </summary>
    public ItemData itemData { get { return Singleton<GameDataManager>.Instance.GetItemDataById(itemId); } }

    public Image imageIcon;
    public Text textAmount;
    public Text textName;
    public Text textStockQuantity;

    public Action<SupplierMaterialSlotItem> callback;

    private void Awake()
    {
        
    }

    // Use this for initialization
    void Start()
    {
        // References are resolved in Start, not Awake. Calling SetContent before Start therefore
        // needs these fields already assigned in the inspector.
        if (imageIcon == null) imageIcon = transform.Find("ImageIcon").GetComponent<Image>();
        if (textAmount == null) textAmount = imageIcon.transform.Find("TextAmount").GetComponent<Text>();
        if (textName == null) textName = transform.Find("TextName").GetComponent<Text>();
        if (textStockQuantity == null) textStockQuantity = transform.Find("StockContent/TextStock").GetComponent<Text>();

        ((RectTransform)transform).localRotation = Quaternion.identity;
        ((RectTransform)transform).localScale = Vector3.one;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        // Kills the looping highlight so it stops driving the icon's transform once this object is
        // destroyed.
        if (_highlightSequence != null)
        {
            _highlightSequence.Kill(true);
            _highlightSequence = null;
        }
    }

    public void SetContent(int _index, int _amount, int _itemId)
    {
        index = _index;
        amount = _amount;
        itemId = _itemId;
        UpdateContent();
    }

    private void UpdateContent()
    {
        imageIcon.sprite = itemData.spriteIcon;
        textAmount.text = "x" + amount.ToString();
        textName.text = itemData.name;
        ItemInstanceData idata = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(itemId);
        // Shows "x0" when the player owns none of the item.
        textStockQuantity.text = idata != null ? "x" + idata.amount.ToString() : "x0";
    }

    public void SetAmount(int _amount)
    {
        amount = _amount;
        UpdateContent();
    }

    Sequence _highlightSequence;
    public void SetHighlight()
    {
        if (_highlightSequence != null)
        {
            // Kill(true) completes the running punch before discarding it, so a restart begins
            // from the icon's original scale.
            _highlightSequence.Kill(true);
            _highlightSequence = null;
        }
        // Punches the scale by 0.2 over 4 s with vibrato 2, then pauses 0.5 s. An initial 0.5 s
        // delay comes first, and the sequence loops until it is killed.
        _highlightSequence = DOTween.Sequence().Append(imageIcon.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 4, 2, 1)).AppendInterval(0.5f).SetDelay(0.5f).SetLoops(-1);
    }

    public void OnButtonClick()
    {
        // The highlight stops on click, before the callback runs.
        if (_highlightSequence != null)
        {
            _highlightSequence.Kill(true);
            _highlightSequence = null;
        }

        if (callback != null) callback(this);
    }
}
