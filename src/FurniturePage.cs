/*
 * Shows a scrolling list of furniture entries in a Unity sub-page, split into three top-level tabs
 * (facilities, room surfaces, furniture), two of which have sub-tabs. Button clicks go through
 * PageBtnClick, which sets the type and sub-type properties; their setters rebuild the list only
 * when the value actually changes, and each rebuild filters game data and starts the UpdateContent
 * coroutine to replace the item views. Clicking an item reaches ClickItem, which either hands the
 * data to the input controller for placement and closes the page, or opens a confirm or redirect
 * popup. OnPopupButtonClick then sends a purchase or level-up request, and ProcessRequestCallback
 * applies a successful decoration purchase to user data. The clicked item is carried from
 * ClickItem through the popup to the callback in _tempItem.
 */
using System.Collections;
using Facebook.Unity;
using SolneNo.Localization;
using SolneNo.UI_Page;
using Dorretra.Network;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Implements IRequestCallBack so that DessertRequest can pass the responses for the two URLs below
/// back to ProcessRequestCallback.
/// </summary>
public class FurniturePage : SolneNo.UI_Page.SubPage, Dorretra.Network.IRequestCallBack {

    /// <summary>
    /// Kept as const so they can serve as case labels in the switch on request.url in
    /// ProcessRequestCallback.
    /// </summary>
    private const string DECORATION_BUY_URL = DessertURL.DECORATION_BUY_API;
    private const string FACILITY_LEVELUP_URL = DessertURL.FACILITY_LEVEL_UP;

    /// <summary>
    /// Item prefab, instantiated once for each listed entry; Start loads it from Resources if the
    /// inspector leaves it empty.
    /// </summary>
    public GameObject furnitureItemGO;

    /// <summary>
    /// Parent of the item views; UpdateContent destroys all of its children on every rebuild.
    /// </summary>
    public Transform content;
    public Transform subTypeContent;
    /// <summary>
    /// Each sub-type toggle group is tweened to local Y 0 to show it or to -80 to hide it below the
    /// bar.
    /// </summary>
    public Transform roomSubTypeContent;
    public Transform furnitureSubTypeContent;
    public Transform specialSubTypeContent;

    /// <summary>
    /// Active only on the facility tab, and only when the rebuilt list has no children.
    /// </summary>
    public Text textFacilityEmpty;

    /// <summary>
    /// Last button handled by PageBtnClick; a repeated click on the same button returns early, so
    /// it neither calls the base handler nor rebuilds.
    /// </summary>
    private Button tempButton;

    /// <summary>
    /// Item waiting for popup confirmation, set in ClickItem for a wallpaper or floor purchase and
    /// for a facility upgrade; cleared after a successful decoration purchase.
    /// </summary>
    private FurnitureItem _tempItem;

    /// <summary>
    /// In all three enums kNone (0) means nothing is selected, and it is also the default value of
    /// the backing fields.
    /// </summary>
    private enum FurnitureType : int {
        kNone = 0,
        kFacility,
        kRoom,
        kFurniture
    }

    private enum RoomSubType : int {
        kNone = 0,
        kWallpaper,
        kFloorTile,
        kExpand
    }

    private enum FurnitureSubType : int {
        kNone = 0,
        kTable,
        kChair,
        kWallDecoration,
        kDecoration
    }

    private InputController input;

    /// <summary>
    /// Setter only; assigning the current value does nothing, so a rebuild needs a different value.
    /// </summary>
    private FurnitureType type {
        set {
            if (_type != value) {
                _type = value;
                UpdateFurnitureType();
            }
        }
    }

    /// <summary>
    /// Setting kNone still calls UpdateRoomSubType, which returns at once, so kNone clears the
    /// selection without building a list.
    /// </summary>
    private RoomSubType roomSubType {
        get { return _roomSubType; }
        set {
            if (_roomSubType != value) {
                _roomSubType = value;
                UpdateRoomSubType();
            }
        }
    }

    private FurnitureSubType furnitureSubType {
        get { return _furnitureSubType; }
        set {
            if (_furnitureSubType != value) {
                _furnitureSubType = value;
                UpdateFurnitureSubType();
            }
        }
    }

    private FurnitureType _type;
    private RoomSubType _roomSubType;
    private FurnitureSubType _furnitureSubType;


    protected override void Awake() {
        base.Awake();
    }

    /// <summary>
    /// Fills references the inspector left empty, preferring the MainScene's input controller over
    /// a scene-wide search.
    /// </summary>
    protected override void Start() {
        base.Start();
        if(input == null) {
            if(mainPage.GetType() == typeof(MainScene)) {
                MainScene main = mainPage as MainScene;
                if(main.inputController != null)
                    input = main.inputController;
            }
            if(input == null)
                input = FindObjectOfType<InputController>();
        }

        if(content == null)
            content = transform.Find("VLayout/ImageBottomBg/ScrollViewContent/Viewport/Content");
        if(subTypeContent == null)
            subTypeContent = transform.Find("VLayout/ImageSubTypeBg");

        if(roomSubTypeContent == null)
            roomSubTypeContent = transform.Find("VLayout/ImageSubTypeBg/ToggleGroupRoomSubType");

        if(furnitureSubTypeContent == null)
            furnitureSubTypeContent = transform.Find("VLayout/ImageSubTypeBg/ToggleGroupFurnitureSubType");

        if(specialSubTypeContent == null)
            specialSubTypeContent = transform.Find("VLayout/ImageSubTypeBg/ToggleGroupSpecialSubType");

        if(furnitureItemGO == null)
            furnitureItemGO = Resources.Load("Prefabs/Pages/FurnitureItem") as GameObject;

        if(textFacilityEmpty == null)
            textFacilityEmpty = transform.Find("VLayout/ImageBottomBg/TextEmpty").GetComponent<Text>();

        // _type starts at kNone, so this assignment is a change and builds the first facility
        // list; it has to follow the lookups because UpdateFurnitureType animates and fills the
        // transforms found above.
        type = FurnitureType.kFacility;
        
    }

    protected override void Update() {
        base.Update();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    /// <summary>
    /// Called from the type setter; the facility tab builds its list directly, and the other two
    /// tabs build theirs through the sub-type setters.
    /// </summary>
    private void UpdateFurnitureType() {
        var listData = new List<BaseData>();

        if(_type == FurnitureType.kFacility) {
            // Clearing both sub-types means that returning to Room or Furniture after Facilities
            // falls back to the default sub-tab.
            roomSubType = RoomSubType.kNone;
            furnitureSubType = FurnitureSubType.kNone;
            // 做動畫
            roomSubTypeContent.DOLocalMoveY(-80f, 0.3f).SetEase(Ease.OutBack);
            furnitureSubTypeContent.DOLocalMoveY(-80f, 0.3f).SetEase(Ease.OutBack);
            specialSubTypeContent.DOLocalMoveY(-80f, 0.3f).SetEase(Ease.OutBack);

            // Facilities come in unlockLv order; an owned facility is listed as its instance only
            // while it is in inventory, an owned facility outside inventory is skipped, and an
            // unowned one is listed as its definition.
            var listFacilityData = Singleton<GameDataManager>.Instance.GetFacilityDataList().OrderBy(data => data.unlockLv);
            foreach(var facility in listFacilityData) {
                var temp = Singleton<GameDataManager>.Instance.userData.CheckFacilityIsExist(facility);
                if(temp != null) {
                    if(temp.isInventory) {
                        listData.Add(temp);
                    }
                } else {
                    listData.Add(facility);
                }
            }
            StartCoroutine(UpdateContent(listData));
        }
        else if(_type == FurnitureType.kRoom) {
            // Passing through kNone makes the setter see a change, so the kept sub-type is
            // rebuilt; for example kFloorTile goes to kNone (early return) and then back to
            // kFloorTile, which rebuilds the floor tiles.
            if (roomSubType != RoomSubType.kNone) {
                var tempType = roomSubType;
                roomSubType = RoomSubType.kNone;
                roomSubType = tempType;
            } else {
                // First visit, or a visit after the facility tab cleared the choice, opens
                // wallpaper.
                roomSubType = RoomSubType.kWallpaper;
            }
                
            
            roomSubTypeContent.DOLocalMoveY(0f, 0.3f).SetEase(Ease.OutBack);
            furnitureSubTypeContent.DOLocalMoveY(-80f, 0.3f).SetEase(Ease.OutBack);
            specialSubTypeContent.DOLocalMoveY(-80f, 0.3f).SetEase(Ease.OutBack);
        }
        else if(_type == FurnitureType.kFurniture) {
            if (furnitureSubType != FurnitureSubType.kNone) {
                var tempType = furnitureSubType;
                furnitureSubType = FurnitureSubType.kNone;
                furnitureSubType = tempType;
            } else {
                furnitureSubType = FurnitureSubType.kTable;
            }

            roomSubTypeContent.DOLocalMoveY(-80f, 0.3f).SetEase(Ease.OutBack);
            furnitureSubTypeContent.DOLocalMoveY(0f, 0.3f).SetEase(Ease.OutBack);
            specialSubTypeContent.DOLocalMoveY(-80f, 0.3f).SetEase(Ease.OutBack);
        }
    }

    /// <summary>
    /// Lists only decorations the user owns and holds in inventory, in the unlockLv order of their
    /// definitions; List.Find returns the first match, so at most one instance per definition
    /// appears even if several are owned.
    /// </summary>
    private void UpdateRoomSubType() {
        if(_roomSubType == RoomSubType.kNone)
            return;
        var listData = new List<BaseData>();

        var listDeco = Singleton<GameDataManager>.Instance.GetDecorationDataList().OrderBy(data => data.unlockLv);
        if(_roomSubType == RoomSubType.kWallpaper) {
            foreach(var deco in listDeco) {
                if(deco.type == DecorationData.DecorationType.kWallPaper) {
                    var temp = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.Find(d => d.decorationId == deco.id && d.isInventory);
                    if(temp != null) {
                        listData.Add(temp);
                    }
                }
            }
            StartCoroutine(UpdateContent(listData));
        }
        else if(_roomSubType == RoomSubType.kFloorTile) {
            foreach(var deco in listDeco) {
                if(deco.type == DecorationData.DecorationType.kFloor) {
                    var temp = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.Find(d => d.decorationId == deco.id && d.isInventory);
                    if((temp) != null) {
                        listData.Add(temp);
                    }
                }
            }
            StartCoroutine(UpdateContent(listData));
        }
        else if(_roomSubType == RoomSubType.kExpand) {
            foreach(var deco in listDeco) {
                if(deco.type == DecorationData.DecorationType.kStaffPos) {
                    var temp = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.Find(d => d.decorationId == deco.id && d.isInventory);
                    if(temp != null) {
                        listData.Add(temp);
                    }
                }
            }
            // The flag makes UpdateContent put an expand entry ahead of the owned staff-position
            // decorations.
            StartCoroutine(UpdateContent(listData, true));
        }
    }

    /// <summary>
    /// Same filtering as UpdateRoomSubType; each branch only fills listData, and one coroutine at
    /// the end shows whichever list was built.
    /// </summary>
    private void UpdateFurnitureSubType() {
        if(_furnitureSubType == FurnitureSubType.kNone)
            return;
        var listData = new List<BaseData>();

        var listDeco = Singleton<GameDataManager>.Instance.GetDecorationDataList().OrderBy(data => data.unlockLv);

        if(_furnitureSubType == FurnitureSubType.kTable) {
            foreach(var deco in listDeco) {
                if(deco.type == DecorationData.DecorationType.kTable) {
                    var temp = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.Find(d => d.decorationId == deco.id && d.isInventory);
                    if(temp != null) {
                        listData.Add(temp);
                    }
                }
            }
        }
        else if(_furnitureSubType == FurnitureSubType.kChair) {
            foreach(var deco in listDeco) {
                if(deco.type == DecorationData.DecorationType.kChair) {
                    var temp = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.Find(d => d.decorationId == deco.id && d.isInventory);
                    if(temp != null) {
                        listData.Add(temp);
                    }
                }
            }
        }
        else if(_furnitureSubType == FurnitureSubType.kWallDecoration) {
            foreach(var deco in listDeco) {
                if(deco.type == DecorationData.DecorationType.kWallDecoration) {
                    var temp = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.Find(d => d.decorationId == deco.id && d.isInventory);
                    if(temp != null) {
                        listData.Add(temp);
                    }
                }
            }
        }
        else if(_furnitureSubType == FurnitureSubType.kDecoration) {
            foreach(var deco in listDeco) {
                if(deco.type == DecorationData.DecorationType.kDecoration) {
                    var temp = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.Find(d => d.decorationId == deco.id && d.isInventory);
                    if(temp != null) {
                        listData.Add(temp);
                    }
                }
            }
        }
        StartCoroutine(UpdateContent(listData));
    }

    /// <summary>
    /// Destroy is deferred until the end of the frame, so the one-frame wait lets the old children
    /// actually leave content before new ones are added and childCount is checked.
    /// </summary>
    private IEnumerator UpdateContent(List<BaseData> listBaseData, bool isExpand = false) {
        // 刪除所有子物件
        foreach(Transform child in content)
            GameObject.Destroy(child.gameObject);
        yield return 0;

        // The expand entry has no data, only isExpand, and is added only while roomUnlockRequire
        // still has entries.
        if(isExpand && Singleton<GameDataManager>.Instance.userData.roomUnlockRequire.Count > 0) {
            FurnitureItem itemExpand = GameObject.Instantiate<GameObject>(furnitureItemGO).GetComponent<FurnitureItem>();
            itemExpand.isExpand = true;
            itemExpand.callback = ClickItem;
            itemExpand.transform.SetParent(content, false);
        }

        // SetParent with worldPositionStays false keeps the prefab's local layout under the
        // content transform.
        foreach(BaseData baseData in listBaseData) {
            FurnitureItem item = GameObject.Instantiate<GameObject>(furnitureItemGO).GetComponent<FurnitureItem>();
            item.data = baseData;
            item.callback = ClickItem;
            item.transform.SetParent(content, false);
        }

        // 設陳設為空圖片顯示
        if(_type == FurnitureType.kFacility)
            textFacilityEmpty.gameObject.SetActive(content.childCount <= 0);
        else
            textFacilityEmpty.gameObject.SetActive(false);

        yield return 0;
    }

    /// <summary>
    /// Only a new button reaches the base handler and the switch; item buttons also pass through
    /// here from ClickItem and match no case.
    /// </summary>
    public override void PageBtnClick(Button button) {
        if(tempButton == button) {
            return;
        } 
        else {
            tempButton = button;
            base.PageBtnClick(button);
        }              

        switch(button.name) {
            case "ButtonFacility":
                type = FurnitureType.kFacility;
                break;

            case "ButtonWallAndFloor":
                type = FurnitureType.kRoom;
                break;

            case "ButtonFurniture":
                type = FurnitureType.kFurniture;
                // Opening the furniture tab moves the tutorial on only at tutorial step 1,
                // sub-step 6.
                if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 1 &&
                    Singleton<TutorialManager>.Instance.CurrentStep() == 6) {
                    Singleton<TutorialManager>.Instance.TutorialNext();
                }
                break;

            case "ButtonWallpaper":
                roomSubType = RoomSubType.kWallpaper;
                break;

            case "ButtonFloorTile":
                roomSubType = RoomSubType.kFloorTile;
                break;
            case "ButtonExpand":
                roomSubType = RoomSubType.kExpand;
                break;

            case "ButtonTable":
                furnitureSubType = FurnitureSubType.kTable;
                break;

            case "ButtonChair":
                furnitureSubType = FurnitureSubType.kChair;
                break;

            case "ButtonWallDecoration":
                furnitureSubType = FurnitureSubType.kWallDecoration;
                break;

            case "ButtonDecoration":
                furnitureSubType = FurnitureSubType.kDecoration;
                break;

            case "ButtonBack":
                ClosePage(PageTransitionAniType.PlayTogether);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Records the item's button as the last one clicked, then decides between tutorial handling,
    /// placement, purchase, upgrade and currency redirects.
    /// </summary>
    private void ClickItem(FurnitureItem item) {
        PageBtnClick(item.buttonItem);
        if (Singleton<TutorialManager>.Instance.IsTutorial() &&
            Singleton<TutorialManager>.Instance.tutorialStep == 1) {

            // At tutorial step 1, sub-steps 2 and 7, any item click adds the tutorial object,
            // advances the tutorial and closes the page, skipping all buy logic below.
            if (Singleton<TutorialManager>.Instance.CurrentStep() == 2 || Singleton<TutorialManager>.Instance.CurrentStep() == 7) {
                input.AddTutorialIsoGameObject(TutorialManager.TutorialStep.Shop, Singleton<TutorialManager>.Instance.CurrentStep());
                Singleton<TutorialManager>.Instance.TutorialNext();
                ClosePage(PageTransitionAniType.PlayTogether);
                return;
            }
            
        }
        // The expand entry asks for confirmation when affordable; otherwise it always redirects to
        // the coin payment page.
        if (item.isExpand) {
            if(item.canBuy) {
                var popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo") as PopupYesNo;
                popup.title = string.Format(Localization.Get("lblConfirmBuy"), Localization.Get("lblExpand"));
                popup.price = item.price;
                popup.priceType = item.priceType;
                popup.popupResultButton = OnPopupButtonClick;
                // The name lets OnPopupButtonClick tell this popup apart before it reads
                // _tempItem, which is not set for the expand entry.
                popup.name = "expand";
            } else {
                var popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect") as PopupRedirect;
                popup.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kCoin));
                popup.redirectText = Localization.Get("btnRedirectPayment_Chinese");
                popup.redirectPage = "payment_coin";
                popup.popupResultButton = OnPopupButtonClick;
            }
            
        } else {
            if(item.canBuy) {
                // GetType() comparison matches the exact type only, so a subclass of
                // DecorationData would fall to the final else and be placed directly.
                if(item.data.GetType() == typeof(DecorationData)) {
                    var deco = item.data as DecorationData;
                    // Wallpaper and floor definitions need a purchase confirmation; any other
                    // decoration definition goes straight to placement.
                    if(deco.type == DecorationData.DecorationType.kWallPaper || deco.type == DecorationData.DecorationType.kFloor) {
                        _tempItem = item;
                        var popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo") as PopupYesNo;
                        popup.title = string.Format(Localization.Get("lblConfirmBuy"), deco.name);
                        popup.price = deco.price;
                        popup.priceType = deco.priceType;
                        popup.popupResultButton = OnPopupButtonClick;
                    } else {
                        input.AddIsoGameObject(item.data);
                        ClosePage(PageTransitionAniType.PlayTogether);
                    }

                } else if(item.data.GetType() == typeof(FacilityInstanceData)) {
                    var instance = item.data as FacilityInstanceData;
                    // A facility instance in inventory is placed; one outside inventory is offered
                    // as an upgrade at the item's price.
                    if(instance.isInventory) {
                        input.AddIsoGameObject(item.data);
                        ClosePage(PageTransitionAniType.PlayTogether);
                    } else {
                        _tempItem = item;
                        var popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo") as PopupYesNo;
                        popup.title = string.Format(Localization.Get("lblConfirmUpgrade"), instance.facility.name);
                        popup.price = item.price;
                        popup.priceType = item.priceType;
                        popup.popupResultButton = OnPopupButtonClick;
                    }
                } else {
                    input.AddIsoGameObject(item.data);
                    ClosePage(PageTransitionAniType.PlayTogether);
                }
            }
            else if(item.priceType != CurrencyData.Type.kCoin && item.priceType != CurrencyData.Type.kRealCoin) {
                var popup = PageManager.OpenPopup(Singleton<Dorretra.Config.DorretraConfigManager>.Instance.config.popupAPIError, 0.3f) as ConfirmMessagePopupPage;
                popup.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(item.priceType));
            } else {
                var popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect") as PopupRedirect;
                popup.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(item.priceType));
                popup.redirectText = Localization.Get("btnRedirectPayment_Chinese");
                // The "gem" or "coin" suffix is read again in OnPopupButtonClick to choose the
                // payment tab.
                popup.redirectPage = item.priceType == CurrencyData.Type.kRealCoin ? "payment_gem" : "payment_coin";
                popup.popupResultButton = OnPopupButtonClick;
            }
        }
    }

    /// <summary>
    /// Routes by exact popup type; a confirm on a Yes/No popup sends the request matching
    /// _tempItem's data type, unless the popup is the one named "expand".
    /// </summary>
    public void OnPopupButtonClick(PopupPage popup, Button button) {
        if(popup.GetType() == typeof(PopupYesNo)) {
            if(button.name == "ButtonConfirm") {
                if ((popup.name ==  "expand")) {

                } else if(_tempItem.data.GetType() == typeof(DecorationData)) {
                    
                    var deco = _tempItem.data as DecorationData;

                    // Sends fixed values for x, y and rotation with in_inventory 1, so the
                    // purchase goes to inventory and is not placed.
                    Dictionary<string, string> postData = new Dictionary<string, string>();
                    postData.Add("decoration_id", deco.id.ToString());
                    postData.Add("x", "1");
                    postData.Add("y", "1");
                    postData.Add("rotation", "1");
                    postData.Add("in_inventory", "1");
                    // The response arrives later in ProcessRequestCallback, which still needs
                    // _tempItem, so it must not be cleared here.
                    Singleton<DessertRequest>.Instance.CallAPI(DECORATION_BUY_URL, postData, this);
                } else if(_tempItem.data.GetType() == typeof(FacilityInstanceData)) {
                    var faci = _tempItem.data as FacilityInstanceData;

                    Dictionary<string, string> postData = new Dictionary<string, string>();
                    postData.Add("facility_instance_id", faci.id.ToString());
                    Singleton<DessertRequest>.Instance.CallAPI(FACILITY_LEVELUP_URL, postData, this);
                }
            }
            
        } else if(popup.GetType() == typeof(PopupRedirect)) {
            var popupRedirect = popup as PopupRedirect;
            // Only the redirect button on a payment redirect opens the payment page; "payment_gem"
            // selects the REAL_COIN tab, anything else the COIN tab.
            if(button.name == "ButtonRedirect" && popupRedirect.redirectPage.Contains("payment")) {
                var inAppBillingPage = OpenPage(PageManager.pageResourcesPath + "InAppPaymentPage") as InAppPaymentPage;
                inAppBillingPage.displayTap = popupRedirect.redirectPage.Contains("gem") ? InAppPaymentPage.DisplayTab.REAL_COIN : InAppPaymentPage.DisplayTab.COIN;
            }
        }
    }

    /// <summary>
    /// Success is error_code 0; for a decoration purchase the new instance is added to user data
    /// and the price is deducted locally. The result is always Continue.
    /// </summary>
    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode) {
        switch(request.url) {
            case DECORATION_BUY_URL:
                if(jsonNode["error_code"].AsInt == 0) {
                    // Without new_instance nothing changes and _tempItem stays set.
                    if(jsonNode["data"]["new_instance"] != null) {
                        var user = Singleton<GameDataManager>.Instance.userData;
                        var instance = user.AddDecorationInstance(jsonNode["data"]["new_instance"]);
                        var deco = instance.decoration;

                        // The price comes off the currency the decoration is priced in; for
                        // example a price of 50 in real coin lowers realCoin by 50 and leaves coin
                        // unchanged.
                        if(deco.priceType == CurrencyData.Type.kRealCoin) {
                            user.realCoin -= deco.price;
                        } else {
                            user.coin -= deco.price;
                        }

                        SimpleBroadcastEvent.UserDataUpdated(user);
                        // Swapping the view's data from the definition to the new instance makes
                        // the item show as owned; clearing _tempItem means the next confirmation
                        // needs a fresh click.
                        _tempItem.data = instance;
                        _tempItem = null;
                    }

                }
                break;
            case FACILITY_LEVELUP_URL:
                if(jsonNode["error_code"].AsInt == 0) {

                }
                break;

            default:
                break;
        }
        return RequestCallbackResult.Continue;
    }
}
