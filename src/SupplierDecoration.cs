/*
 * Runs the supplier station on the map. In Update it checks whether any supplier instance's
 * production has reached its collect time by server time; if so, it spawns one collect bubble,
 * offset according to the facing direction. Clicking the station or the bubble opens SupplierPage,
 * and while that page is open the checks pause. Staff positions are rebuilt from the model's named
 * child transforms whenever the station moves. Handlers are registered on each supplier instance's
 * production callback and on the edit-mode event, and removed again in OnDestroy.
 */
using System;
using System.Collections.Generic;
using SolneNo.UI_Page;
using SolneNo.Localization;

using UnityEngine;

public class SupplierDecoration : Decoration {
    

    /// <summary>
    /// Set when SupplierPage opens and cleared by its close callback; Update does nothing while it
    /// is set.
    /// </summary>
    private bool isOpeningPage = false;
    private CollectItem collectItem;

    private List<StaffPosition> staffPositionList = new List<StaffPosition>();

    protected override void Awake() {
        base.Awake();
        SimpleBroadcastEvent.eventOnSetEditMode += OnSetEditMode;

        this.instanceId = -2;
    }

    public void Init(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.None) {
        base.Init(_x, _y, _dir, true, true);

        this.movable = true;
        this.storable = false;
        // Only supplier instances present in the list when Init runs are subscribed; OnDestroy
        // removes the handler from the same list.
        foreach (SupplierInstanceData supplierInstance in GameDataManager.Instance.userData.listSupplierInstance)
        {
            supplierInstance.itemUpdateCallback += this.OnProductionUpdated;
        }
    }

    private void OnDestroy() {
       
        // Guards against GameDataManager already being gone when this object is destroyed during
        // teardown.
        if (GameDataManager.Instance != null) {
            foreach (SupplierInstanceData supplierInstance in GameDataManager.Instance.userData.listSupplierInstance) {
                if (supplierInstance.itemUpdateCallback != null) {
                    supplierInstance.itemUpdateCallback -= this.OnProductionUpdated;
                }
               
            }
        }
        SimpleBroadcastEvent.eventOnSetEditMode -= OnSetEditMode;
    }

    public override void SetPosition(int newX, int newY, DecorationDirection newDirection)
    {
        base.SetPosition(newX, newY, newDirection);

        this.SetStaffPositionList();
    }

    /// <summary>
    /// Scans each cell (x,y) of the model for a child named "x,y" and adds a StaffPosition for each
    /// of its children whose name contains "Staff". For example, child "1,0" holding
    /// "Staff_LeftTop" gives offset (1,0) facing LeftTop. The text after "Staff_" must be a
    /// DecorationDirection name, or Enum.Parse throws.
    /// </summary>
    private void SetStaffPositionList()
    {
        // Cleared first, so each move rebuilds the list and all availability flags reset to true.
        this.staffPositionList.Clear();
        
        for (int x = 0; x < Mathf.RoundToInt(this.mainIsoObj.sizeX); x++)
        {
            for (int y = 0; y < Mathf.RoundToInt(this.mainIsoObj.sizeY); y++)
            {
                Transform child = this.mainIsoObj.transform.FindChildRecursively(x + "," + y);
                if (child != null)
                {
                    foreach (Transform c in child)
                    {
                        if (c.name.Contains("Staff"))
                        {
                            string pos = c.name.Replace("Staff_", string.Empty);
                            this.staffPositionList.Add(new StaffPosition(x, y, (DecorationDirection)Enum.Parse(typeof(DecorationDirection), pos), this));
                        }
                    }
                }
            }
        }
    }

    public List<StaffPosition> GetStaffPositionList() {
        return  this.staffPositionList;
    }

    /// <summary>
    /// Returns the first free spot in scan order, or null when every spot is taken.
    /// </summary>
    public StaffPosition GetAvaiableStaffPosition() {
        foreach (StaffPosition node in this.staffPositionList) {
            if (node.available) {
                return node;
            }
        }
        return null;
    }

    public Node GetAvailableStaffWalkNode()
    {
        // Neighbours of all spots are pooled, so a cell next to two spots can appear twice; Find
        // returns the first cell whose grid map index is 0, or null.
        List<Node> possibleNodes = new List<Node>();
        foreach (StaffPosition node in this.staffPositionList) {
            List<Node> nodes = mapController.GetNeighboursNode(new Node(node.mapX, node.mapY));
            possibleNodes.AddRange(nodes);
        }

        Node n = possibleNodes.Find(node => mapController.GetGridMapIndex(node.x, node.y) == 0 );

        if (n != null) {
            return n;
        }
        return null;
    }

    protected override void Update() {
        // Tutorial step 2 suspends the readiness check entirely.
        if (Singleton<TutorialManager>.Instance.IsTutorial() &&
            (Singleton<TutorialManager>.Instance.tutorialStep == 2)) {
            return;
        }

        if (this.stopCheck || this.mapController.isVisitScene || this.mapController.isEditMode ||
            this.collectItem != null || this.isOpeningPage) {
            return;
        }

        bool normalState = false, readyState = false;

        // Ready means at least one supplier has production data whose collectTime is at or before
        // the current server time.
        if (GameDataManager.Instance.userData.listSupplierInstance.Exists(si => si.productionData != null &&
                     GameDataManager.Instance.serverTime >= si.productionData.collectTime)) {

            this.collectItem = Instantiate((GameObject)AssetManager.Instance.GetObjectByName("CollectItem")).GetComponent<CollectItem>();
            this.collectItem.transform.SetParent(this.mapController.mainScene.inGameItemContainer, false);
            this.collectItem.SetCallback(OnCollect);
            this.collectItem.parentTransform = this.mainIsoObj.transform;
            // Moved to the front of the container's children, so it is drawn before (beneath)
            // later in-game items.
            this.collectItem.transform.SetAsFirstSibling();
            
            // Per-direction bubble offsets; SetDirection holds the same table and the two must
            // match.
            switch (this.currentDirection) {
                case DecorationDirection.LeftBottom:
                    this.collectItem.deltaPosition = new Vector3(-12, 54, 0);
                    break;
                case DecorationDirection.LeftTop:
                    this.collectItem.deltaPosition = new Vector3(20, 49, 0);
                    break;
                case DecorationDirection.RightTop:
                    this.collectItem.deltaPosition = new Vector3(-20, 55, 0);
                    break;
                case DecorationDirection.RightBottom:
                    this.collectItem.deltaPosition = new Vector3(12, 53, 0);
                    break;
            }

            this.mapController.mainScene.UpdateInGameItemPosition(Camera.main);

            // Plays once as the bubble appears, because a non-null collectItem blocks the check on
            // later frames.
            DessertAudio.Instance.PlaySound("sound_31");

            readyState = true;

        } else {
            normalState = true;
        }

        // Resolves to Finish only when production is ready and the station is not in edit mode;
        // every other case gives Waiting.
        SetAnimatiorState((normalState && !this.isEditMode) ? AnimatorState.Waiting : (readyState && !this.isEditMode) ? AnimatorState.Finish : AnimatorState.Waiting);
    }

    /// <summary>
    /// Rotating while a bubble is shown moves the bubble to the new direction's offset.
    /// </summary>
    public override void SetDirection(DecorationDirection newDirection)
    {
        base.SetDirection(newDirection);

        if (this.collectItem != null)
        {
            switch (this.currentDirection)
            {
                case DecorationDirection.LeftBottom:
                    this.collectItem.deltaPosition = new Vector3(-12, 54, 0);
                    break;
                case DecorationDirection.LeftTop:
                    this.collectItem.deltaPosition = new Vector3(20, 49, 0);
                    break;
                case DecorationDirection.RightTop:
                    this.collectItem.deltaPosition = new Vector3(-20, 55, 0);
                    break;
                case DecorationDirection.RightBottom:
                    this.collectItem.deltaPosition = new Vector3(12, 53, 0);
                    break;
            }
        }
    }

    public override void OnClick() {
        base.OnClick();

        // During the tutorial, clicks are ignored for steps below 4, except step 2.
        if (Singleton<TutorialManager>.Instance.IsTutorial() &&
            (Singleton<TutorialManager>.Instance.tutorialStep < 4 && Singleton<TutorialManager>.Instance.tutorialStep != 2)) {
            return;
        }

        if (!this.mapController.isEditMode) {

            //sound effect
            if (this.soundName.Length > 0) {
                DessertAudio.Instance.PlaySound(this.soundName);
            }

            var _page = this.mapController.mainScene.OpenPage(PageManager.pageResourcesPath + "SupplierPage", PageTransitionAniType.PlayTogether) as SupplierPage;

            // The close callback clears isOpeningPage, which lets Update resume its checks.
            _page.closePageCallback += this.OnClosePage;

            this.isOpeningPage = true;
        }
    }

    public void OnClosePage(SupplierPage page)
    {
        page.closePageCallback -= this.OnClosePage;

        this.isOpeningPage = false;
    }

    /// <summary>
    /// Clearing the bubble and stopCheck lets Update spawn a new bubble after the page closes; the
    /// click then opens SupplierPage.
    /// </summary>
    public void OnCollect(CollectItem _collectItem) {
        if (this.collectItem != null) {
            Destroy(this.collectItem.gameObject);
        }
        this.collectItem = null;

        this.stopCheck = false;
        OnClick();
    }

    public void OnProductionUpdated() {
         // When no supplier has production data left, any shown bubble is removed.
         if (!GameDataManager.Instance.userData.listSupplierInstance.Exists(si => si.productionData != null)) {
            this.stopCheck = true;
            if (this.collectItem != null) {
                Destroy(this.collectItem.gameObject);
            }
            this.collectItem = null;
        }
        this.stopCheck = false;

    }

    /// <summary>
    /// The bubble is hidden in edit mode and shown again on exit; entering edit mode also frees
    /// every staff position.
    /// </summary>
    private void OnSetEditMode(bool edit) {
        if (this.collectItem != null) {
            this.collectItem.gameObject.SetActive(!edit);
        }

        if (edit) {
            foreach (StaffPosition node in this.staffPositionList) {
                node.available = true;
            }
        }
    }
}
