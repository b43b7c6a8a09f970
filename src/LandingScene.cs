/*
 * Runs the title screen's login flow as a state machine held in sceneStep. The flow starts at Init
 * and only moves to WaitPressStart once the CHECK_AAA reply calls Init(). From there it either
 * logs a saved user in or fades in the account-creation popup. Server replies return through
 * ProcessRequestCallback, which switches on the request URL and chains the next call (create user,
 * link the Facebook token, transfer the device, log in) until the login reply starts
 * FinishLoginStep and the Main scene loads. Facebook events subscribed in Init feed the same state
 * machine, and each button handler acts only in the step it expects.
 */
using Facebook.Unity;
using SolneNo.Localization;
using SolneNo.UI_Page;
using Dorretra.Network;
using Dorretra.Util;
using DoozyUI;
using DG.Tweening;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Dorretra.Config;
using SimpleAnimation;
using UnityEngine.Video;

public class LandingScene : MonoBehaviour, IRequestCallBack
{
    /// <summary>
    /// Update does per-frame work only in CreateAcPopupFadIn. The buttons respond only in
    /// WaitPressStart or WaitCreateAcPopupAction, so Init and WaitRequestCallback make every tap
    /// inert.
    /// </summary>
    public enum SceneStep
    {
        Init,
        WaitPressStart,
        CreateAcPopupFadIn,
        WaitCreateAcPopupAction,
        WaitRequestCallback
    }

    public Image imageStart;
    public CanvasScaler canvasScaler;
    public Text versionText;

    public Text textTitle;
    public Text textMessage;
    public Text textGuestC;
    public Image imageLogo_Eng;

    public VideoPlayer videoPlayer;

    /// <summary>
    /// Holds the step being left so ChangeSceneStep can run its exit work before entering the new
    /// step.
    /// </summary>
    private SceneStep _preSceneStep = SceneStep.WaitPressStart;
    public SceneStep sceneStep = SceneStep.WaitPressStart;

    bool isRequest = false;
    public float delayOpening = 0.5f;

    public GameObject createAcountPopup;
    public Button fbButton;

    public SimpleAnimationProperty createAcountPopupAni;
    /// <summary>
    /// Seconds elapsed in the popup fade-in, reset to 0 on entry and divided by the animation
    /// duration to get a 0..1 progress.
    /// </summary>
    private float _aniTime;
    /// <summary>
    /// Written only by the Facebook event handlers: -1 after a failed init, 1 after init, logout or
    /// login failure, and 3 after a successful login.
    /// </summary>
    private int _facebookStep = -1;
    /// <summary>
    /// While true, a tap on the background is ignored; Awake sets it false.
    /// </summary>
    private bool _isSettingUpSoicalManager;

    public GameObject debugContent;
    public Text textUserId;
    public GameObject debugInputContent;
    public InputField textInputUserId;

    void Awake()
    {
        Application.targetFrameRate = 30;
        // The Init step keeps both buttons inert until the CHECK_AAA reply arrives.
        sceneStep = SceneStep.Init;

        string language = LanguageConfig.GetLocalizationLanguageFromSystem();
        Localization.defualtLanguage = language;

        // The system language is written only on first run, so a language stored later is kept.
        if (!PlayerPrefs.HasKey("Language"))
        {
            PlayerPrefs.SetString("Language", language);
            PlayerPrefs.Save();
        }

        // Removed again in OnDestroy; the direct call applies the current language once.
        SimpleBroadcastEvent.eventOnChangeLanguage += ChangeLanguage;
        ChangeLanguage();

        _isSettingUpSoicalManager = false;
        versionText.text = Util.GetAppVersion();
        Notification.RegisterNotifications();

        // A missing audio init is only logged; the BGM is requested anyway.
        if (!DessertAudio.Instance.isInited)
        {
            Debug.Log("RestaurantAudio not Inited");
        }
        DessertAudio.Instance.PlayBgm("landing_bgm", 0.3f);

        debugContent.SetActive(false);
    }

    void Start()
    {
        // Blinks the start image forever: 0.3 s fade out, 0.3 s fade in and a 1 s hold, so each
        // cycle takes 1.6 s.
        Sequence imageStartSequence = DOTween.Sequence();
        imageStartSequence
            .Append(imageStart.DOFade(0f, 0.3f))
            .Append(imageStart.DOFade(1f, 0.3f))
            .AppendInterval(1f)
            .SetLoops(-1);

        // Its reply sets forceDisableFacebook and then calls Init, so the scene cannot leave the
        // Init step until this request answers.
        DessertRequest.Instance.CallAPI(DessertURL.CHECK_AAA, new Dictionary<string, string>(), this, false, false, true);
    }

    void Update()
    {
        switch (sceneStep)
        {
            case SceneStep.WaitPressStart:
                break;
            case SceneStep.CreateAcPopupFadIn:
                // Advances the fade by frame time. For example, with a 0.5 s duration at 30 fps,
                // about 15 frames evaluate progress from about 0.067 up to 1.
                if (_aniTime < createAcountPopupAni.duration)
                {
                    _aniTime += Time.deltaTime;
                    createAcountPopupAni.EvaluateAnimation(_aniTime / createAcountPopupAni.duration);
                }
                else
                {
                    // Leaving the fade step makes ChangeSceneStep evaluate the animation at
                    // exactly 1, so the popup ends fully shown however the last frame landed.
                    ChangeSceneStep(SceneStep.WaitCreateAcPopupAction);
                }
                break;
        }
    }

    void ChangeSceneStep(SceneStep newStep)
    {
        // A request for the current step is a no-op, so entry actions run only on a real change.
        // The old step's exit work always runs before the new step's entry work.
        if (sceneStep != newStep)
        {
            _preSceneStep = sceneStep;
            switch (_preSceneStep)
            {
                case LandingScene.SceneStep.CreateAcPopupFadIn:
                    createAcountPopupAni.EvaluateAnimation(1f);
                    break;
            }

            sceneStep = newStep;
            switch (sceneStep)
            {
                case LandingScene.SceneStep.WaitPressStart:
                    // The landing BGM restarts only if it is not already playing, so returning
                    // here does not cut the track.
                    if (!DessertAudio.Instance.IsBgmPlaying("landing_bgm"))
                    {
                        DessertAudio.Instance.PlayBgm("landing_bgm", 1f, 0f, 0.5f);
                    }
                    break;
                case LandingScene.SceneStep.CreateAcPopupFadIn:
                    // Entry shows the popup, rewinds the timer and animation to 0, and re-applies
                    // the Facebook switch that CHECK_AAA may have turned off.
                    createAcountPopup.SetActive(true);
                    _aniTime = 0f;
                    fbButton.interactable = !GameDataManager.Instance.forceDisableFacebook;
                    createAcountPopupAni.EvaluateAnimation(0f);
                    break;
            }
        }
    }

    void OnDestroy()
    {
        // These events are static, so they would otherwise keep calling this destroyed object.
        FacebookControllerEvent.onInitSuccess -= FacebookInitSuccess;
        FacebookControllerEvent.onInitFailed -= FacebookInitFailed;
        FacebookControllerEvent.onLoginSuccess -= FacebookLoginSuccess;
        FacebookControllerEvent.onLoginFailed -= FacebookLoginFailed;
        FacebookControllerEvent.onLogout -= FacebookLogout;

        SimpleBroadcastEvent.eventOnChangeLanguage -= ChangeLanguage;
    }

    void VideoEnd(VideoPlayer source)
    {
        // The handler takes a VideoPlayer, matching the VideoPlayer event signature; it opens the
        // press-start step.
        ChangeSceneStep(SceneStep.WaitPressStart);
    }

    #region UI
    public void OnButtonClick(Button button)
    {
        // Buttons are matched by GameObject name, so renaming one in the scene disconnects it from
        // its case.
        switch (button.name)
        {
            case "ImageBg":
                if (sceneStep == SceneStep.WaitPressStart)
                {
                    if (_isSettingUpSoicalManager) return;

                    DessertAudio.Instance.PlaySound("sound_27", 1f);
                    // "-1" is the default when no id is saved. A saved id logs in directly
                    // (handled under USER_LOGIN_API); without one, the create-account popup fades
                    // in.
                    string userId = PlayerPrefs.GetString(DorretraSDKConfig.USER_ID_PREF, "-1");
                    if (userId == "-1")
                    {
                        ChangeSceneStep(SceneStep.CreateAcPopupFadIn);
                    }
                    else
                    {
                        DessertRequest.Instance.CallAPI(DessertURL.USER_LOGIN_API, new Dictionary<string, string>(), this, true, true, false);
                    }
                }
                break;
            case "ButtonNewAC":
                if (sceneStep != SceneStep.WaitCreateAcPopupAction)
                {
                    return;
                }
                // Any Facebook session is logged out before the guest confirmation opens.
                // WaitRequestCallback then blocks both popup buttons until OnPopupButtonClick
                // answers.
                if (Singleton<FacebookController>.Instance.IsLoggedIn)
                {
                    Singleton<FacebookController>.Instance.Logout();
                }
                ChangeSceneStep(SceneStep.WaitRequestCallback);
                PopupYesNo popupYesNo = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f) as PopupYesNo;
                popupYesNo.title = Localization.Get("lbRequestGuestLoginT");
                popupYesNo.message = Localization.Get("lbRequestGuestLoginM");
                popupYesNo.textMessage.alignment = TextAnchor.MiddleCenter;
                popupYesNo.popupResultButton = OnPopupButtonClick;
                break;
            case "ButtonFacebook":
                if (sceneStep != LandingScene.SceneStep.WaitCreateAcPopupAction)
                {
                    return;
                }
                ChangeSceneStep(LandingScene.SceneStep.WaitRequestCallback);
                // Each tap advances Facebook by one stage. An uninitialized controller is only
                // initialized. A logged-out one starts a read-permission login whose success
                // handler sends CHECK_USER_TOKEN_API. An existing session sends that request at
                // once with its Facebook user id.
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
                    AccessToken accessToken = AccessToken.CurrentAccessToken;
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("game_user_token", accessToken.UserId);
                    DessertRequest.Instance.CallAPI(DessertURL.CHECK_USER_TOKEN_API, parameters, this, true, true, false);
                }
                break;

        }
    }

    /// <summary>
    /// On the guest popup, Confirm creates an account with a fixed user name and the current
    /// language code. Any other button returns to the popup choices.
    /// </summary>
    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        if (popup.GetType() == typeof(PopupYesNo))
        {
            if (button.name == "ButtonConfirm")
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("user_name", "Dorretra");
                parameters.Add("language", LanguageConfig.ConvertLocalizationLanguageToLangCode(Localization.language));
                DessertRequest.Instance.CallAPI(DessertURL.USER_CREATE_API, parameters, this, true, true, false);
            }
            else
            {
                ChangeSceneStep(SceneStep.WaitCreateAcPopupAction);
            }
        }
    }
    #endregion

    #region DessertRequest
    /// <summary>
    /// Every reply is routed by URL, and the method returns Continue in every case. Replies chain
    /// as follows: token check leads to create or transfer, creation leads to token update or
    /// login, both of those lead to login, and login leads to FinishLoginStep.
    /// </summary>
    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
    {
        switch (request.url)
        {
            case DessertURL.CHECK_AAA:
                // Facebook is disabled only when the reply succeeds and data.facebook is 0. Errors
                // or missing fields leave it enabled, and Init runs either way.
                if (jsonNode["error_code"].AsInt == 0
                    && jsonNode["data"] != null
                    && jsonNode["data"]["facebook"] != null
                    && jsonNode["data"]["facebook"].AsInt == 0)
                {
                    GameDataManager.Instance.forceDisableFacebook = true;
                }
                Init();
                break;
            case DessertURL.CHECK_USER_TOKEN_API:
                if (jsonNode["error_code"].AsInt == 0
                    && jsonNode["data"] != null
                    && jsonNode["data"]["result"] != null)
                {
                    // A negative result creates a new user, which the USER_CREATE_API branch then
                    // links to the Facebook token. Any other result transfers the existing account
                    // to this device using the Facebook id and access token.
                    if (jsonNode["data"]["result"].AsInt < 0)
                    {
                        Dictionary<string, string> parameters = new Dictionary<string, string>();
                        parameters.Add("user_name", "Dorretra");
                        parameters.Add("language", LanguageConfig.ConvertLocalizationLanguageToLangCode(Localization.language));
                        DessertRequest.Instance.CallAPI(DessertURL.USER_CREATE_API, parameters, this, true, true, false);
                    }
                    else
                    {
                        Dictionary<string, string> parameters = new Dictionary<string, string>();
                        parameters.Add("game_user_token", AccessToken.CurrentAccessToken.UserId);
                        parameters.Add("game_user_access_token", AccessToken.CurrentAccessToken.TokenString);
                        DessertRequest.Instance.CallAPI(DessertURL.USER_TRANSFER_DEVICE_FACEBOOK_API, parameters, this, true, true, false);
                    }
                }
                else
                {
                    // On an error or a missing result, the Facebook session is dropped and the
                    // popup choices return.
                    if (Singleton<FacebookController>.Instance.IsLoggedIn)
                    {
                        Singleton<FacebookController>.Instance.Logout();
                    }
                    ChangeSceneStep(SceneStep.WaitCreateAcPopupAction);
                }
                break;
            case DessertURL.UPDATE_USER_TOKEN_API:
                // The reply is not inspected; login always follows.
                DessertRequest.Instance.CallAPI(DessertURL.USER_LOGIN_API, new Dictionary<string, string>(), this, true, true, false);
                break;
            case DessertURL.USER_TRANSFER_DEVICE_FACEBOOK_API:
                // Saves the id currently held in GameDataManager's userData, marks every tutorial
                // complete and logs in. The reply body is not checked here.
                PlayerPrefs.SetString(DorretraSDKConfig.USER_ID_PREF, GameDataManager.Instance.userData.id.ToString());
                PlayerPrefs.Save();

                TutorialManager.Instance.CompleteAllTutorial();
                DessertRequest.Instance.CallAPI(DessertURL.USER_LOGIN_API, new Dictionary<string, string>(), this, true, true, false);
                break;
            case DessertURL.USER_LOGIN_API:
                if (jsonNode["error_code"].AsInt == 0)
                {
                    // A data value of -1 closes any loading popup and falls back to account
                    // creation. Any other data supplies the versions node for FinishLoginStep.
                    if (jsonNode["data"].AsInt != -1)
                    {
                        StartCoroutine(FinishLoginStep(jsonNode["data"]["versions"]));
                    }
                    else
                    {
                        if (PageManager.loadingPopup != null)
                        {
                            PageManager.ClosePopup(PageManager.loadingPopup, 0.3f);
                        }
                        ChangeSceneStep(SceneStep.CreateAcPopupFadIn);
                    }
                }
                else
                {
                    //# do nothing. show error message on Init
                }
                break;
            case DessertURL.USER_CREATE_API:
                if (jsonNode["error_code"].AsInt == 0)
                {
                    // The new user id is saved first. A live Facebook session is then linked
                    // through UPDATE_USER_TOKEN_API before login; otherwise login is called
                    // directly. A failed creation returns to the popup choices.
                    PlayerPrefs.SetString(DorretraSDKConfig.USER_ID_PREF, GameDataManager.Instance.userData.id.ToString());
                    PlayerPrefs.Save();

                    if (Singleton<FacebookController>.Instance.IsLoggedIn)
                    {
                        AccessToken accessToken = AccessToken.CurrentAccessToken;
                        Dictionary<string, string> parameters = new Dictionary<string, string>();
                        parameters.Add("game_user_token", accessToken.UserId);
                        parameters.Add("game_user_access_token", accessToken.TokenString);
                        DessertRequest.Instance.CallAPI(DessertURL.UPDATE_USER_TOKEN_API, parameters, this, true, true, false);
                    }
                    else
                    {
                        DessertRequest.Instance.CallAPI(DessertURL.USER_LOGIN_API, new Dictionary<string, string>(), this, true, true, false);
                    }
                }
                else
                {
                    ChangeSceneStep(SceneStep.WaitCreateAcPopupAction);
                }
                break;
            default:
                break;
        }

        return RequestCallbackResult.Continue;
    }

    /// <summary>
    /// Logs out a Facebook session whose user id differs from the account's fbId. After waiting one
    /// frame, it applies the server's version data and releases this scene to load Main with
    /// GameDataManager's resource list.
    /// </summary>
    IEnumerator FinishLoginStep(JSONNode versionNode)
    {
        if (Singleton<FacebookController>.Instance.IsLoggedIn
            && AccessToken.CurrentAccessToken.UserId != GameDataManager.Instance.userData.fbId)
        {
            Singleton<FacebookController>.Instance.Logout();
        }

        yield return null;

        AssetManager.Instance.SetupVersion(versionNode);
        AssetManager.Instance.ReleaseAndLoadScene("Main", GameDataManager.Instance.GetLoadResourceData());
    }
    #endregion

    /// <summary>
    /// Runs from the CHECK_AAA reply. It subscribes the Facebook events, copies the debug-build
    /// flag to the controller, initializes Facebook if needed, applies forceDisableFacebook to the
    /// button and opens the press-start step.
    /// </summary>
    void Init()
    {
        FacebookControllerEvent.onInitSuccess += FacebookInitSuccess;
        FacebookControllerEvent.onInitFailed += FacebookInitFailed;
        FacebookControllerEvent.onLoginSuccess += FacebookLoginSuccess;
        FacebookControllerEvent.onLoginFailed += FacebookLoginFailed;
        FacebookControllerEvent.onLogout += FacebookLogout;
        Singleton<FacebookController>.Instance.debug = Debug.isDebugBuild;
        if (!Singleton<FacebookController>.Instance.IsInitialized)
        {
            Singleton<FacebookController>.Instance.Init();
        }

        fbButton.interactable = !GameDataManager.Instance.forceDisableFacebook;

        ChangeSceneStep(SceneStep.WaitPressStart);
    }

    #region FB Event
    void FacebookInitSuccess()
    {
        _facebookStep = 1;
    }

    void FacebookInitFailed()
    {
        _facebookStep = -1;
    }

    void FacebookLoginSuccess()
    {
        _facebookStep = 3;

        // A login continues into the token check only in WaitRequestCallback, that is, after the
        // Facebook button; in any other step it is just recorded.
        switch (sceneStep)
        {
            case LandingScene.SceneStep.WaitRequestCallback:
                AccessToken accessToken = AccessToken.CurrentAccessToken;
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("game_user_token", accessToken.UserId);
                DessertRequest.Instance.CallAPI(DessertURL.CHECK_USER_TOKEN_API, parameters, this, true, true, false);
                break;
        }
    }

    void FacebookLoginFailed(string error)
    {
        _facebookStep = 1;
        // Failure returns to the popup choices. An error text containing "Cancelled" shows no
        // error popup.
        ChangeSceneStep(LandingScene.SceneStep.WaitCreateAcPopupAction);

        if (!error.Contains("Cancelled"))
        {
            ConfirmMessagePopupPage popupAPIError = PageManager.OpenPopup(Dorretra.Config.DorretraConfigManager.Instance.config.popupAPIError, 0.3f) as ConfirmMessagePopupPage;
            popupAPIError.title = "Facebook Login Error";
            popupAPIError.message = error;
        }
    }

    void FacebookLogout()
    {
        _facebookStep = 1;
        // Every logout moves the flow to WaitCreateAcPopupAction, including logouts this scene
        // starts itself.
        ChangeSceneStep(LandingScene.SceneStep.WaitCreateAcPopupAction);
    }
    #endregion

    void ChangeLanguage()
    {
    }


    #region debug UI
    public void DebugButtonClick(Button button)
    {
        // Debug buttons are also matched by GameObject name.
        switch (button.name)
        {
            case "BtnChange":
                debugInputContent.SetActive(!debugInputContent.activeSelf);
                textInputUserId.text = PlayerPrefs.GetString(DorretraSDKConfig.USER_ID_PREF, "-1");
                break;
            case "BtnClearAC":
                // Deletes every PlayerPrefs key, including the language and saved user id, so the
                // next launch takes the first-run paths.
                PlayerPrefs.DeleteAll();
                PlayerPrefs.Save();
                textUserId.text = PlayerPrefs.GetString(DorretraSDKConfig.USER_ID_PREF, "-1");
                debugInputContent.SetActive(false);
                break;
            case "BtnClearCache":
                debugInputContent.SetActive(false);
                StartCoroutine(ClearCacheAndQuit());
                break;
            case "BtnUpdatePlayerPrefs":
                string newIdString = textInputUserId.text;
                // The typed text is stored as the user id as is, and the label then shows the
                // value read back.
                PlayerPrefs.SetString(DorretraSDKConfig.USER_ID_PREF, newIdString);
                PlayerPrefs.Save();
                textUserId.text = PlayerPrefs.GetString(DorretraSDKConfig.USER_ID_PREF, "-1");
                debugInputContent.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Clears Unity's asset cache, waits one frame and quits the application.
    /// </summary>
    IEnumerator ClearCacheAndQuit()
    {
        UnityEngine.Caching.CleanCache();
        yield return 0;
        Application.Quit();
    }
    #endregion
}
