/*
 * Drives a supplier character who arrives carrying a production delivery and waits to be
 * collected. Init attaches a collider and a bubble showing the production; this bubble lets clicks
 * pass through. WalkToWait and Leave each build a straight path of unit steps along x and start
 * the FollowPathWalk coroutine. NextMove moves SupplierUnitStatus to the next value; at Wait it
 * switches to the idle animation, and past the last value it destroys the object. OnClick collects
 * the delivery only if the fridge can hold it, and otherwise opens a redirect popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IsoTools.Physics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using SolneNo.Audio;
using SolneNo.UI_Page;
using SolneNo.Localization;

public class SupplierUnit : Unit
{

    private ProductionData _productionData;
    public ProductionData productionData {
        get {
            return this._productionData;
        }
    }

    private SupplierUnitStatus currentStatus;

    protected override void Awake () {
        base.Awake();
    }

    protected override void Start () {
        base.Start();
    }

    protected override void Update() {
        if (this.freeze) {
            return;
        }

        base.Update();
    }
    public void Init (int _x, int _y, int _headId, int _bodyId, UnitController _unitController, ProductionData _productionData)
    {

        base.Init(_x, _y, _headId, _bodyId, _unitController);
        IsoBoxCollider _collider = this.gameObject.AddComponent<IsoBoxCollider>();

        // Gives the unit a clickable box in iso space of 1 × 1 × 2.5, offset by one unit on each
        // axis.
        _collider.size = new Vector3(1f, 1f, 2.5f);

        _collider.offset = new Vector3(1f, 1f, 1f);

        this.collectItem = Instantiate((GameObject)AssetManager.Instance.GetObjectByName("CollectItem")).GetComponent<CollectItem>();
        this.collectItem.transform.SetParent(this.mapController.mainScene.inGameItemContainer, false);
        this.collectItem.UpdateContent(_productionData, null);
        this.collectItem.parentTransform = this.mainIsoObj.transform;
        // The bubble does not block raycasts, so clicks reach the unit's collider instead.
        this.collectItem.blockRaycast = false;
        this.collectItem.transform.SetAsFirstSibling();
        this.collectItem.deltaPosition = new Vector3(0, 65, 0);
        this.mapController.mainScene.UpdateInGameItemPosition(Camera.main);

        this._productionData = _productionData;

        this.currentStatus = SupplierUnitStatus.Idle;
    }

    public void WalkToWait(int targetX) {
        this.currentStatus = SupplierUnitStatus.WalkToWait;
        // StopCoroutine with a string stops only coroutines started with the same string, which
        // matches the StartCoroutine call below.
        StopCoroutine("FollowPathWalk");
        this.aStatus = AnimationStatus.Walk;
        this.needChangeAnimation = true;


        List<Waypoint> path = new List<Waypoint>();
         // Steps x down by one toward targetX, excluding targetX itself. For example, x 10 and
         // target 7 give waypoints at 10, 9 and 8; if x is already at or below the target, the
         // path is empty.
         for (int i = this.mainObjPosX; i >targetX; i--) {
            //Waypoint（ある地点）を生成・追加
                path.Add (
                    new Waypoint (
                        new Vector3(i, this.mainObjPosY, 0),      //行先
                        DecorationDirection.LeftBottom                        //向き
                    )
                );
            }


        //Waypoint配列を作成・ターゲット追加
        this.pathArray = path.ToArray();

        this.pathIndex = 0;

        StartCoroutine("FollowPathWalk");
    }

    /// <summary>
    /// The bubble and collider are removed first, so the departing unit can no longer be clicked.
    /// </summary>
    public void Leave() {

        if (this.collectItem != null) {
            Destroy(this.collectItem.gameObject);
            this.collectItem = null;
        }


        if (gameObject.GetComponent<IsoBoxCollider>() != null) {
            Destroy(this.gameObject.GetComponent<IsoBoxCollider>());
        }

        this.currentStatus = SupplierUnitStatus.Leave;
        StopCoroutine("FollowPathWalk");
        this.aStatus = AnimationStatus.Walk;
        this.needChangeAnimation = true;


        List<Waypoint> path = new List<Waypoint>();
         // Steps x up by one through 24 inclusive. For example, starting at 20 gives five
         // waypoints, 20 through 24, all facing RightTop.
         for (int i = this.mainObjPosX; i <= 24; i++) {
            //Waypoint（ある地点）を生成・追加
                path.Add (
                    new Waypoint (
                        new Vector3(i, this.mainObjPosY, 0),      //行先
                        DecorationDirection.RightTop                        //向き
                    )
                );
            }


        //Waypoint配列を作成・ターゲット追加
        this.pathArray = path.ToArray();

        this.pathIndex = 0;

        StartCoroutine("FollowPathWalk");
    }

    public override void NextMove()
    {
        base.NextMove();

        // At the highest SupplierUnitStatus value, the next call destroys the unit instead of
        // advancing.
        if (this.currentStatus != Enum.GetValues(typeof(SupplierUnitStatus)).Cast<SupplierUnitStatus>().Last())
        {

            // Depends on SupplierUnitStatus values being consecutive integers in their intended
            // order.
            this.currentStatus = (SupplierUnitStatus)(((int)this.currentStatus) + 1);


            switch (this.currentStatus)
            {

                case SupplierUnitStatus.Wait:
                    this.aStatus = AnimationStatus.Idle;
                    this.needChangeAnimation = true;
                    break;

                default:
                    break;
            }

        } else {
            Destroy(gameObject);
        }
    }




    public void OnClick() {
        if (mapController.isEditMode == false) {


            int itemCountInFridge = GameDataManager.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kFridge);

            // Collection happens only if the delivery fits. For example, 18 items in the fridge
            // plus 3 delivered against a maximum of 20 gives 21, which opens the popup instead.
            if (itemCountInFridge + this.collectItem.productionData.amount <= GameDataManager.Instance.userData.GetMaxSizeForStorageType(ItemData.StorageType.kFridge)) {

                 //update user data
                 Dictionary<string, string> param = new Dictionary<string, string>();

                 // The request sends no parameters.
                 Singleton<DessertRequest>.Instance.CallAPI(DessertURL.SUPPLIER_COLLECT_API, param, this.mapController.mainScene);

                //arm collect animation
                this.mapController.mainScene.PlayCollectItemAnimation(this.collectItem, this.mapController.mainScene.csFridge.rectTransform.position + new Vector3(120, 0, 0), 100,
                                                                      AudioManager.Instance.LoadAudioClip("AudioClips/SFX/sound_6"));

                //update slidebar
                this.mapController.mainScene.PlaySupplierBarSlideAnimation(itemCountInFridge, 
                                                                           itemCountInFridge + this.collectItem.productionData.amount, 
                                                                           GameDataManager.Instance.userData.GetMaxSizeForStorageType(ItemData.StorageType.kFridge));
                // The unit walks off and is removed from the controller; NextMove destroys the
                // object later.
                Leave();
                this.unitController.RemoveSupplierUnit(this);

            } else {
                PopupRedirect popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect",0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
                popup.title = string.Format(Localization.Get("lblFullTitle"), Localization.Get("lblFridge"));
                popup.message = string.Format(Localization.Get("lblFullMsg"), Localization.Get("lblFridge"));
                popup.redirectText = Localization.Get("btnRedirect_Chinese");
                popup.redirectPage = "fridge";
                // The popup's button result is handled by the main scene; redirectPage names the
                // fridge page.
                popup.popupResultButton = this.mapController.mainScene.OnPopupButtonClick;
            }
        }
    }
}
