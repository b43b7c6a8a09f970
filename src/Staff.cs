/*
 * Runs one staff member who serves seated customers and shows collectable skill drops. NextMove
 * advances currentStatus to the next StaffStatus value. The walk states start a walk to the
 * customer's table or back to counterNode. Serve spends one item from inventory, credits coins and
 * sets a 0.5 s timer, which Update counts down in unscaled time before calling NextMove again.
 * ServeCustomer must assign servingCustomer before the walk state is reached, or the staff drops
 * back to Idle. Separately, Update spawns at most one CollectItem bubble for a due skill drop, and
 * OnClick collects it through the server request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneNo.Audio;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class Staff : Unit
{
    private StaffInstanceData staffInstance;
    private StaffStatus currentStatus;
    private Customer servingCustomer;
    /// <summary>
    /// Pending-timer length in seconds; -1 means no timed action is waiting, so Update skips the
    /// countdown.
    /// </summary>
    private float actionTime = -1;

    /// <summary>
    /// Unscaled seconds accumulated toward actionTime; reset to 0 when the timer fires.
    /// </summary>
    private float deltaTime;

    private Node startWalkNode;
    /// <summary>
    /// Grid node at the spawn position from Init; WalkToCounter walks back to it.
    /// </summary>
    private Node counterNode;

    /// <summary>
    /// Facing restored by Idle; Init overwrites it with the spawn direction.
    /// </summary>
    private DecorationDirection defaultDirection = DecorationDirection.LeftTop;


    public bool isFree
    {
        get {
            return this.currentStatus == StaffStatus.Idle;
        }
    }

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

        // The elapsed check runs before the increment, so NextMove fires on the first frame after
        // the total reaches actionTime. At 60 fps a 0.5 s timer fires after about 31 frames.
        // Unscaled time keeps the timer running when Time.timeScale is changed.
        if (this.actionTime != -1) {
            if (this.deltaTime >= this.actionTime) {
                this.actionTime = -1;
                this.deltaTime = 0;
                NextMove();
            } else {
                this.deltaTime += Time.unscaledDeltaTime;
            }
        }

        // Only one bubble may exist at a time. While collectItem is non-null, even if deactivated,
        // no new drop is spawned. Drops are also skipped in a visited map.
        if (this.staffInstance != null && mapController.isVisitScene == false && this.collectItem == null)
        {
            #region "Check collect item"
            if (this.staffInstance.dropItemDic.Count > 0) {
                // dropItemDic maps a skill index to the server time when that skill's drop becomes
                // collectable. The first due entry is shown, and the break leaves the rest for
                // later frames.
                foreach (KeyValuePair<int, int> dropItem in this.staffInstance.dropItemDic) {
                   
                    int index = dropItem.Key;

                    int nextCollectTime = dropItem.Value;

                    if (GameDataManager.Instance.serverTime >= nextCollectTime) {

                        // The same key indexes the staff's skill table, and OnClick later sends it
                        // to the server as "index".
                        StaffSkillData staffSkillData = this.staffInstance.staff.skillDataDic[index];

                        this.collectItem = Instantiate(AssetManager.Instance.GetObjectByName("CollectItem") as GameObject).GetComponent<CollectItem>();

                        this.collectItem.UpdateContent(staffSkillData, null);
                        this.collectItem.amount = staffSkillData.value;
                        this.collectItem.skillIndex = index;
                        // The worldPositionStays argument of false keeps the prefab's local layout
                        // under the UI container. The bubble is anchored to this unit's iso
                        // object, 65 units up, and positions are refreshed at once against the
                        // main camera.
                        this.collectItem.transform.SetParent(this.mapController.mainScene.inGameItemContainer, false);
                        this.collectItem.parentTransform = this.mainIsoObj.transform;
                        this.collectItem.deltaPosition = new Vector3(0, 65, 0);
                        this.collectItem.SetCallback(OnClickCollectItem);
                        this.mapController.mainScene.UpdateInGameItemPosition(Camera.main);
                        break;
                    }

                }
            }
            #endregion
        }

    }

    #region "Init"
    public void Init (int _x, int _y, DecorationDirection _dir, Node _startWalkNode,
                    UnitController _unitController, StaffInstanceData _staffInstance)
    {

        base.Init(_x, _y, _staffInstance.staffId, _staffInstance.equippedClothId, _unitController);
        this.staffInstance = _staffInstance;
        // Stored speed is scaled by 1/1000, so a data value of 1500 gives a walk speed of 1.5.
        this.speed = this.staffInstance.staff.speed / 1000f;

        this.counterNode = mapController.gridMap[_x, _y];
        ChangeDirection(_dir);
        this.defaultDirection = _dir;

    }
    #endregion

    #region "NextMove"
    public override void NextMove () {
        base.NextMove();

        // Enum.GetValues returns values sorted, so Last() is the highest StaffStatus. Once that
        // status is reached, the next call returns to Idle instead of incrementing.
        if (this.currentStatus != Enum.GetValues(typeof(StaffStatus)).Cast<StaffStatus>().Last())
        {

            // Relies on StaffStatus values being consecutive integers in the order the cases below
            // are meant to run.
            this.currentStatus = (StaffStatus)(((int)this.currentStatus) + 1);


            switch (this.currentStatus) {
                #region "WalkToTable"
                case StaffStatus.WalkToCustomer:

                
                    // The walk prefers a free serve node next to the table. If none is free, it
                    // walks to a node at the table's own position.
                    Table targetEatTable = this.servingCustomer != null ? this.servingCustomer.targetChair.GetTable() : null;

                    if (this.servingCustomer != null)
                    {
                        Node targetNode = this.servingCustomer.targetChair.GetTable().GetAvailableServeNode();
                        if (targetNode != null) {
                            this.StartWalk(targetNode);
                        } else if (targetEatTable != null) {
                            this.StartWalk(new Node(targetEatTable.posX, targetEatTable.posY));
                        }
                    } else {
                        Idle();
                    }
                    break;

                #endregion

                #region "Serve"
                // Reached after the walk to the customer finishes. Without a customer or table,
                // the staff resets to Idle instead of serving.
                case StaffStatus.Serve:
                    Table table = this.servingCustomer != null ? this.servingCustomer.targetChair.GetTable() : null;
                    if (this.servingCustomer != null && table != null) {

                        DecorationDirection dir = GetDirection(new Vector3(this.posX, this.posY), new Vector3(table.posX, table.posY));
                        ChangeDirection(dir);

                        this.aStatus = AnimationStatus.Serve;
                        this.needChangeAnimation = true;
                        // Arms the Update timer, so the following status starts 0.5 s after the
                        // serve animation begins.
                        this.actionTime = 0.5f;

                        
                        List<ItemInstanceData> itemListInStorage = GameDataManager.Instance.userData.GetInventoryItemInstanceWithoutStorage();
                        // Random.Range with ints excludes the upper bound, so the index runs from
                        // 0 to Count - 1. One unit of the chosen item is consumed, and the
                        // controller's count of customers still needing food drops by one.
                        int servingIndex = UnityEngine.Random.Range(0, itemListInStorage.Count);
                        itemListInStorage[servingIndex].amount--;
                        this.unitController.needFoodCustomerCount--;




                        ItemData servingItem = itemListInStorage[servingIndex].item;
                        RecipeData recipeData = GameDataManager.Instance.GetRecipeDataByProduceItemId(servingItem.id);
                        RecipeInstanceData recipeInstance = GameDataManager.Instance.userData.GetRecipeInstanceDataById(recipeData.id);

                        // Coins are the skill-adjusted item price times the recipe-level
                        // multiplier, rounded. For example, a price adjusted to 110 with a
                        // multiplier of 1.5 earns 165 coins.
                        int earnedCoin = Mathf.RoundToInt( GameDataManager.Instance.userData.GetAfterSkillEarnCoin(servingItem.price) *
                                                 GameDataManager.Instance.GetReciptLevelIncomeMultiplyByIndex(recipeInstance.level));

                        GameDataManager.Instance.userData.coin += earnedCoin;
                        GameDataManager.Instance.userData.AddRealTimeSoldItem(itemListInStorage[servingIndex].item.id, 1);
                        SimpleBroadcastEvent.UserDataUpdated(GameDataManager.Instance.userData);

                        //Check sold out
                        this.mapController.mainScene.CheckSoldOut();

                        Vector3 pos = table.mainIsoObj.transform.position;
                        pos += new Vector3(0, 35, 0);
                        //get screen position
                        Vector2 viewportPos = Camera.main.WorldToViewportPoint(pos);

                        // Converts the viewport point (0 to 1) to canvas coordinates centred on
                        // the canvas. For a canvas 1080 wide, viewport x 0.75 gives 0.75 × 1080 −
                        // 540 = 270.
                        float scene_x = viewportPos.x * this.mapController.mainScene.rtCanvas.sizeDelta.x - this.mapController.mainScene.rtCanvas.sizeDelta.x * 0.5f;
                        float scene_y = viewportPos.y * this.mapController.mainScene.rtCanvas.sizeDelta.y - this.mapController.mainScene.rtCanvas.sizeDelta.y * 0.5f;

                        // get distance from camera to canvas
                        float depth = this.mapController.mainScene.rtCanvas.transform.position.z;

                        // The coin icon flies from the table position to the coin counter, and the
                        // displayed amount is earnedCoin.
                        this.mapController.mainScene.PlayReceiveCurrencyAnimation(CurrencyData.GetSpriteByType(CurrencyData.Type.kCoin),
                                                                  new Vector3(scene_x, scene_y, depth), this.mapController.mainScene.imageCoin.rectTransform.position, 
                                                                   earnedCoin,
                                                                   AudioManager.Instance.LoadAudioClip("AudioClips/SFX/sound_6"), true);

                        this.servingCustomer.targetChair.GetTable().SetRecipeSprite(itemListInStorage[servingIndex].item.spriteIcon);

                        //inform unit controller
                        this.unitController.StaffServeFinish(this.servingCustomer);
                        this.servingCustomer = null;
                    } else {
                        Idle();
                    }
                    break;
                #endregion


                #region "WalkToCounter"
                // WalkToCounter returns to the Init position. The status after it is handled by
                // the Last() check.
                case StaffStatus.WalkToCounter:
                    this.StartWalk(this.counterNode);
                    break;
                #endregion

                default:
                    break;
            }

        } else {
            Idle();
        }
    }

    /// <summary>
    /// Resets facing, status and animation together. needChangeAnimation makes the base Unit apply
    /// aStatus.
    /// </summary>
    private void Idle() {
        
        ChangeDirection(this.defaultDirection);

        this.currentStatus = StaffStatus.Idle;
        this.aStatus = AnimationStatus.Idle;
        this.needChangeAnimation = true;
    }
    #endregion

    /// <summary>
    /// Only stores the target. The status change that starts the walk comes through NextMove.
    /// </summary>
    public void ServeCustomer(Customer customer) {
        this.servingCustomer = customer;
    }

    public void OnClickCollectItem(CollectItem _collectitem) {
       OnClick();
    }

    /// <summary>
    /// Clicks with no bubble present do nothing.
    /// </summary>
    public void OnClick() {
        if (this.collectItem != null) {

           if(this.collectItem.staffSkillData != null) {
                // Only the three drop skill types are collected here. Any other skill type leaves
                // the bubble in place.
                if(this.collectItem.staffSkillData.skillType == StaffSkillData.SkillType.kDropFriendPoint ||
                   this.collectItem.staffSkillData.skillType == StaffSkillData.SkillType.kDropCoin ||
                   this.collectItem.staffSkillData.skillType == StaffSkillData.SkillType.kDropExp) {
                    Dictionary<string, string> param = new Dictionary<string, string>();

                    param.Add("staff_instance_id", this.staffInstance.id.ToString());

                    param.Add("index", this.collectItem.skillIndex.ToString());

                    // Sends this staff instance's id and the dictionary key taken from dropItemDic
                    // in Update.
                    Singleton<DessertRequest>.Instance.CallAPI(DessertURL.STAFF_COLLECT, param, this.mapController.mainScene);


                    // Each drop type picks its own target icon on the HUD and its own sound. The
                    // first clip loaded above is kept only if no case matches.
                    Vector3 destination = Vector3.zero;

                    AudioClip overrideClip = AudioManager.Instance.LoadAudioClip("AudioClips/SFX/sound_6");

                    switch(this.collectItem.staffSkillData.skillType) {
                        case StaffSkillData.SkillType.kDropFriendPoint:
                            destination = this.mapController.mainScene.imageFriendPoint.rectTransform.position;
                            overrideClip = AudioManager.Instance.LoadAudioClip("AudioClips/SFX/sound_11");
                            break;

                        case StaffSkillData.SkillType.kDropCoin:
                            destination = this.mapController.mainScene.imageCoin.rectTransform.position;
                            overrideClip = AudioManager.Instance.LoadAudioClip("AudioClips/SFX/sound_8");
                            break;

                        case StaffSkillData.SkillType.kDropExp:
                            destination = this.mapController.mainScene.imageExp.rectTransform.position;
                            overrideClip = AudioManager.Instance.LoadAudioClip("AudioClips/SFX/sound_9");
                            break;
                    }

                    //sound effect
                    DessertAudio.Instance.PlayDefualtButtonClickSound();

                    this.mapController.mainScene.PlayCollectItemAnimation(this.collectItem, destination, 50, overrideClip);
                    // The bubble is hidden but not destroyed or cleared. collectItem stays
                    // non-null, so Update spawns no further drop until it is cleared, for example
                    // by UpdateStaffInstance.
                    this.collectItem.gameObject.SetActive(false);

                }
            } else {
                // A bubble without skill data is handled through the friend scene's helpStaff
                // call, then destroyed and cleared.
                this.mapController.friendMainScene.helpStaff();

                //sound effect
                DessertAudio.Instance.PlayDefualtButtonClickSound();

                Destroy(this.collectItem.gameObject);
                this.collectItem = null;
            }

        }
    }

    public void UpdateStaffInstance() {
        // Re-fetches this instance by id from the user data and recomputes speed from it. The
        // bubble is then dropped so Update can rebuild it from the refreshed drop times.
        this.staffInstance = GameDataManager.Instance.userData.GetStaffInstanceById(staffInstance.id);
        this.speed = this.staffInstance.staff.speed / 1000f;
        if (this.collectItem != null) {
            Destroy(this.collectItem.gameObject);
            this.collectItem = null;
        }
    }

    public void AddCollectFriendPoint() {
        // Builds a one-point friend-point bubble in the friend scene's container, anchored like
        // the skill-drop bubble. A click on it goes through OnClick, where the path taken depends
        // on whether the bubble carries skill data.
        this.collectItem = Instantiate(AssetManager.Instance.GetObjectByName("CollectItem") as GameObject).GetComponent<CollectItem>();

        var currencyData = CurrencyData.GetSpriteByType(CurrencyData.Type.kFriendPoint);

        this.collectItem.UpdateContent(currencyData, null);
        this.collectItem.amount = 1;
        this.collectItem.transform.SetParent(this.mapController.friendMainScene.inGameItemContainer, false);
        this.collectItem.parentTransform = this.mainIsoObj.transform;
        this.collectItem.deltaPosition = new Vector3(0, 65, 0);
        this.collectItem.SetCallback(OnClickCollectItem);
        this.mapController.friendMainScene.UpdateInGameItemPosition(Camera.main);
    }


}
