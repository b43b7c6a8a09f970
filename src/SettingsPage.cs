/*
 * Runs the settings screen: sound and music toggles, a language dropdown saved when leaving, the
 * player id and name, name editing, achievements, a redeem-code web page, and binding a Facebook
 * login to the game account. Facebook binding is a chain of requests. A login, from the button or
 * the login-success event, sends CHECK_USER_TOKEN_API with the Facebook user id. A negative result
 * sends UPDATE_USER_TOKEN_API with the access token, while a result naming another account shows
 * an error and logs out. The MainScene flag skipReloginReloadScene is set or cleared along the
 * way. All server responses arrive in ProcessRequestCallback, and UpdatePageContent redraws the
 * Facebook button, id label and picture after login state changes.
 */
using System.Collections.Generic;
using UnityEngine;
using SolneNo.UI_Page;
using UnityEngine.UI;
using Dorretra.Network;
using SimpleJSON;
using Facebook.Unity;
using SolneNo.Localization;

public class SettingsPage : SubPage, IRequestCallBack
{
    /// <summary>
    /// Needs at least two entries: index 0 colours the label of the current state and index 1 the
    /// other one.
    /// </summary>
    public Color[] color;
    public Text TextSoundOn, TextSoundOff, TextBgmOn, TextBgmOff, TextUserID;
    public Button ButtonSoundOn,ButtonSoundOff, ButtonBgmOn, ButtonBgmOff;
    public Button buttonRedeemCode, buttonAchievement;
    public Text textRedeemCode;
    public Dropdown languageDropdown;
    public GameObject achievementContent;
    public Text achievementBtnText;
    public Image imageIcion;
    public InputField inputName;
    public Text textEditName;
    public GameObject editNamePanel;
    public Button buttonFB;

    bool canShowNow;

    protected override void Awake()
    {
        base.Awake();

        // Four Facebook events are subscribed here, and all four are removed in OnDestroy.
        FacebookControllerEvent.onProfilePicLoaded += OnFbProfilePicLoaded;
        FacebookControllerEvent.onLoginSuccess += FacebookLoginSuccess;
        FacebookControllerEvent.onLoginFailed += FacebookLoginFailed;
        FacebookControllerEvent.onLogout += FacebookLogout;

        if (buttonRedeemCode == null)
        {
            buttonRedeemCode = transform.Find("ImageBg/Content/Achievement/ButtonRedeemCode").GetComponent<Button>();
        }
        if (textRedeemCode == null)
        {
            textRedeemCode = transform.Find("ImageBg/Content/Achievement/ButtonRedeemCode/Text").GetComponent<Text>();
        }

        // These options and the selection made in the loop are replaced in Start by
        // SetupLanguageDropdown, which uses display names instead.
        List<string> languageList = Localization.knownLanguages;

        languageDropdown.AddOptions(languageList);

        for (int i = 0; i < languageList.Count; i++)
        {
            if (languageList[i] == Localization.language)
            {
                languageDropdown.value = i;
                break;
            }
        }
    }

    protected override void Start()
    {
        base.Start();

        buttonRedeemCode.interactable = false;
        buttonAchievement.interactable = false;

        // The id label reads "fb@" when a Facebook id is stored and "guest@" otherwise, followed
        // by idPrefix and the numeric id, so id 42 gives "guest@" + idPrefix + "42".
        string fbTag = !string.IsNullOrEmpty(Singleton<GameDataManager>.Instance.userData.fbId) ? "fb" : "guest";
        TextUserID.text = fbTag + "@" + Singleton<GameDataManager>.Instance.userData.idPrefix + Singleton<GameDataManager>.Instance.userData.id.ToString();
        inputName.text = Singleton<GameDataManager>.Instance.userData.name;

        SetupLanguageDropdown();
        // Syncs the toggles with the stored mute flags. UpdateSound writes the same flag back, so
        // this call changes only the visuals.
        UpdateSound(!DessertAudio.Instance.isSoundMuted);
        UpdateBgm(!DessertAudio.Instance.isBgmMuted);

        canShowNow = true;
    }

    /// <summary>
    /// Opens the edit panel as soon as the name field gains focus; OnNameEditEnd closes it again.
    /// </summary>
    protected override void Update()
    {
        if (inputName != null && inputName.isFocused && !editNamePanel.activeSelf)
        {
            editNamePanel.gameObject.SetActive(true);
        }
    }

    protected override void OnDestroy()
    {
        FacebookControllerEvent.onProfilePicLoaded -= OnFbProfilePicLoaded;
        FacebookControllerEvent.onLoginSuccess -= FacebookLoginSuccess;
        FacebookControllerEvent.onLoginFailed -= FacebookLoginFailed;
        FacebookControllerEvent.onLogout -= FacebookLogout;
        base.OnDestroy();
    }

    void SetupLanguageDropdown()
    {
        languageDropdown.ClearOptions();
        languageDropdown.AddOptions(LanguageConfig.displayLanuageList);
        // The stored language code is converted to its display name to find the matching option;
        // if that name is not in the list, the first option (index 0) is selected.
        string currentDisplayedLanguage = LanguageConfig.ConvertLangCodeToLang(Singleton<GameDataManager>.Instance.userData.language);
        int index = 0;
        if (LanguageConfig.displayLanuageList.Contains(currentDisplayedLanguage))
        {
            index = LanguageConfig.displayLanuageList.IndexOf(currentDisplayedLanguage);
        }

        languageDropdown.value = index;
    }

    /// <summary>
    /// Passing true means sound on. The mute flag becomes false, the On label takes color[0], and
    /// only the Off button stays visible, so the visible button is always the one that switches to
    /// the other state.
    /// </summary>
    void UpdateSound(bool boolean)
    {
        DessertAudio.Instance.isSoundMuted = !boolean;
        if (boolean)
        {
            TextSoundOn.color = color[0];
            TextSoundOff.color = color[1];
            ButtonSoundOn.gameObject.SetActive(false);
            ButtonSoundOff.gameObject.SetActive(true);
        }
        else
        {
            TextSoundOn.color = color[1];
            TextSoundOff.color = color[0];
            ButtonSoundOn.gameObject.SetActive(true);
            ButtonSoundOff.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same pattern as UpdateSound, applied to background music and its own labels and buttons.
    /// </summary>
    void UpdateBgm(bool boolean)
    {
        DessertAudio.Instance.isBgmMuted = !boolean;
        if (boolean)
        {
            TextBgmOn.color = color[0];
            TextBgmOff.color = color[1];
            ButtonBgmOn.gameObject.SetActive(false);
            ButtonBgmOff.gameObject.SetActive(true);
        }
        else
        {
            TextBgmOn.color = color[1];
            TextBgmOff.color = color[0];
            ButtonBgmOn.gameObject.SetActive(true);
            ButtonBgmOff.gameObject.SetActive(false);
        }
    }

    public override void UpdatePageContent()
    {
        base.UpdatePageContent();
        // The Facebook button is shown only when Facebook is not force-disabled, no session is
        // logged in, and the user has no stored Facebook id; any one of these hides it.
        buttonFB.gameObject.SetActive(
            !Singleton<GameDataManager>.Instance.forceDisableFacebook &&
            !Singleton<FacebookController>.Instance.IsLoggedIn &&
            string.IsNullOrEmpty(Singleton<GameDataManager>.Instance.userData.fbId)
        );
        string fbTag = !string.IsNullOrEmpty(Singleton<GameDataManager>.Instance.userData.fbId) ? "fb" : "guest";
        TextUserID.text = fbTag + "@" + Singleton<GameDataManager>.Instance.userData.idPrefix + Singleton<GameDataManager>.Instance.userData.id.ToString();

        if (!string.IsNullOrEmpty(Singleton<GameDataManager>.Instance.userData.fbId))
        {
            if (Singleton<FacebookController>.Instance.IsProfilePicReady(Singleton<GameDataManager>.Instance.userData.fbId, normalSize: true))
            {
                Texture2D texture = Singleton<FacebookController>.Instance.GetProfilePic(Singleton<GameDataManager>.Instance.userData.fbId, normalSize: true);
                if (texture != null)
                {
                    // Builds a sprite covering the whole texture with a centred pivot;
                    // OnFbProfilePicLoaded does the same for pictures that arrive later.
                    imageIcion.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
            }
        }
    }

    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);

        switch (button.name)
        {
            case "ButtonSfxOn":
                UpdateSound(true); 
                break;
            case "ButtonSfxOff":
                UpdateSound(false);
                break;
            case "ButtonBgmOn":
                UpdateBgm(true);
                break;

            case "ButtonBgmOff":
                UpdateBgm(false);
                break;
            case "ButtonBack":

                // The dropdown's display text is converted back to a language code. When it
                // differs from the stored one, the page stays open and waits for the
                // USER_SET_LANGUAGE reply instead of closing.
                string currentDisplayedLanguage = languageDropdown.options[languageDropdown.value].text;
                string convertedLangCode = LanguageConfig.ConvertLangToLangCode(currentDisplayedLanguage);
                if (convertedLangCode != Singleton<GameDataManager>.Instance.userData.language)
                {
                    Dictionary<string, string> jsonData = new Dictionary<string, string>();
                    jsonData.Add("language", convertedLangCode);

                    Singleton<DessertRequest>.Instance.CallAPI(
                        DessertURL.USER_SET_LANGUAGE,
                        jsonData,
                        this,
                        true,
                        true,
                        true
                    );
                }
                else
                {
                    ClosePage(PageTransitionAniType.PlayTogether);
                }
                break;
            case "ButtonFacebook":
                // Each press advances one step: an uninitialised SDK is only initialised, a
                // logged-out session starts the login, and a logged-in session goes straight to
                // the account check.
                if (!Singleton<FacebookController>.Instance.IsInitialized)
                {
                    Singleton<FacebookController>.Instance.Init();
                }
                else if (!Singleton<FacebookController>.Instance.IsLoggedIn)
                {
                    (mainPage as MainScene).skipReloginReloadScene = true;
                    // The flag is set before login starts; the failure paths in
                    // FacebookLoginFailed and ProcessRequestCallback reset it to false.
                    Singleton<FacebookController>.Instance.LogInWithReadPermissions();
                }
                else
                {
                    // Sends the Facebook user id as game_user_token; ProcessRequestCallback
                    // decides from the reply whether to bind or refuse.
                    AccessToken accessToken = AccessToken.CurrentAccessToken;

                    Dictionary<string, string> jsonData = new Dictionary<string, string>();
                    jsonData.Add("game_user_token", accessToken.UserId);

                    Singleton<DessertRequest>.Instance.CallAPI(
                        DessertURL.CHECK_USER_TOKEN_API,
                        jsonData,
                        this,
                        true,
                        true,
                        true
                    );
                }
                break;
            case "ButtonAchievement":

                // Without authentication, the callback runs CheckAchievementVersion whether or not
                // authentication succeeded, and the achievement list is not opened on that press.
                if (Singleton<SocialManager>.Instance.isAuthenticate)
                {
                    Singleton<SocialManager>.Instance.ShowAchievement();
                }
                else
                {
                    Singleton<SocialManager>.Instance.Authenticate(delegate(bool success) {
                        Singleton<SocialManager>.Instance.CheckAchievementVersion();
                    });
                }
                break;
            // The web page opened depends on the localisation language: "english", compared in
            // lower case, gets its own address, and every other language shares the second one.
            case "ButtonRedeemCode":
                (PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupWebview", 0.3f) as PopupWebview).url = (Localization.language.ToLower () == "english" ? 
                    "https://dessert.example/redeemcode/en" : 
                    "https://dessert.example/redeemcode/");
                break;
        }
    }

    public RequestCallbackResult ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
    {
        switch (request.url)
        {
            case DessertURL.CHECK_USER_TOKEN_API:
                {
                    int errorCode = jsonNode["error_code"].AsInt;
                    // The check counts as answered only when error_code is 0 and data.result
                    // exists; any other reply logs out and clears the flag.
                    if (errorCode == 0 && jsonNode["data"] != null && jsonNode["data"]["result"] != null)
                    {
                        int userId = jsonNode["data"]["result"].AsInt;
                        // A negative result sends the Facebook user id and access token string to
                        // UPDATE_USER_TOKEN_API. A result equal to the player's own id needs no
                        // further step.
                        if (userId < 0)
                        {
                            Dictionary<string, string> jsonData = new Dictionary<string, string>();
                            jsonData.Add("game_user_token", AccessToken.CurrentAccessToken.UserId);
                            jsonData.Add("game_user_access_token", AccessToken.CurrentAccessToken.TokenString);

                            Singleton<DessertRequest>.Instance.CallAPI(
                                DessertURL.UPDATE_USER_TOKEN_API,
                                jsonData,
                                this,
                                true,
                                true,
                                true
                            );
                        }
                        else if (userId != Singleton<GameDataManager>.Instance.userData.id)
                        {
                            // A result naming a different account shows the already-bound error,
                            // logs out of Facebook and clears the flag.
                            ConfirmMessagePopupPage popup = PageManager.OpenPopup(Singleton<Dorretra.Config.DorretraConfigManager>.Instance.config.popupAPIError, 0.3f) as ConfirmMessagePopupPage;
                            popup.title = Localization.Get("lblBindErrorT");
                            popup.message = Localization.Get("lblBindErrorAlreadyBind");

                            if (Singleton<FacebookController>.Instance.IsLoggedIn)
                            {
                                Singleton<FacebookController>.Instance.Logout();
                            }
                            (mainPage as MainScene).skipReloginReloadScene = false;
                        }
                    }
                    else
                    {
                        if (Singleton<FacebookController>.Instance.IsLoggedIn)
                        {
                            Singleton<FacebookController>.Instance.Logout();
                        }
                        (mainPage as MainScene).skipReloginReloadScene = false;
                    }
                }
                break;
            case DessertURL.UPDATE_USER_TOKEN_API:
                {
                    int errorCode = jsonNode["error_code"].AsInt;
                    // Success keeps the flag true, and failure logs out and clears it. Either way
                    // the page is redrawn so the Facebook button and id label match the new state.
                    if (errorCode == 0)
                    {
                        (mainPage as MainScene).skipReloginReloadScene = true;
                    }
                    else
                    {
                        if (Singleton<FacebookController>.Instance.IsLoggedIn)
                        {
                            Singleton<FacebookController>.Instance.Logout();
                        }
                        (mainPage as MainScene).skipReloginReloadScene = false;
                    }
                    UpdatePageContent();
                }
                break;
            case DessertURL.USER_SET_LANGUAGE:
                {
                    int errorCode = jsonNode["error_code"].AsInt;
                    if (errorCode == 0)
                    {
                        // Only a successful reply applies the language update and closes the page;
                        // a failed one leaves the page open with the unsaved selection.
                        Singleton<GameDataManager>.Instance.CheckForLanguageUpdate();
                        ClosePage(PageTransitionAniType.PlayTogether);
                    }
                }
                break;
        }
        return RequestCallbackResult.Continue;
    }

    #region FacebookControllerEvent

    /// <summary>
    /// Runs for any successful login the event reports while the page exists, not only for logins
    /// started by its button.
    /// </summary>
    void FacebookLoginSuccess() 
    {
        Debug.Log("FacebookLoginSuccess");

        AccessToken accessToken = AccessToken.CurrentAccessToken;

        Dictionary<string, string> jsonData = new Dictionary<string, string>();
        jsonData.Add("game_user_token", accessToken.UserId);

        Singleton<DessertRequest>.Instance.CallAPI(
            DessertURL.CHECK_USER_TOKEN_API,
            jsonData,
            this,
            true,
            true,
            true
        );
    }

    /// <summary>
    /// Clears the flag set before login and redraws the page, so the Facebook button can show
    /// again.
    /// </summary>
    void FacebookLoginFailed(string error)
    {
        Debug.Log("FacebookLoginFailed: " + error);
        (mainPage as MainScene).skipReloginReloadScene = false;
        UpdatePageContent();
    }

    void FacebookLogout()
    {
        Debug.Log("FacebookLogout");

        UpdatePageContent();
    }

    #endregion

    void OnFbProfilePicLoaded(string fbUserId, Texture2D texture)
    {
        // Only a non-null texture for the current user's Facebook id replaces the icon.
        if (texture != null && fbUserId == Singleton<GameDataManager>.Instance.userData.fbId)
        {
            imageIcion.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }

    public void OnNameValueChange()
    {
        string draftName = textEditName.text;
        draftName = draftName.Replace(" ", string.Empty);

        textEditName.text = draftName;
        textEditName.text = inputName.text;
    }

    /// <summary>
    /// Closes the edit panel and sends USER_EDIT_NAME only when the entered name differs from the
    /// stored one, so ending an edit without changes sends no request.
    /// </summary>
    public void OnNameEditEnd()
    {
        editNamePanel.gameObject.SetActive(false);
        textEditName.text = inputName.text;

        if (textEditName.text != Singleton<GameDataManager>.Instance.userData.name)
        {
            string draftName = textEditName.text;

            Dictionary<string, string> jsonData = new Dictionary<string, string>();
            jsonData.Add("name", draftName);

            Singleton<DessertRequest>.Instance.CallAPI(
                DessertURL.USER_EDIT_NAME,
                jsonData,
                this,
                true,
                true,
                true
            );
        }
    }
}
