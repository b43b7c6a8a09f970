/*
 * Shows a popup listing Facebook friends who can be invited, lets the user tick some, sends them a
 * Facebook app request and then logs the invite to the game server. Start creates the
 * FacebookInvitableFriend source, subscribes OnFriendListUpdate and asks for the first page. Each
 * list update grows the pool of InviteFriendItem rows to match friendList, rebinds rows by index,
 * restarts a coroutine that loads missing profile pictures and sets the "More" button from
 * nextPageUrl. Selection lives in the friend data objects' isSelected, which rows toggle and this
 * popup reads to enable the invite button and to collect invite tokens. After a successful request
 * the recipients are posted to the server, and a reply with error_code 0 fades the popup out.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;

using SimpleJSON;
using Dorretra.Network;
using SolneNo.UI_Page;

using Facebook.Unity;

public class FbInviteFriendPopup : PopupPage, IRequestCallBack
{
    /// <summary>
    /// Friend source whose friendList is read by both the rows and this popup; its
    /// onFriendListUpdate event drives OnFriendListUpdate.
    /// </summary>
    public FacebookInvitableFriend fbInvitableFriend;

    public Button moreFriendBtn;
    public Text moreFriendBtnText;

    public Button inviteButton;

    public GameObject friendItemPrefab;
    public RectTransform friendItemsParent;

    /// <summary>
    /// Rows kept index-aligned with fbInvitableFriend.friendList, so row i shows friendList[i];
    /// rows are only ever added here, never removed.
    /// </summary>
    public List<InviteFriendItem> cloneFriendItemList = new List<InviteFriendItem>();

    /// <summary>
    /// Handle of the running LoadProfilePic pass, or null when none runs, so a new list update can
    /// stop the old pass before starting another.
    /// </summary>
    Coroutine _loadingProfilePic;

    protected override void Start()
    {
        base.Start();

        fbInvitableFriend = new FacebookInvitableFriend();
        // The handler is attached before the list is requested, so an update raised by that
        // request reaches it.
        fbInvitableFriend.onFriendListUpdate += OnFriendListUpdate;

        // The button stays disabled as "Loading" until the first list update turns it into "More"
        // or hides it.
        moreFriendBtnText.text = "Loading";
        moreFriendBtn.interactable = false;

        fbInvitableFriend.GetInvitableFriendList(12, 50);

    }

    public override void ButtonClick(Button button)
    {
        base.ButtonClick(button);

        // Buttons are told apart by GameObject name, so renaming a button in the prefab silently
        // drops its case.
        switch (button.name)
        {
            case "MoreFriendButton":

                // No rows are touched here; they are only rebuilt when OnFriendListUpdate runs.
                fbInvitableFriend.GetNextPage();

                break;

            case "DeselectAllButton":

                // Clearing selection in the data does not redraw anything, so each row is
                // refreshed and the invite button state is recomputed.
                fbInvitableFriend.DeselectAllFriend();

                for (int i = 0; i < cloneFriendItemList.Count; ++i)
                {
                    cloneFriendItemList[i].UpdateContent();
                }

                UpdateInviteButtonState();

                break;
            case "InviteButton":

                SendAppRequest();

                break;
        }
    }
    void OnFriendListUpdate()
    {
        // Only missing rows are created, e.g. 12 rows and a list grown to 24 friends instantiates
        // 12 new rows for indices 12 to 23.
        if (cloneFriendItemList.Count != fbInvitableFriend.friendList.Count)
        {
            for (int i = cloneFriendItemList.Count; i < fbInvitableFriend.friendList.Count; ++i)
            {
                GameObject friendItemObject = GameObject.Instantiate<GameObject>(friendItemPrefab);
                // worldPositionStays false makes the row take the layout parent's local space; the
                // scale is then forced to 1,1,1.
                friendItemObject.transform.SetParent(friendItemsParent, false);
                friendItemObject.transform.localScale = Vector3.one;

                InviteFriendItem friendItem = friendItemObject.GetComponent<InviteFriendItem>();
                // Each row reports its clicks back so the invite button follows selection changes.
                friendItem.onClicked = OnFriendItemClick;

                cloneFriendItemList.Add(friendItem);
            }
        }

        // Every row is rebound, not only the new ones; the friendData setter redraws each row.
        for (int i = 0; i < cloneFriendItemList.Count; ++i)
        {
            cloneFriendItemList[i].friendData = fbInvitableFriend.friendList[i];
        }


        // Any running picture pass is stopped before a new one starts; the new pass skips friends
        // whose picture is already loaded, so finished work is not repeated.
        if(_loadingProfilePic != null)
        {
            StopCoroutine(_loadingProfilePic);
            _loadingProfilePic = null;
        }
        _loadingProfilePic = StartCoroutine(LoadProfilePic());

        // An empty nextPageUrl means there is no further page, so the button is hidden; otherwise
        // it is re-enabled as "More".
        if(string.IsNullOrEmpty(fbInvitableFriend.nextPageUrl))
        {
            moreFriendBtnText.text = string.Empty;
            moreFriendBtn.gameObject.SetActive(false);
        }
        else
        {
            moreFriendBtn.interactable = true;
            moreFriendBtnText.text = "More";
        }

        UpdateInviteButtonState();

    }
    /// <summary>
    /// Enables the invite button as soon as one friend is selected and returns at that first hit; a
    /// null source or an empty list leaves it disabled.
    /// </summary>
    void UpdateInviteButtonState()
    {
        if(fbInvitableFriend != null)
        {
            for (int i = 0; i < fbInvitableFriend.friendList.Count; ++i)
            {
                if(fbInvitableFriend.friendList[i].isSelected)
                {
                    inviteButton.interactable = true;
                    return;
                }
            }
        }

        inviteButton.interactable = false;
    }


    /// <summary>
    /// The row has already flipped its friend's isSelected before calling this, so the state read
    /// here is current.
    /// </summary>
    void OnFriendItemClick(InviteFriendItem item)
    {
        UpdateInviteButtonState();
    }

    #region Facebook

    /// <summary>
    /// Collects the inviteToken of each selected friend; with none selected no request is sent, and
    /// the outcome arrives in FbAppRequestCallback.
    /// </summary>
    void SendAppRequest()
    {
        if (fbInvitableFriend != null)
        {
            List<string> fbToIdList = new List<string>();
            for (int i = 0; i < fbInvitableFriend.friendList.Count; ++i)
            {
                if (fbInvitableFriend.friendList[i].isSelected)
                {
                    fbToIdList.Add(fbInvitableFriend.friendList[i].inviteToken);
                }
            }

            if(fbToIdList.Count > 0)
            {
                FB.AppRequest(
                    "Test Message",
                    fbToIdList,
                    null,
                    null,
                    null,
                    string.Empty,
                    string.Empty,
                    FbAppRequestCallback);
            }
        }
    }

    /// <summary>
    /// Walks rows in order and loads only pictures that are still null, waiting for each load
    /// before redrawing that row and moving on; the handle is cleared at the end so
    /// OnFriendListUpdate sees no pass running.
    /// </summary>
    IEnumerator LoadProfilePic()
    {
        if (fbInvitableFriend != null)
        {
            for (int i = 0; i < cloneFriendItemList.Count; ++i)
            {
                if (cloneFriendItemList[i].friendData != null && cloneFriendItemList[i].friendData.picture == null)
                {
                    yield return StartCoroutine(cloneFriendItemList[i].friendData.LoadPicture());

                    cloneFriendItemList[i].UpdateContent();
                }
            }
        }
        _loadingProfilePic = null;
        yield break;
    }

    /// <summary>
    /// Checks cancelled, then error, then a non-empty raw result, in that order; only the last case
    /// reports to the server, and an empty result without an error does nothing.
    /// </summary>
    void FbAppRequestCallback(IAppRequestResult result)
    {
        if (result.Cancelled)
        {
            Debug.Log("GetInvitableFriendsList Cancelled");
        }
        else if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("GetInvitableFriendsList Error: " + result.Error);
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            Debug.Log("GetInvitableFriendsList Success: " + result.RawResult);

            string requestId = result.RequestID;
            string toFbIds = string.Empty;

            // Recipient ids are joined with commas, e.g. ["a","b","c"] becomes "a,b,c".
            List<string> toList = new List<string>(result.To);
            for(int i = 0; i < toList.Count ; ++i)
            {
                if(i > 0)
                {
                    toFbIds += ",";
                }
                toFbIds += toList[i];
            }

            Dictionary<string, string> form = new Dictionary<string, string>();
            form.Add("request_id", requestId);
            form.Add("fb_ids", toFbIds);

            // This popup is passed as the callback, so the server reply comes back through
            // ProcessRequestCallback.
            Singleton<DessertRequest>.Instance.CallAPI(
                DessertURL.USER_LOG_FACEBOOK_INVITE,
                form, this, true, true, true);
        }
    }

    /// <summary>
    /// Fades out only for the invite-log reply with error_code 0; any other reply leaves the popup
    /// open, and the result is Continue in every case.
    /// </summary>
    public RequestCallbackResult ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
    {
        if (request.url == DessertURL.USER_LOG_FACEBOOK_INVITE)
        {
            if (jsonNode["error_code"].AsInt == 0)
            {
                FadeOut();
            }
        }

        return RequestCallbackResult.Continue;

    }

    #endregion
}
