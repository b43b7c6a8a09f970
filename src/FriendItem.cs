/*
 * Fills one row of either the friend list or the ranking list from a FriendData, and whether a
 * rank is passed decides which layout is used. UpdateContent writes the level and name to every
 * bound Text and sets the avatar from the profile-picture cache or a default sprite. It then shows
 * either the rank badge and score, or the action icons tinted white or grey from per-friend
 * PlayerPrefs data, the shared GameDataManager and the mission list. SetDefaultFriendContent does
 * the same for the built-in NPC friend. Pictures that arrive later come in through the event
 * subscribed in Awake and removed in OnDestroy, and button presses go to callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;

public class FriendItem : MonoBehaviour {
    public Sprite spriteRankOne;
    public Sprite spriteRankTwo;
    public Sprite spriteRankThree;
    /// <summary>
    /// Every Text in these lists gets the same level or name string, so one item can show each
    /// value in more than one place.
    /// </summary>
    public List<Text> listTextLevel;
    public List<Text> listTextName;

    public GameObject friendContent;
    public GameObject rankContent;
    public Text textScore;
    public Text textRank;
    public Image rankTopThree;
    public Image rankOther;

    public Image imageTrash;
    public Image imageFacilityHelp;
    public Image imageFriendMission;
    public Image imageStaff;
    public Image imageIcon;
    public Sprite defaultIcon;
    public Sprite defaultFriendIcon;

    public Image imageSelected;
    /// <summary>
    /// Set by the owner. OnButtonClick calls it with this item and the pressed button, and while it
    /// is null, clicks are ignored.
    /// </summary>
    public Action<FriendItem, Button> callback;

    /// <summary>
    /// Stays null until UpdateContent runs, and OnFbProfilePicLoaded checks for that before it
    /// compares Facebook ids.
    /// </summary>
    private FriendData _friendData;
    public FriendData friendData {
        get { return _friendData; }
    }

    void Awake() {
        // Subscribed here so that a picture finishing after this row is filled still replaces the
        // default icon. The matching removal in OnDestroy stops the static event from calling into
        // a destroyed item.
        FacebookControllerEvent.onProfilePicLoaded += OnFbProfilePicLoaded;
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnDestroy() {
        FacebookControllerEvent.onProfilePicLoaded -= OnFbProfilePicLoaded;
    }

    //for display friends
    public void UpdateContent(FriendData friendData, int rank = -1, bool isGlobal = false) {
        _friendData = friendData;

        foreach (Text textLevel in listTextLevel) {
            // A level of 12, for example, is shown as Lv12.
            textLevel.text = "Lv" + _friendData.level;
        }
        foreach (Text textName in listTextName) {
            textName.text = _friendData.name;
        }

        //icon
        if (!string.IsNullOrEmpty(friendData.fbId)) {
            // The cached picture is used only when it is ready. Otherwise the default icon is
            // shown until OnFbProfilePicLoaded swaps in the loaded texture.
            if (FacebookController.Instance.IsProfilePicReady(friendData.fbId, true)) {
                Texture2D tex = FacebookController.Instance.GetProfilePic(friendData.fbId, true);
                if (tex != null) {
                    // The pivot of (0.5, 0.5) centres the sprite, which covers the whole texture.
                    imageIcon.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));    
                }           
            }
            else {
                imageIcon.sprite = defaultIcon;
            }
        }
        else {
            imageIcon.sprite = defaultIcon;
        }    

        // Exactly one of the two layouts is active, and the activeSelf checks below rely on this
        // so that only the visible layout gets filled.
        rankContent.gameObject.SetActive(rank != -1);
        friendContent.gameObject.SetActive(rank == -1);

        //ranking
        if (rankContent.activeSelf) {
            // Ranks above 3 are shown as a plain number and ranks 1 to 3 as a sprite badge. For
            // example, rank 7 shows the text 7 in rankOther, while rank 2 shows spriteRankTwo in
            // rankTopThree.
            if (rank > 3) {
                textRank.text = rank.ToString();
                rankOther.gameObject.SetActive(true);
                rankTopThree.gameObject.SetActive(false);             
            }
            else {
                switch (rank) {
                    case 1:
                        rankTopThree.sprite = spriteRankOne;
                        break;
                    case 2:
                        rankTopThree.sprite = spriteRankTwo;
                        break;
                    case 3:
                        rankTopThree.sprite = spriteRankThree;
                        break;
                }
                // Sizes the image to the sprite that was just assigned.
                rankTopThree.SetNativeSize();
                rankTopThree.gameObject.SetActive(true);
                rankOther.gameObject.SetActive(false);
            }
            textScore.text = _friendData.score.ToString();
        }


        //for display friend info
        if (friendContent.activeSelf) {
            //hide icon toggler in no-friend page
            if (isGlobal) {
                // In the global list the trash icon's parent object is hidden, together with
                // everything under it, and the tint logic below is skipped.
                imageTrash.transform.parent.gameObject.SetActive(false);
            }
            else {
                //trash action
                string data = PlayerPrefs.GetString("fd_" + friendData.id, string.Empty);
                if (data == string.Empty) {
                    imageTrash.color = Color.white;
                    imageStaff.color = Color.white;
                }
                else {
                    JSONNode jsonNode = JSONNode.Parse(data);
                    FriendActionData friendActionData = new FriendActionData(jsonNode);

                    // Once server time reaches refreshTime, the stored counts no longer apply and
                    // both icons turn white. Before that, each icon is grey when its count is 0 or
                    // less, so a rubbishCount of 0 with refreshTime still ahead gives a grey trash
                    // icon.
                    if (Singleton<GameDataManager>.Instance.serverTime >= friendActionData.refreshTime) {
                        imageTrash.color = Color.white;
                        imageStaff.color = Color.white;
                    }
                    else {
                        imageTrash.color = friendActionData.rubbishCount > 0 ? Color.white : Color.grey;
                        imageStaff.color = friendActionData.staffCount > 0 ? Color.white : Color.grey;
                    }
                }
                imageFacilityHelp.color = _friendData.canHelpFacility ? Color.white : Color.grey;
                // The mission icon is white only when today's mission count is below the limit and
                // no kRequest mission to this friend exists yet. Reaching the limit turns it grey
                // on every row.
                if (Singleton<GameDataManager>.Instance.userData.todayFriendMissionCount < Singleton<GameDataManager>.Instance.friendMissionLimit) {
                    FriendMissionData friendMissionData = Singleton<GameDataManager>.Instance.userData.listFriendMission.Find(
                        fm => fm.toUserId == _friendData.id && fm.status == FriendMissionData.FriendMissionStatus.kRequest
                    );
                    imageFriendMission.color = friendMissionData == null ? Color.white : Color.grey;
                }
                else {
                    imageFriendMission.color = Color.grey;
                }
            }
        }
    }

    //for display default friend
    public void SetDefaultFriendContent() {
        foreach (Text textLevel in listTextLevel) {
            textLevel.text = "Lv" + Singleton<GameDataManager>.Instance.defaultFriendData.level;
        }
        foreach (Text textName in listTextName) {
            textName.text = Singleton<GameDataManager>.Instance.defaultFriendData.name;
        }

        imageIcon.sprite = defaultFriendIcon;  

        // Always uses the friend layout. The tints come from the NPC action counts instead of
        // PlayerPrefs, and the mission icon is always grey.
        rankContent.gameObject.SetActive(false);
        friendContent.gameObject.SetActive(true);

        //only in friend page info
        NpcFriendActionData npcFriendActionData = Singleton<GameDataManager>.Instance.userData.npcFriendActionData;
        imageTrash.color = npcFriendActionData.rubbishCount > 0 ? Color.white : Color.grey;
        imageStaff.color = npcFriendActionData.staffCount > 0 ? Color.white : Color.grey;
        imageFacilityHelp.color = npcFriendActionData.facilityCount > 0 ? Color.white : Color.grey;
        imageFriendMission.color = Color.grey;

        //tutorial
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 7) {
            imageTrash.transform.parent.gameObject.SetActive(false);
        }      
    }

    public void OnButtonClick(Button button) {
        if (callback != null) {
            callback(this, button);
        }
    }

    /// <summary>
    /// Runs for every picture that loads, and only a row whose friend has a matching non-empty
    /// Facebook id takes the texture.
    /// </summary>
    private void OnFbProfilePicLoaded(string fbUserId, Texture2D texture) {
        if (_friendData != null && _friendData.fbId != string.Empty && _friendData.fbId == fbUserId) {
            imageIcon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }

}
