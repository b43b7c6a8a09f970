/*
 * Shows one entry of a furniture shop list: a room expansion, a decoration or facility for sale,
 * or an owned decoration or facility instance. Setting `data` or `isExpand` runs `UpdateContent`,
 * which picks a branch by the exact runtime type of the data. That branch fills the name, icon and
 * price texts and sets visibility flags. The flags then decide which child panels show and whether
 * the button can be pressed. `RefreshPrice` runs at the end of every update and again on each
 * user-data broadcast, so `canBuy` and the price color follow the player's balances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SolneNo.Localization;

using Spine;
using Spine.Unity;

public class FurnitureItem : MonoBehaviour {
    public Button buttonItem;
    public Sprite spriteEnableBg;
    public Sprite spriteDisableBg;
    public Sprite spritePetBg;
    public Sprite spriteLvUpBg;
    public Sprite spriteExpand;
    public Sprite spritePetPriceBg;
    public Sprite spriteLvUpPriceBg;
    public Sprite spriteUpgradeLevel3;
    public Sprite spriteLimitTimeSC;
    public Sprite spriteLimitTimeEN;
    public Text textName;
    public Image imageItem;
    public Image imagePriceType;
    public Image imageNew;
    public Image imageHot;
    public Image imageUpgrade;
    public Image imageLimitTime;
    public Image imageDropItem;
    public SkeletonGraphic skeletonGraphic;
    public GameObject uiCharacterGO;
    public Transform priceContent;
    public Transform unlockLvContent;
    public Transform stockContent;
    public Text textReason;
    public Text textPrice;
    public Text textUnlockLv;
    public Text textStockQuantity;
    public Text textTime;

    /// <summary>
    /// Default state before any data is set is a coin price of 0. With that state `RefreshPrice`
    /// yields `canBuy` true.
    /// </summary>
    private CurrencyData.Type _priceType = CurrencyData.Type.kCoin;
    private int _price = 0;

	private BaseData _data = null;

    private bool _isExpand = false;

    /// <summary>
    /// Invoked with this item by `OnButtonClicked`. A handler can read `price`, `priceType` and
    /// `canBuy` from the passed item.
    /// </summary>
    public Action<FurnitureItem> callback = null;
    public bool canBuy = false;

    public CurrencyData.Type priceType {
        get { 
            return _priceType;
        }
    }

    public int price {
        get {
            return _price;
        }
    }

    /// <summary>
    /// The setter redraws at once. `UpdateContent` uses the widget fields, which `Start` fills from
    /// children only when unassigned. Setting this before `Start` therefore relies on
    /// Inspector-assigned references.
    /// </summary>
    public BaseData data {
		get {
			return _data;
		}
		set {
			_data = value;
            UpdateContent();
		}
	}

    public bool isExpand {
        get {
            return _isExpand;
        }
        // Only matters while `data` is null; any non-null data takes a data branch instead.
        set {
            _isExpand = value;
            UpdateContent();
        }
    }

    /// <summary>
    /// Paired with the unsubscribe in `OnDestroy`, so a destroyed item stops receiving balance
    /// updates.
    /// </summary>
    void Awake() {
        SimpleBroadcastEvent.eventOnUserDataUpdate += OnUserDataUpdate;
    }

	// Use this for initialization
	void Start () 
    {
        // Each unassigned reference falls back to a child found by path or a sprite under
        // Resources. `imageNew`, `imageHot`, `imageUpgrade`, `imageDropItem`, `imageLimitTime`
        // sprites and the pet and level-up sprites have no fallback and must be assigned.
        if(buttonItem == null) {
            buttonItem = GetComponent<Button>();
        }
        if(spriteEnableBg == null) {
            spriteEnableBg = Resources.Load("Texture/Furniture/main_bg") as Sprite;
        }
        if(spriteDisableBg == null) {
            spriteDisableBg = Resources.Load("Texture/Furniture/main_none") as Sprite;
        }
        if(spriteExpand == null) {
            spriteExpand = Resources.Load("Texture/Furniture/expand") as Sprite;
        }
        if(textName == null) {
            textName = transform.Find("TextName").GetComponent<Text>();
        }
        if(imageItem == null) {
            imageItem = transform.Find("ImageItem").GetComponent<Image>();
        }
        if(imageLimitTime == null) {
            imageLimitTime = transform.Find("ImageLimitTime").GetComponent<Image>();
        }
        if(imagePriceType == null) {
            imagePriceType = transform.Find("PriceContent/ImagePrice").GetComponent<Image>();
        }
        if(uiCharacterGO == null) {
            uiCharacterGO = transform.Find("UICharacter").gameObject;
        }
        if(skeletonGraphic == null) {
            skeletonGraphic = transform.Find("SkeletonGraphicPet").GetComponent<SkeletonGraphic>();
        }

        if(priceContent == null) {
            priceContent = transform.Find("PriceContent");
        }
        if(unlockLvContent == null) {
            unlockLvContent = transform.Find("UnlockLvContent");
        }
        if(textReason == null) {
            textReason = transform.Find("TextReason").GetComponent<Text>();
        }
        if(stockContent == null) {
            stockContent = transform.Find("StockContent");
        }

        if(textPrice == null) {
            textPrice = transform.Find("PriceContent/TextPrice").GetComponent<Text>();
        }
        if(textUnlockLv == null) {
            textUnlockLv = transform.Find("UnlockLvContent/TextUnlockLv").GetComponent<Text>();
        }
        if(textStockQuantity == null) {
            textStockQuantity = transform.Find("StockContent/TextStockQuantity").GetComponent<Text>();
        }

        // Resets rotation and scale to identity and one, so the item shows unrotated at unit size
        // whatever values it had after being parented.
        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale = Vector3.one;
	}
	
	// Update is called once per frame
	void Update () 
    {

	}

    void OnDestroy() {
        SimpleBroadcastEvent.eventOnUserDataUpdate -= OnUserDataUpdate;
    }

    /// <summary>
    /// Only affordability is recomputed here. Names, lock state and stock counts refresh only when
    /// `data` or `isExpand` is set again.
    /// </summary>
    void OnUserDataUpdate(UserData userData) {
        RefreshPrice();
    }

    void UpdateContent() {
        int curLevel = Singleton<GameDataManager>.Instance.userData.level;
        int deskCount = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.FindAll(d => (d.decoration.type == DecorationData.DecorationType.kTable && !d.isInventory)).Count;
        int chairCount = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.FindAll(d => (d.decoration.type == DecorationData.DecorationType.kChair && !d.isInventory)).Count;
        Sprite btnBgEnable = spriteEnableBg;
        Sprite priceBg = null;

        // Every flag starts false and only the branch below that matches the data sets some of
        // them. Any flag left false hides its panel in the block after the branches.
        bool visiblePrice = false;
        bool visibleLvRequire = false;
        bool visibleNoStockTips = false;
        bool visibleNew = false;
        bool visibleHot = false;
        bool visibleBorderUpgrade = false;
        bool visibleReachOwnLimit = false;
        bool visibleImageTime = false;
        bool visibleDropItem = false;
        bool visibleSkeleton = false;
        bool visibleUICharacter = false;

        // Expansion slot example: with room unlock level 6 and player level 5, the unlock-level
        // panel shows and the button is disabled. At level 6 the price shows and the "new" badge
        // appears, because the levels are equal.
        if(_data == null && isExpand) {
            _price = Singleton<GameDataManager>.Instance.userData.roomUnlockRequire["coin"];
            int needLevel = Singleton<GameDataManager>.Instance.userData.roomUnlockRequire["level"];
            _priceType = CurrencyData.Type.kCoin;
            textName.text = Localization.Get("lblExpand1X1");
            imageItem.sprite = spriteExpand;
            textPrice.text = _price.ToString();
            imagePriceType.sprite = CurrencyData.GetSpriteByType(_priceType);
            textUnlockLv.text = string.Format(Localization.Get("lblUnlockLevel"), needLevel);
            if(needLevel > curLevel) {
                visibleLvRequire = true;
            } else {
                visiblePrice = true;
            }
            visibleNew = needLevel == curLevel;
        } else if(_data != null && _data.GetType() == typeof(DecorationData)) {
            DecorationData da = (DecorationData)_data;
            _priceType = da.priceType;
            _price = da.price;
            textName.text = da.name;
            imageItem.sprite = da.spriteIcon;
            textPrice.text = _price.ToString();
            imagePriceType.sprite = CurrencyData.GetSpriteByType(_priceType);
            textUnlockLv.text = string.Format(Localization.Get("lblUnlockLevel"), da.unlockLv);
            // The level lock is checked before the ownership cap, so a locked item never shows the
            // cap reason. Example: `ownLimit` 2 with 2 already owned shows the "reach own limit"
            // text and disables the button.
            if(da.unlockLv > curLevel) {
                visibleLvRequire = true;
            } else if(Singleton<GameDataManager>.Instance.userData.GetDecorationCount(da.id) >= da.ownLimit) {
                visibleReachOwnLimit = true;
                textReason.text = Localization.Get("lblReachOwnLimit");
            } else {
                visiblePrice = true;
            }
            visibleNew = da.unlockLv == curLevel;
        } else if(_data != null && _data.GetType() == typeof(FacilityData)) {
            FacilityData facility = (FacilityData)_data;
            _priceType = facility.priceType;
            _price = facility.price;
            textName.text = facility.name;
            imageItem.sprite = facility.spriteIcon;
            textPrice.text = _price.ToString();
            imagePriceType.sprite = CurrencyData.GetSpriteByType(_priceType);
            textUnlockLv.text = string.Format(Localization.Get("lblUnlockLevel"), facility.unlockLv);
            if(facility.unlockLv > curLevel) {
                visibleLvRequire = true;
            } else {
                visiblePrice = true;
            }
            visibleNew = facility.unlockLv == curLevel;
        } else if(_data != null && _data.GetType() == typeof(FacilityInstanceData)) {
            FacilityInstanceData facilityInstance = (FacilityInstanceData)_data;
            FacilityData facility = facilityInstance.facility;
            textName.text = facility.name; ;
            // An instance in inventory shows a fixed stock of "X1". A placed instance is shown as
            // a coin purchase with the level-up button background.
            if(facilityInstance.isInventory) {
                visibleNoStockTips = true;
                imageItem.sprite = facility.GetSpriteIcon();
                textStockQuantity.text = "X1";
            } else {
                imageItem.sprite = facility.GetSpriteIcon();
                visiblePrice = true;
                _priceType = CurrencyData.Type.kCoin;
                imagePriceType.sprite = CurrencyData.GetSpriteByType(_priceType);
                textPrice.text = _price.ToString();
                btnBgEnable = spriteLvUpBg;
                priceBg = spriteLvUpPriceBg;
            }
        } else if(_data != null && _data.GetType() == typeof(DecorationInstanceData)) {
			DecorationInstanceData decoInstance = (DecorationInstanceData)_data;
			DecorationData decoration = decoInstance.decoration;
            textName.text = decoration.name;
            // Hides the price panel via `textPrice`'s parent. The later `SetActive(visiblePrice)`
            // on `priceContent` also keeps it hidden, since this branch never sets `visiblePrice`.
            textPrice.transform.parent.gameObject.SetActive(false);
            textUnlockLv.text = string.Format(Localization.Get("lblUnlockLevel"), decoration.unlockLv);
            // Counts inventory instances sharing this instance's decoration id. Example: three
            // stored copies of the same decoration give "X3".
            List<DecorationInstanceData> inventoryDatas = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.FindAll(d => d.decorationId == decoInstance.decorationId && d.isInventory == true);
            textStockQuantity.text = "X" + inventoryDatas.Count;
            // Wallpaper and floor instances leave the stock panel hidden; all other decoration
            // types show it.
            if(decoration.type == DecorationData.DecorationType.kWallPaper ||
                decoration.type == DecorationData.DecorationType.kFloor) {                
            } else {
                visibleNoStockTips = true;
            }
            // Staff-position decorations show the UI character object instead of an icon; the item
            // image is then disabled further down.
            if(decoration.type == DecorationData.DecorationType.kStaffPos) {
                visibleUICharacter = true;
            } else {
                imageItem.sprite = decoration.spriteIcon;
            }
        }
        
        // Price or stock visible means the button is usable with `btnBgEnable`, which is the
        // level-up background for a placed facility. A level lock or ownership cap greys it out.
        // With none of these flags, the button stays usable with the default background.
        if(visiblePrice || visibleNoStockTips) {
            ((Image)buttonItem.image).sprite = btnBgEnable;
            buttonItem.interactable = true;
        } else if(visibleLvRequire || visibleReachOwnLimit) {
            ((Image)buttonItem.image).sprite = spriteDisableBg;
            buttonItem.interactable = false;
        }  else if(!visiblePrice && !visibleNoStockTips && !visibleLvRequire && !visibleReachOwnLimit) {
            ((Image)buttonItem.image).sprite = btnBgEnable;
            buttonItem.interactable = true;
        }

        // "S_Chinese" gets the simplified-Chinese badge sprite. Other languages containing
        // "Chinese" keep whatever sprite the image already has, and every other language gets the
        // English sprite.
        if(Localization.language.Contains("Chinese")) {
            if(Localization.language == "S_Chinese") {
                imageLimitTime.sprite = spriteLimitTimeSC;
            }
        } else {
            imageLimitTime.sprite = spriteLimitTimeEN;
        }

        priceContent.gameObject.SetActive(visiblePrice);
        unlockLvContent.gameObject.SetActive(visibleLvRequire);
        textReason.gameObject.SetActive(visibleReachOwnLimit);
        stockContent.gameObject.SetActive(visibleNoStockTips);
        imageNew.gameObject.SetActive(visibleNew);
        imageHot.gameObject.SetActive(visibleHot);
        imageUpgrade.gameObject.SetActive(visibleBorderUpgrade);
        imageLimitTime.gameObject.SetActive(visibleImageTime);
        imageDropItem.gameObject.SetActive(visibleDropItem);
        skeletonGraphic.gameObject.SetActive(visibleSkeleton);
        uiCharacterGO.SetActive(visibleUICharacter);
        // The item image is hidden while a character or skeleton shows, and shown again otherwise.
        if(visibleSkeleton || visibleUICharacter) {
            imageItem.enabled = false;
        } else {
            imageItem.enabled = true;
        }

        RefreshPrice();
    }

    /// <summary>
    /// Does nothing when no callback is attached. `canBuy` is not checked here, so any purchase
    /// gating is left to the handler.
    /// </summary>
    public void OnButtonClicked() {
        if(callback != null) {
            callback(this);
        }
    }

    /// <summary>
    /// Compares the balance of the current price currency against `_price`, with equality counting
    /// as affordable. Example: a cost of 100 coins with exactly 100 coins gives `canBuy` true. A
    /// currency type without a case leaves `canBuy` at its previous value.
    /// </summary>
    void RefreshPrice() {
        switch(_priceType) {
            case CurrencyData.Type.kCoin: {
                canBuy = Singleton<GameDataManager>.Instance.userData.coin >= _price;
                break; }
            case CurrencyData.Type.kRealCoin: {
                canBuy = Singleton<GameDataManager>.Instance.userData.realCoin >= _price;
                break; }
            case CurrencyData.Type.kCoupon1: {
                canBuy = Singleton<GameDataManager>.Instance.userData.coupon1 >= _price;
                break; }
            case CurrencyData.Type.kCoupon2: {
                canBuy = Singleton<GameDataManager>.Instance.userData.coupon2 >= _price;
                break; }
            case CurrencyData.Type.kCoupon3: {
                canBuy = Singleton<GameDataManager>.Instance.userData.coupon3 >= _price;
                break; }
        }
        // Unaffordable prices turn red; affordable ones use the fixed RGB color (103, 46, 22).
        textPrice.color = canBuy ? new Color(103f/255,46f/255,22f/255) : Color.red;
    }
}
