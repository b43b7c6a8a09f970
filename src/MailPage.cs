/*
 * Shows the player's mailbox as a list of rows built from the friend mails, gifts and rejected
 * friend missions in the shared user data, and sends the server request each row or the claim-all
 * button needs. A row click picks an API from whichever data the row carries and remembers the row
 * in _tempMailItem; the reply handler then animates and removes that row. Claim-all sends every
 * gift that fits storage in one request, and its reply rebuilds the list. When storage would
 * overflow, a redirect popup opens instead of a request, and its button opens the fridge or
 * inventory page.
 */
using SolneNo.Audio;
using SolneNo.Localization;
using SolneNo.UI_Page;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Dorretra.Network;


public class MailPage : SubPage, IRequestCallBack
{
    /// <summary>
    /// Parent of the generated rows; its child count also drives the empty-mailbox placeholder.
    /// </summary>
    public Transform content;
    public Transform noMailContent;
    /// <summary>
    /// Row prefab; each instance must carry a MailItem component, which UpdateContent fetches with
    /// GetComponent.
    /// </summary>
    public GameObject mailItemGo;
    public Button buttonClaimAll;
    /// <summary>
    /// Row whose single request is in flight. The reply handler animates and destroys it; null
    /// means the pending claim reply came from claim-all and the list must be rebuilt instead.
    /// </summary>
    MailItem _tempMailItem;
    bool claimAll = false;

    protected override void Awake()
    {
        base.Awake();

        // An inspector value wins; the path lookup only runs when nothing was assigned, and it
        // yields null if the hierarchy differs from this path.
        if (content == null)
        {
            content = transform.Find("ImageBg/ImageContentBg/ScrollView/Viewport/Content");
        }
    }

    protected override void Start()
    {
        base.Start();

        // Without user data there is nothing to list, so no rows are built here.
        if(Singleton<GameDataManager>.Instance.userData != null)
        {
            StartCoroutine(UpdateContent());
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);

        switch (button.name)
        {
            case "ButtonClaimAll":
                {
                    // Returns ids each followed by a comma, e.g. gifts 5 and 9 give "5,9,", which
                    // the next step trims to "5,9" before it is posted.
                    string strGiftId = ClaimAllGiftList();
                    // An empty string means no gift fits, so the else branch shows why instead of
                    // sending a request.
                    if (strGiftId.Length > 0)
                    {
                        strGiftId = strGiftId.Substring(0, strGiftId.Length - 1);

                        Dictionary<string, string> postDict = new Dictionary<string, string>();
                        postDict.Add("gift_id", strGiftId);
                        Singleton<DessertRequest>.Instance.CallAPI(DessertURL.GIFT_CLAIM_API, postDict, this);

                        // _tempMailItem is cleared here, so the claim reply takes the rebuild
                        // branch instead of animating a single row.
                        _tempMailItem = null;
                        claimAll = true;
                    }
                    else
                    {
                        // Only the first item gift found is used: its storage type picks fridge or
                        // inventory wording for the popup, and the break stops after one popup.
                        // With no item gifts in the list nothing is shown.
                        foreach (GiftData giftData in (Singleton<GameDataManager>.Instance.userData).listGift)
                        {
                            if (giftData.giftType == GiftData.GiftType.kItem)
                            {
                                ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(giftData.giftId);
                                PopupRedirect popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
                                popup.popupResultButton = OnPopupButtonClick;
                                if (itemData.storageType == ItemData.StorageType.kFridge)
                                {
                                    popup.title = string.Format(Localization.Get("lblFullTitle"), Localization.Get("lblFridge"));
                                    popup.message = string.Format(Localization.Get("lblFullMsg"), Localization.Get("lblFridge"));
                                    popup.redirectPage = "fridge";
                                }
                                else
                                {
                                    popup.title = string.Format(Localization.Get("lblFullTitle"), Localization.Get("lblInventory"));
                                    popup.message = string.Format(Localization.Get("lblFullMsg"), Localization.Get("lblInventory"));
                                    popup.redirectPage = "inventory";
                                }
                                break;
                            }
                        }
                        
                    }
                    break;
                }
            case "ButtonBack":
                {
                    ClosePage(SolneNo.UI_Page.PageTransitionAniType.PlayTogether);
                    break;
                }
        }
    }

    IEnumerator UpdateContent()
    {
        // Destroy takes effect at the end of the frame, so the old rows still count as children
        // until the yield below has passed.
        foreach (Transform child in content)
        {
            GameObject.Destroy(child.gameObject);
        }

        // Waiting one frame lets those destroys finish, so childCount later counts only the rows
        // built in this pass.
        yield return 0;

        // During tutorial step 9 the list holds only one guide row, and the claim-all button state
        // is left untouched.
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 9)
        {
            MailItem guideMailItem = Instantiate(mailItemGo).GetComponent<MailItem>();
            guideMailItem.SetTutorialContent();
            guideMailItem.transform.SetParent(content, false);
            guideMailItem.callback = OnMailItemButtonClick;

            noMailContent.gameObject.SetActive(false);
        }
        else
        {
            List<FriendData> listFriendData = Singleton<GameDataManager>.Instance.userData.listFriendMail;
            // Incoming friend requests (plain and Facebook) are skipped; every other status gets a
            // row.
            foreach (FriendData friendData in listFriendData)
            {
                if(friendData.status != FriendData.FriendStatus.kRequestFrom
                    && friendData.status != FriendData.FriendStatus.kFacebookRequestFrom)
                {
                    MailItem mailItem = Instantiate(mailItemGo).GetComponent<MailItem>();
                    mailItem.friendData = friendData;
                    mailItem.transform.SetParent(content, false);
                    mailItem.callback = OnMailItemButtonClick;
                }
            }

            // Every gift gets its own row, including types that claim-all leaves out.
            foreach (GiftData giftData in (Singleton<GameDataManager>.Instance.userData).listGift)
            {
                MailItem mailItem = Instantiate(mailItemGo).GetComponent<MailItem>();
                mailItem.giftData = giftData;
                mailItem.transform.SetParent(content, false);
                mailItem.callback = OnMailItemButtonClick;
            }

            // Only missions the current user sent that ended rejected are listed.
            List<FriendMissionData> listFriendMissionData = Singleton<GameDataManager>.Instance.userData.listFriendMission.FindAll(
                delegate (FriendMissionData fm)
                {
                    return fm.fromUserId == Singleton<GameDataManager>.Instance.userData.id && fm.status == FriendMissionData.FriendMissionStatus.kReject;
                }
            );

            foreach (FriendMissionData fmData in listFriendMissionData)
            {
                MailItem mailItem = Instantiate(mailItemGo).GetComponent<MailItem>();
                mailItem.friendMissionData = fmData;
                mailItem.transform.SetParent(content, false);
                mailItem.callback = OnMailItemButtonClick;
            }

            // Runs after the one-frame wait, so an empty content really means no rows were added.
            noMailContent.gameObject.SetActive(content.childCount == 0);

            // The button is enabled when at least one gift is not clothing; whether those gifts
            // fit storage is decided only on click by ClaimAllGiftList.
            buttonClaimAll.interactable = (Singleton<GameDataManager>.Instance.userData).listGift.FindAll(
                delegate (GiftData g)
                {
                    return g.giftType != GiftData.GiftType.kCloth;
                }).Count > 0;
        }   
        yield return 0;
    }

    public void OnMailItemButtonClick(MailItem mailItem, Button button)
    {
        // Passes the row's button to the page's own click handling first, so the base page handler
        // sees the click before any request is built.
        PageBtnClick(button);

        // In the guided step the row only advances the tutorial and closes the page; no request is
        // sent and _tempMailItem stays unchanged.
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 9
            && Singleton<TutorialManager>.Instance.CurrentStep() == 3)
        {
            Singleton<TutorialManager>.Instance.TutorialNext();
            ClosePage();
        }
        else
        {
            Dictionary<string, string> postDict = new Dictionary<string, string>();
            string url = string.Empty;
            // The first non-null of friend mission, friend and gift data decides the request; the
            // gift branch reads giftData whenever the other two are null.
            if (mailItem.friendMissionData != null)
            {
                url = DessertURL.FRIEND_CANCEL_MISSION_API;
                postDict.Add("to_game_user_id", mailItem.friendMissionData.toUserId.ToString());
            }
            else if (mailItem.friendData != null)
            {
                // Accepted or rejected answers are acknowledged with the confirm API, while a
                // kRequestTo row is answered through the reply API.
                if (mailItem.friendData.status == FriendData.FriendStatus.kAccept
                    || mailItem.friendData.status == FriendData.FriendStatus.kReject)
                {
                    url = DessertURL.FRIEND_CONFIRM_API;
                    postDict.Add("to_game_user_id", mailItem.friendData.id.ToString());
                }
                else if (mailItem.friendData.status == FriendData.FriendStatus.kRequestTo)
                {
                    url = DessertURL.FRIEND_REPLY_API;
                    postDict.Add("from_game_user_id", mailItem.friendData.id.ToString());
                    // Any button whose name contains "Accept" sends 1; every other button on the
                    // row sends 0.
                    postDict.Add("answer", button.name.Contains("Accept") ? "1" : "0");
                }
            }
            else
            {
                //讀取giftData資料
                url = DessertURL.GIFT_CLAIM_API;
                postDict.Add("gift_id", mailItem.giftData.id.ToString());

                // Item gifts are checked against storage before the request: current count plus
                // the gift amount must not exceed the maximum. E.g. fridge 9 of 10 with a gift of
                // 2 gives 11 > 10, so the popup opens and the method returns without calling the
                // API or touching _tempMailItem.
                if (mailItem.giftData.giftType == GiftData.GiftType.kItem)
                {
                    ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(mailItem.giftData.giftId);

                    if (itemData.storageType == ItemData.StorageType.kFridge)
                    {
                        if (Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kFridge) + mailItem.giftData.amount 
                            > Singleton<GameDataManager>.Instance.userData.GetMaxSizeForStorageType(ItemData.StorageType.kFridge))
                        {
                            PopupRedirect popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
                            popup.title = string.Format(Localization.Get("lblFullTitle"), Localization.Get("lblFridge"));
                            popup.message = string.Format(Localization.Get("lblFullMsg"), Localization.Get("lblFridge"));
                            popup.redirectText = Localization.Get("btnRedirect_Chinese");
                            popup.redirectPage = "fridge";
                            popup.popupResultButton = OnPopupButtonClick;
                            return;
                        }
                    }
                    else if(itemData.storageType == ItemData.StorageType.kInventory)
                    {
                        if (Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kInventory) + mailItem.giftData.amount 
                            > Singleton<GameDataManager>.Instance.userData.GetMaxSizeForStorageType(ItemData.StorageType.kInventory))
                        {
                            PopupRedirect popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
                            popup.title = string.Format(Localization.Get("lblFullTitle"), Localization.Get("lblInventory"));
                            popup.message = string.Format(Localization.Get("lblFullMsg"), Localization.Get("lblInventory"));
                            popup.redirectText = Localization.Get("btnRedirect_Chinese");
                            popup.redirectPage = "inventory";
                            popup.popupResultButton = OnPopupButtonClick;
                            return;
                        }
                    }
                }
            }
            // The row is stored alongside the queued call so the reply handler knows which row to
            // animate and remove.
            Singleton<DessertRequest>.Instance.CallAPI(url, postDict, this);
            _tempMailItem = mailItem;
        }
    }

    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
    {
        // Dispatches on the request URL. For each friend API a reply with error_code 0 and a data
        // node removes the remembered row; a nonzero error code leaves the row in place.
        switch (request.url)
        {
            case DessertURL.FRIEND_CANCEL_MISSION_API:
                {
                    if (jsonNode["error_code"].AsInt == 0)
                    {
                        if (jsonNode["data"] != null)
                        {
                            Destroy(_tempMailItem.gameObject);
                            _tempMailItem = null;
                        }
                    }
                    else
                    {
                    }
                    break;
                }
            case DessertURL.FRIEND_REPLY_API:
                {
                    if (jsonNode["error_code"].AsInt == 0)
                    {
                        if (jsonNode["data"] != null)
                        {
                            // Other listeners are told the user data changed before the row goes
                            // away.
                            SimpleBroadcastEvent.UserDataUpdated(Singleton<GameDataManager>.Instance.userData);
                            Destroy(_tempMailItem.gameObject);
                            _tempMailItem = null;
                        }
                    }
                    else
                    {
                    }
                    break;
                }
            case DessertURL.FRIEND_CONFIRM_API:
                {
                    if (jsonNode["error_code"].AsInt == 0)
                    {
                        if (jsonNode["data"] != null)
                        {
                            SimpleBroadcastEvent.UserDataUpdated(Singleton<GameDataManager>.Instance.userData);
                            Destroy(_tempMailItem.gameObject);
                            _tempMailItem = null;
                        }
                    }
                    else
                    {
                    }
                    break;
                }
            case DessertURL.GIFT_CLAIM_API:
                {
                    // A successful claim with a remembered row flies the gift icon toward its HUD
                    // target; with no row (claim-all) the list is rebuilt from user data instead.
                    if (jsonNode["error_code"].AsInt == 0)
                    {
                        MainScene ms = mainPage as MainScene;
                        Vector3 targetPos = Vector3.zero;
                        AudioClip ac = null;

                        if(_tempMailItem != null)
                        {
                            // Only currency and item gifts animate; clothing, staff, decoration
                            // and facility gifts just lose their row.
                            switch (_tempMailItem.giftData.giftType)
                            {
                                case GiftData.GiftType.kCurrency:
                                    {
                                        // giftId picks the HUD image and sound; ids with no
                                        // assignments leave targetPos at zero and ac null, and the
                                        // animation still plays with those values.
                                        switch (_tempMailItem.giftData.giftId)
                                        {
                                            case 1:
                                                targetPos = ms.imageCoin.rectTransform.position;
                                                ac = Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_8");
                                                break;
                                            case 2:
                                                targetPos = ms.imageRealCoin.rectTransform.position;
                                                ac = Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_10");
                                                break;
                                            case 3:
                                                break;
                                            case 4:
                                                break;
                                            case 5:
                                                break;
                                            case 6:
                                                break;
                                            case 7:
                                                targetPos = ms.imageExp.rectTransform.position;
                                                ac = Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_9");
                                                break;
                                        }

                                        ms.PlayReceiveCurrencyAnimation(_tempMailItem.imageIcon.sprite, _tempMailItem.imageIcon.rectTransform.position, targetPos, _tempMailItem.giftData.amount, ac);
                                        break;
                                    }
                                case GiftData.GiftType.kItem:
                                    {
                                        ItemData claimedItemData = Singleton<GameDataManager>.Instance.GetItemDataById(_tempMailItem.giftData.giftId);
                                        if (claimedItemData != null)
                                        {
                                            RectTransform rt = null;
                                            // Inventory and resource items fly to the inventory
                                            // icon. Fridge items fly to the fridge icon and also
                                            // slide the supply bar from the current count to count
                                            // plus amount, e.g. 6 of 10 with a gift of 3 slides
                                            // from 6 to 9.
                                            switch (claimedItemData.storageType)
                                            {
                                                case ItemData.StorageType.kInventory:
                                                case ItemData.StorageType.kResources:
                                                    rt = ms.csInventory.rectTransform;
                                                    break;
                                                case ItemData.StorageType.kFridge:
                                                    rt = ms.csFridge.rectTransform;
                                                    int totalCount = Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(claimedItemData.storageType);
                                                    int totalSize = Singleton<GameDataManager>.Instance.userData.GetMaxSizeForStorageType(claimedItemData.storageType);
                                                    ms.PlaySupplierBarSlideAnimation(totalCount, totalCount + _tempMailItem.giftData.amount, totalSize);
                                                    break;
                                            }

                                            // Storage types without a case leave rt null, so no
                                            // collect animation plays. The flight ends 120 units
                                            // right of the storage icon's position.
                                            if (rt != null)
                                            {
                                                ms.PlayCollectItemAnimation(_tempMailItem.imageIcon.sprite, _tempMailItem.imageIcon.rectTransform.position, rt.position + new Vector3(120, 0), _tempMailItem.giftData.amount, 50, Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_6"));
                                            }
                                        }
                                        break;
                                    }
                                case GiftData.GiftType.kCloth:
                                    {
                                        break;
                                    }
                                case GiftData.GiftType.kStaff:
                                    {
                                        break;
                                    }
                                case GiftData.GiftType.kDecoration:
                                    {
                                        break;
                                    }
                                case GiftData.GiftType.kFacility:
                                    {
                                        break;
                                    }
                            }

                            // Extra currency rewards in the reply each fly from the row's icon,
                            // with the amount parsed by int.Parse from the node's text. Coupon
                            // keys leave sp null and reuse whatever targetPos and ac were set
                            // before them.
                            if (jsonNode["data"]["reward_currency_arr"] != null)
                            {
                                var currency_arr_node = jsonNode["data"]["reward_currency_arr"].AsObject;

                                if (currency_arr_node != null)
                                {
                                    foreach (string currencyType in currency_arr_node.GetKeys())
                                    {
                                        Sprite sp = null;
                                        switch (currencyType)
                                        {
                                            case "coin":
                                                sp = ms.imageCoin.sprite;
                                                targetPos = ms.imageCoin.rectTransform.position;
                                                ac = Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_8");
                                                break;
                                            case "real_coin":
                                                sp = ms.imageRealCoin.sprite;
                                                targetPos = ms.imageRealCoin.rectTransform.position;
                                                ac = Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_10");
                                                break;
                                            case "coupon_1":
                                                break;
                                            case "coupon_2":
                                                break;
                                            case "coupon_3":
                                                break;
                                        }

                                        ms.PlayReceiveCurrencyAnimation(sp, _tempMailItem.imageIcon.rectTransform.position, targetPos, int.Parse(currency_arr_node[currencyType]), ac);
                                    }
                                }
                            }
                            // The row is destroyed only after every animation has read its icon
                            // sprite and position.
                            Destroy(_tempMailItem.gameObject);
                            _tempMailItem = null;
                        }
                        else
                        {
                            // Claim-all left _tempMailItem null, so the whole list is rebuilt from
                            // the updated user data.
                            StartCoroutine(UpdateContent());
                        }
                    }
                    else
                    {
                    }
                    break;
                }
            default:
                {
                    break;
                }
        }

        // Runs after every reply, errors included. Destroy is deferred, so a row removed above
        // still counts here; a count of 1 means that row was the last one. UpdateContent sets this
        // placeholder again after its one-frame wait.
        noMailContent.gameObject.SetActive(content.childCount == 1);

        // Continue is returned for every URL and every error code.
        return RequestCallbackResult.Continue;
    }

    /// <summary>
    /// Walks the gift list in order with running fridge and inventory counts, so space taken by an
    /// earlier accepted gift counts against later ones. E.g. fridge 8 of 10 with gifts of 2 then 1:
    /// the first fits (10 &lt;= 10), the second does not (11 &gt; 10). Currency and staff gifts are
    /// always added, item gifts of other storage types are added unchecked, and clothing,
    /// decoration and facility gifts are never added.
    /// </summary>
    string ClaimAllGiftList()
    {
        string strGiftId = string.Empty;

        int FridgeCount = Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kFridge);
        int InventoryCount = Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kInventory);

        foreach (GiftData giftData in (Singleton<GameDataManager>.Instance.userData).listGift)
        {
            switch (giftData.giftType)
            {
                case GiftData.GiftType.kCurrency:
                case GiftData.GiftType.kStaff:
                    strGiftId += giftData.id + ",";
                    break;
                case GiftData.GiftType.kItem:
                    ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(giftData.giftId);
                    if (itemData.storageType == ItemData.StorageType.kFridge)
                    {
                        if (FridgeCount + giftData.amount <= Singleton<GameDataManager>.Instance.userData.GetMaxSizeForStorageType(ItemData.StorageType.kFridge))
                        {
                            FridgeCount += giftData.amount;
                            strGiftId += giftData.id + ",";
                        }
                    }
                    else if (itemData.storageType == ItemData.StorageType.kInventory)
                    {
                        if (InventoryCount + giftData.amount <= Singleton<GameDataManager>.Instance.userData.GetMaxSizeForStorageType(ItemData.StorageType.kInventory))
                        {
                            InventoryCount += giftData.amount;
                            strGiftId += giftData.id + ",";
                        }
                    }
                    else
                    {
                        strGiftId += giftData.id + ",";
                    }
                    break;
            }
        }

        return strGiftId;
    }
    /// <summary>
    /// Reacts only to the redirect button of a PopupRedirect; other buttons and popup types are
    /// ignored here. The target page is chosen by substring, so any redirectPage containing
    /// "fridge" opens the fridge page.
    /// </summary>
    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        if(popup.GetType() == typeof(PopupRedirect))
        {
            PopupRedirect popupRedirect = popup as PopupRedirect;
            if (button.name == "ButtonRedirect")
            {
                if (popupRedirect.redirectPage.Contains("fridge"))
                {
                    OpenPage(PageManager.pageResourcesPath + "FridgePage", PageTransitionAniType.PlayTogether, false);
                }
                else if(popupRedirect.redirectPage.Contains("inventory"))
                {
                    OpenPage(PageManager.pageResourcesPath + "InventoryPage", PageTransitionAniType.PlayTogether, false);
                }
            }
        }
    }
}
