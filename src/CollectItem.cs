/*
 * A UI item that shows one of three child images: an item icon, a mark or a menu image. Each
 * UpdateContent overload turns its input (an item id, a production record or a staff skill) into a
 * sprite. It then calls the sprite overload, which shows the icon and stores the click callback.
 * OnClick passes the item itself to that callback, so the receiver can read productionData,
 * staffSkillData, amount or index from it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CollectItem : MonoBehaviour
{
    public Image imageMark;
    public Image imageItem;
    /// <summary>
    /// Awake does not look this image up, unlike the other two. It must be assigned before
    /// imageItemSprite or isMenu is set, because both of them use it.
    /// </summary>
    public Image imageMenu;

    CanvasGroup _canvasGroup;

    Action<CollectItem> _callback;
    public int index;
    public int amount;
    public int skillIndex;

    ProductionData _productionData;
    Transform _parentTransform;
    StaffSkillData _staffSkillData;

    public Vector3 deltaPosition = Vector3.zero;

    public ProductionData productionData
    {
        get { return _productionData; }
    }

    public bool blockRaycast
    {
        set
        {
            _canvasGroup.blocksRaycasts = value;
        }
    }

    public Transform parentTransform
    {
        get { return _parentTransform; }
        set { _parentTransform = value; }
    }

    public StaffSkillData staffSkillData
    {
        get { return _staffSkillData; }
    }

    /// <summary>
    /// Only references left unassigned are filled, from children named "ImageMark" and "ImageItem".
    /// </summary>
    void Awake()
    {
        if (_canvasGroup == null)
        {
            _canvasGroup = GetComponent<CanvasGroup>();
        }

        if (imageMark == null)
        {
            imageMark = transform.Find("ImageMark").GetComponent<Image>();
        }

        if (imageItem == null)
        {
            imageItem = transform.Find("ImageItem").GetComponent<Image>();
        }

    }

    // Use this for initialization
    void Start()
    {
        // Clears any rotation and scale the item carries under its parent, so it shows upright at
        // unit size.
        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public Sprite imageItemSprite
    {
        set
        {
            // Showing the icon hides both the mark and the menu images, so the last call made
            // decides what is visible.
            imageItem.sprite = value;
            imageItem.gameObject.SetActive(true);
            imageMark.gameObject.SetActive(false);
            imageMenu.gameObject.SetActive(false);
        }
        get
        {
            return imageItem.sprite;
        }
    }

    public bool isMenu
    {
        set
        {
            // Only true has an effect; false leaves the current images as they are.
            if (value)
            {
                imageMenu.gameObject.SetActive(true);
                imageItem.gameObject.SetActive(false);
                imageMark.gameObject.SetActive(false);
            }
        }
    }

    public void UpdateContent(Sprite sprite, Action<CollectItem> callback = null)
    {
        this.imageItemSprite = sprite;
        _callback = callback;
    }

    public void UpdateContent(StaffSkillData staffSkill, Action<CollectItem> callback = null)
    {
        Sprite sprite = null;
        _staffSkillData = staffSkill;
        // Only the three drop skills map to a currency sprite. Any other skill type passes a null
        // sprite on, and the icon image is still made visible.
        switch (_staffSkillData.skillType)
        {
            case StaffSkillData.SkillType.kDropFriendPoint:
                {
                    sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kFriendPoint);
                }
                break;
            case StaffSkillData.SkillType.kDropCoin:
                {
                    sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kCoin);
                }
                break;
            case StaffSkillData.SkillType.kDropExp:
                {
                    sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kExp);
                }
                break;
        }
        UpdateContent(sprite, callback);
    }

    public void UpdateContent(int itemId, Action<CollectItem> callback = null)
    {
        UpdateContent(Singleton<GameDataManager>.Instance.GetItemDataById(itemId).spriteIcon, callback);
    }

    public void UpdateContent(ProductionData pData, Action<CollectItem> callback = null)
    {
        _productionData = pData;
        // Copies the production amount into the public field so the callback can read it.
        amount = _productionData.amount;
        UpdateContent(Singleton<GameDataManager>.Instance.GetItemDataById(_productionData.itemId).spriteIcon, callback);
    }

    public void SetCallback(Action<CollectItem> callback)
    {
        _callback = callback;
    }

    public void OnClick()
    {
        // With no callback set, the click is ignored.
        if (_callback != null)
        {
            _callback(this);
        }
    }
}
