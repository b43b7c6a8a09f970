/*
 * Fills one mailbox row for a friend-mission notice, a friend request or a gift, and forwards its
 * button clicks to an owner-supplied callback. Each of the three data setters ignores null, stores
 * the value and rebuilds the row. The rebuild checks mission data first, then friend data, then
 * gift data. Friend rows show a Facebook profile picture when one is cached, and otherwise the
 * default icon. A static profile-picture event, subscribed in Awake and removed in OnDestroy,
 * swaps in the picture once it arrives.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Facebook.Unity;
using SolneNo.Localization;
using SolneNo.UI_Page;

public class MailItem : MonoBehaviour
{
    public Sprite defaultIcon;

    public Button buttonReject;
    public Image imageFrame;
    public Image imageBg;
    public Image imageIcon;
    public Text textTitle;
    public Text textReason;
    public Text textAmount;
    public Text textButtonAcceptChinese;

    /// <summary>
    /// Invoked with this row and the clicked button. If it is unset, clicks are dropped.
    /// </summary>
    public Action<MailItem, Button> callback;

    private FriendData _friendData;
    private GiftData _giftData;
    private FriendMissionData _friendMissionData;

    /// <summary>
    /// All three setters skip null, so once data is set it cannot be cleared through these
    /// properties.
    /// </summary>
    public FriendData friendData
    {
        get
        {
            return _friendData;
        }

        set
        {
            // Setting data rebuilds the row right away using the UI fields. If this happens before
            // Start, only the references assigned in the inspector are filled.
            if (value != null)
            {
                _friendData = value;
                UpdateContent();
            }
        }
    }

    public GiftData giftData
    {
        get
        {
            return _giftData;
        }

        set
        {
            if (value != null)
            {
                _giftData = value;
                UpdateContent();
            }
        }
    }

    public FriendMissionData friendMissionData
    {
        get
        {
            return _friendMissionData;
        }

        set
        {
            if (value != null)
            {
                _friendMissionData = value;
                UpdateContent();
            }
        }
    }

    public Sprite defaultFriendIcon;

    void Awake()
    {
        // Subscribing in Awake means the row receives picture events even while disabled, until it
        // is destroyed.
        FacebookControllerEvent.onProfilePicLoaded += OnFbProfilePicLoaded;
    }

    void Start()
    {
        // Each unassigned reference falls back to a child found by a fixed path. Renaming these
        // children in the prefab breaks the fallback.
        if (imageFrame == null)
        {
            imageFrame = transform.Find("ImageIconFrame").GetComponent<Image>();
        }

        if (imageBg == null)
        {
            imageBg = GetComponent<Image>();
        }

        if (imageIcon == null)
        {
            imageIcon = transform.Find("ImageIconFrame/ImageIcon").GetComponent<Image>();
        }

        if (buttonReject == null)
        {
            buttonReject = transform.Find("ButtonReject").GetComponent<Button>();
        }

        if (textTitle == null)
        {
            textTitle = transform.Find("ImageTitleBg/TextTitle").GetComponent<Text>();
        }

        if (textReason == null)
        {
            textReason = transform.Find("TextReason").GetComponent<Text>();
        }

        if (textAmount == null)
        {
            textAmount = transform.Find("ImageIconFrame/TextAmount").GetComponent<Text>();
        }

        if (textButtonAcceptChinese == null)
        {
            textButtonAcceptChinese = transform.Find("ButtonAccept/TextChinese").GetComponent<Text>();
        }

        // Resets rotation and scale, so whatever parent the row is placed under, it ends up
        // unrotated at scale 1.
        transform.GetComponent<RectTransform>().localRotation = Quaternion.identity;
        transform.GetComponent<RectTransform>().localScale = Vector3.one;
    }

    void OnDestroy()
    {
        // Unsubscribing stops the static event from keeping this destroyed row alive and calling
        // into it.
        FacebookControllerEvent.onProfilePicLoaded -= OnFbProfilePicLoaded;
    }

    void Update()
    {

    }

    /// <summary>
    /// The order of the checks decides what the row shows when more than one data field is set:
    /// mission data wins over friend data, and friend data wins over gift data.
    /// </summary>
    void UpdateContent()
    {
        if (_friendMissionData != null)
        {
            // The friend's name and Facebook id come from the user's friend list, matched by the
            // mission's toUserId.
            FriendData friendData = Singleton<GameDataManager>.Instance.userData.listFriend.Find(f => f.id == _friendMissionData.toUserId);
            textTitle.text = string.Format(Localization.Get("lblCancelFriendMission"), friendData.name);
            textReason.text = Localization.Get("btn_fdmission");

            buttonReject.gameObject.SetActive(false);
            textButtonAcceptChinese.text = Localization.Get("btnConfirm_Chinese");

            // The picture is used only when the controller reports it ready. If it is ready but
            // null, the icon keeps its current sprite.
            if (!string.IsNullOrEmpty(friendData.fbId))
            {
                if (Singleton<FacebookController>.Instance.IsProfilePicReady(friendData.fbId, true))
                {
                    Texture2D tex = Singleton<FacebookController>.Instance.GetProfilePic(friendData.fbId, true);
                    if (tex != null)
                    {
                        imageIcon.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    }
                }
                else
                {
                    // The default icon is shown here. OnFbProfilePicLoaded does not replace it for
                    // mission rows, because it only checks _friendData.
                    imageIcon.sprite = defaultIcon;
                }
            }
            else
            {
                imageIcon.sprite = defaultIcon;
            }

            // Rows that are not gifts clear the amount text, since only gifts have a quantity.
            textAmount.text = string.Empty;
        }
        else if (_friendData != null)
        {
            // The reject button stays visible only for kRequestTo and kFacebookRequestTo, where a
            // request can still be turned down.
            if (_friendData.status == FriendData.FriendStatus.kAccept)
            {
                buttonReject.gameObject.SetActive(false);
                textTitle.text = string.Format(Localization.Get("lblAcceptFriend"), _friendData.name);
                textReason.text = Localization.Get("lblReasonFriendRequest");
                
                textButtonAcceptChinese.text = Localization.Get("btnConfirm_Chinese");
            }
            else if (_friendData.status == FriendData.FriendStatus.kReject)
            {
                buttonReject.gameObject.SetActive(false);
                textTitle.text = string.Format(Localization.Get("lblRejectFriend"), _friendData.name);
                textReason.text = Localization.Get("lblReasonFriendRequest");
            }
            else if (_friendData.status == FriendData.FriendStatus.kRequestTo)
            {
                textTitle.text = string.Format(Localization.Get("lblRequestFriend"), _friendData.name);
                textReason.text = Localization.Get("lblReasonFriendRequest");
            }
            else if (_friendData.status == FriendData.FriendStatus.kFacebookRequestTo)
            {
                textTitle.text = string.Format(Localization.Get("lblRequestFriend"), _friendData.name);
                textReason.text = Localization.Get("lblReasonFriendRequest");
            }

            // Uses the friendData property, which is _friendData. A row showing the default icon
            // here switches to the real picture when OnFbProfilePicLoaded fires for this fbId.
            if (!string.IsNullOrEmpty(friendData.fbId))
            {
                if (Singleton<FacebookController>.Instance.IsProfilePicReady(friendData.fbId, true))
                {
                    Texture2D tex = Singleton<FacebookController>.Instance.GetProfilePic(friendData.fbId, true);
                    if (tex != null)
                    {
                        imageIcon.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    }
                }
                else
                {
                    imageIcon.sprite = defaultIcon;
                }
            }
            else
            {
                imageIcon.sprite = defaultIcon;
            }

            textAmount.text = string.Empty;
        }
        else
        {
            string content = string.Empty;
            // Gift types not handled below leave content empty and the icon unchanged.
            if (_giftData.giftType == GiftData.GiftType.kCurrency)
            {
                // The currency gift id chooses the currency. Ids 1–7 map to coin, real coin,
                // friend point, three coupon types and exp, and any other id leaves the content
                // empty.
                switch (_giftData.giftId)
                {
                    case 1:
                        imageIcon.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kCoin);
                        // Example: giftId 1 with amount 50 gives the localized coin label + "X50".
                        content = Localization.Get("lblCoin") + "X" + _giftData.amount.ToString();
                        break;
                    case 2:
                        imageIcon.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kRealCoin);
                        content = Localization.Get("lblRealCoin") + "X" + _giftData.amount.ToString();
                        break;
                    case 3:
                        imageIcon.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kFriendPoint);
                        // Friend points and exp put a space before the amount instead of "X".
                        content = Localization.Get("lblFriendPoint") + " " + _giftData.amount.ToString();
                        break;
                    case 4:
                        imageIcon.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kCoupon1);
                        content = Localization.Get("lblCoupon1") + "X" + _giftData.amount.ToString();
                        break;
                    case 5:
                        imageIcon.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kCoupon2);
                        content = Localization.Get("lblCoupon2") + "X" + _giftData.amount.ToString();
                        break;
                    case 6:
                        imageIcon.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kCoupon3);
                        content = Localization.Get("lblCoupon3") + "X" + _giftData.amount.ToString();
                        break;
                    case 7:
                        imageIcon.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kExp);
                        content = Localization.Get("lblExp") + " " + _giftData.amount.ToString();
                        break;
                }
            }
            else if (_giftData.giftType == GiftData.GiftType.kItem)
            {
                // Items show "name X amount", while cloth, staff, decoration and facility gifts
                // show only the name. textAmount still shows the amount in every case.
                ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(_giftData.giftId);
                imageIcon.sprite = itemData.spriteIcon;
                content = itemData.name + "X" + _giftData.amount.ToString();
            }
            else if (_giftData.giftType == GiftData.GiftType.kCloth)
            {
                ClothData clothData = Singleton<GameDataManager>.Instance.GetClothDataById(_giftData.giftId);
                // Every cloth gift uses the shared "cloth" asset as its icon, not a per-item
                // sprite.
                imageIcon.sprite = Singleton<AssetManager>.Instance.GetObjectByName("cloth") as Sprite;
                content = clothData.name;
            }
            else if (_giftData.giftType == GiftData.GiftType.kStaff)
            {
                StaffData staffData = Singleton<GameDataManager>.Instance.GetStaffDataById(_giftData.giftId);
                imageIcon.sprite = staffData.spriteIcon;
                content = staffData.name;
            }
            else if (_giftData.giftType == GiftData.GiftType.kDecoration)
            {
                DecorationData decorationData = Singleton<GameDataManager>.Instance.GetDecorationDataById(_giftData.giftId);
                imageIcon.sprite = decorationData.spriteIcon;
                content = decorationData.name;
            }
            else if (_giftData.giftType == GiftData.GiftType.kFacility)
            {
                FacilityData facilityData = Singleton<GameDataManager>.Instance.GetFacilityDataById(_giftData.giftId);
                imageIcon.sprite = facilityData.spriteIcon;
                content = facilityData.name;
            }

            textTitle.text = content;
            // Shown as a plain number, so for example 50 appears here as well as in the title
            // text.
            textAmount.text = _giftData.amount.ToString();

            // A sender id of -1 takes the reason text from the gift itself. Any other id is looked
            // up among the user's friends.
            if (_giftData.senderGameUserId == -1)
            {
                textReason.text = _giftData.GetReasonString();
            }
            else
            {
                // If the sender is no longer in the friend list, the gift's own reason text is
                // used instead.
                FriendData friend = Singleton<GameDataManager>.Instance.userData.listFriend.Find(f => f.id == _giftData.senderGameUserId);
                if (friend != null)
                {
                    textReason.text = string.Format(Localization.Get("lblCompleteFriendMission"), friend.name);
                }
                else
                {
                    textReason.text = _giftData.GetReasonString();
                }
            }

            // Gifts can only be accepted, so the reject button is always hidden for them.
            buttonReject.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows a fixed accepted-friend row built from the default friend data. It does not go through
    /// UpdateContent and does not set any data field.
    /// </summary>
    public void SetTutorialContent()
    {
        buttonReject.gameObject.SetActive(false);
        textTitle.text = string.Format(Localization.Get("lblAcceptFriend"), Singleton<GameDataManager>.Instance.defaultFriendData.name);
        textReason.text = Localization.Get("lblReasonFriendRequest");
        textButtonAcceptChinese.text = Localization.Get("btnConfirm_Chinese");
        imageIcon.sprite = defaultFriendIcon;
        textAmount.text = string.Empty;
    }

    /// <summary>
    /// Button wiring happens in the prefab. The owner identifies which button was pressed by the
    /// Button passed in.
    /// </summary>
    public void OnButtonClick(Button button)
    {
        if (callback != null)
        {
            callback(this, button);
        }
    }

    #region FB_CallBack

    void OnFbProfilePicLoaded(string fbUserId, Texture2D texture)
    {
        // Reacts only when this row holds friend data with a non-empty fbId equal to the loaded
        // user's id. Pictures for other users are ignored.
        if (_friendData != null && (_friendData.fbId != string.Empty) && _friendData.fbId == fbUserId)
        {
            // The sprite covers the whole texture with a centred pivot, the same as the
            // cached-picture path in UpdateContent.
            imageIcon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }

    #endregion

}
