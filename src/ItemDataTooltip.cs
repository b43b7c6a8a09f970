using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A floating label with an item's name and the amount held, shown while an item icon is pressed
/// or pointed at.
/// </summary>
public class ItemDataTooltip : MonoBehaviour
{
    public Text textName;
    public Text textAmount;

    public bool isShown
    {
        get { return gameObject.activeSelf; }
    }

    private bool _showing;

    /// <summary>
    /// Starts hidden, unless Awake runs because Show has just activated it for the first time.
    /// </summary>
    void Awake()
    {
        FindChildren();
        if (!_showing) gameObject.SetActive(false);
    }

    private void FindChildren()
    {
        if (textName == null) textName = transform.Find("TextName").GetComponent<Text>();
        if (textAmount == null) textAmount = transform.Find("TextAmount").GetComponent<Text>();
    }

    /// <summary>
    /// For icons whose data is an ItemData; the owner's click callback is kept.
    /// </summary>
    public void SetupListener(IconBase iconBase)
    {
        iconBase.enterCallback = ib =>
        {
            ItemData itemData = ib.iconData as ItemData;
            if (itemData != null)
            {
                Show(itemData, ib.transform);
            }
        };
        iconBase.exitCallback = ib => Hide();
    }

    /// <summary>
    /// Pressing the trigger's object shows the item, releasing it hides the tooltip.
    /// </summary>
    public void SetupListener(EventTrigger trigger, int itemDataId)
    {
        EventTrigger.Entry down = new EventTrigger.Entry();
        down.eventID = EventTriggerType.PointerDown;
        down.callback.AddListener(e =>
        {
            ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(itemDataId);
            if (itemData != null)
            {
                Show(itemData, trigger.transform);
            }
        });
        trigger.triggers.Add(down);

        EventTrigger.Entry up = new EventTrigger.Entry();
        up.eventID = EventTriggerType.PointerUp;
        up.callback.AddListener(e => Hide());
        trigger.triggers.Add(up);
    }

    private void Show(ItemData itemData, Transform target)
    {
        FindChildren();
        ItemInstanceData instance = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(itemData.id);
        textName.text = itemData.name;
        textAmount.text = "x" + (instance != null ? instance.amount : 0).ToString();
        transform.position = target.position;
        transform.SetAsLastSibling();
        _showing = true;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        _showing = false;
        gameObject.SetActive(false);
    }
}
