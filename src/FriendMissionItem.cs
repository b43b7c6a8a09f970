/*
 * Shows one friend mission: the required item and amount, how many the player owns, the rewards,
 * and the other player's name and avatar. Assigning a non-null friendMissionData runs
 * UpdateContent. It compares the owned amount with the required amount to choose between the
 * complete button and the go-to and real-coin buttons, and tints the requirement texts green or
 * red to match. The avatar comes from the profile-picture cache, and pictures that load later are
 * applied by the handler subscribed in Awake. Button presses go back to the owner through
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class FriendMissionItem : MonoBehaviour {
    public Sprite defaultIcon;
    public Image imageProfile;
    public Image imageRequirementIcon;
    public List<Text> listRequirementText;
    public Text textName;
    public Text textOwnAmount;
    public Text textRequirement;
    public Text textRewardCoin;
    public Text textRewardFriendPoint;
    public Text textRealCoin;
    public Button buttonRealCoin;
    public Button buttonComplete;
    public Button buttonGoto;
    /// <summary>
    /// These four colours tint the requirement texts and their outlines. Green is used when the
    /// owned amount meets the requirement and red otherwise.
    /// </summary>
    public Color textRedColor = Color.white;
    public Color textOutlineRedColor = Color.white;
    public Color textGreenColor = Color.white;
    public Color textOutlineGreenColor = Color.white;
    private FriendMissionData _friendMissionData;
    public FriendMissionData friendMissionData {
        get { return _friendMissionData; }
        // Null assignments are ignored, so the previous mission and its display stay. Each
        // non-null assignment redraws the whole item.
        set {
            if (value != null) {
                _friendMissionData = value;
                UpdateContent();
            }
        }
    }

    public Action<Button, FriendMissionItem> callback;

    // Use this for initialization
    void Awake() {
        FacebookControllerEvent.onProfilePicLoaded += OnFbProfilePicLoaded;
    }
	
    void Start() {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnDestroy() {
        FacebookControllerEvent.onProfilePicLoaded -= OnFbProfilePicLoaded;
    }

    private void UpdateContent() {
        ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(_friendMissionData.itemId);
        imageRequirementIcon.sprite = itemData.spriteIcon;

        textRequirement.text = _friendMissionData.amount.ToString();

        ItemInstanceData itemInstanceData = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(itemData.id);
        // A player with no instance of the item counts as owning 0.
        int ownAmount = itemInstanceData == null ? 0 : itemInstanceData.totalAmount;
        textOwnAmount.text = ownAmount.ToString();
        // With a mission amount of 5, owning 5 shows the complete button and green texts. Owning 3
        // shows the go-to button and red texts.
        if (ownAmount >= _friendMissionData.amount) {
            buttonRealCoin.interactable = false;
            buttonGoto.gameObject.SetActive(false);
            buttonComplete.gameObject.SetActive(true);

            foreach (Text text in listRequirementText) {
                text.color = textGreenColor;
                Outline outline = text.GetComponent<Outline>();
                if (outline != null) {
                    outline.effectColor = textOutlineGreenColor;
                }
            }
        }
        else {
            // The real-coin button is usable only with at least 10 real coins, the same figure
            // shown in textRealCoin.
            buttonRealCoin.interactable = Singleton<GameDataManager>.Instance.userData.realCoin >= 10 ? true : false;
            buttonGoto.gameObject.SetActive(true);
            buttonComplete.gameObject.SetActive(false);

            foreach (Text text in listRequirementText) {
                text.color = textRedColor;
                Outline outline = text.GetComponent<Outline>();
                if (outline != null) {
                    outline.effectColor = textOutlineRedColor;
                }
            }
        }

        // The coin reward is the item price times the amount, so a price of 20 and an amount of 5
        // gives 100. The friend point reward is fixed at 3.
        textRewardCoin.text = (itemData.price * _friendMissionData.amount).ToString();
        textRewardFriendPoint.text = "3";

        textRealCoin.text = "10";

        // The other party is fromUserId when the player is the recipient and toUserId otherwise,
        // so the friend is shown whichever side of the mission the player is on.
        int friendUserId = _friendMissionData.toUserId == Singleton<GameDataManager>.Instance.userData.id ? _friendMissionData.fromUserId : _friendMissionData.toUserId;
        FriendData friendData = Singleton<GameDataManager>.Instance.userData.GetFriendData(friendUserId);
        if (friendData != null && !string.IsNullOrEmpty(friendData.fbId)) {
            if (FacebookController.Instance.IsProfilePicReady(friendData.fbId, true)) {
                Texture2D tex = FacebookController.Instance.GetProfilePic(friendData.fbId, true);
                if (tex != null) {
                    imageProfile.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                }
            }
            else {
                imageProfile.sprite = defaultIcon;
            }
        }
        else {
            imageProfile.sprite = defaultIcon;
        }

        // The name is blank when the other user is not in the friend list.
        textName.text = friendData != null ? friendData.name : string.Empty;
    }

    private void OnFbProfilePicLoaded(string fbUserId, Texture2D texture) {
        // Works out the other party again on each call, because the setter can replace the mission
        // at any time.
        int friendUserId = _friendMissionData.toUserId == Singleton<GameDataManager>.Instance.userData.id ? _friendMissionData.fromUserId : _friendMissionData.toUserId;
        FriendData friendData = Singleton<GameDataManager>.Instance.userData.GetFriendData(friendUserId);
        if (friendData != null && friendData.fbId != string.Empty && friendData.fbId == fbUserId) {
            imageProfile.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }

    /// <summary>
    /// Passes the pressed button first and this item second.
    /// </summary>
    public void OnButtonClick(Button button) {
        if (callback != null) {
            callback(button, this);
        }
    }
}
