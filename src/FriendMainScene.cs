/*
 * Runs the visit to another player's room, or to the NPC room that uses id -1, based on
 * GameDataManager.tempUserData. Start loads the map and decides how the add-friend and
 * friend-mission buttons look, based on whether the visitor is already a friend and which tutorial
 * step is active. During the visit, cleanTrash, helpStaff and helpNpcFacility count the help
 * given. BackToHome sends those counts to the server, and the callback then clears the visit data
 * and loads "Main". If no help was given, "Main" loads at once. Update moves a timer back and
 * forth, and UpdateInGameItemPosition uses it to bob collect items up and down on the canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SolneNo.UI_Page;
using SolneNo.Localization;
using Dorretra.Network;
using SimpleJSON;

public class FriendMainScene : MainPage, IRequestCallBack {
	/// <summary>
	/// Awake resets this to false, and Start passes it to TutorialManager.
	/// </summary>
	public bool iphonexScreenSize = false;
	public Sprite defaultIcon;
	public Sprite defaultFriendIcon;
	public RectTransform rtCanvas;
	public CanvasScaler canvasScaler;
	public MapController mapController;
	public InputController inputController;
	public Image dimBg;
	public Button buttonAddFriend;
	public Button buttonFriendMission;
	public Text textName;
	public Text textLevel;
	public Image imageIcon;
	public Transform inGameItemContainer;
	public Transform uiEffectContainer;
    public RectTransform rtHeader;
	public RectTransform rtLeftButton;
	public RectTransform rtRightButton;

	/// <summary>
	/// This bob timer moves between 0 and 0.5. UpdateInGameItemPosition multiplies it by 6 to get a
	/// vertical offset.
	/// </summary>
	private float deltaTime = 0f;
	private bool collectItemMoveUp = true;
	/// <summary>
	/// These three counters only go up during the visit and are sent as the help totals when
	/// leaving.
	/// </summary>
	private int cleanRubbishCount = 0;
	private int helpStaffCount = 0;
	private int helpNpcFacilityCount = 0;
	/// <summary>
	/// This is the visited user's entry in the player's own friend list, and it stays null when
	/// they are not a friend.
	/// </summary>
	private FriendData _friendData;

	protected override void Awake () {
		base.Awake();
		this.iphonexScreenSize = false;
		
		// If no controllers are assigned in the scene, they are added at runtime. The map
		// controller is marked as a visit and given a reference back to this page.
		if (this.mapController == null) {
			this.mapController = this.gameObject.AddComponent<MapController>();
			this.mapController.isVisitScene = true;
			this.mapController.friendMainScene = this;
		}
		if (this.inputController == null) {
			this.inputController = this.gameObject.AddComponent<InputController>();
		}
		
		// The handler is removed in OnDestroy, so the static event stops calling into this page
		// after it is gone.
		FacebookControllerEvent.onProfilePicLoaded += this.OnFbProfilePicLoaded;
	}
	
	// Use this for initialization
	protected override void Start() {
		base.Start();
		if (this.dimBg == null) {
			// If no dim background is assigned, the Image on subPageParent is used. OpenPage turns
			// it on and OnSubPageDestroy turns it off.
			this.dimBg = subPageParent.GetComponent<Image>();
		}
		this.dimBg.enabled = false;

		this.mapController.Setup(Singleton<GameDataManager>.Instance.tempUserData);

        _friendData = Singleton<GameDataManager>.Instance.userData.listFriend.Find(
								delegate(FriendData f) { 
									return f.id == Singleton<GameDataManager>.Instance.tempUserData.id;
								}
							);
		// The visitor is not a friend. The add-friend button only appears for real users, and the
		// NPC room with id -1 gets the default friend icon.
		if (this._friendData == null) {
            this.buttonAddFriend.gameObject.SetActive(Singleton<GameDataManager>.Instance.tempUserData.id != -1);
			if (Singleton<GameDataManager>.Instance.tempUserData.id == -1) {
				this.imageIcon.sprite = this.defaultFriendIcon;
			} else {
				if (!string.IsNullOrEmpty(Singleton<GameDataManager>.Instance.tempUserData.fbId)) {
					// If the Facebook picture is not ready yet, the default icon is shown.
					// OnFbProfilePicLoaded only swaps it when _friendData is set, so in this
					// branch the default stays.
					if (Singleton<FacebookController>.Instance.IsProfilePicReady(Singleton<GameDataManager>.Instance.tempUserData.fbId)) {
						Texture2D texture = Singleton<FacebookController>.Instance.GetProfilePic(Singleton<GameDataManager>.Instance.tempUserData.fbId);
                        if (texture != null) {
							this.imageIcon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                        }
					} else {
						this.imageIcon.sprite = this.defaultIcon;
					}
				} else {
					this.imageIcon.sprite = this.defaultIcon;
				}
			}

			FriendData outFriendData = Singleton<GameDataManager>.Instance.userData.listFriendMail.Find(
								delegate(FriendData f) { 
									return f.id == Singleton<GameDataManager>.Instance.tempUserData.id;
								}
							);
			// The add-friend button stays disabled while an entry for this user is in
			// listFriendMail.
			this.buttonAddFriend.interactable = outFriendData == null;
            this.buttonFriendMission.gameObject.SetActive(false);
		} else {
			this.buttonAddFriend.gameObject.SetActive(false);

            this.buttonFriendMission.gameObject.SetActive(true);
            FriendMissionData friendMissionData = Singleton<GameDataManager>.Instance.userData.listFriendMission.Find(fm => fm.toUserId == Singleton<GameDataManager>.Instance.tempUserData.id && fm.status == FriendMissionData.FriendMissionStatus.kRequest);
            // The mission button is disabled while a kRequest mission to this user exists.
            // OnSubPageDestroy checks this again after the mission page closes.
            this.buttonFriendMission.interactable = friendMissionData == null;

			if (!string.IsNullOrEmpty(Singleton<GameDataManager>.Instance.tempUserData.fbId)) {
				if (Singleton<FacebookController>.Instance.IsProfilePicReady(Singleton<GameDataManager>.Instance.tempUserData.fbId)) {
					Texture2D texture = Singleton<FacebookController>.Instance.GetProfilePic(Singleton<GameDataManager>.Instance.tempUserData.fbId);
                    if (texture != null) {
						imageIcon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    }
				} else {
					imageIcon.sprite = defaultIcon;
				}
			} else {
				imageIcon.sprite = defaultIcon;
			}
		}
		textName.text = Singleton<GameDataManager>.Instance.tempUserData.name;
		textLevel.text = "Lv " + Singleton<GameDataManager>.Instance.tempUserData.level;
		// Tutorial steps 8 and 10 show their button and make it clickable, whatever the friend
		// checks above decided.
		if (Singleton<TutorialManager>.Instance.IsTutorial()) {
			Singleton<TutorialManager>.Instance.iphonexScreenSize = this.iphonexScreenSize;
			if (Singleton<TutorialManager>.Instance.tutorialStep == 8) {
                this.buttonAddFriend.gameObject.SetActive(true);
                this.buttonAddFriend.interactable = true;
                Singleton<TutorialManager>.Instance.ShowTutorial();
			} else if (Singleton<TutorialManager>.Instance.tutorialStep == 10) {
                this.buttonFriendMission.gameObject.SetActive(true);
                this.buttonFriendMission.interactable = true;
				Singleton<TutorialManager>.Instance.ShowTutorial();
			}
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		FacebookControllerEvent.onProfilePicLoaded -= this.OnFbProfilePicLoaded;
	}

	// Update is called once per frame
	protected override void Update()
	{
		base.Update();
		// This is a ping-pong timer. Starting at 0, unscaled frame time is added until it reaches
		// 0.5, and then subtracted until it reaches 0. Frames of 0.5 seconds or longer are
		// skipped, so a stall cannot make the timer jump. Because unscaled time is used, the timer
		// keeps moving when timeScale is 0.
		if (this.collectItemMoveUp) {
			if (this.deltaTime >= 0.5f) {
				this.collectItemMoveUp = !this.collectItemMoveUp;
			} else {
                if (Time.unscaledDeltaTime < 0.5f) this.deltaTime += Time.unscaledDeltaTime;
			}
		} else {
			if (this.deltaTime <= 0f) {
				this.collectItemMoveUp = !this.collectItemMoveUp;
			} else {
                if (Time.unscaledDeltaTime < 0.5f) this.deltaTime -= Time.unscaledDeltaTime;
			}
		}
	}

	#region Events
	public override void UpdatePageContent() {
		base.UpdatePageContent();
	}

	public override void PageBtnClick(Button button) {
		base.PageBtnClick(button);
		switch (button.name) {
            case "ButtonAddFriend":
                // At tutorial step 8, sub-step 2, the button is hidden and the tutorial moves on
                // without sending a friend request.
                if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 8 && Singleton<TutorialManager>.Instance.CurrentStep() == 2) {
                    this.buttonAddFriend.gameObject.SetActive(false);
                    Singleton<TutorialManager>.Instance.TutorialNext();
                    return;
                }
				Dictionary<string, string> dictGameUserAddFriendPostData = new Dictionary<string, string>();
                // The request is sent for the visited user's id, and a successful callback hides
                // the button.
                dictGameUserAddFriendPostData.Add("to_game_user_id", Singleton<GameDataManager>.Instance.tempUserData.id.ToString());
                Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FRIEND_REQUEST_API, dictGameUserAddFriendPostData, this);
                break;
			case "ButtonFriendMission":
				if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 10 && Singleton<TutorialManager>.Instance.CurrentStep() == 5) {
					// The tutorial only moves on at step 10, sub-step 5, but the mission page
					// opens in every case.
					Singleton<TutorialManager>.Instance.TutorialNext();
				}
				OpenPage(PageManager.pageResourcesPath + "FriendMissionRequestPage", PageTransitionAniType.PlayTogether);
				break;
			case "ButtonHome":
                if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 8 && Singleton<TutorialManager>.Instance.CurrentStep() == 3) {
                    Singleton<TutorialManager>.Instance.TutorialNext();
                }
				this.BackToHome();
                break;
			case "ButtonFriends":
				this.OpenPage(PageManager.pageResourcesPath + "FriendPage", PageTransitionAniType.PlayTogether);
				break;
			default:
				break;
		}
	}

	public void BackToHome() {
		// Counts are reported only when some help was given, and the scene change waits for the
		// server callback. The NPC room takes the counts away from npcFriendActionData, with each
		// value clamped at 0. For example, a rubbishCount of 3 with 5 cleaned becomes 0. All three
		// counts are then reported.
		if (helpStaffCount > 0 || cleanRubbishCount > 0 || helpNpcFacilityCount > 0) {
			if (Singleton<GameDataManager>.Instance.tempUserData.id == -1) {
				Singleton<GameDataManager>.Instance.userData.npcFriendActionData.facilityCount -= helpNpcFacilityCount;
				if (Singleton<GameDataManager>.Instance.userData.npcFriendActionData.facilityCount < 0) Singleton<GameDataManager>.Instance.userData.npcFriendActionData.facilityCount = 0;
				Singleton<GameDataManager>.Instance.userData.npcFriendActionData.rubbishCount -= cleanRubbishCount;
				if (Singleton<GameDataManager>.Instance.userData.npcFriendActionData.rubbishCount < 0) Singleton<GameDataManager>.Instance.userData.npcFriendActionData.rubbishCount = 0;
				Singleton<GameDataManager>.Instance.userData.npcFriendActionData.staffCount -= helpStaffCount;
				if (Singleton<GameDataManager>.Instance.userData.npcFriendActionData.staffCount < 0) Singleton<GameDataManager>.Instance.userData.npcFriendActionData.staffCount = 0;

				Dictionary<string, string> dictFriendHelpFacilityPostData = new Dictionary<string, string>();
                dictFriendHelpFacilityPostData.Add("facility_count", helpNpcFacilityCount.ToString());
                dictFriendHelpFacilityPostData.Add("rubbish_count", cleanRubbishCount.ToString());
                dictFriendHelpFacilityPostData.Add("staff_count", helpStaffCount.ToString());
				Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FRIEND_LEAVE_NPC_ROOM, dictFriendHelpFacilityPostData, this);
			} else {
				// A real friend's room only changes the rubbish and staff counts. The facility
				// count is not reported on this path.
				Singleton<GameDataManager>.Instance.tempFriendAction.rubbishCount -= cleanRubbishCount;
				if (Singleton<GameDataManager>.Instance.tempFriendAction.rubbishCount < 0) Singleton<GameDataManager>.Instance.tempFriendAction.rubbishCount = 0;
				Singleton<GameDataManager>.Instance.tempFriendAction.staffCount -= helpStaffCount;
				if (Singleton<GameDataManager>.Instance.tempFriendAction.staffCount < 0) Singleton<GameDataManager>.Instance.tempFriendAction.staffCount = 0;

				// save friend_action
				Dictionary<string, string> dictFriendActionPostData = new Dictionary<string, string>();
                dictFriendActionPostData.Add("friend_game_user_id", Singleton<GameDataManager>.Instance.tempUserData.id.ToString());
                dictFriendActionPostData.Add("rubbish_count", cleanRubbishCount.ToString());
                dictFriendActionPostData.Add("staff_count", helpStaffCount.ToString());
				Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FRIEND_LEAVE_ROOM, dictFriendActionPostData, this);
			}
		} else {
			// If no help was given, the visit data is cleared and "Main" loads without a server
			// call.
			Singleton<GameDataManager>.Instance.tempUserData = null;
			Singleton<GameDataManager>.Instance.tempFriendAction = null;
			Singleton<AssetManager>.Instance.ReleaseAndLoadScene("Main", Singleton<GameDataManager>.Instance.GetLoadResourceData());
		}
	}

	/// <summary>
	/// A non-zero error_code on any case leaves the scene and the visit data as they are.
	/// </summary>
	RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode) {
		switch (request.url) {
			case DessertURL.FRIEND_REQUEST_API:
                if (jsonNode["error_code"].AsInt == 0) {
                    this.buttonAddFriend.gameObject.SetActive(false);
                } else {
                }
                break;
			case DessertURL.FRIEND_LEAVE_ROOM:
                if (jsonNode["error_code"].AsInt == 0) {
					// The updated friend action is saved under "fd_" plus the friend id, for
					// example "fd_42". This has to happen before the visit data is set to null,
					// because it reads both values.
					PlayerPrefs.SetString("fd_" + Singleton<GameDataManager>.Instance.tempUserData.id, Singleton<GameDataManager>.Instance.tempFriendAction.GetJSONNode().ToString());
					PlayerPrefs.Save();
					Singleton<GameDataManager>.Instance.tempUserData = null;
					Singleton<GameDataManager>.Instance.tempFriendAction = null;
					Singleton<AssetManager>.Instance.ReleaseAndLoadScene("Main", Singleton<GameDataManager>.Instance.GetLoadResourceData());
                } else {
                }
                break;
			case DessertURL.FRIEND_HELP_FACILITY:
				if (jsonNode["error_code"].AsInt == 0) {
				} else {
				}
				break;
			case DessertURL.FRIEND_LEAVE_NPC_ROOM:
                if (jsonNode["error_code"].AsInt == 0) {
					Singleton<GameDataManager>.Instance.tempUserData = null;
					Singleton<GameDataManager>.Instance.tempFriendAction = null;
					Singleton<AssetManager>.Instance.ReleaseAndLoadScene("Main", Singleton<GameDataManager>.Instance.GetLoadResourceData());
                } else {
                }
                break;
		}
		return RequestCallbackResult.Continue;
	}
	#endregion
	
	#region Override
	public override Page OpenPage(string path, PageTransitionAniType transitionType = PageTransitionAniType.PlayTogether, bool clearCurrChild = false) {
		// The dim background is turned on before the page opens, and OnSubPageDestroy turns it off
		// again.
		this.dimBg.enabled = true;
		var p = base.OpenPage(path, transitionType, clearCurrChild);
		return p;
	}
	
	public override void OnSubPageDestroy(SubPage subPage) {
		base.OnSubPageDestroy(subPage);
		this.dimBg.enabled = false;
		// Closing a sub page clears any escape that is still pending, so the next escape can run.
		if(this.inputController.isDoingEscape) {
			this.inputController.isDoingEscape = false;
		}
        if (subPage.GetType() == typeof(FriendMissionRequestPage)) {
            FriendMissionData friendMissionData = Singleton<GameDataManager>.Instance.userData.listFriendMission.Find(fm => fm.toUserId == Singleton<GameDataManager>.Instance.tempUserData.id && fm.status == FriendMissionData.FriendMissionStatus.kRequest);
            this.buttonFriendMission.interactable = friendMissionData == null;
        }
	}
	#endregion
	
	#region Animation Event
	public void OnAnimationCallback(string parma, GameObject gameObject) {
		DessertAudio.Instance.PlaySound(parma);
	}
	#endregion
	
	public void DoEscape() {
		// Escape closes every open sub page first. Only when none are open does it ask whether to
		// go back home.
		if(this.subPageList.Count > 0) {
			foreach (SubPage subPage in this.subPageList) {
				subPage.ClosePage();
			}
		} else {
			PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
			popup.title = Localization.Get("lblBackToHome");
			popup.popupResultButton = this.OnBackToHome;
		}
	}
	
	public void OnBackToHome(PopupPage popup, Button button) {
		// The escape flag is cleared for either popup button, but only ButtonConfirm leaves the
		// room.
		this.inputController.isDoingEscape = false;
		if (button.name == "ButtonConfirm") {
			this.BackToHome();
		}
	}
	
	private void OnFbProfilePicLoaded(string fbUserId, Texture2D texture) {
        // The picture is only replaced when the visited user is a friend whose Facebook id matches
        // the one that loaded.
        if (this._friendData != null && this._friendData.fbId != string.Empty && this._friendData.fbId == fbUserId) {
			this.imageIcon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		}
	}

	/// <summary>
	/// Moves each collect item to the screen point above its world parent. The canvas uses a
	/// centered origin, so for example a viewport x of 0.75 on a 1080-wide canvas gives 0.75 × 1080
	/// − 540 = 270.
	/// </summary>
	public void UpdateInGameItemPosition(Camera camera) {
		CollectItem[] collectItems = this.inGameItemContainer.GetComponentsInChildren<CollectItem>();
		foreach (CollectItem collectItem in collectItems) {
			// Items that have no parentTransform keep their current position.
			if (collectItem.parentTransform != null) {
				// The bob is at most 0.5 × 6 = 3 world units upward.
				Vector3 moveUp = new Vector3(0f, this.deltaTime * 6, 0f);
				Vector3 position = collectItem.parentTransform.position + collectItem.deltaPosition + moveUp;
				Vector2 viewportPosition = camera.WorldToViewportPoint(position);
				float width = viewportPosition.x * this.rtCanvas.sizeDelta.x - this.rtCanvas.sizeDelta.x * 0.5f;
				float height = viewportPosition.y * this.rtCanvas.sizeDelta.y - this.rtCanvas.sizeDelta.y * 0.5f;
				collectItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(width, height);
			}
		}
	}
	
	/// <summary>
	/// Each of these three calls records one help action for BackToHome to report.
	/// </summary>
	public void cleanTrash() {
		this.cleanRubbishCount++;
	}
	
	public void helpStaff() {
		this.helpStaffCount++;
	}

	public void helpNpcFacility() {
		this.helpNpcFacilityCount++;
	}
}
