/*
 * Shows a scrolling list of FriendItem rows under one of several tabs, switches which header
 * controls are visible for the chosen tab, and hands players on to a friend's scene. Tab clicks,
 * server responses and Facebook login events all end by starting the UpdateContent coroutine,
 * which destroys the old rows and builds new ones from userData lists and myScore. Start requests
 * the friend list; its response refills userData.listFriend and myScore, then shows the Friends
 * tab. The Facebook and invite buttons go through initialization, login and a server token check,
 * and an accepted invite is logged back to the server. Tutorial steps 7 and 9 change what is shown
 * and advance the tutorial at fixed sub-steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The page passes itself as the callback for every server call it makes, so each response comes
/// back through ProcessRequestCallback, chosen by request URL.
/// </summary>
public class FriendPage : SolneNo.UI_Page.SubPage, Dorretra.Network.IRequestCallBack
{
    public GameObject friendItemGo;
    public Transform content;
    /// <summary>
    /// Tab selector read by UpdateContent: 0 hides every header object and adds no rows, 1 is
    /// Friends, 2 is Global, 3 is My Rank. It starts at 0, so the first rebuild from Start shows an
    /// empty page until the friend list arrives.
    /// </summary>
    private int _friendsTag;
    public GameObject searchObject;
    public GameObject facebookObject;
    public GameObject inviteFdObject;
    public GameObject myRankObject;
    /// <summary>
    /// Set when the invite button is pressed, so that once login and a token check confirm the
    /// Facebook account belongs to this user, the invite dialog opens without a second press.
    /// </summary>
    private bool _inviteFbFriend;

    /// <summary>
    /// Rows made for the current tab, kept so the next rebuild can destroy them; the default friend
    /// row is tracked apart in defaultFriendItem.
    /// </summary>
    private List<FriendItem> listFriendItem = new List<FriendItem>();
    /// <summary>
    /// Player's score from the friend list response, used to place the player in My Rank; it stays
    /// 0 until that response arrives.
    /// </summary>
    private int myScore;

    public Sprite spriteRankOne;
    public Sprite spriteRankTwo;
    public Sprite spriteRankThree;

    public Image imageMyProfilePic;
    public Text textMyName;
    public Text textMyLevel;
    public Text textMyScore;
    public Text textMyRank;
    public Image imageRankTopThree;
    public Image imageRankOther;

    public FriendItem defaultFriendItem;

    /// <summary>
    /// Set when the search popup is opened; search and friend-request responses reach the popup
    /// only while this is non-null.
    /// </summary>
    private PopupSearchFriend popupSearchFriend;

    /// <summary>
    /// Write-only property: assigning the value already held does nothing, so turning on the active
    /// tab's toggle again does not rebuild the list.
    /// </summary>
    public int friendsTag 
    {
        set
        {
            if (_friendsTag != value)
            {
                _friendsTag = value;

                StartCoroutine(UpdateContent());
            }
        }
    }

    /// <summary>
    /// Falls back to finding the content transform by path and loading the row prefab from
    /// Resources when neither is set in the inspector.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (content == null)
        {
            content = transform.Find("ImageBg/ScrollView/Viewport/Content");
        }

        if (friendItemGo == null)
        {
            friendItemGo = Resources.Load("Prefabs/Pages/FriendItem") as GameObject;
        }

        // These handlers are subscribed here and removed in OnDestroy; the two places must stay in
        // step, or a destroyed page would keep receiving login events.
        FacebookControllerEvent.onLoginSuccess += FacebookLoginSuccess;
        FacebookControllerEvent.onLoginFailed += FacebookLoginFailed;
        FacebookControllerEvent.onLogout += FacebookLogout;
    }

    protected override void Start()
    {
        base.Start();

        // On a fresh page the tag is still 0, so this rebuild only hides the header objects.
        StartCoroutine(UpdateContent());

        Dictionary<string, string> dicParameters = new Dictionary<string, string>();
        // No parameters are sent; the FRIEND_LIST_API case of ProcessRequestCallback handles the
        // reply.
        Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FRIEND_LIST_API, dicParameters, this);
        
        // Step 7 at sub-step 2 only advances the tutorial; step 9 at sub-step 5 also switches to
        // the Friends tab.
        if (Singleton<TutorialManager>.Instance.IsTutorial())
        {
            if (Singleton<TutorialManager>.Instance.tutorialStep == 7 && Singleton<TutorialManager>.Instance.CurrentStep() == 2)
            {
                Singleton<TutorialManager>.Instance.TutorialNext();
            }
            else if(Singleton<TutorialManager>.Instance.tutorialStep == 9 && Singleton<TutorialManager>.Instance.CurrentStep() == 5)
            {
                Singleton<TutorialManager>.Instance.TutorialNext();
                friendsTag = 1;
            }
        }
    }

    protected override void OnDestroy()
    {
        FacebookControllerEvent.onLoginSuccess -= FacebookLoginSuccess;
        FacebookControllerEvent.onLoginFailed -= FacebookLoginFailed;
        FacebookControllerEvent.onLogout -= FacebookLogout;

        base.OnDestroy();
    }

    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Dispatches on the button's GameObject name after the base class has handled the click; names
    /// not listed fall through unchanged.
    /// </summary>
    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);

        switch(button.name)
        {
            case "ButtonFacebook":
                (mainPage as MainScene).skipReloginReloadScene = true;

                // Each press moves one stage on: initialize the SDK, then log in, then ask the
                // server whether this Facebook id is bound. A successful login also runs that
                // check through FacebookLoginSuccess.
                if (!Singleton<FacebookController>.Instance.IsInitialized)
                {
                    Singleton<FacebookController>.Instance.Init();
                }
                else if (!Singleton<FacebookController>.Instance.IsLoggedIn)
                {
                    Singleton<FacebookController>.Instance.LogInWithReadPermissions();
                }
                else
                {
                    Facebook.Unity.AccessToken accessToken = Facebook.Unity.AccessToken.CurrentAccessToken;
                    Dictionary<string, string> dicParameters = new Dictionary<string, string>();
                    // The Facebook user id is sent as game_user_token; the reply is handled in the
                    // CHECK_USER_TOKEN_API case.
                    dicParameters.Add("game_user_token", accessToken.UserId);
                    Singleton<DessertRequest>.Instance.CallAPI(DessertURL.CHECK_USER_TOKEN_API, dicParameters, this);
                }

                break;

            case "ButtonInvite":
                (mainPage as MainScene).skipReloginReloadScene = true;

                if (!Singleton<FacebookController>.Instance.IsInitialized)
                {
                    Singleton<FacebookController>.Instance.Init();
                }
                else if (!Singleton<FacebookController>.Instance.IsLoggedIn)
                {
                    // The flag is set before login because the invite dialog is opened later, from
                    // the token-check response that follows a successful login.
                    _inviteFbFriend = true;
                    Singleton<FacebookController>.Instance.LogInWithReadPermissions();
                }
                else
                {
                    _inviteFbFriend = true;
                    // Opens the Facebook request dialog with a fixed message and no recipient
                    // filters; the outcome arrives in FbAppRequestCallback.
                    Facebook.Unity.FB.AppRequest(
                        "Invite Message",
                        null,
                        null,
                        null,
                        null,
                        string.Empty,
                        string.Empty,
                        FbAppRequestCallback
                    );
                }

                break;

            case "ButtonBack":
                ClosePage(SolneNo.UI_Page.PageTransitionAniType.PlayTogether);
                break;

            case "ButtonSearch":
                // The popup gets a reference back to this page; the stored reference is what lets
                // search and add-friend responses reach it later.
                popupSearchFriend = SolneNo.UI_Page.PageManager.OpenPopup("Prefabs/Popup/PopupSearchFriend", 0.3f) as PopupSearchFriend;
                popupSearchFriend.friendPage = this;
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Reacts only to a toggle being switched on. During tutorial step 7 every toggle is ignored
    /// except ToggleGlobal at sub-step 3, which advances the tutorial and opens the Global tab.
    /// </summary>
    public void PageToggleClick(Toggle toggle)
    {
        if (toggle.isOn)
        {
            if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 7)
            {
                if (Singleton<TutorialManager>.Instance.CurrentStep() == 3 && toggle.name == "ToggleGlobal")
                {
                    Singleton<TutorialManager>.Instance.TutorialNext();
                    friendsTag = 2;
                }
                return;
            }

            switch (toggle.name)
            {
                case "ToggleFriends":
                    friendsTag = 1;
                    break;

                case "ToggleGlobal":
                    friendsTag = 2;
                    break;

                case "ToggleRanking":
                    friendsTag = 3;
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Old rows are destroyed first and the coroutine waits a frame before building. Unity defers
    /// Destroy to the end of the frame, so without the wait old and new rows would share the
    /// content for a frame.
    /// </summary>
    private IEnumerator UpdateContent()
    {
        foreach (FriendItem friendItem in listFriendItem)
        {
            Destroy(friendItem.gameObject);
        }
        listFriendItem.Clear();
        if (defaultFriendItem != null)
        {
            Destroy(defaultFriendItem.gameObject);
            defaultFriendItem = null;
        }
        yield return 0;

        // Tag 0 only hides the header objects; the content stays empty.
        if (_friendsTag == 0)
        {
            searchObject.SetActive(false);
            facebookObject.SetActive(false);
            inviteFdObject.SetActive(false);
            myRankObject.SetActive(false);
        }
        else if (_friendsTag == 1 || _friendsTag == 2)
        {
            searchObject.SetActive(true);

            // While the tutorial is at step 7 or 9, the Facebook and invite controls are hidden
            // whatever the account state.
            if (Singleton<TutorialManager>.Instance.IsTutorial()
               && (Singleton<TutorialManager>.Instance.tutorialStep == 9 || Singleton<TutorialManager>.Instance.tutorialStep == 7))
            {
                facebookObject.SetActive(false);
                inviteFdObject.SetActive(false);
                myRankObject.SetActive(false);
            }
            else
            {
                // The account counts as linked when userData.fbId is non-empty, whatever the SDK's
                // login state. The connect button shows only when unlinked and the invite button
                // only when linked, and forceDisableFacebook hides both.
                bool loggedInFbAccount = !string.IsNullOrEmpty(Singleton<GameDataManager>.Instance.userData.fbId);
                bool forceDisableFacebook = Singleton<GameDataManager>.Instance.forceDisableFacebook;

                facebookObject.SetActive(!loggedInFbAccount && !forceDisableFacebook);
                inviteFdObject.SetActive(loggedInFbAccount && !forceDisableFacebook);
                myRankObject.SetActive(false);
            }

            if (_friendsTag == 1) // Friends
            {
                // The default friend entry appears only after tutorial step 8. It is kept in
                // defaultFriendItem, not in listFriendItem, and is removed separately at the top
                // of this method.
                if (Singleton<TutorialManager>.Instance.tutorialStep > 8)
                {
                    if (defaultFriendItem != null)
                    {
                        Destroy(defaultFriendItem.gameObject);
                        yield return 0;
                    }

                    // SetParent appends to the end of the content, so the default friend row is
                    // placed before the friend rows added below.
                    defaultFriendItem = Instantiate(friendItemGo).GetComponent<FriendItem>();
                    defaultFriendItem.SetDefaultFriendContent();
                    defaultFriendItem.callback = OnDefaultFriendButtonClick;
                    defaultFriendItem.transform.SetParent(content, false);
                }

                foreach (FriendData friendData in Singleton<GameDataManager>.Instance.userData.listFriend)
                {
                    FriendItem friendItem = Instantiate(friendItemGo).GetComponent<FriendItem>();
                    // The row receives -1 where the My Rank tab passes a position, and false where
                    // the Global tab passes true.
                    friendItem.UpdateContent(friendData, -1, false);
                    friendItem.callback = OnFriendButtonClick;
                    friendItem.transform.SetParent(content, false);
                    listFriendItem.Add(friendItem);
                }
            }
            else // Global
            {
                // During tutorial step 7 the Global tab shows only the default friend row, not
                // listGlobal.
                if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 7)
                {
                    if (defaultFriendItem != null)
                    {
                        Destroy(defaultFriendItem.gameObject);
                        yield return 0;
                    }

                    defaultFriendItem = Instantiate(friendItemGo).GetComponent<FriendItem>();
                    defaultFriendItem.SetDefaultFriendContent();
                    defaultFriendItem.callback = OnDefaultFriendButtonClick;
                    defaultFriendItem.transform.SetParent(content, false);
                }
                else
                {
                    // listGlobal is read as stored; nothing in this page fills it.
                    foreach (FriendData friendData in Singleton<GameDataManager>.Instance.userData.listGlobal)
                    {
                        FriendItem friendItem = Instantiate(friendItemGo).GetComponent<FriendItem>();
                        friendItem.UpdateContent(friendData, -1, true);
                        friendItem.callback = OnFriendButtonClick;
                        friendItem.transform.SetParent(content, false);
                        listFriendItem.Add(friendItem);
                    }
                }
            }
        }
        else if (_friendsTag == 3) // My Rank
        {
            searchObject.SetActive(false);
            facebookObject.SetActive(false);
            inviteFdObject.SetActive(false);
            myRankObject.SetActive(true);

            // The player is inserted into the friends' ranking at the first friend whose score is
            // not higher. Example: friends 900, 500, 300 and myScore 600 give 900 rank 1, the
            // player rank 2, 500 rank 3 and 300 rank 4. Because the test is >=, a player who ties
            // with a friend ranks ahead of them.
            bool setMyRank = false;
            int rank = 1;
            // Sorting a copy leaves the order of the stored listFriend unchanged.
            List<FriendData> friends = new List<FriendData>(Singleton<GameDataManager>.Instance.userData.listFriend);
            friends.Sort(
                delegate(FriendData f1, FriendData f2)
                {
                    // Comparing f2 against f1 gives descending score order, highest first.
                    return f2.score.CompareTo(f1.score);
                }
            );
            foreach (FriendData friendData in friends)
            {
                if (myScore >= friendData.score && !setMyRank)
                {
                    UpdateMyProfile(myScore, rank);
                    setMyRank = true;
                    rank++;
                }

                FriendItem friendItem = Instantiate(friendItemGo).GetComponent<FriendItem>();
                friendItem.UpdateContent(friendData, rank, false);
                friendItem.callback = OnFriendButtonClick;
                friendItem.transform.SetParent(content, false);
                listFriendItem.Add(friendItem);

                rank++;
            }

            // When every friend outscores the player, or the list is empty, the player takes the
            // next rank: the friend count plus one, so 1 for an empty list.
            if (!setMyRank)
            {
                UpdateMyProfile(myScore, rank);
            }
        }

        yield return 0;
    }

    /// <summary>
    /// Advances the tutorial at step 7 sub-step 4 or step 9 sub-step 6. Unlike a normal row, it
    /// opens FriendMain straight away with defaultFriendData and makes no server request.
    /// </summary>
    public void OnDefaultFriendButtonClick(FriendItem friendItem, Button button)
    {
        if(Singleton<TutorialManager>.Instance.IsTutorial())
        {
            if((Singleton<TutorialManager>.Instance.tutorialStep == 7 && Singleton<TutorialManager>.Instance.CurrentStep() == 4)
                || (Singleton<TutorialManager>.Instance.tutorialStep == 9 && Singleton<TutorialManager>.Instance.CurrentStep() == 6))
            {
                Singleton<TutorialManager>.Instance.TutorialNext();
            }
        }

        Singleton<GameDataManager>.Instance.tempUserData = Singleton<GameDataManager>.Instance.defaultFriendData;
        Singleton<AssetManager>.Instance.ReleaseAndLoadScene("FriendMain", Singleton<GameDataManager>.Instance.GetLoadResourceData());
    }

    /// <summary>
    /// The myScore parameter hides the field of the same name. The profile picture is replaced only
    /// when a Facebook id is stored and its picture is ready and non-null; otherwise the image
    /// keeps its current sprite.
    /// </summary>
    private void UpdateMyProfile(int myScore, int myRank)
    {
        UserData userData = Singleton<GameDataManager>.Instance.userData;

        textMyName.text = userData.name;
        textMyLevel.text = userData.level.ToString();
        textMyScore.text = myScore.ToString();

        if (!string.IsNullOrEmpty(userData.fbId)
            && Singleton<FacebookController>.Instance.IsProfilePicReady(userData.fbId, true))
        {
            Texture2D tempTexture = Singleton<FacebookController>.Instance.GetProfilePic(userData.fbId, true);
            if (tempTexture != null)
            {
                imageMyProfilePic.sprite = Sprite.Create(tempTexture, new Rect(0, 0, tempTexture.width, tempTexture.height), new Vector2(0.5f, 0.5f));
            }
        }

        // Ranks above 3 are shown as text with the medal image hidden; ranks 1 to 3 hide the other
        // image and pick the matching medal sprite. Rank is at least 1 here, because the ranking
        // loop starts counting at 1.
        if (myRank > 3)
        {
            imageRankTopThree.gameObject.SetActive(false);
            textMyRank.text = myRank.ToString();
        }
        else
        {
            imageRankOther.gameObject.SetActive(false);

            switch (myRank)
            {
                case 1:
                    imageRankTopThree.sprite = spriteRankOne;
                    break;
                case 2:
                    imageRankTopThree.sprite = spriteRankTwo;
                    break;
                case 3:
                    imageRankTopThree.sprite = spriteRankThree;
                    break;
            }
            // Resizes the image to the chosen sprite's own pixel size.
            imageRankTopThree.SetNativeSize();
        }
    }

    /// <summary>
    /// The click first goes through PageBtnClick, where a row button's name matches no case, so
    /// only the base handling runs. FriendMain is loaded later, from the FRIEND_GET_FRIEND_DATA
    /// response.
    /// </summary>
    public void OnFriendButtonClick(FriendItem friendItem, Button button)
    {
        PageBtnClick(button);

        Dictionary<string, string> dicParameters = new Dictionary<string, string>();
        dicParameters.Add("friend_game_user_id", friendItem.friendData.id.ToString());
        Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FRIEND_GET_FRIEND_DATA, dicParameters, this);
    }

    /// <summary>
    /// Every branch treats error_code 0 as success, and the method returns Continue whatever the
    /// URL or result; URLs not listed are ignored.
    /// </summary>
    Dorretra.Network.RequestCallbackResult Dorretra.Network.IRequestCallBack.ProcessRequestCallback(Dorretra.Network.RequestQueueItem request, SimpleJSON.JSONNode jsonNode)
    {
        switch (request.url)
        {
            // Replaces the stored friend list and the player's score, then switches to the Friends
            // tab. The list is rebuilt even if that tab is already shown.
            case DessertURL.FRIEND_LIST_API:
                {
                    int errorCode = jsonNode["error_code"].AsInt;
                    if (errorCode == 0)
                    {
                        if (jsonNode["data"] != null)
                        {
                            // The stored list is cleared only once a successful reply with data
                            // arrives, so a failed request keeps the previous friends.
                            Singleton<GameDataManager>.Instance.userData.listFriend.Clear();

                            foreach (SimpleJSON.JSONNode idNode in jsonNode["data"]["friend_arr"].AsArray)
                            {
                                FriendData friend = new FriendData(idNode);
                                Singleton<GameDataManager>.Instance.userData.listFriend.Add(friend);
                            }

                            myScore = jsonNode["data"]["my_rank_score"].AsInt;

                            _friendsTag = 1;
                            StartCoroutine(UpdateContent());
                        }
                    }
                }
                break;

            case DessertURL.FRIEND_SEARCH_API:
                {
                    int errorCode = jsonNode["error_code"].AsInt;
                    if (errorCode == 0)
                    {
                        // Results are dropped if the search popup has been closed and its
                        // reference cleared.
                        if ((jsonNode["data"] != null) && (jsonNode["data"]["search_game_user_arr"] != null))
                        {
                            List<FriendData> searchResult = new List<FriendData>();

                            foreach (SimpleJSON.JSONNode idNode in jsonNode["data"]["search_game_user_arr"].AsArray)
                            {
                                searchResult.Add(new FriendData(idNode));
                            }

                            if (popupSearchFriend != null)
                            {
                                popupSearchFriend.UpdateContent(searchResult);
                            }
                        }
                    }
                }
                break;

            case DessertURL.FRIEND_REQUEST_API:
                {
                    int errorCode = jsonNode["error_code"].AsInt;
                    if (errorCode == 0)
                    {
                        if (jsonNode["data"] != null)
                        {
                            if (popupSearchFriend != null)
                            {
                                // A successful friend request only notifies the popup; the friend
                                // list here is not refreshed.
                                popupSearchFriend.OnAddFriendCallback();
                            }
                        }
                    }
                }
                break;

            case DessertURL.FRIEND_GET_FRIEND_DATA:
                {
                    int errorCode = jsonNode["error_code"].AsInt;
                    if (errorCode == 0)
                    {
                        // friend_action is optional; when it is absent, tempFriendAction keeps
                        // whatever value it already held when the scene loads.
                        if (jsonNode["data"]["friend_user"] != null)
                        {
                            Singleton<GameDataManager>.Instance.tempUserData = new FriendUserData(jsonNode["data"]["friend_user"]);

                            if (jsonNode["data"]["friend_action"] != null)
                            {
                                Singleton<GameDataManager>.Instance.tempFriendAction = new FriendActionData(jsonNode["data"]["friend_action"]);
                            }

                            Singleton<AssetManager>.Instance.ReleaseAndLoadScene("FriendMain", Singleton<GameDataManager>.Instance.GetLoadResourceData());
                        }
                    }
                }
                break;

            case DessertURL.CHECK_USER_TOKEN_API:
                {
                    int errorCode = jsonNode["error_code"].AsInt;
                    if ((errorCode == 0) && (jsonNode["data"] != null) && (jsonNode["data"]["result"] != null))
                    {
                        // The server answers with the id of the game user bound to this Facebook
                        // id. For example, with userData.id 42: a result of -1 binds the account,
                        // 17 shows the already-bound error and logs out, and 42 goes on to the
                        // invite if one is pending.
                        int checkResult = jsonNode["data"]["result"].AsInt;
                        if (checkResult < 0)
                        {
                            // not bind
                            Dictionary<string, string> dicParameters = new Dictionary<string, string>();
                            // Binding sends both the Facebook user id and the access token string.
                            dicParameters.Add("game_user_token", Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
                            dicParameters.Add("game_user_access_token", Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
                            Singleton<DessertRequest>.Instance.CallAPI(DessertURL.UPDATE_USER_TOKEN_API, dicParameters, this);
                        }
                        else if (checkResult != Singleton<GameDataManager>.Instance.userData.id)
                        {
                            // bind to other account, show error and logout
                            var confirmPopupPage = SolneNo.UI_Page.PageManager.OpenPopup(Singleton<Dorretra.Config.DorretraConfigManager>.Instance.config.popupAPIError, 0.3f) as SolneNo.UI_Page.ConfirmMessagePopupPage;
                            // Title and message are looked up as localization keys.
                            confirmPopupPage.title = SolneNo.Localization.Localization.Get("lblBindErrorT");
                            confirmPopupPage.message = SolneNo.Localization.Localization.Get("lblBindErrorAlreadyBind");

                            if (Singleton<FacebookController>.Instance.IsLoggedIn)
                            {
                                Singleton<FacebookController>.Instance.Logout();
                            }

                            (mainPage as MainScene).skipReloginReloadScene = false;
                        }
                        else
                        {
                            // bound to this account
                            if (_inviteFbFriend)
                            {
                                // The dialog opens only when _inviteFbFriend was set by the invite
                                // button; a plain connect press stops here.
                                _inviteFbFriend = true;
                                Facebook.Unity.FB.AppRequest(
                                    "Invite Message",
                                    null,
                                    null,
                                    null,
                                    null,
                                    string.Empty,
                                    string.Empty,
                                    FbAppRequestCallback
                                );
                            }
                        }
                    }
                    else
                    {
                        // logout
                        if (Singleton<FacebookController>.Instance.IsLoggedIn)
                        {
                            Singleton<FacebookController>.Instance.Logout();
                        }

                        (mainPage as MainScene).skipReloginReloadScene = false;
                    }
                }
                break;

            case DessertURL.UPDATE_USER_TOKEN_API:
                // Once the binding reply arrives, the tab is rebuilt so the header buttons are
                // chosen again from userData.fbId.
                StartCoroutine(UpdateContent());
                break;

            case DessertURL.USER_LOG_FACEBOOK_INVITE:
                {
                    int errorCode = jsonNode["error_code"].AsInt;
                    if (errorCode == 0)
                    {
                        // The list is rebuilt only when the invite log succeeds, but the
                        // reload-skip flag is cleared either way.
                        StartCoroutine(UpdateContent());
                    }

                    (mainPage as MainScene).skipReloginReloadScene = false;
                }
                break;
        }

        return Dorretra.Network.RequestCallbackResult.Continue;
    }

    /// <summary>
    /// Runs the same token check as the third stage of the Facebook button, so logins from either
    /// button end in the CHECK_USER_TOKEN_API case.
    /// </summary>
    private void FacebookLoginSuccess()
    {
        Debug.Log("FacebookLoginSuccess");

        Facebook.Unity.AccessToken accessToken = Facebook.Unity.AccessToken.CurrentAccessToken;
        Dictionary<string, string> dicParameters = new Dictionary<string, string>();
        dicParameters.Add("game_user_token", accessToken.UserId);
        Singleton<DessertRequest>.Instance.CallAPI(DessertURL.CHECK_USER_TOKEN_API, dicParameters, this);
    }

    /// <summary>
    /// A failed login clears the reload-skip flag and rebuilds the tab so the header buttons match
    /// the unchanged account state.
    /// </summary>
    private void FacebookLoginFailed(string error)
    {
        Debug.Log("FacebookLoginFailed: " + error);
        (mainPage as MainScene).skipReloginReloadScene = false;
        StartCoroutine(UpdateContent());
    }

    /// <summary>
    /// A logout clears the reload-skip flag and rebuilds the tab, so the connect and invite buttons
    /// are chosen again from userData.fbId.
    /// </summary>
    private void FacebookLogout()
    {
        Debug.Log("FacebookLogout");
        (mainPage as MainScene).skipReloginReloadScene = false;
        StartCoroutine(UpdateContent());
    }

    /// <summary>
    /// Cancellation and errors only clear the reload-skip flag. The invite is logged only when
    /// RawResult is non-empty; a result with none of the three conditions sends nothing and leaves
    /// the flag as it was. _inviteFbFriend is cleared on every path.
    /// </summary>
    private void FbAppRequestCallback(
        Facebook.Unity.IAppRequestResult result
    )
    {
        if (result.Cancelled)
        {
            Debug.Log("GetInvitableFriendsList Cancelled");
            (mainPage as MainScene).skipReloginReloadScene = false;
        }
        else if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("GetInvitableFriendsList Error: " + result.Error);
            (mainPage as MainScene).skipReloginReloadScene = false;
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            Debug.Log("GetInvitableFriendsList Success: " + result.RawResult);

            string requestId = result.RequestID;
            string fbIds = string.Empty;
            // Recipient ids are joined with commas and no trailing separator: recipients a, b, c
            // give "a,b,c", and an empty list gives an empty string.
            List<string> invitedFriends = new List<string>(result.To);
            for (int i = 0; i < invitedFriends.Count; i++)
            {
                if (i > 0)
                {
                    fbIds += ",";
                }
                fbIds += invitedFriends[i];
            }

            Dictionary<string, string> dicParameters = new Dictionary<string, string>();
            dicParameters.Add("request_id", requestId);
            dicParameters.Add("fb_ids", fbIds);
            Singleton<DessertRequest>.Instance.CallAPI(DessertURL.USER_LOG_FACEBOOK_INVITE, dicParameters, this);
        }

        _inviteFbFriend = false;
    }

    /// <summary>
    /// Ignores the popup argument and only clears the pending-invite flag.
    /// </summary>
    private void InviteFbPopupCallback(global::SolneNo.UI_Page.PopupPage popup)
    {
        _inviteFbFriend = false;
    }

    private void SearchFriendPopupDestroy(global::SolneNo.UI_Page.PopupPage popup)
    {
        // With the reference cleared, later search and friend-request responses are no longer
        // passed to the popup.
        popupSearchFriend = null;
    }
}
