/*
 * Shows the player's ranking screen. It requests the ranking list from the server, then redraws
 * two areas: a left panel with profile picture, score, last and current rank, rewards for the
 * current rank and a countdown, and a right scroll list of ranked users. Start sends the request,
 * and the IRequestCallBack handler stores the parsed RankingData and starts the UpdateContent
 * coroutine. Switching the score/friend-point toggle reruns that coroutine against the same stored
 * data without a new request. Update counts down to the end of the ranking period and requests the
 * list again when it ends. A profile-picture event, subscribed in Awake and removed in OnDestroy,
 * fills in a picture that arrives late.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dorretra.Network;
using SimpleJSON;
using SolneNo.UI_Page;
using SolneNo.Localization;

public class RankingPage : SubPage, IRequestCallBack
{
    /// <summary>
    /// Selects which half of the stored RankingData is drawn; both halves come from a single
    /// list-ranking response.
    /// </summary>
    public enum RankingType
    {
        kScore,
        kFriendPoint
    }

    public RawImage rawImageProfilePic;
    public Text textCurrentScore;
    public Image imageScoreType;
    public Sprite spriteScore;
    public Sprite spriteFriendPoint;
    public Text textLastRank;
    public Text textCurrentRank;
    public Text textRankingTimer;

    public Transform rankingRewardContent;
    public GameObject rankingRewardItemGO;

    public Transform rankingContent;
    public GameObject rankingItemGO;
    public GameObject rankingRewardGO;

    /// <summary>
    /// Last parsed server response. It stays null until the first successful callback; while it is
    /// null, UpdateContent still clears both lists but fills nothing.
    /// </summary>
    RankingData rankingData = null;

    /// <summary>
    /// Seconds left in the ranking period, copied from rankingData by UpdateContent. Zero or less
    /// makes Update show the processing label, and -1 marks that a refresh request has already been
    /// sent.
    /// </summary>
    double remainTime;

    protected override void Awake()
    {
        base.Awake();

        // Each reference left empty in the Inspector is looked up by a fixed child path, so
        // renaming or moving these children makes the lookup fail here. The prefabs and sprites
        // have no such fallback and must be assigned.
        if (rawImageProfilePic == null)
        {
            rawImageProfilePic = transform.Find("ImageBg/ImageLeftBg/RawImageProfilePic").GetComponent<RawImage>();
        }
        if (textCurrentScore == null)
        {
            textCurrentScore = transform.Find("ImageBg/ImageLeftBg/ImageCurrentScoreBg/HLayoutGroup/TextCurrentScore").GetComponent<Text>();
        }
        if (imageScoreType == null)
        {
            imageScoreType = transform.Find("ImageBg/ImageLeftBg/ImageCurrentScoreBg/HLayoutGroup/ImageScore").GetComponent<Image>();
        }
        if (textLastRank == null)
        {
            textLastRank = transform.Find("ImageBg/ImageLeftBg/ImageLastRankBg/TextLastRank").GetComponent<Text>();
        }
        if (textCurrentRank == null)
        {
            textCurrentRank = transform.Find("ImageBg/ImageLeftBg/ImageCurrentRankBg/TextCurrentRank").GetComponent<Text>();
        }
        if (textRankingTimer == null)
        {
            textRankingTimer = transform.Find("ImageBg/ImageLeftBg/ImageTimerBg/TextTimer").GetComponent<Text>();
        }
        if (rankingRewardContent == null)
        {
            rankingRewardContent = transform.Find("ImageBg/ImageLeftBg/ImageRewardBg/HLayoutGroup");
        }
        if (rankingContent == null)
        {
            rankingContent = transform.Find("ImageBg/ImageRightBg/ScrollView/Viewport/Content");
        }

        // Subscribed here and removed in OnDestroy, so a destroyed page is not called back.
        FacebookControllerEvent.onProfilePicLoaded += OnFbProfilePicLoaded;
    }

    protected override void Start()
    {
        base.Start();
        Singleton<TutorialManager>.Instance.ShowTutorialByFeature(TutorialManager.TutorialFeature.Ranking);

        // The request is sent only once user data exists, since UpdateContent later reads
        // userData.fbId.
        if (Singleton<GameDataManager>.Instance.userData != null)
        {
            CallListAPI();
        }
    }

    protected override void OnDestroy()
    {
        FacebookControllerEvent.onProfilePicLoaded -= OnFbProfilePicLoaded;
        base.OnDestroy();
    }

    protected override void Update()
    {
        base.Update();

        if (remainTime > 0)
        {
            // remainTime itself is not decreased here; the shown value is remainTime minus
            // GameDataManager's deltaTime, recomputed every frame.
            double updatedTime = remainTime - Singleton<GameDataManager>.Instance.deltaTime;
            float countdown = (float)updatedTime;

            if (countdown > 0f)
            {
                // Days are split off and the remainder is printed as clock time by turning the
                // span's ticks into a DateTime. For 90061 seconds the span is 1 day 01:01:01,
                // giving "1 " + lblDay + " 01:01:01"; for 2 days or more the plural lblDays key is
                // used.
                TimeSpan span = TimeSpan.FromSeconds(countdown);
                int day = span.Days;
                textRankingTimer.text = (day > 0 ? day + " " + (day > 1 ? Localization.Get("lblDays") + " " : Localization.Get("lblDay") + " ") : string.Empty) + new DateTime(span.Ticks).ToString("HH:mm:ss");
            }
            else
            {
                textRankingTimer.text = Localization.Get("lblRankingProcess");
                // Setting -1 stops this branch from running again, so the list request is sent
                // once per expiry; the next UpdateContent reloads remainTime from the new
                // response.
                remainTime = -1;
                CallListAPI();
            }
        }
        else
        {
            textRankingTimer.text = Localization.Get("lblRankingProcess");
        }
    }

    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);

        // Buttons are matched by their GameObject name, so renaming a button in the scene silently
        // drops its action.
        switch (button.name)
        {
            case "ButtonBack":
                ClosePage(PageTransitionAniType.PlayTogether);
                break;
            case "ButtonInfo":
                OnClickInfo();
                break;
            case "ButtonRewardDetail":
                PopupRankingReward popupRankingReward = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRankingReward", 0.3f) as PopupRankingReward;
                // The popup receives the currently shown type so it lists rewards for the same
                // ranking.
                popupRankingReward.SetContent(rankingType);
                break;
        }
    }

    /// <summary>
    /// Assigning through the rankingType property redraws only when the type actually changes; a
    /// toggle whose name is not listed here is ignored.
    /// </summary>
    public void OnClickToggle(Toggle toggle)
    {
        switch (toggle.name)
        {
            case "ToggleScore":
                rankingType = RankingType.kScore;
                break;
            case "ToggleFriendPoint":
                rankingType = RankingType.kFriendPoint;
                break;
        }
    }

    /// <summary>
    /// The list request carries no parameters; its response arrives in ProcessRequestCallback with
    /// this page as the callback target.
    /// </summary>
    void CallListAPI()
    {
        Dictionary<string, string> jsonData = new Dictionary<string, string>();

        Singleton<DessertRequest>.Instance.CallAPI(
            DessertURL.USER_LIST_RANKING,
            jsonData,
            this,
            true,
            true,
            true
        );
    }

    IEnumerator UpdateContent()
    {
        // Destroy is deferred to the end of the frame, so the children can be iterated while being
        // destroyed. The yield below waits that frame, so the old items are gone before new ones
        // are parented.
        foreach (Transform child in rankingContent)
        {
            GameObject.Destroy(child.gameObject);
        }

        foreach (Transform child in rankingRewardContent)
        {
            GameObject.Destroy(child.gameObject);
        }
        yield return 0;

        if (rankingData != null)
        {
            // The countdown restarts from the server value every time the content is redrawn,
            // including on toggle switches.
            remainTime = rankingData.remainTime;
            
            if (!string.IsNullOrEmpty(Singleton<GameDataManager>.Instance.userData.fbId))
            {
                // Only a picture already reported ready is used here; one that finishes loading
                // later arrives through OnFbProfilePicLoaded.
                if (Singleton<FacebookController>.Instance.IsProfilePicReady(Singleton<GameDataManager>.Instance.userData.fbId, normalSize: true))
                {
                    Texture2D texture = Singleton<FacebookController>.Instance.GetProfilePic(Singleton<GameDataManager>.Instance.userData.fbId, normalSize: true);
                    if (texture != null)
                    {
                        rawImageProfilePic.texture = texture;
                    }
                }
            }

            // A last rank of -1 shows the no-rank label. Any other value is formatted with N0, so
            // 12345 prints as "12,345" in a culture using comma group separators.
            if (rankingData.myLastRank == -1)
            {
                textLastRank.text = Localization.Get("lbl_NoRank");
            }
            else
            {
                textLastRank.text = rankingData.myLastRank.ToString("N0");
            }

            if (rankingType == RankingType.kScore)
            {
                imageScoreType.sprite = spriteScore;
                ScoreRankingListData scoreRankingListData = rankingData.scoreRankingListData;
                // A current rank of -1 prints "--"; the same rank value is passed to each list
                // item and to GetRankReward.
                textCurrentRank.text = scoreRankingListData.myRank == -1 ? "--" : scoreRankingListData.myRank.ToString("N0");
                textCurrentScore.text = rankingData.rankingScore.ToString("N0");

                List<ScoreRankingUserData> listRankingUserData = scoreRankingListData.listRankingUserData;
                foreach (ScoreRankingUserData data in listRankingUserData)
                {
                    RankingItem item = Instantiate(rankingItemGO).GetComponent<RankingItem>();
                    item.SetContent(data, scoreRankingListData.myRank);
                    item.transform.SetParent(rankingContent, false);
                }

                // The rewards shown are the ones game data gives for the player's current score
                // rank, with one RewardItem created per entry.
                RankingRewardData rankingRewardData = Singleton<GameDataManager>.Instance.GetRankReward(RankingType.kScore, scoreRankingListData.myRank);

                foreach (RewardData data in rankingRewardData.listRewardData)
                {
                    RewardItem item = Instantiate(rankingRewardGO).GetComponent<RewardItem>();
                    item.rewardData = data;
                    item.transform.SetParent(rankingRewardContent, false);
                }
            }
            else if (rankingType == RankingType.kFriendPoint)
            {
                // Mirrors the score branch, using the friend-point list, the friend-point total
                // and the friend-point sprite.
                imageScoreType.sprite = spriteFriendPoint;
                FriendPointRankingListData friendPointRankingListData = rankingData.friendPointRankingListData;
                textCurrentRank.text = friendPointRankingListData.myRank == -1 ? "--" : friendPointRankingListData.myRank.ToString("N0");
                textCurrentScore.text = rankingData.rankingFriendPoint.ToString("N0");

                List<FriendPointRankingUserData> listRankingUserData = friendPointRankingListData.listRankingUserData;
                foreach (FriendPointRankingUserData data in listRankingUserData)
                {
                    RankingItem item = Instantiate(rankingItemGO).GetComponent<RankingItem>();
                    item.SetContent(data, friendPointRankingListData.myRank);
                    item.transform.SetParent(rankingContent, false);
                }

                RankingRewardData rankingRewardData = Singleton<GameDataManager>.Instance.GetRankReward(RankingType.kFriendPoint, friendPointRankingListData.myRank);

                foreach (RewardData data in rankingRewardData.listRewardData)
                {
                    RewardItem item = Instantiate(rankingRewardGO).GetComponent<RewardItem>();
                    item.rewardData = data;
                    item.transform.SetParent(rankingRewardContent, false);
                }
            }
        }

        yield return 0;
    }

    /// <summary>
    /// Starts as kScore, so the first draw after the server response shows the score ranking.
    /// </summary>
    RankingType _rankingType = RankingType.kScore;
    RankingType rankingType
    {
        get
        {
            return _rankingType;
        }
        set
        {
            // Setting the same value again does not start another coroutine, so repeated toggle
            // events cause no duplicate redraws.
            if (_rankingType != value)
            {
                _rankingType = value;
                StartCoroutine(UpdateContent());
            }
        }
    }

    public void OnClickInfo()
    {
        // The title and message are shown in the popup prefab configured for API errors, used here
        // as a titled confirm message; each ranking type has its own localisation keys.
        if (rankingType == RankingType.kScore)
        {
            ConfirmMessagePopupPage popup = PageManager.OpenPopup(Singleton<Dorretra.Config.DorretraConfigManager>.Instance.config.popupAPIError, 0.3f) as ConfirmMessagePopupPage;
            popup.title = Localization.Get("lbl_ScoreRankingDescTitle");
            popup.message = Localization.Get("lbl_ScoreRankingDesc");
        }
        else if (rankingType == RankingType.kFriendPoint)
        {
            ConfirmMessagePopupPage popup = PageManager.OpenPopup(Singleton<Dorretra.Config.DorretraConfigManager>.Instance.config.popupAPIError, 0.3f) as ConfirmMessagePopupPage;
            popup.title = Localization.Get("lbl_FriendPointRankingDescTitle");
            popup.message = Localization.Get("lbl_FriendPointRankingDesc");
        }
    }

    #region IRequestCallBack

    /// <summary>
    /// Implemented explicitly, so it is reachable only through the IRequestCallBack interface used
    /// by the request system.
    /// </summary>
    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
    {
        switch (request.url)
        {
        case DessertURL.USER_LIST_RANKING:
            {
                // An error_code of 0 means success: the "data" node is parsed into RankingData and
                // the screen is redrawn. Otherwise only the request's apiErrorCode is logged, and
                // the previous data stays on screen.
                int errorCode = jsonNode["error_code"].AsInt;
                if (errorCode == 0)
                {
                    rankingData = new RankingData(jsonNode["data"]);
                    StartCoroutine(UpdateContent());
                }
                else
                {
                    Debug.Log("https://dessert.example/api/user/list-ranking : " + request.apiErrorCode);
                }
            }
            break;
        }
        // Returns Continue for every url, including ones this page did not request.
        return RequestCallbackResult.Continue;
    }

    #endregion

    void OnFbProfilePicLoaded(string fbUserId, Texture2D texture)
    {
        // Applies the texture only when the event's id matches the current user's non-empty
        // Facebook id, ignoring pictures for any other id.
        if (Singleton<GameDataManager>.Instance.userData.fbId != string.Empty && Singleton<GameDataManager>.Instance.userData.fbId == fbUserId)
        {
            rawImageProfilePic.texture = texture;
        }
    }
}
