/*
 * Fills one leaderboard row from either score or friend-point ranking data and lets the player
 * visit that user. Both SetContent overloads feed the shared UpdateContent and then set the
 * score-type icon. The profile picture comes from the Facebook controller's cache when it is
 * ready; otherwise the default picture shows and the row waits for the profile-picture broadcast,
 * subscribed in Awake and removed in OnDestroy. The visit button requests the friend's data and,
 * on a successful reply, stores it in the game data manager and loads the friend scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Dorretra.Network;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class RankingItem : MonoBehaviour, IRequestCallBack
{
    public Image imageRankingTop3;
    public Image imageRankingBg;
    public Text textRanking;
    public RawImage rawImageProfilePic;
    public Text textName;
    public Text textScore;
    public Image imageScoreType;
    public Sprite spriteScore;
    public Sprite spriteFriendPoint;
    public Sprite spriteNo1Rank;
    public Sprite spriteNo2Rank;
    public Sprite spriteNo3Rank;
    public Sprite spriteDefaultProfilePic;
    public Button buttonVisit;

    /// <summary>
    /// The visit handler reads the score data first and falls back to the friend-point data.
    /// </summary>
    private ScoreRankingUserData _scoreRankingUserData;
    private FriendPointRankingUserData _friendPointRankingUserData;
    /// <summary>
    /// The id that the loaded-picture broadcast is matched against: the player's own id from user
    /// data on the player's row, otherwise the row's id.
    /// </summary>
    private string fbId = string.Empty; 

    void Awake()
    {
        FacebookControllerEvent.onProfilePicLoaded += OnFbProfilePicLoaded;
    }

    void OnDestroy()
    {
        FacebookControllerEvent.onProfilePicLoaded -= OnFbProfilePicLoaded;
    }

    // Use this for initialization
    void Start ()
    {
        // Inspector references take priority; children are looked up by path only when a field is
        // empty.
        if (imageRankingTop3 == null)
        {
            imageRankingTop3 = transform.Find("Ranking/ImageRankingTop3").GetComponent<Image>();
        }
        if (imageRankingBg == null)
        {
            imageRankingBg = transform.Find("Ranking/ImageRankingBg").GetComponent<Image>();
        }
        if (textRanking == null)
        {
            textRanking = transform.Find("Ranking/ImageRankingBg/TextRanking").GetComponent<Text>();
        }
        if (rawImageProfilePic == null)
        {
            rawImageProfilePic = transform.Find("RawImageProfilePic").GetComponent<RawImage>();
        }
        if (textName == null)
        {
            textName = transform.Find("VLayoutGroup/TextName").GetComponent<Text>();
        }
        if (textScore == null)
        {
            textScore = transform.Find("VLayoutGroup/ImageScoreBg/TextScore").GetComponent<Text>();
        }
        if (imageScoreType == null)
        {
            imageScoreType = transform.Find("VLayoutGroup/ImageScoreBg/ImageScoreType").GetComponent<Image>();
        }
        if (buttonVisit == null)
        {
            buttonVisit = transform.Find("ButtonVisit").GetComponent<Button>();
        }

        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    public void SetContent(ScoreRankingUserData data,int myRank)
    {
        _scoreRankingUserData = data;
        UpdateContent(myRank, data.rank, data.score, data.name, data.fbId);
        imageScoreType.sprite = spriteScore;
    }

    public void SetContent(FriendPointRankingUserData data,int myRank)
    {
        _friendPointRankingUserData = data;
        UpdateContent(myRank, data.rank, data.friendPoints, data.name, data.fbId);
        imageScoreType.sprite = spriteFriendPoint;
    }

    private void UpdateContent(int _myRank,int _rank,int _score,string _name,string _fbId)
    {
        // Ranks 1-3 get a medal sprite at its native size; other ranks show the number over a
        // background, e.g. rank 7 shows "7" and hides the medal.
        if (_rank == 1)
        {
            imageRankingTop3.sprite = spriteNo1Rank;
        }
        else if (_rank == 2)
        {
            imageRankingTop3.sprite = spriteNo2Rank;
        }
        else if (_rank == 3)
        {
            imageRankingTop3.sprite = spriteNo3Rank;
        }
        else
        {
            textRanking.text = _rank.ToString();
        }
        imageRankingTop3.SetNativeSize();
        imageRankingTop3.gameObject.SetActive(_rank <= 3);
        imageRankingBg.gameObject.SetActive(_rank > 3);
        // The visit button is hidden on the row whose rank equals the player's own rank.
        buttonVisit.gameObject.SetActive(!(_myRank == _rank));
        textName.text = _name;
        textScore.text = _score.ToString("N0");

        if (_rank == _myRank)
        {
            fbId = Singleton<GameDataManager>.Instance.userData.fbId;
        }
        else
        {
            fbId = _fbId;
        }

        // A cached picture is used only when the controller reports it ready; if it is ready but
        // null, the previous texture stays.
        if (!string.IsNullOrEmpty(_fbId))
        {
            if (Singleton<FacebookController>.Instance.IsProfilePicReady(_fbId))
            {
                Texture2D fbTexture = Singleton<FacebookController>.Instance.GetProfilePic(_fbId);
                if (fbTexture != null)
                {
                    rawImageProfilePic.texture = fbTexture;
                }
            }
            else
            {
                // The default sprite's whole texture is used here; a picture that loads later
                // replaces it through OnFbProfilePicLoaded.
                rawImageProfilePic.texture = spriteDefaultProfilePic.texture;
            }
        }
        else
        {
            rawImageProfilePic.texture = spriteDefaultProfilePic.texture;
        }
    }

    private void OnFbProfilePicLoaded(string fbUserId, Texture2D texture)
    {
        // The empty check keeps a broadcast with an empty user id from matching a row that has no
        // id.
        if (fbId != string.Empty && fbId == fbUserId)
        {
            rawImageProfilePic.texture = texture;
        }
    }

    public void OnButtonClick(Button button)
    {
        switch (button.name)
        {
            case "ButtonVisit":
                Dictionary<string, string> dicParam = new Dictionary<string, string>();
                // -1 means no ranking data was set, in which case no request is sent.
                int userId = -1;
                if (_scoreRankingUserData != null)
                {
                    userId = _scoreRankingUserData.gameUserId;
                }
                else if (_friendPointRankingUserData != null)
                {
                    userId = _friendPointRankingUserData.gameUserId;
                }

                if (userId != -1)
                {
                    dicParam.Add("friend_game_user_id", userId.ToString());
                    DessertRequest.Instance.CallAPI(DessertURL.FRIEND_GET_FRIEND_DATA, dicParam, this);
                }
                break;
            default:
                break;
        }
    }

    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
    {
        switch (request.url)
        {
            case DessertURL.FRIEND_GET_FRIEND_DATA:
                // Success needs error_code 0 and a friend_user node; otherwise nothing changes and
                // the current scene stays.
                if(jsonNode["error_code"].AsInt == 0 && jsonNode["data"]["friend_user"] != null)
                {
                    Singleton<GameDataManager>.Instance.tempUserData = new FriendUserData(jsonNode["data"]["friend_user"]);
                    // friend_action is optional; when it is absent, tempFriendAction is not
                    // assigned here.
                    if (jsonNode["data"]["friend_action"] != null)
                    {
                        Singleton<GameDataManager>.Instance.tempFriendAction = new FriendActionData(jsonNode["data"]["friend_action"]);
                    }

                    Singleton<AssetManager>.Instance.ReleaseAndLoadScene(AssetManager.sSceneFriendMain, Singleton<GameDataManager>.Instance.GetLoadResourceData());
                }
                break;
        }
        // Continue is returned for every URL, failed replies included.
        return RequestCallbackResult.Continue;
    }
}
