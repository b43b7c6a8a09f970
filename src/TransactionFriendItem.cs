/*
 * Fills one user-list row from a FriendData, or from the game data's default friend, and passes
 * its button clicks to callback together with the row and the pressed button. Setting friendData
 * redraws the name, the level and the icon at once. The icon starts as defaultIcon and becomes the
 * Facebook profile picture if FacebookController already has it. Otherwise OnFbProfilePicLoaded
 * swaps the picture in when it arrives for the same fbId. Awake looks up any unassigned labels by
 * child name, so data should be set only after Awake has run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A shop owner in the market's user list: a friend, a global player, or the game's default friend
/// at the top of the friend tab (friendData stays null for that one).
/// </summary>
public class TransactionFriendItem : MonoBehaviour
{
    public Image imageIcon;
    public Text textName;
    public Text textLevel;
    public Sprite defaultIcon;
    public Sprite defaultFriendIcon;

    public Action<TransactionFriendItem, Button> callback;

    private FriendData _friendData;
    public FriendData friendData
    {
        get
        {
            return _friendData;
        }
        set
        {
            _friendData = value;
            // Redraws at once and reads the value's fields, so a null value throws here; the
            // default-friend row goes through SetDefaultFriendContent instead.
            UpdateContent();
        }
    }

    void Awake()
    {
        if (imageIcon == null) imageIcon = transform.Find("ImageIcon").GetComponent<Image>();
        if (textName == null) textName = transform.Find("TextName").GetComponent<Text>();
        if (textLevel == null) textLevel = transform.Find("TextLevel").GetComponent<Text>();
        // Removed in OnDestroy, so a destroyed row is not called when a picture arrives late.
        FacebookControllerEvent.onProfilePicLoaded += OnFbProfilePicLoaded;
    }

    void Start()
    {
        ((RectTransform)transform).localRotation = Quaternion.identity;
        ((RectTransform)transform).localScale = Vector3.one;
    }

    void OnDestroy()
    {
        FacebookControllerEvent.onProfilePicLoaded -= OnFbProfilePicLoaded;
    }

    private void UpdateContent()
    {
        textName.text = _friendData.name;
        textLevel.text = "Lv" + _friendData.level;

        // Reset first, so a reused row does not keep the previous friend's picture while the new
        // one is still loading.
        imageIcon.sprite = defaultIcon;
        if (!string.IsNullOrEmpty(_friendData.fbId) && FacebookController.Instance.IsProfilePicReady(_friendData.fbId, true))
        {
            Texture2D tex = FacebookController.Instance.GetProfilePic(_friendData.fbId, true);
            if (tex != null)
            {
                imageIcon.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
        }
    }

    public void SetDefaultFriendContent()
    {
        // Clearing the data means a late profile picture for the previous friend can no longer
        // replace defaultFriendIcon.
        _friendData = null;
        textName.text = Singleton<GameDataManager>.Instance.defaultFriendData.name;
        textLevel.text = "Lv" + Singleton<GameDataManager>.Instance.defaultFriendData.level;
        imageIcon.sprite = defaultFriendIcon;
    }

    public void OnButtonClick(Button button)
    {
        if (callback != null)
        {
            callback(this, button);
        }
    }

    private void OnFbProfilePicLoaded(string fbUserId, Texture2D texture)
    {
        // Only the row whose friend has this fbId takes the picture; the default-friend row, whose
        // data is null, never does.
        if (_friendData != null && !string.IsNullOrEmpty(_friendData.fbId) && _friendData.fbId == fbUserId)
        {
            imageIcon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }
}
