/*
 * Drives the main in-game screen: it finds its HUD widgets, logs in if needed, builds the map, and
 * then keeps the HUD in step with the shared user data. Start resolves widget references and
 * either calls the login API or SceneSetup. The first SceneSetup runs Init, which subscribes
 * OnUserDataUpdate to the broadcast event and picks what opens first: a tutorial, the news queue,
 * or the offline income popup, followed by the daily login. Later data changes animate the coin,
 * gem, friend point, exp and inventory counters from cached values. Callers that want a
 * flying-icon effect must set a start*Pos field before the data update fires. Button clicks, popup
 * buttons and API responses are each dispatched by name, type or URL in their own method.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SolneNo.UI_Page;
using UnityEngine.SceneManagement;
using SolneNo.Localization;
using DG.Tweening;
using SolneNo.Audio;
using SimpleJSON;
using Dorretra.Config;
using Dorretra.Network;
using UnityEngine.Advertisements;
using Facebook.Unity;

/// <summary>
/// Root page of the main scene. It passes itself as the callback for every API it calls, so each of
/// those responses returns through ProcessRequestCallback.
/// </summary>
public class MainScene : MainPage, IRequestCallBack
{
	/// <summary>
	/// Reset to false in Awake, then copied into TutorialManager by Init when a tutorial is active.
	/// </summary>
	public bool iphonexScreenSize;
	public CanvasScaler canvasScaler;
	public MapController mapController;
	public InputController inputController;
	public RectTransform rtCanvas;
	public RectTransform rtBottom;
	public RectTransform rtRight;
	public RectTransform rtLeft;
	public RectTransform rtEditMode;

	public RectTransform rtBottomLeft;
	public RectTransform rtBottomRight;
	public RectTransform rtEditLeft;
	public RectTransform rtEditRight;

	public EditButton editButton;
	public Image dimBg;
	public Button buttonFriendMission;
	public Button buttonEndEditMode;
	public RemainTimerDisplay iapPackageRemainTimer;

	public Text textFriendMissionCount;
	public Text textMailCount;
	public Text textLv;

	public Transform inGameItemContainer;
	public Transform uiEffectFrontContainer;
	public Transform uiEffectBackContainer;

	public Transform multiplyEventContainer;

	public IconBaseDescTooltip staffSkillDescTooltip;
	public IconBaseDescTooltip eventDescTooltip;
	public ItemDataTooltip itemDataTooltip;

	public UIRollingCounter rcCoin;
	public UIRollingCounter rcRealCoin;
	public UIRollingCounter rcFriendPoint;

	public CountingScrollbar csExp;
	public CountingScrollbar csFridge;
	public CountingScrollbar csInventory;

	public RectTransform rtCannotEditEnd;

	public Image imageCoin;
	public Image imageRealCoin;
	public Image imageExp;
	public Image imageFriendPoint;
	public Image imageBubbleFurniture;
	public Image imageBubbleStaff;
	public Image imageInventory;

	public Text textFridgeSize;
	public Text textInventorySize;
	public UIRollingCounter rcExpPercentage;
	public UIRollingCounter rcFridgeCount;
	public UIRollingCounter rcInventoryCount;

	/// <summary>
	/// -1 means "not shown yet". The first OnUserDataUpdate writes these values straight into the
	/// counters with no animation; later calls roll from the cached value to the new one. Init
	/// reads currentLevel only after its own OnUserDataUpdate call, so by then it already holds the
	/// real level.
	/// </summary>
	private int currentCoin = -1;
	private int currentRealCoin = -1;
	private int currentFriendPoint = -1;
	private int currentLevel = -1;
	private int currentExp = -1;
	private int currentCoupon1 = -1;
	private int currentCoupon2 = -1;
	private int currentCoupon3 = -1;
	private int currentInventoryCount = -1;

	/// <summary>
	/// Delay handed to the coin rolling counter. It is set to 1.2 when a fly-in plays, so counting
	/// starts about when the icon reaches the counter, and to 0 when coins drop. An increase with
	/// no start position keeps whatever value was set last.
	/// </summary>
	[HideInInspector]
	public float coinDelayTime = 0f;
	[HideInInspector]
	public float realCoinDelayTime = 0f;
	[HideInInspector]
	public float friendPointDelayTime = 0f;
	[HideInInspector]
	public float expDelayTime = 0f;
	[HideInInspector]
	public float coupon1DelayTime = 0f;
	[HideInInspector]
	public float coupon2DelayTime = 0f;
	[HideInInspector]
	public float coupon3DelayTime = 0f;

	/// <summary>
	/// Screen position a gained currency flies from. Callers set it before the data update;
	/// OnUserDataUpdate plays the fly-in only when it is not Vector3.zero and then puts it back to
	/// zero. Zero therefore doubles as "no animation", so a real start at the origin would not
	/// animate.
	/// </summary>
	[HideInInspector]
	public Vector3 startCoinPos = Vector3.zero;
	[HideInInspector]
	public Vector3 startRealCoinPos = Vector3.zero;
	[HideInInspector]
	public Vector3 startFriendPointPos = Vector3.zero;
	[HideInInspector]
	public Vector3 startExpPos = Vector3.zero;
	[HideInInspector]
	public Vector3 startCoupon1Pos = Vector3.zero;
	[HideInInspector]
	public Vector3 startCoupon2Pos = Vector3.zero;
	[HideInInspector]
	public Vector3 startCoupon3Pos = Vector3.zero;
	/// <summary>
	/// Amount printed on the exp fly-in. Reset to -1 after each use, and -1 makes
	/// PlayReceiveCurrencyAnimation hide the text entirely.
	/// </summary>
	[HideInInspector]
	public int tempExp = -1;

	/// <summary>
	/// Template cloned for every fly animation. It must have children named "Image" (with a
	/// LayoutElement) and "Text", and a CanvasGroup for the fade in PlayReceiveCurrencyAnimation.
	/// </summary>
	public GameObject uiEffectItem;

	public GameObject iconBase;
	public RectTransform rtButtonStaff;
	public RectTransform rtButtonLuckyDraw;
	public MainMissionList missionList;
	/// <summary>
	/// Hire-staff popup kept open while the hire or reject request runs. The success response fades
	/// it out and clears it. While it is non-null, PopupYesNo clicks take the NPC-mission branch
	/// instead of the expand branch.
	/// </summary>
	private PopupPage _tempPopup;

	/// <summary>
	/// collectItemMoveUp and deltaTime form a ping-pong timer run by Update. deltaTime sweeps
	/// between about 0 and 0.5 seconds, and UpdateInGameItemPosition scales it by 6 to bob collect
	/// items up and down by roughly 3 world units.
	/// </summary>
	private bool collectItemMoveUp = true;
	private float deltaTime = 0f;
	private List<MultiplyEventData> _listMultiplyEvent = new List<MultiplyEventData>();

	private IconBase _iconBaseLuckyDraw;
	/// <summary>
	/// serverTime saved when the app pauses. The relogin response compares against it to decide
	/// whether to reload the scene.
	/// </summary>
	private double lastServerTime = -1;
	/// <summary>
	/// When true, a successful batch-edit response opens the furniture shop in edit mode and then
	/// clears the flag.
	/// </summary>
	private bool _waitUpdateBatchEditAPI = false;


	[HideInInspector]
	public bool needSpawnFoodStreetUnit = false;
	private bool isInited = false;

	/// <summary>
	/// While true, a successful relogin never reloads the scene. ShowUnityAds sets it because
	/// showing an ad pauses the app and resuming triggers a relogin. Ad failure clears it, and so
	/// does the ad reward response.
	/// </summary>
	public bool skipReloginReloadScene = false;

	/// <summary>
	/// Next position in listNews for ShowNextNews. It only moves forward within the life of this
	/// page.
	/// </summary>
	private int newsIndex = 0;
	/// <summary>
	/// Blocks a second Advertisement.Show while one is playing. HandleUnityAdsResult and every
	/// UpdatePageContent call reset it.
	/// </summary>
	bool _isShowingAds = false;

	/// <summary>
	/// Runs before Start, so iphonexScreenSize is false until something sets it before Init copies
	/// it to the tutorial.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		iphonexScreenSize = false;
	}

	/// <summary>
	/// Called from Start when user data is already loaded, or from the login response. The first
	/// call does the full Init. Later calls only rebuild the map and refresh the HUD, so the event
	/// subscription and the startup popups happen once per page.
	/// </summary>
	public void SceneSetup(){
		if (isInited == false) {
			Init ();
		} else {
			mapController.Setup (Singleton<GameDataManager>.Instance.userData);
			OnUserDataUpdate (Singleton<GameDataManager>.Instance.userData);
		}
	}

	/// <summary>
	/// One-time setup. isInited is set before the map is built, so a login response arriving later
	/// goes through the short SceneSetup path.
	/// </summary>
	void Init ()
	{
		Application.targetFrameRate = 60;

		// Removed again in OnDestroy. Without that, a destroyed page would still receive data
		// updates.
		SimpleBroadcastEvent.eventOnUserDataUpdate += OnUserDataUpdate;

		// Adds the controllers only when none was assigned in the inspector; only the
		// MapController created here is given a back reference to this page.
		if (mapController == null) {
			mapController = gameObject.AddComponent<MapController> ();
			mapController.mainScene = this;
		}
		if (inputController == null) {
			inputController = gameObject.AddComponent<InputController> ();
		}

		Singleton<GameDataManager>.Instance.InitNpcData ();

		// init facebook.
		if (!Singleton<FacebookController>.Instance.IsInitialized) {
			Singleton<FacebookController>.Instance.Init ();
		}

		DessertAudio.Instance.PlayBgm ("in_game_bgm", 0.3f);

		isInited = true;
		editButton.inputController = inputController;

		mapController.Setup (Singleton<GameDataManager>.Instance.userData);
		// With every cached value still -1, this call snaps the counters to their current values
		// with no animation, and it sets currentLevel for the tutorial check below.
		OnUserDataUpdate (Singleton<GameDataManager>.Instance.userData);

		// Skips initialisation once it has succeeded, and also once it has failed with an error
		// message, so a failed store setup is not retried on every scene load.
		if (!UnityPurchasingManager.Instance.isInited  && string.IsNullOrEmpty (UnityPurchasingManager.Instance.initError)) {
			UnityPurchasingManager.Instance.Init (); 
		}

		// Whether the saved tutorial step can run at the player's level. Steps up to 5 always run;
		// later steps also need a minimum level. For example, step 6 at level 3 waits and step 6
		// at level 4 runs. Steps 7–10 need level 5 and step 11 needs level 6. No step above 11
		// starts here.
		bool tutorial = false;
		if (Singleton<TutorialManager>.Instance.IsTutorial ()) {
			Singleton<TutorialManager>.Instance.iphonexScreenSize = iphonexScreenSize;
			if (Singleton<TutorialManager>.Instance.tutorialStep <= 5 ||
				(currentLevel >= 4 && Singleton<TutorialManager>.Instance.tutorialStep == 6) ||
				(currentLevel >= 5 && Singleton<TutorialManager>.Instance.tutorialStep >= 7 && Singleton<TutorialManager>.Instance.tutorialStep <= 10) ||
				(currentLevel >= 6 && Singleton<TutorialManager>.Instance.tutorialStep == 11)) {
				tutorial = true;
			}
		}

		// True as soon as one news item is not suppressed for today. The suppress date is only a
		// day of the month, so a flag saved on the 5th also matches the 5th of a later month.
		bool hasNews = false;
		foreach (NewsData nd in Singleton<GameDataManager>.Instance.listNews) {
			int notShowDate = PlayerPrefs.GetInt ("NewsNotShowTodayDate_" + nd.id);
			int notShow = PlayerPrefs.GetInt ("NewsNotShowToday_" + nd.id);
			if (notShowDate != DateTime.Now.Day || notShow != 1) {
				hasNews = true;
				break;
			}
		}

		// Only one startup flow is chosen: tutorial, then news, then offline income. The tutorial
		// starts after a 0.1 s tween delay rather than in this frame.
		if (tutorial) {
			Singleton<TutorialManager>.Instance.mainScene = this;
			Sequence mySequence = DOTween.Sequence ();
			mySequence.AppendInterval (0.1f);
			mySequence.AppendCallback (delegate {
				Singleton<TutorialManager>.Instance.ShowTutorial ();
			});
		} else if (hasNews && !Singleton<GameDataManager>.Instance.showedNews) {
			ShowNextNews ();
		} else if (Singleton<GameDataManager> .Instance.listSoldItem.Count > 0 && Singleton<GameDataManager>.Instance.offlineIncome != 0) {
			PopupIncome page = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupIncome", 0.3f, PopupPage.PopupTag.Normal) as PopupIncome;
			page.SetContent (Singleton<GameDataManager> .Instance.listSoldItem, Singleton<GameDataManager>.Instance.offlineIncome);
		}
		// The daily login is skipped during a tutorial. After news it returns early because a page
		// is open, and OnSubPageDestroy retries it once the last news item closes.
		if (!tutorial) {
			ShowDailyLogin ();
		}
	}

	/// <summary>
	/// Opens the login calendar for the first campaign whose streak day has a reward, unless the page already
	/// showed it today. A page already open (the news) goes first: it comes after the last news closes.
	/// </summary>
	public void ShowDailyLogin(){
		// Any open child page, news included, defers the calendar. Only the news-close path in
		// OnSubPageDestroy calls this again.
		if (childPage != null) {
			return;
		}
		// Checks campaigns in list order and opens at most one. A campaign counts as shown today
		// only when both its saved day matches today's day of month and its "not show" flag is 1.
		foreach (DailyLoginData dd in Singleton<GameDataManager>.Instance.listDailyLogin) {
			bool shownToday = PlayerPrefs.GetInt ("DailyLoginNotShowTodayDate_" + dd.id) == DateTime.Now.Day && PlayerPrefs.GetInt ("DailyLoginNotShowToday_" + dd.id) == 1;
			if (dd.show && !shownToday) {
				DailyLoginPage page = OpenPage (PageManager.pageResourcesPath + "DailyLoginPage", PageTransitionAniType.PlayTogether) as DailyLoginPage;
				page.dailyLoginData = dd;
				return;
			}
		}
	}

	/// <summary>
	/// Opens the news item at newsIndex, or skips it and recurses to the next one. showedNews
	/// becomes true once the last item has been handled, shown or skipped. Example with 3 items
	/// where the first is suppressed: the first is skipped, the second opens with showedNews false,
	/// and closing it leads to the third, which sets showedNews true. When newsIndex passes the
	/// end, nothing happens.
	/// </summary>
	public void ShowNextNews(){
		if (Singleton<GameDataManager>.Instance.listNews.Count >= newsIndex + 1) {
			NewsData nd = Singleton<GameDataManager>.Instance.listNews [newsIndex];
			int notShowDate = PlayerPrefs.GetInt ("NewsNotShowTodayDate_" + nd.id);
			int notShow = PlayerPrefs.GetInt ("NewsNotShowToday_" + nd.id);
			bool show = !(notShowDate == DateTime.Now.Day && notShow == 1);

			// Action items are redirects with an "action:" prefix. A "play_ads" item is shown only
			// when an ad is ready to play, because its button would otherwise do nothing. Any
			// other action shows normally.
			if(show && nd.redirectUrl.StartsWith("action:")){
				switch(nd.redirectUrl.Replace("action:",string.Empty)){
				case "play_ads":
					show = UnityEngine.Advertisements.Advertisement.IsReady ();
					break;
				}
			}

			if (!show) {
				Singleton<GameDataManager>.Instance.showedNews = (Singleton<GameDataManager>.Instance.listNews.Count == newsIndex + 1);
				newsIndex++;
				ShowNextNews ();
			} else {
				// The next item is not opened here. OnSubPageDestroy calls ShowNextNews 0.1 s
				// after this page closes, as long as showedNews is still false.
				NewsPage np = OpenPage (PageManager.pageResourcesPath + "NewsPage", PageTransitionAniType.PlayTogether) as NewsPage;
				np.SetContent (nd);
				Singleton<GameDataManager>.Instance.showedNews = (Singleton<GameDataManager>.Instance.listNews.Count == newsIndex + 1);
				newsIndex++;
			}
		}
	}

	/// <summary>
	/// Fills every widget reference that the inspector left empty by finding it under a fixed
	/// hierarchy path. For an empty field the path must exist, otherwise Find returns null and
	/// GetComponent throws. It then either starts the login API, or calls SceneSetup when user data
	/// is already present.
	/// </summary>
	protected override void Start ()
	{
		base.Start ();

		if (rtBottom == null) {
			rtBottom = transform.Find ("PageContent/PanelBottomButton").GetComponent<RectTransform> ();
		}

		if (rtEditMode == null) {
			rtEditMode = transform.Find ("PageContent/PanelEditMode").GetComponent<RectTransform> ();
		}

		if (rtCanvas == null) {
			Canvas canvas = transform.GetComponentInParent<Canvas> ();
			if (canvas != null) {
				rtCanvas = canvas.GetComponent<RectTransform> ();
			}
		}
		if (editButton == null) {
			editButton = transform.Find ("EditButton").GetComponent<EditButton> ();
		}
		if (dimBg == null) {
			// The dim background is the Image on the sub-page parent. OpenPage turns it on and
			// OnSubPageDestroy turns it off.
			dimBg = subPageParent.GetComponent<Image> ();
		}

		if (buttonFriendMission == null) {
			buttonFriendMission = transform.Find ("PageContent/VLayoutRightButton/ButtonFriendMission").GetComponent<Button> ();
		}

		if (textFriendMissionCount == null) {
			textFriendMissionCount = buttonFriendMission.transform.Find ("Image/Text").GetComponent<Text> ();
		}

		if (buttonEndEditMode == null) {
			buttonEndEditMode = transform.Find ("PageContent/PanelEditMode/HLayoutRightButton/ButtonEndEditMode").GetComponent<Button> ();
		}

		if (rtCannotEditEnd == null) {
			rtCannotEditEnd = transform.Find ("PageContent/PanelEditMode/HLayoutRightButton/ButtonEndEditMode/ImageCannotEditEnd").GetComponent<RectTransform> ();
		}

		if (textMailCount == null) {
			textMailCount = transform.Find ("PageContent/VLayoutRightButton/ButtonMail/Image/Text").GetComponent<Text> ();
		}

		if (textLv == null) {
			textLv = transform.Find ("PanelUserDetail/ScrollbarExp/ImageExp/TextLevel").GetComponent<Text> ();
		}

		if (inGameItemContainer == null) {
			inGameItemContainer = transform.Find ("InGameItemContainer");
		}

		if (uiEffectFrontContainer == null) {
			uiEffectFrontContainer = transform.Find ("UIEffectFrontContainer");
		}

		if (uiEffectBackContainer == null) {
			uiEffectBackContainer = transform.Find ("UIEffectBackContainer");
		}


		if (rcCoin == null) {
			rcCoin = transform.Find ("PanelUserDetail/ImageCoinBg/Text").GetComponent<UIRollingCounter> ();
		}

		if (rcRealCoin == null) {
			rcRealCoin = transform.Find ("PanelUserDetail/ImageGemBg/Text").GetComponent<UIRollingCounter> ();
		}

		if (rcFriendPoint == null) {
			rcFriendPoint = transform.Find ("PanelUserDetail/ImageFriendPointBg/Text").GetComponent<UIRollingCounter> ();
		}

		if (csExp == null) {
			csExp = transform.Find ("PanelUserDetail/ScrollbarExp").GetComponent<CountingScrollbar> ();
		}	

		if (csFridge == null) {
			csFridge = transform.Find ("ScrollbarFridge").GetComponent<CountingScrollbar> ();
		}		

		if (csInventory == null) {
			csInventory = transform.Find ("PanelUserDetail/ScrollbarInventory").GetComponent<CountingScrollbar> ();
		}



		if (imageCoin == null) {
			imageCoin = transform.Find ("PanelUserDetail/ImageCoinBg/ImageCoin").GetComponent<Image> ();
		}

		if (imageRealCoin == null) {
			imageRealCoin = transform.Find ("PanelUserDetail/ImageGemBg/ImageGem").GetComponent<Image> ();
		}

		if (imageExp == null) {
			imageExp = transform.Find ("PanelUserDetail/ScrollbarExp/ImageExp").GetComponent<Image> ();
		}

		if (imageFriendPoint == null) {
			imageFriendPoint = transform.Find ("PanelUserDetail/ImageFriendPointBg/ImageFriendPoint").GetComponent<Image> ();
		}

		if (imageBubbleFurniture == null) {
			imageBubbleFurniture = transform.Find ("PageContent/PanelBottomButton/HLayoutLeftButton/ButtonFurniture/ImageBubble").GetComponent<Image> ();
		}
		if (imageBubbleStaff == null) {
			imageBubbleStaff = transform.Find ("PageContent/PanelBottomButton/HLayoutLeftButton/ButtonStaff/ImageBubble").GetComponent<Image> ();
		}
		if (imageInventory == null) {
			imageInventory = transform.Find ("PanelUserDetail/ScrollbarInventory/ImageIcon").GetComponent<Image> ();
		}

		if (textFridgeSize == null) {
			textFridgeSize = transform.Find ("ScrollbarFridge/TextLayoutGroup/TextFridgeSize").GetComponent<Text> ();
		}	

		if (textInventorySize == null) {
			textInventorySize = transform.Find ("PanelUserDetail/ScrollbarInventory/TextLayoutGroup/TextInventorySize").GetComponent<Text> ();
		}


		if (rcExpPercentage == null) {
			rcExpPercentage = transform.Find ("PanelUserDetail/ScrollbarExp/SlidingArea/TextPercentage").GetComponent<UIRollingCounter> ();
		}

		if (rcFridgeCount == null) {
			rcFridgeCount = transform.Find ("ScrollbarFridge/TextLayoutGroup/TextFridgeCount").GetComponent<UIRollingCounter> ();
		}

		if (rcInventoryCount == null) {
			rcInventoryCount = transform.Find ("PanelUserDetail/ScrollbarInventory/TextLayoutGroup/TextInventoryCount").GetComponent<UIRollingCounter> ();
		}
		if (uiEffectItem == null) {
			uiEffectItem = transform.Find ("UIEffectItem").gameObject;
		}


		// Repeated after the lookups in case editButton was only found by path just above. It is
		// hidden until SetEditButtonActive shows it.
		editButton.inputController = inputController;
		editButton.gameObject.SetActive (false);
		dimBg.enabled = false;


		// No user data yet. A missing saved id ("-1") stops with an error and pauses the editor.
		// Otherwise the login API runs, and its success response calls SceneSetup.
		if (Singleton<GameDataManager>.Instance.userData == null) {
			string savedId = PlayerPrefs.GetString (DorretraSDKConfig.USER_ID_PREF, "-1");
			if(savedId == "-1"){
				Debug.LogError ("Can not find userId");
				Debug.Break ();
			}else{
				Singleton<DessertRequest>.Instance.CallAPI (DessertURL.USER_LOGIN_API, new Dictionary<string,string>(), this, true, true, true);
			}
		}else{
			SceneSetup ();
		}
	}


	/// <summary>
	/// Drives the ping-pong timer. Frames of 0.5 s or longer (for example right after a stall) are
	/// not added, so items do not jump. With 60 fps frames of about 0.0167 s, each half cycle takes
	/// about 30 frames. Because the direction flips only after a bound is crossed, deltaTime can
	/// overshoot 0.5 or dip slightly below 0.
	/// </summary>
	protected override void Update(){

		base.Update ();

		if (collectItemMoveUp) {
			if(deltaTime >= 0.5f){
				collectItemMoveUp = !collectItemMoveUp;
			}else{
				if (Time.unscaledDeltaTime < 0.5f) {
					deltaTime += Time.unscaledDeltaTime;
				}
			}
		} else {
			if(deltaTime <= 0){
				collectItemMoveUp = !collectItemMoveUp;
			}else{
				if (Time.unscaledDeltaTime < 0.5f) {
					deltaTime -= Time.unscaledDeltaTime;
				}
			}
		}
	}

	protected override void OnDestroy(){

		base.OnDestroy ();
		SimpleBroadcastEvent.eventOnUserDataUpdate -= OnUserDataUpdate;
	}

	/// <summary>
	/// Ignored before login and during tutorial steps 1–5. On pause it stores serverTime. On resume
	/// it calls relogin, and that response may reload the whole scene.
	/// </summary>
	void OnApplicationPause(bool pause){

		if (Singleton<GameDataManager>.Instance.userData == null || Singleton<GameDataManager>.Instance.userData.id <= 0) {
			return;
		}
		if (Singleton<TutorialManager>.Instance.IsTutorial () && Singleton<TutorialManager>.Instance.tutorialStep <= 5) {
			return;
		}
		if (pause == false) {
			Singleton<DessertRequest> .Instance.CallAPI (DessertURL.USER_RELOGIN_API, new Dictionary<string,string>(), this, false, true, false);
		} else {
			lastServerTime = Singleton<GameDataManager>.Instance.serverTime;
		}
	}

	/// <summary>
	/// Points the package timer at the soonest end time among products whose id contains
	/// ".package." and that have not yet expired. For example, with endAt 300 and 500 and
	/// serverTime 200, the timer gets 300; with none active it gets -1. Because OnUserDataUpdate
	/// calls this, Unity Ads initialisation and the _isShowingAds reset also happen on every data
	/// update.
	/// </summary>
	public override void UpdatePageContent ()
	{
		// 更新右側button
		base.UpdatePageContent ();
		int minTime = -1;
		List<PaymentItemData> list = Singleton<GameDataManager>.Instance.listPaymentItem;
		foreach (PaymentItemData pid in list) {
			if (pid.productID.Contains (".package.") && pid.endAt > 0 && (pid.endAt - Singleton<GameDataManager>.Instance.serverTime) > 0) {
				if (minTime == -1 || minTime > pid.endAt) {
					minTime = pid.endAt;
				}
			}
		}

		iapPackageRemainTimer.endAt = minTime;
		if (Advertisement.isInitialized == false) {
			Advertisement.Initialize (UnityAdsConfig.GetGameId (), UnityAdsConfig.IsTestMode ());
		}
		_isShowingAds = false;
	}

	/// <summary>
	/// Routes by the clicked Button's GameObject name, so a renamed button silently does nothing.
	/// Both tooltips are hidden before any page opens. Tutorial checks advance only at an exact
	/// step and sub-step, so the same button outside that moment behaves normally.
	/// </summary>
	public override void PageBtnClick (Button button)
	{
		Debug.Log ("MainScene PageBtnClick:" + button.name);
		staffSkillDescTooltip.Hide ();
		eventDescTooltip.Hide ();
		base.PageBtnClick (button);
		switch (button.name) {
		case "ButtonAchievement":
			OpenPage (PageManager.pageResourcesPath + "AchievementPage", PageTransitionAniType.PlayTogether);
			break;
		case "ButtonLuckyDraw":
			LuckyDrawPage luckyDrawPage = OpenPage (PageManager.pageResourcesPath + "LuckyDrawPage", PageTransitionAniType.PlayTogether) as LuckyDrawPage;
			// The lucky-draw page is handed to the tutorial before TutorialNext, so the next
			// tutorial step can point at it.
			if (Singleton<TutorialManager>.Instance.IsTutorial () && Singleton<TutorialManager>.Instance.tutorialStep == 4 && Singleton<TutorialManager>.Instance.CurrentStep () == 7) {
				Singleton<TutorialManager>.Instance.SetTutorialLuckyDrawPage (luckyDrawPage);
				Singleton<TutorialManager>.Instance.TutorialNext ();
			}
			break;
		
		case "ButtonDailyMission":
			OpenPage (PageManager.pageResourcesPath + "DailyMissionPage", PageTransitionAniType.PlayTogether);
			break;
		case "ButtonMail":
			if (Singleton<TutorialManager>.Instance.IsTutorial () && Singleton<TutorialManager>.Instance.tutorialStep == 9 && Singleton<TutorialManager>.Instance.CurrentStep () == 1) {
				Singleton<TutorialManager>.Instance.TutorialNext ();
			}
			OpenPage (PageManager.pageResourcesPath + "MailPage", PageTransitionAniType.PlayTogether);
			break;
		case "ButtonFurniture":
			OpenPage (PageManager.pageResourcesPath + "FurnitureShopPage", PageTransitionAniType.PlayTogether);
			// The shop opens together with edit mode. The later Cancel drops anything that is
			// half-placed before the shop takes over.
			mapController.SetEditMode (true, true);
			// 防止放置中的東西離開點擊取消或是有放置成功離開的狀況下背包又增加了
			inputController.Cancel (null);
			// Clears the "new furniture" flag the first time the shop opens, and hides its bubble.
			if (Singleton<GameDataManager>.Instance.newFurnitures) {
				Singleton<GameDataManager>.Instance.newFurnitures = false;
				imageBubbleFurniture.gameObject.SetActive (Singleton<GameDataManager>.Instance.newFurnitures);
			}
			break;
		case "ButtonFriends":
			OpenPage (PageManager.pageResourcesPath + "FriendPage", PageTransitionAniType.PlayTogether);
			break;

		case "ButtonTransaction":
			if (Singleton<TutorialManager>.Instance.IsTutorial () && Singleton<TutorialManager>.Instance.tutorialStep == 11 && Singleton<TutorialManager>.Instance.CurrentStep () == 2) {
				Singleton<TutorialManager>.Instance.TutorialNext ();
			}
			TransactionPage page = OpenPage (PageManager.pageResourcesPath + "TransactionPage", PageTransitionAniType.PlayTogether) as TransactionPage;
			page.SetContent (Singleton<GameDataManager>.Instance.userData.listMarketSlot, Singleton<GameDataManager>.Instance.userData.id);
			page.friendsTag = 1;
			break;
		case "ButtonStaff":
			OpenPage (PageManager.pageResourcesPath + "StaffPage", PageTransitionAniType.PlayTogether);
			mapController.SetEditMode (true, false);
			if (Singleton<TutorialManager>.Instance.IsTutorial () && Singleton<TutorialManager>.Instance.tutorialStep == 5 && Singleton<TutorialManager>.Instance.CurrentStep () == 1) {
				Singleton<TutorialManager>.Instance.TutorialNext ();
			}
			break;
		case "ButtonStaffSkill":
			OpenPage (PageManager.pageResourcesPath + "StaffSkillPage", PageTransitionAniType.PlayTogether);
			break;
		case "ButtonEditMode":
			mapController.SetEditMode (true, true);
			break;
		case "ButtonEndEditMode":
			mapController.SetEditMode (false, true);
			// Leaving edit mode resets the furniture shop to its default filter and display type,
			// so the next visit starts on the facility shop view.
			Singleton<GameDataManager> .Instance.tempStoreFilter = FurnitureShopPage.StoreFilter.Facility;
			Singleton<GameDataManager> .Instance.tempDisplyType = FurnitureShopPage.DisplayType.Shop;
			if (Singleton<TutorialManager>.Instance.IsTutorial () && Singleton<TutorialManager>.Instance.tutorialStep == 1 && Singleton<TutorialManager>.Instance.CurrentStep () == 15) {
				Singleton<TutorialManager>.Instance.TutorialNext ();
			}
			break;

		case "ButtonMission":
			MissionPage missionPage = OpenPage (PageManager.pageResourcesPath + "MissionPage", PageTransitionAniType.PlayTogether) as MissionPage;
			break;
		case "ButtonSetting":
			// Opens settings only when no SettingsPage is already among the sub pages, so repeated
			// taps never stack copies.
			if (!subPageList.Exists (subPage => subPage.GetType () == typeof(SettingsPage))) {
				OpenPage (PageManager.pageResourcesPath + "SettingsPage", PageTransitionAniType.PlayTogether);
			}
			break;
		case "ButtonFriendMission":
			OpenPage (PageManager.pageResourcesPath + "FriendMissionPage", PageTransitionAniType.PlayTogether);
			break;

		case "ButtonAddCoin":
			// payment
			InAppPaymentPage goToPaymentPage = OpenPage (PageManager.pageResourcesPath + "InAppPaymentPage", PageTransitionAniType.PlayTogether) as InAppPaymentPage;
			goToPaymentPage.displayTap = InAppPaymentPage.DisplayTab.COIN;
			break;
		// The package button and the gem button both open the payment page on the gem tab.
		case "ButtonPaymentPackage":
		case "ButtonAddGem":
			// payment
			InAppPaymentPage goToRealCoinPaymentPage = OpenPage (PageManager.pageResourcesPath + "InAppPaymentPage", PageTransitionAniType.PlayTogether) as InAppPaymentPage;
			goToRealCoinPaymentPage.displayTap = InAppPaymentPage.DisplayTab.REAL_COIN;
				break;
		case "ButtonStroage":
			OpenPage (PageManager.pageResourcesPath + "InventoryPage", PageTransitionAniType.PlayTogether);
			break;
		case "ButtonStroageExpand":
			// A nextSize of -1 means the inventory cannot grow further, so no expand popup opens.
			// The popup's buttons come back through OnPopupButtonClick.
			if (Singleton<GameDataManager>.Instance.userData.inventoryInfo.nextSize != -1) {
				PopupExpand pe = PageManager.OpenPopup (PageManager.popupResourcesPath + "PopupExpand", 0.3f, PopupPage.PopupTag.Normal) as PopupExpand;
				pe.SetContent (Singleton<GameDataManager>.Instance.userData.inventoryInfo);
				pe.popupResultButton = OnPopupButtonClick;
			}
				break;
		}
	}

	/// <summary>
	/// Missions above the player's level ignore the click. Main and event missions first play their
	/// story once: only when the PlayerPrefs key is unset (0) and localisation has story lines
	/// under "&lt;type&gt;_&lt;storyId&gt;". OnStoryFinish then opens the mission page. Every other
	/// case opens the mission page directly.
	/// </summary>
	private void OnMissionItemClicked (MainMissionList missionList, MainMissionItem item)
	{
		if (Singleton<GameDataManager>.Instance.userData.level >= item.missionData.unlockLv) {
			string showedKey = item.missionData.missionType.ToString () + "_" + item.missionData.storyId + "_StoryShowed";
			List<string> storyKeyList = Localization.GetList (item.missionData.missionType.ToString () + "_" + item.missionData.storyId.ToString ());
			if (item.missionData.missionType == MissionData.MissionType.MainMission || item.missionData.missionType == MissionData.MissionType.EventMission) {
				if (PlayerPrefs.GetInt (showedKey) == 0 && storyKeyList.Count > 0) {
					StoryPage page1 = OpenPage (PageManager.pageResourcesPath + "StoryPage", PageTransitionAniType.PlayTogether) as StoryPage;
					page1.missionData = item.missionData;
					page1.storyFinishCallback = OnStoryFinish;
				} else {
					MissionPage page2 = OpenPage (PageManager.pageResourcesPath + "MissionPage", PageTransitionAniType.PlayTogether) as MissionPage;
					page2.currMission = item.missionData;
				}
			} else {
				MissionPage page = OpenPage (PageManager.pageResourcesPath + "MissionPage", PageTransitionAniType.PlayTogether) as MissionPage;
				page.currMission = item.missionData;
			}
		}
	}

	private void OnStoryFinish (MissionData missionData)
	{
		MissionPage page2 = OpenPage (PageManager.pageResourcesPath + "MissionPage", PageTransitionAniType.PlayTogether) as MissionPage;
		page2.currMission = missionData;
	}



	/// <summary>
	/// Reaching level 8 and sharing the level-up plays the food-truck unlock. Closing the level-up
	/// popup without sharing reaches it through OnPopupButtonClick instead.
	/// </summary>
	void FbShareLinkCallback(IShareResult result) {
		Debug.Log ("FbShareLinkCallback PostId: " + result.PostId);
		if (currentLevel == 8) {
			PlayUnlockFoodTruckMission ();
		}
	}

	// 看完UnityAds後發送API
	public void ShowUnityAds(){

		// Does nothing when no ad is ready or one is already playing. The reload guard is raised
		// before Show, because leaving for the ad pauses the app and the resume triggers a
		// relogin.
		if (Advertisement.IsReady () && !_isShowingAds) {
			_isShowingAds = true;
			skipReloginReloadScene = true;
			Advertisement.Show (new ShowOptions {
				resultCallback = HandleUnityAdsResult
			});
		}
	}

	/// <summary>
	/// Only a finished ad asks the server for the reward. The reload guard stays up until that
	/// response clears it. Skipped or failed ads show a no-reward popup and lower the guard at
	/// once.
	/// </summary>
	private void HandleUnityAdsResult (ShowResult result)
	{
		_isShowingAds = false;
		switch (result) {
		case ShowResult.Finished:
			Singleton<DessertRequest>.Instance.CallAPI (DessertURL.API_UPDATE_UNITY_ADS, null, this, true, true, true);
			break;
		case ShowResult.Skipped:
		case ShowResult.Failed:
			ConfirmMessagePopupPage popup = PageManager.OpenPopup (Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal) as ConfirmMessagePopupPage;
			popup.title = Localization.Get ("lbUnityAdsT");
			popup.message = Localization.Get ("lbUnityAdsFailReward");
			skipReloginReloadScene = false;
			break;
		}
	}

	/// <summary>
	/// Handles the responses for every request this page started, keyed by URL. An error_code of 0
	/// means success, and URLs without a case (such as the customer-click API) are ignored. It
	/// returns Continue in every case.
	/// </summary>
	RequestCallbackResult IRequestCallBack.ProcessRequestCallback (RequestQueueItem request, JSONNode jsonNode)
	{
		switch (request.url) {
		case DessertURL.LIST_GLOBAL_DATA:
			if (jsonNode ["error_code"].AsInt == 0) {
				SerializableGlobalData.UpdateItemData(-1, jsonNode ["data"]);
			} else {
			}
			break;
		case DessertURL.USER_LOGIN_API:
			if (jsonNode ["error_code"].AsInt == 0) {
				// A data value of -1 in the login response means the server found no user for the
				// saved id.
				if (jsonNode ["data"].AsInt != -1) {
					SceneSetup ();
				} else {
					Debug.LogError ("Can not find userId");
					Debug.Break ();
				}
			} else {
			}
			break;
		case DessertURL.USER_CREATE_API:
			if (jsonNode ["error_code"].AsInt == 0) {
				// 設定UserId、因為API裡面的login要檢查UserId是不是-1
				PlayerPrefs.SetString (DorretraSDKConfig.USER_ID_PREF, Singleton<GameDataManager>.Instance.userData.id.ToString ());
				PlayerPrefs.Save ();
				Singleton<DessertRequest>.Instance.CallAPI (DessertURL.USER_LOGIN_API, new Dictionary<string,string>(), this, true, true, true);
			} else {
			}	
			break;
		case DessertURL.USER_SET_ROOM_DATA:
			break;
		case DessertURL.USER_BATCH_EDIT:
			if (jsonNode ["error_code"].AsInt == 0) {
				if (_waitUpdateBatchEditAPI) {
					_waitUpdateBatchEditAPI = false;
					OpenPage (PageManager.pageResourcesPath + "FurnitureShopPage", PageTransitionAniType.PlayTogether);
					mapController.SetEditMode (true, true);
					if (Singleton<GameDataManager>.Instance.newFurnitures) {
						Singleton<GameDataManager>.Instance.newFurnitures = false;
						imageBubbleFurniture.gameObject.SetActive (Singleton<GameDataManager>.Instance.newFurnitures);
					}
				}
			} else {
			}
			break;
		case DessertURL.FACILITY_BUY_API:
			if (jsonNode ["error_code"].AsInt == 0) {
				// The new facility instance is added to user data, placed on the grid map, and
				// then shown on the HUD, in that order, so the refresh sees the new instance.
				if (jsonNode ["data"] ["new_instance"] != null) {
					UserData userData = Singleton<GameDataManager>.Instance.userData;
					FacilityInstanceData fid = userData.AddFacilityInstance (jsonNode ["data"] ["new_instance"]);
					mapController.UpdateGridMap (fid);
					OnUserDataUpdate (userData);
				}
			} else {
			}	
			break;
		case DessertURL.DECORATION_BUY_API:
			if (jsonNode ["error_code"].AsInt == 0) {
				if (jsonNode ["data"] ["new_instance"] != null) {
					UserData userData = Singleton<GameDataManager>.Instance.userData;
					DecorationInstanceData did = userData.AddDecorationInstance (jsonNode ["data"] ["new_instance"]);
					mapController.UpdateGridMap (did);
					OnUserDataUpdate (userData);
				}
			} else {
			}	
			break;
		case DessertURL.DECORATION_EDIT_API:
		case DessertURL.FACILITY_EDIT_API:
		case DessertURL.USER_EDIT_SPECIAL_FACILITY:
			break;
		case DessertURL.SUPPLIER_COLLECT_API:
			if (jsonNode ["error_code"].AsInt == 0) {
				// Each of the two arrays is applied only when the response contains it.
				if (jsonNode ["data"] ["supplier_slot_arr"] != null) {
					Singleton<GameDataManager>.Instance.userData.UpdateSupplierInstance (jsonNode ["data"] ["supplier_slot_arr"]);
				}
				if (jsonNode ["data"] ["item_instance_arr"] != null) {
					Singleton<GameDataManager>.Instance.userData.UpdateItemInstance (jsonNode ["data"] ["item_instance_arr"]);
				}
			} else {
				Debug.Log ("https://api.game.example/api/supplier/collect : " + request.apiErrorCode);
			}
			break;
		case DessertURL.FACILITY_COLLECT_API:
			if (jsonNode ["error_code"].AsInt == 0) {
				if (jsonNode ["data"] ["production_data"] != null) {
				}
				if (jsonNode ["data"] ["item_instance_arr"] != null) {
					Singleton<GameDataManager>.Instance.userData.UpdateItemInstance (jsonNode ["data"] ["item_instance_arr"]);
				}
			} else {
				Debug.Log ("https://api.game.example/api/facility/collect : " + request.apiErrorCode);
			}
			break;
		case DessertURL.USER_UNLOCK_API:
			if (jsonNode ["error_code"].AsInt == 0) {
			} else {
			}
			break;
		case DessertURL.SIDE_MISSION_START_TIME_LIMIT_QUEST:
			if (jsonNode ["error_code"].AsInt == 0) {
				// The visiting NPC leaves before the mission page opens with the quest that has
				// just started.
				mapController.unitController.NpcLeave (true);
				MissionPage page = OpenPage (PageManager.pageResourcesPath + "MissionPage", PageTransitionAniType.PlayTogether) as MissionPage;
				page.currMission = Singleton<GameDataManager>.Instance.userData.timeLimitMission;
			}
			break;
		case DessertURL.USER_COLLECT_CUSTOMER_REWARD:
			if (jsonNode ["error_code"].AsInt == 0) {
				
			} else {
			}
			break;
		case DessertURL.USER_COLLECT_REAL_COIN_REWARD:
			if (jsonNode ["error_code"].AsInt == 0) {
				// Clears the unit controller's gem-spawn flag after the gem reward is claimed.
				mapController.unitController.genRealCoin = false;
			} else {
			}
			break;
		case DessertURL.USER_HIRE_STAFF:
			if (jsonNode ["error_code"].AsInt == 0) {
				// The argument says whether the staff was hired (true) or rejected (false). The
				// popup stored in OnPopupButtonClick is then faded out and forgotten.
				mapController.unitController.RandomStaffResponse (true);
				if (_tempPopup != null) {
					_tempPopup.FadeOut ();
				}
				_tempPopup = null;
			} else {
			}
			break;
		case DessertURL.USER_REJECT_STAFF:
			if (jsonNode ["error_code"].AsInt == 0) {
				mapController.unitController.RandomStaffResponse (false);
				if (_tempPopup != null) {
					_tempPopup.FadeOut ();
				}
				_tempPopup = null;
			} else {
			}
			break;
		case DessertURL.USER_EDIT_BANNER:
			if (jsonNode ["error_code"].AsInt == 0) {
			} else {
			}
			break;
		case DessertURL.STAFF_COLLECT:
			if (jsonNode ["error_code"].AsInt == 0) {
				mapController.unitController.UpdateStaffInstance ();
			} else {
			}
			break;
		case DessertURL.API_UPDATE_UNITY_ADS:
			// Either result shows a popup, but only success refreshes the ad decoration's collect
			// item. The reload guard is lowered at the end in both cases.
			int code = jsonNode ["error_code"].AsInt;
			if (code == 0) {
				ConfirmMessagePopupPage popup = PageManager.OpenPopup (Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal) as ConfirmMessagePopupPage;
				popup.title = Localization.Get ("lbUnityAdsT");
				popup.message = Localization.Get ("lbUnityAdsGetReward");
				mapController.advertisementDecoration.UpdateCollectItem ();
			} else {
				ConfirmMessagePopupPage popup = PageManager.OpenPopup (Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal) as ConfirmMessagePopupPage;
				popup.title = Localization.Get ("lbUnityAdsT");
				popup.message = Localization.Get ("lbUnityAdsNoReward");
			}
			skipReloginReloadScene = false;
			break;
		case DessertURL.USER_CLAIM_RATING_REWARD:
			int code2 = jsonNode ["error_code"].AsInt;
			if (code2 == 0) {
				ConfirmMessagePopupPage popup = PageManager.OpenPopup (Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal) as ConfirmMessagePopupPage;
				popup.title = Localization.Get ("lbRatingRewardT");
				popup.message = Localization.Get ("lbRatingRewardM");
			} else if (code2 == -3) {
				ConfirmMessagePopupPage popup = PageManager.OpenPopup (Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal) as ConfirmMessagePopupPage;
				popup.title = Localization.Get ("lbRatingRewardFailT");
				popup.message = Localization.Get ("lbRatingRewardFailM");
			}
			break;
		case DessertURL.USER_RELOGIN_API:
			if (jsonNode ["error_code"].AsInt == 0) {
				// Reloads the Main scene when at least 120 serverTime units have passed since the
				// pause, unless an ad is in progress. For example, a pause at 1000 and a relogin
				// reporting 1130 gives 130, which reloads; 1100 gives 100, which keeps the scene.
				if (Singleton<GameDataManager>.Instance.serverTime - lastServerTime >= 120) {
					if (!skipReloginReloadScene) {
						Singleton<AssetManager>.Instance.ReleaseAndLoadScene ("Main", Singleton<GameDataManager>.Instance.GetLoadResourceData (), null);
					}
				}
			} else {
			}
			break;
		case DessertURL.USER_UPDATE_STATUS_API:
			if (jsonNode ["error_code"].AsInt == 0) {
			} else {
			}
			break;
		}
		return RequestCallbackResult.Continue;
	}

	/// <summary>
	/// Refreshes the HUD from userData. Each value is snapped on the first call (cache -1) and
	/// rolled from the cached value afterwards. The exp percentage rounds exp / requireExp × 100;
	/// for example, 30 / 120 gives 25. A pending start position adds a fly-in and a 1.2 s delay
	/// before the counter rolls.
	/// </summary>
	private void OnUserDataUpdate(UserData userData){
		UpdatePageContent ();
		int percentage = Mathf.RoundToInt((float)userData.exp / (float)userData.requireExp * 100);
		textLv.text = userData.level.ToString ();
		if (currentLevel == -1) {
			currentLevel = userData.level;
			currentExp = percentage;
			csExp.to = csExp.from = (float)userData.exp / (float)userData.requireExp;
			rcExpPercentage.textString = percentage.ToString ();
		} else {
			// A level change restarts the exp bar from empty. Within the same level, the bar
			// starts from the cached percentage, for example from 0.25 when currentExp is 25.
			if (currentLevel != userData.level) {
				currentLevel = userData.level;
				csExp.from = 0;
				rcExpPercentage.textString = "0";
			} else {
				if(currentExp != percentage){
					csExp.from = (float)(currentExp) / 100;
				}else{
					csExp.from = csExp.to;
				}
			}
			if (startExpPos != Vector3.zero) {
				PlayReceiveCurrencyAnimation (imageExp.sprite, startExpPos, imageExp.rectTransform.position, tempExp, Singleton<AudioManager>.Instance.LoadAudioClip ("AudioClips/SFX/sound_9", true), false, true);
				startExpPos = Vector3.zero;
				tempExp = -1;
				expDelayTime = 1.2f;
			}
			// A queued level-up closes every open sub page so the popup is not hidden behind them.
			// In tutorial step 4 the tutorial is raised above the popup and advanced.
			if (Singleton<GameDataManager>.Instance.listLevelUp.Count > 0) {
				PopupLevelUp page = PageManager.OpenPopup (PageManager.popupResourcesPath + "PopupLevelUp", 0.3f, PopupPage.PopupTag.Overlay) as PopupLevelUp;
				page.popupResultButton = OnPopupButtonClick;
				foreach (SubPage subPage in subPageList) {
					subPage.ClosePage (PageTransitionAniType.PlayTogether);
				}
				// 防止在新手引導的暫時房子等級升級彈出視窗蓋住
				if (Singleton<TutorialManager>.Instance.IsTutorial () && Singleton<TutorialManager>.Instance.tutorialStep == 4) {
					Singleton<TutorialManager>.Instance.OrderToTop ();
					Singleton<TutorialManager>.Instance.TutorialNext ();
				}
			}

			csExp.delay = expDelayTime;
			csExp.to = (float)userData.exp / (float)userData.requireExp;
			rcExpPercentage.StartRolling (currentExp, percentage, expDelayTime, string.Empty);
			currentExp = percentage;

		}

		if (currentCoin == -1) {
			currentCoin = userData.coin;
			rcCoin.textString = userData.coin.ToString ("N0");
		} else {
			if (currentCoin != userData.coin) {
				// Only a gain with a start position flies an icon. A loss rolls immediately with
				// no delay. A gain without a start position rolls with the last delay that was
				// set.
				if (userData.coin > currentCoin && startCoinPos != Vector3.zero) {
					PlayReceiveCurrencyAnimation (imageCoin.sprite, startCoinPos, imageCoin.rectTransform.position, userData.coin - currentCoin, Singleton<AudioManager>.Instance.LoadAudioClip ("AudioClips/SFX/sound_8", true), false, true);
					startCoinPos = Vector3.zero;
					coinDelayTime = 1.2f;
				} else if (userData.coin < currentCoin) {
					coinDelayTime = 0f;
				}
				rcCoin.StartRolling (currentCoin, userData.coin, coinDelayTime, "N0");
				currentCoin = userData.coin;
			}
		}

		if (currentRealCoin == -1) {
			currentRealCoin = userData.realCoin;
			rcRealCoin.textString = userData.realCoin.ToString ("N0");
		} else {
			if (currentRealCoin != userData.realCoin) {
				if (userData.realCoin > currentRealCoin && startRealCoinPos != Vector3.zero) {
					PlayReceiveCurrencyAnimation (imageRealCoin.sprite, startRealCoinPos, imageRealCoin.rectTransform.position, userData.realCoin - currentRealCoin, Singleton<AudioManager>.Instance.LoadAudioClip ("AudioClips/SFX/sound_10", true), false);
					startRealCoinPos = Vector3.zero;
					realCoinDelayTime = 1.2f;
				} else if (userData.realCoin < currentRealCoin) {
					realCoinDelayTime = 0f;
				}
				rcRealCoin.StartRolling (currentRealCoin, userData.realCoin, realCoinDelayTime, "N0");
				currentRealCoin = userData.realCoin;
			}
		}

		if (currentFriendPoint == -1) {
			currentFriendPoint = userData.friendPoint;
			rcFriendPoint.textString = userData.friendPoint.ToString ("N0");
		} else {
			if (currentFriendPoint != userData.friendPoint) {
				if(userData.friendPoint > currentFriendPoint && startFriendPointPos != Vector3.zero)
				{
					PlayReceiveCurrencyAnimation (imageFriendPoint.sprite, startFriendPointPos, imageFriendPoint.rectTransform.position, userData.friendPoint - currentFriendPoint, Singleton<AudioManager>.Instance.LoadAudioClip ("AudioClips/SFX/sound_6", true), false);
					startFriendPointPos = Vector3.zero;
					friendPointDelayTime = 1.2f;
				}else if(userData.friendPoint < currentFriendPoint){
					friendPointDelayTime = 0f;
				}
				rcFriendPoint.StartRolling (currentFriendPoint, userData.friendPoint, friendPointDelayTime, "N0");
				currentFriendPoint = userData.friendPoint;
			}
		}

		// The inventory bar and counter change only when the item count changes; the "/size" label
		// is refreshed only then too. Both roll with no delay.
		int inventoryCnt = userData.GetItemInstanceTotalCount (ItemData.StorageType.kInventory, false);
		int inventorySize = userData.GetMaxSizeForStorageType (ItemData.StorageType.kInventory);
		if (currentInventoryCount == -1) {
			currentInventoryCount = inventoryCnt;
			rcInventoryCount.textString = inventoryCnt.ToString ("N0");
			textInventorySize.text = "/" + inventorySize.ToString ("N0");
			csInventory.to = csInventory.from = (float)inventoryCnt / (float)inventorySize;
		} else {
			if (currentInventoryCount != inventoryCnt) {
				rcInventoryCount.StartRolling (currentInventoryCount, inventoryCnt, 0f, "N0");
				textInventorySize.text = "/" + inventorySize.ToString ("N0");
				csInventory.from = (float)currentInventoryCount / (float)inventorySize;
				csInventory.delay = 0;
				csInventory.to = (float)inventoryCnt / (float)inventorySize;
				currentInventoryCount = inventoryCnt;
			}
		}

		// 更新小紅圓圈 friendmission
		List<FriendMissionData> list = Singleton<GameDataManager>.Instance.userData.listFriendMission.FindAll (fm => fm.toUserId == userData.id && fm.status == FriendMissionData.FriendMissionStatus.kRequest);
		// Counts friend-mission requests sent to this player. The badge shows the number up to 3
		// and "N" above that, for example 5 gives "N", and it is hidden at 0.
		textFriendMissionCount.text = list.Count > 3 ? "N" : list.Count.ToString ();
		textFriendMissionCount.transform.parent.gameObject.SetActive (list.Count > 0);

		// 更新小紅圓圈 mail
		int c = userData.GetMailCount ();
		textMailCount.text = c > 3 ? "N" : c.ToString ();
		textMailCount.transform.parent.gameObject.SetActive (c > 0);
		// Tutorial step 9 forces the mail badge to show "1" so the tutorial can point at the mail
		// button, whatever the real count is.
		if (Singleton<TutorialManager>.Instance.IsTutorial () && Singleton<TutorialManager>.Instance.tutorialStep == 9) {
			textMailCount.text = "1";
			textMailCount.transform.parent.gameObject.SetActive (true);
		}

		imageBubbleFurniture.gameObject.SetActive (Singleton<GameDataManager>.Instance.newFurnitures);
		// The staff bubble shows while there are free staff slots, that is, while maxStaffCount is
		// greater than the number of active staff.
		imageBubbleStaff.gameObject.SetActive (userData.maxStaffCount > userData.dictActiveStaff.Count);

		if (Singleton<GameDataManager>.Instance.listStaffLevelUp.Count > 0 && subPageList.Count <= 0) {
		}

		// The click handler is reassigned on every refresh, so it is in place after the first
		// update even when the list was built later.
		if(missionList != null){
			missionList.UpdateMissionList ();
			missionList.onMissionItemClicked = OnMissionItemClicked;
		}
	}

	/// <summary>
	/// Slides the HUD panels off-screen and the edit panel in, or the reverse, over 0.5 s. The
	/// anchored offsets (-150, -350, 150 and back to 0 / -8.5) are tied to the panel layout in the
	/// scene.
	/// </summary>
	public void SetEditMode(bool isEditMode){
		if (isEditMode) {
			rtBottom.DOAnchorPosY (-150, 0.5f);
			rtLeft.DOAnchorPosX (-350, 0.5f);
			rtRight.DOAnchorPosX (150, 0.5f);

			rtEditMode.DOAnchorPosY (0, 0.5f);
		} else {
			rtBottom.DOAnchorPosY (0, 0.5f);
			rtLeft.DOAnchorPosX (0, 0.5f);
			rtRight.DOAnchorPosX (-8.5f, 0.5f);

			rtEditMode.DOAnchorPosY (-150, 0.5f);
		}
	}

	/// <summary>
	/// Toggles the button's GameObject only when its state differs, then sets each sub-button's
	/// visibility.
	/// </summary>
	public void SetEditButtonActive(bool active, bool needRotate, bool needFillAll, bool needStore, bool staffDeco =  false){
		if (editButton.gameObject.activeSelf != active) {
			editButton.gameObject.SetActive (active);
		}
		editButton.SetRotateButtonActive (needRotate);
		editButton.SetFillAllButtonActive (needFillAll);
		editButton.SetStoreButtonActive (needStore);
	}


	/// <summary>
	/// Maps a viewport point (0..1) to an anchored position measured from the canvas centre. For
	/// example, on a 1080-wide canvas, x 0.75 gives 810 − 540 = 270.
	/// </summary>
	public void SetEditButtonPosition(Vector2 viewPos){
		if (editButton.rt != null) {
			float xPos = viewPos.x * rtCanvas.sizeDelta.x - rtCanvas.sizeDelta.x * 0.5f;
			float yPos = viewPos.y * rtCanvas.sizeDelta.y - rtCanvas.sizeDelta.y * 0.5f;
			editButton.rt.anchoredPosition = new Vector2 (xPos, yPos);
		}
	}

	/// <summary>
	/// Acts only on a change. When ending edit mode is blocked, a "cannot end" marker scales up
	/// over the button; when it is allowed, the marker shrinks to nothing.
	/// </summary>
	public void SetEditModeButtonActive(bool active){
		if (buttonEndEditMode.interactable != active) {
			buttonEndEditMode.interactable = active;
			rtCannotEditEnd.DOScale (active ? Vector3.zero : Vector3.one, 0.25f);
		}
	}

	/// <summary>
	/// Moves each in-game UI item so it follows its world object, converting world → viewport →
	/// canvas-centred anchored position. Collect items add their own offset plus the bobbing
	/// height. Talk dialogs sit 65 and remaining-time labels 50 world units above their parent.
	/// Items without a parent transform are left where they are.
	/// </summary>
	public void UpdateInGameItemPosition(Camera camera){
		CollectItem[] collectItems = inGameItemContainer.GetComponentsInChildren<CollectItem> ();
		foreach (CollectItem collectItem in collectItems) {
			if (collectItem.parentTransform != null) {
				Vector3 floatOffset = new Vector3 (0, deltaTime * 6, 0);
				Vector3 pos = collectItem.parentTransform.position + collectItem.deltaPosition + floatOffset;
				Vector2 viewpos = camera.WorldToViewportPoint (pos);
				float xPos = viewpos.x * rtCanvas.sizeDelta.x - rtCanvas.sizeDelta.x * 0.5f;
				float yPos = viewpos.y * rtCanvas.sizeDelta.y - rtCanvas.sizeDelta.y * 0.5f;
				collectItem.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (xPos, yPos);
			}
		}

		EmojiItem[] emojiItems = inGameItemContainer.GetComponentsInChildren<EmojiItem> ();
		foreach (EmojiItem emojiItem in emojiItems) {
			if (emojiItem.parentTransform != null) {
				Vector3 pos = emojiItem.parentTransform.position + emojiItem.deltaPosition;
				Vector2 viewpos = camera.WorldToViewportPoint (pos);
				float xPos = viewpos.x * rtCanvas.sizeDelta.x - rtCanvas.sizeDelta.x * 0.5f;
				float yPos = viewpos.y * rtCanvas.sizeDelta.y - rtCanvas.sizeDelta.y * 0.5f;
				emojiItem.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (xPos, yPos);
			}
		}

		TalkDialogItem[] talkDialogItems = inGameItemContainer.GetComponentsInChildren<TalkDialogItem> ();
		foreach (TalkDialogItem talkDialogItem in talkDialogItems) {
			if (talkDialogItem.parentTransform != null) {
				Vector3 pos = talkDialogItem.parentTransform.position + new Vector3 (0, 65, 0);
				Vector2 viewpos = camera.WorldToViewportPoint (pos);
				float xPos = viewpos.x * rtCanvas.sizeDelta.x - rtCanvas.sizeDelta.x * 0.5f;
				float yPos = viewpos.y * rtCanvas.sizeDelta.y - rtCanvas.sizeDelta.y * 0.5f;
				talkDialogItem.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (xPos, yPos);
			}
		}

		DecorationRemainTimeItem[] remainTimeItems = inGameItemContainer.GetComponentsInChildren<DecorationRemainTimeItem> ();
		foreach (DecorationRemainTimeItem remainTimeItem in remainTimeItems) {
			if (remainTimeItem.parentTransform != null) {
				Vector3 pos = remainTimeItem.parentTransform.position + new Vector3 (0, 50, 0);
				Vector2 viewpos = camera.WorldToViewportPoint (pos);
				float xPos = viewpos.x * rtCanvas.sizeDelta.x - rtCanvas.sizeDelta.x * 0.5f;
				// Unlike the other items, y is not shifted by half the canvas height, so these
				// labels are positioned from the bottom edge.
				float yPos = viewpos.y * rtCanvas.sizeDelta.y;
				remainTimeItem.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (xPos, yPos);
			}
		}
	}

	/// <summary>
	/// Dims the background before any sub page opens. OnSubPageDestroy lifts the dim once no sub
	/// pages remain.
	/// </summary>
	public override Page OpenPage(string path, PageTransitionAniType transitionType = PageTransitionAniType.PlayTogether, bool clearCurrChild = false){
		dimBg.enabled = true;
		Page page = base.OpenPage (path, transitionType, clearCurrChild);
		return page;
	}

	/// <summary>
	/// Reacts to a closing sub page. Closing the staff page leaves the staff edit mode. A news page
	/// either queues the next item after 0.1 s or, once all news has been handled, opens the daily
	/// login and the offline income popup. The escape flag is cleared here, so a later DoEscape
	/// call is processed.
	/// </summary>
	public override void OnSubPageDestroy (SubPage subPage)
	{
		base.OnSubPageDestroy (subPage);
		if (subPage.GetType () == typeof(StaffPage)) {
			mapController.SetEditMode (false, false);
		} else if (subPage.GetType () == typeof(NewsPage) && !Singleton<GameDataManager>.Instance.showedNews) {
			Sequence mySequence = DOTween.Sequence ();
			mySequence.AppendInterval (0.1f);
			mySequence.AppendCallback (delegate {
				ShowNextNews ();
			});
		} else if (subPage.GetType () == typeof(NewsPage) && Singleton<GameDataManager> .Instance.showedNews) {
			ShowDailyLogin ();
			if (Singleton<GameDataManager> .Instance.listSoldItem.Count > 0 && Singleton<GameDataManager>.Instance.offlineIncome != 0) {
				PopupIncome page = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupIncome", 0.3f, PopupPage.PopupTag.Normal) as PopupIncome;
				page.SetContent (Singleton<GameDataManager> .Instance.listSoldItem, Singleton<GameDataManager>.Instance.offlineIncome);
			}
		}

		itemDataTooltip.Hide ();

		// Units are unfrozen and the dim removed only when the last sub page has gone.
		if (subPageList.Count == 0) {
			mapController.FreezeAllUnit (false);
		}
			
		if (subPageList.Count <= 0) {
			dimBg.enabled = false;
			if (Singleton<GameDataManager>.Instance.listStaffLevelUp.Count > 0) {
			}
		}

		if (inputController.isDoingEscape) {
			inputController.isDoingEscape = false;
		}
	}

	/// <summary>
	/// Popup button results arrive here and are dispatched on the popup's concrete type.
	/// </summary>
	public void OnPopupButtonClick (PopupPage popup, Button button)
	{
		if (popup.GetType () == typeof(PopupExpand)) {
			PopupExpand pe = popup as PopupExpand;
			if (button.name == "ButtonConfirm") {
				// 購買屬性升級
				if (pe.realCoinCost > 0) {
					PopupYesNo newPopup = PageManager.OpenPopup (PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
					if (pe.notEnoughCoin > 0 && pe.notEnoughRequireItemCount <= 0) {
						newPopup.title = string.Format (Localization.Get ("lbl_NotEnoughCoinExpand"), pe.realCoinCost.ToString ());
					} else {
						newPopup.title = string.Format (Localization.Get ("lbl_NotEnoughItemExpand"), pe.realCoinCost.ToString ());
					}
					newPopup.price = pe.realCoinCost;
					newPopup.priceType = CurrencyData.Type.kRealCoin;
					newPopup.popupResultButton = OnPopupButtonClick;
					newPopup.name = "expand_useRealCoin";
				}else{
					if (Singleton<GameDataManager>.Instance.userData.coin >= pe.coinCost) {
						Dictionary<string, string> param = new Dictionary<string, string> ();
						param.Add ("use_real_coin", "0");
						param.Add ("type", "0");
						Singleton<DessertRequest>.Instance.CallAPI (DessertURL.USER_UNLOCK_API, param, this, true, true, true);
					} else {
						PopupRedirect prPopup = PageManager.OpenPopup (PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
						prPopup.title = string.Format (Localization.Get ("lblCurrencyNotEnough"), CurrencyData.GetNameByType (CurrencyData.Type.kCoin));
						prPopup.redirectText = Localization.Get ("btnRedirectPayment_Chinese");
						prPopup.redirectPage = "payment_coin";
						prPopup.popupResultButton = OnPopupButtonClick;
					}
				}
			}
		} else if (popup.GetType () == typeof(PopupNPCMission)) {
			PopupNPCMission pnpcm = popup as PopupNPCMission;
			if (button.name == "ButtonAgree") {
				// 點擊又白又大的 YES 鈕
				if (!pnpcm.isRealCoin) {
					popup.FadeOut ();
				} else {
				}
			} else if (button.name == "ButtonCancel") {
				// 點擊又白又大的 NO 鈕
				// 此時沒有做任何動作
			}
		} else if (popup.GetType () == typeof(PopupHireStaff)) {
			// Hire or, after its confirmation, Refuse: the server answers and the visitor reacts.
			Dictionary<string, string> param = new Dictionary<string, string> ();
			param.Add ("staff_id", ((PopupHireStaff)popup).staffData.id.ToString ());
			// The popup is stored so the hire or reject response can fade it out. The button name
			// decides which request is sent: any name containing "Hire" hires, every other name
			// rejects.
			_tempPopup = popup;
			Singleton<DessertRequest>.Instance.CallAPI (button.name.Contains ("Hire") ? DessertURL.USER_HIRE_STAFF : DessertURL.USER_REJECT_STAFF, param, this, true, true, true);
		} else if (popup.GetType () == typeof(PopupYesNo)) {
			if (this._tempPopup != null) {
				if (this._tempPopup.GetType () == typeof(PopupNPCMission)) {
					if (button.name == "ButtonConfirm") {
					}
				}
			} else {
				PopupYesNo pyn = popup as PopupYesNo;
				// Only the gem-expand confirmation reaches this point. The gem balance is checked
				// again before unlocking with use_real_coin 1; if it is short, the player is
				// redirected to the gem payment tab.
				if (pyn.name == "expand_useRealCoin" && button.name == "ButtonConfirm") {
					if (Singleton<GameDataManager>.Instance.userData.realCoin >= pyn.price) {
						Dictionary<string, string> param = new Dictionary<string, string> ();
						param.Add ("use_real_coin", "1");
						param.Add ("type", "0");
						Singleton<DessertRequest>.Instance.CallAPI (DessertURL.USER_UNLOCK_API, param, this, true, true, true);
					} else {
						PopupRedirect prPopup = PageManager.OpenPopup (PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
						prPopup.title = string.Format (Localization.Get ("lblCurrencyNotEnough"), CurrencyData.GetNameByType (CurrencyData.Type.kRealCoin));
						prPopup.redirectText = Localization.Get ("btnRedirectPayment_Chinese");
						prPopup.redirectPage = "payment_gem";
						prPopup.popupResultButton = OnPopupButtonClick;
					}
				}
			}
		} else if (popup.GetType () == typeof(PopupLevelUp)) {
			if (button.name == "ButtonShare") {
				FB.ShareLink (
					new Uri ("https://www.facebook.com/games/?fbs=-1&app_id=YOUR_FACEBOOK_APP_ID"), 
					"ShareLink", 
					string.Empty, 
					null, 
					FbShareLinkCallback);
			} else {
				// Closing the level-up popup resumes the tutorial at levels 2 and 4–6. Outside the
				// tutorial, level 8 plays the food-truck unlock. The dim is cleared in either
				// case.
				if(Singleton<TutorialManager>.Instance.IsTutorial ()){
					if(currentLevel == 2 || (currentLevel >= 4 && currentLevel <= 6)){
						Singleton<TutorialManager>.Instance.ShowTutorial ();
					}
				}else{
					if (currentLevel == 8) {
						PlayUnlockFoodTruckMission ();
					} else if(currentLevel == 20){
					}
				}
			}
			dimBg.enabled = false;
		} else if (popup.GetType () == typeof(PopupRedirect)) {
			PopupRedirect pr = popup as PopupRedirect;
			if (button.name == "ButtonRedirect") {
				// Payment opens on top of the deepest open child page, or this page when none is
				// open, so it stacks above whatever led to the redirect. A target containing "gem"
				// selects the gem tab; every other payment target selects the coin tab.
				if (pr.redirectPage.Contains ("payment")) {
					Page lastPage = GetLastChildPage ();
					if (lastPage == null) {
						lastPage = this;
					}
					InAppPaymentPage newPage = lastPage.OpenPage (PageManager.pageResourcesPath + "InAppPaymentPage", PageTransitionAniType.PlayTogether) as InAppPaymentPage;
					newPage.displayTap = pr.redirectPage.Contains ("gem") ? InAppPaymentPage.DisplayTab.REAL_COIN : InAppPaymentPage.DisplayTab.COIN;
				}else if(pr.redirectPage.Contains ("fridge")){
					FridgePage page = OpenPage (PageManager.pageResourcesPath + "FridgePage", PageTransitionAniType.PlayTogether) as FridgePage;
				}else if(pr.redirectPage.Contains ("inventory")){
					InventoryPage page = OpenPage (PageManager.pageResourcesPath + "InventoryPage", PageTransitionAniType.PlayTogether) as InventoryPage;
				}
			}
		}
	}

	/// <summary>
	/// Clones the effect item and flies it from startPos to targetPos. isWorldToViewport true
	/// treats startPos as an anchored position; otherwise it is a world position. Timeline: scale
	/// to 1.2 (0–0.3 s), back to 1 (to 0.5), hold (to 0.8), jump to the target (to 1.3), then the
	/// sound. The fade placed at 1.2 s ends with the jump, and the clone is destroyed on
	/// completion. A count of -1 hides the text.
	/// </summary>
	public void PlayReceiveCurrencyAnimation(Sprite sprite, Vector3 startPos, Vector3 targetPos, int receiveCount, AudioClip _audioClip = null , bool isWorldToViewport = false, bool front = true){
		RectTransform rt = GameObject.Instantiate (uiEffectItem).GetComponent<RectTransform> ();
		rt.transform.SetParent (front? uiEffectFrontContainer: uiEffectBackContainer, false);
		rt.gameObject.SetActive (true);
		if (isWorldToViewport) {
			rt.anchoredPosition = startPos;
		} else {
			rt.position = startPos;
		}
		rt.transform.Find ("Image").GetComponent<Image> ().sprite = sprite;
		if(receiveCount == -1){
			rt.transform.Find ("Text").gameObject.SetActive (false);
		}else{
			rt.transform.Find ("Text").GetComponent<Text> ().text = "+" + receiveCount;
		}


		Sequence mySequence = DOTween.Sequence ();
		mySequence.Append (rt.DOScale (1.2f, 0.3f));
		mySequence.Append (rt.DOScale (1f, 0.2f));
		mySequence.AppendInterval (0.3f);
		mySequence.Append (rt.DOJump (targetPos, -100, 1, 0.5f));
		if (_audioClip != null) {
			mySequence.AppendCallback (delegate {
				DessertAudio.Instance.PlaySound (_audioClip);
			});
		}
		mySequence.Insert (1.2f, rt.GetComponent<CanvasGroup> ().DOFade (0, 0.1f));
		mySequence.OnComplete (delegate {
			Destroy (rt.gameObject);
		});
		mySequence.Play ();
	}

	public void PlayCollectItemAnimation(CollectItem collectItem, Vector3 targetPos, int preferredSize = 50, AudioClip _audioClip = null, float delay = 0){
		// Shifts the start 5 units left and 5 up per index, so stacked items are staggered. For
		// example, index 2 starts 10 left and 10 up.
		Vector3 startPos = new Vector3 (collectItem.imageItem.rectTransform.position.x - collectItem.index * 5, collectItem.imageItem.rectTransform.position.y + collectItem.index * 5, collectItem.imageItem.rectTransform.position.z);
		PlayItemAnimation (collectItem.imageItem.sprite, startPos, targetPos, collectItem.amount, preferredSize, _audioClip, true, delay);
	}

	public void PlayCollectItemAnimation(Sprite sprite, Vector3 startPos, Vector3 targetPos, int amount, int preferredSize = 50, AudioClip _audioClip = null, float delay = 0){
		PlayItemAnimation (sprite, startPos, targetPos, amount, preferredSize, _audioClip, true, delay);
	}

	public void PlaySpendItemAnimation(Sprite sprite, Vector3 startPos, Vector3 targetPos, int amount, int preferredSize = 50, AudioClip _audioClip = null, float delay = 0){
		PlayItemAnimation (sprite, startPos, targetPos, amount, preferredSize, _audioClip, false, delay);
	}

	/// <summary>
	/// Collect mode first pops the icon sideways with a squash and a pickup sound, reveals the
	/// "+amount" text at 0.5 s, and waits before flying. The random 0.2–0.5 s flight makes several
	/// items arrive at different moments. Spend mode flies straight away, labels the amount "x",
	/// and never scales its text up from zero. The clone is destroyed on completion in both modes.
	/// </summary>
	public void PlayItemAnimation(Sprite sprite, Vector3 startPos, Vector3 targetPos, int amount, int preferredSize = 50, AudioClip _audioClip = null, bool isCollect = true, float delay = 0){
		RectTransform rt = GameObject.Instantiate (uiEffectItem).GetComponent<RectTransform> ();
		rt.transform.SetParent (uiEffectFrontContainer, false);
		rt.gameObject.SetActive (true);
		rt.transform.Find ("Image").GetComponent<Image> ().sprite = sprite;
		rt.transform.Find ("Image").GetComponent<LayoutElement> ().preferredHeight = preferredSize;
		rt.transform.Find ("Image").GetComponent<LayoutElement> ().preferredWidth = preferredSize;
		rt.position = startPos;
		Debug.Log ("rt.p.x: " + rt.position.x + ", rt.p.y: " + rt.position.y + ",rt.p.z: " + rt.position.z);
		Text textAmount = rt.transform.Find ("Text").GetComponent<Text> ();
		textAmount.text = isCollect ? "+" + amount : "x" + amount;
		textAmount.rectTransform.localScale = Vector3.zero;
		rt.localScale = Vector3.one;


		Sequence mySequence = DOTween.Sequence ();
		mySequence.PrependInterval (delay);

		if (isCollect) {
			mySequence.Append (rt.DOJump (new Vector3(rt.position.x + 20, rt.position.y, rt.position.z), 50, 1, 0.5f));
			mySequence.InsertCallback (0f, delegate () {
				DessertAudio.Instance.PlaySound("sound_7");
			});
			mySequence.Insert (0f, rt.DOScaleX (0.5f, 0.15f));
			mySequence.Insert (0f, rt.DOLocalMoveY (1.25f, 0.15f));
			mySequence.Insert (0.5f, rt.DOScale (1f, 0.15f));
			mySequence.Insert (0.5f, textAmount.rectTransform.DOScale (1f, 0.2f));
			mySequence.AppendInterval (0.5f);
		}

		mySequence.Append (rt.DOJump (targetPos, -100, 1, isCollect ? UnityEngine.Random.Range(0.2f,0.5f) : 0.5f));

		if (_audioClip != null) {
			mySequence.AppendCallback (delegate {
				DessertAudio.Instance.PlaySound (_audioClip);
			});
		}
		mySequence.OnComplete (delegate {
			Destroy (rt.gameObject);
		});
		mySequence.Play ();
	}

	/// <summary>
	/// Slides the fridge bar in, rolls the count, and slides it back out. The fill target is
	/// applied 0.25 + 1.1 = 1.35 s after the start, matching the counter's 1.35 s roll delay. For
	/// example, 30 → 45 of 60 moves the bar from 0.5 to 0.75. The "from" value is set before the
	/// slide, so the bar shows the old fill on arrival.
	/// </summary>
	public void PlaySupplierBarSlideAnimation(int currentCount, int finalCount, int size){
		float from = (float)currentCount / (float)size;
		float to = (float)finalCount / (float)size;
		textFridgeSize.text = "/" + size;
		csFridge.from = from;
		Sequence mySequence = DOTween.Sequence ();
		mySequence.AppendCallback (delegate {
			rcFridgeCount.StartRolling (currentCount, finalCount, 1.35f, "N0");
		});
		mySequence.Append (csFridge.rectTransform.DOAnchorPosX (130, 0.25f));
		mySequence.AppendInterval (1.1f);
		mySequence.AppendCallback (delegate {
			csFridge.to = to;
		});
		mySequence.AppendInterval (0.7f);
		mySequence.Append (csFridge.rectTransform.DOAnchorPosX (-110, 0.25f));
	}

	/// <summary>
	/// Spawns the food truck with its content hidden, then blocks input and UI taps before moving
	/// the camera, so nothing can be tapped during the pan. Input returns 4.5 s after the unlock
	/// starts, and the rating popup opens when the sequence completes.
	/// </summary>
	public void PlayUnlockFoodTruckMission(){
		mapController.SpawnFoodTruckDecoration ();
		mapController.foodTruckMissionDecoration.HideContent ();
		Sequence mySequence = DOTween.Sequence ();
		mySequence.AppendCallback (delegate {
			inputController.forceStopCheck = true;
		});
		mySequence.AppendCallback (delegate {
			canvasGroup.interactable = false;
		});
		mySequence.Append (Camera.main.transform.DOMove (new Vector3 (-120, -95, -200), 1f));
		mySequence.Insert (0, Camera.main.DOOrthoSize (80, 1f));
		mySequence.AppendCallback (delegate {
			mapController.foodTruckMissionDecoration.StartUnlock ();
		});
		mySequence.AppendInterval (4.5f);
		mySequence.AppendCallback (delegate {
			inputController.forceStopCheck = false;
		});
		mySequence.AppendCallback (delegate {
			canvasGroup.interactable = true;
		});
		mySequence.OnComplete (delegate {
			ShowRatingPopup ();
		});
		mySequence.Play ();
	}

	/// <summary>
	/// Same pattern as the food-truck unlock, aimed at the ranking decoration, with a 1.5 s hold
	/// and no follow-up popup.
	/// </summary>
	public void PlayUnlockRanking(){
		Sequence mySequence = DOTween.Sequence ();
		mySequence.AppendCallback (delegate {
			inputController.forceStopCheck = true;
		});
		mySequence.AppendCallback (delegate {
			canvasGroup.interactable = false;
		});
		mySequence.Append (Camera.main.transform.DOMove (new Vector3 (-255, -30, -200), 1f));
		mySequence.Insert (0, Camera.main.DOOrthoSize (80, 1f));
		mySequence.AppendCallback (delegate {
			mapController.rankingDecoration.StartUnlock ();
		});
		mySequence.AppendInterval (1.5f);
		mySequence.AppendCallback (delegate {
			inputController.forceStopCheck = false;
		});
		mySequence.AppendCallback (delegate {
			canvasGroup.interactable = true;
		});
		mySequence.Play ();
	}

	/// <summary>
	/// Wider zoom (190) for the food street. Units are flagged for spawning 1.5 s into the unlock,
	/// and input is restored 1.5 s after that.
	/// </summary>
	public void PlayUnlockFoodStreet(){
		Sequence mySequence = DOTween.Sequence ();
		mySequence.AppendCallback (delegate {
			inputController.forceStopCheck = true;
		});
		mySequence.AppendCallback (delegate {
			canvasGroup.interactable = false;
		});
		mySequence.Append (Camera.main.transform.DOMove (new Vector3 (-390, -180, -200), 1f));
		mySequence.Insert (0, Camera.main.DOOrthoSize (190, 1f));
		mySequence.AppendCallback (delegate {
			mapController.foodStreetDecoration.StartUnlock ();
		});
		mySequence.AppendInterval (1.5f);
		mySequence.AppendCallback (delegate {
			needSpawnFoodStreetUnit = true;
		});
		mySequence.AppendInterval (1.5f);
		mySequence.AppendCallback (delegate {
			inputController.forceStopCheck = false;
		});
		mySequence.AppendCallback (delegate {
			canvasGroup.interactable = true;
		});
		mySequence.Play ();
	}

	/// <summary>
	/// Opened with the DoesNotGetDestroy tag. Its buttons return through OnPopupButtonClick.
	/// </summary>
	public void ShowRatingPopup(){
		PopupAskRating page = PageManager.OpenPopup (PageManager.popupResourcesPath + "PopupAskRating", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as PopupAskRating;
		page.popupResultButton = OnPopupButtonClick;
	}


	/// <summary>
	/// Starts the time-limit quest only when the player has one and its status is "cd". The success
	/// response sends the visiting NPC away and opens the mission page.
	/// </summary>
	public void StartTimeLimitQuestAPI(){
		TimeLimitMissionData tlm = Singleton<GameDataManager>.Instance.userData.timeLimitMission;
		if (tlm != null && tlm.status == "cd") {
			Dictionary<string, string> param = new Dictionary<string, string> ();
			param.Add ("time_limit_quest_instance_id", tlm.id.ToString ());
			Singleton<DessertRequest>.Instance.CallAPI (DessertURL.SIDE_MISSION_START_TIME_LIMIT_QUEST, param, this, false, false, true);
		}
	}

	public void CallClickCustomerAPI(int staffId){
		Dictionary<string, string> param = new Dictionary<string, string> ();
		param.Add ("target_id", staffId.ToString ());
		Singleton<DessertRequest>.Instance.CallAPI (DessertURL.USER_CLICK_CUSTOMER, param, this, false, false, true);
	}

	public void OnAnimationCallback (string parma, GameObject gameObject)
	{
		DessertAudio.Instance.PlaySound (parma);
	}
		

	public void RegistItemDataTooltip(IconBase iconbase){
		itemDataTooltip.SetupListener (iconbase);
	}

	public void RegistItemDataTooltip(EventTrigger trigger, int itemDataId){
		itemDataTooltip.SetupListener (trigger, itemDataId);
	}

	/// <summary>
	/// Escape closes every open sub page first. With none open it leaves edit mode, and outside
	/// edit mode it asks whether to quit. The escape flag is cleared by OnSubPageDestroy, here, or
	/// OnQuitGame, depending on which path runs.
	/// </summary>
	public void DoEscape(){
		if (subPageList.Count > 0) {
			foreach (SubPage subPage in subPageList) {
				subPage.ClosePage (PageTransitionAniType.PlayTogether);
			}	
		} else if (mapController.isEditMode) {
			mapController.SetEditMode (false, true);
			inputController.isDoingEscape = false;
		} else {
			PopupYesNo page = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
			page.title = Localization.Get ("lblQuitGame");
			page.popupResultButton = OnQuitGame;
		}	
	}

	/// <summary>
	/// Clears the escape flag whichever button was pressed. Only the confirm button quits.
	/// </summary>
	public void OnQuitGame(PopupPage popup, Button button){
		inputController.isDoingEscape = false;
		if (button.name == "ButtonConfirm") {
			Application.Quit ();
		}
	}

	/// <summary>
	/// Reports the player's status to the server only when the inventory, excluding storage, has no
	/// item instances left.
	/// </summary>
	public void CheckSoldOut(){
		List<ItemInstanceData> listInventory = Singleton<GameDataManager>.Instance.userData.GetInventoryItemInstanceWithoutStorage ();
		if (listInventory.Count == 0) {
			Singleton<DessertRequest>.Instance.CallAPI (DessertURL.USER_UPDATE_STATUS_API, new Dictionary<string,string>(), this, false, true, false);
		}
	}
}
