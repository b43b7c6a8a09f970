/// <summary>
/// Keeps a table decoration's recipe sprite, a timed dirty state, a linked chair and a serve spot
/// in step with play. Init and SetPosition both end in Setup, which finds the recipe renderer among
/// the table's cell children. SetFinishFood clears the recipe sprite and starts the dirty
/// countdown; Update runs it down and calls CleanTable when it reaches zero, and a click cleans a
/// dirty table at once. Awake subscribes to the edit-mode broadcast and OnDestroy unsubscribes, so
/// entering edit mode clears the recipe sprite.
/// </summary>
public class Table : Decoration {
    private Chair _chair;
    public UnityEngine.SpriteRenderer recipe;
    /// <summary>
    /// Seconds a table stays dirty after SetFinishFood; with the default 5 and 60 frames per
    /// second, Update clears it after about 300 frames.
    /// </summary>
    public float dirtyDuration = 5f;
    public bool isDirty;
    public float dirtyTimer;
    protected override void Awake() {
        base.Awake();
        SimpleBroadcastEvent.eventOnSetEditMode += new SimpleBroadcastEvent.OnSetEditMode(OnSetEditMode);
    }
    protected override void Update() {
        base.Update();
        if (isDirty) {
            // Counts down in real frame time, so the dirty period does not depend on frame rate.
            dirtyTimer -= UnityEngine.Time.deltaTime;
            if (dirtyTimer <= 0f) {
                CleanTable();
                return;
            }
        }
    }
    private void OnDestroy() {
        // A fresh delegate over the same method compares equal to the one added in Awake, so this
        // removes that subscription.
        SimpleBroadcastEvent.eventOnSetEditMode -= new SimpleBroadcastEvent.OnSetEditMode(OnSetEditMode);
    }
    public override void Init(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.None, bool m = true, bool s = true) {
        base.Init(_x, _y, _dir, m, s);
        // Looks up the recipe renderer again once the base class has placed the table.
        Setup();
    }
    public override void SetPosition(int newX, int newY, DecorationDirection newDirection) {
        base.SetPosition(newX, newY, newDirection);
        Setup();
    }
    /// <summary>
    /// Visits one child per covered cell, named "x,y" from the rounded size; a 2×1 table checks
    /// "0,0" and "1,0". It searches every renderer under each direct child, so the last one whose
    /// name contains "Recipe" wins. If none matches, recipe keeps its earlier value.
    /// </summary>
    private void Setup() {
        for (int i = 0; i < UnityEngine.Mathf.RoundToInt(this.mainIsoObj.sizeX); i++) {
            for (int j = 0; j < UnityEngine.Mathf.RoundToInt(this.mainIsoObj.sizeY); j++) {
                UnityEngine.Transform coorTransform = TransformFindChildExtension.FindChildRecursively(this.mainIsoObj.transform, i + "," + j);
                foreach (UnityEngine.Transform transform in coorTransform) {
                    foreach (UnityEngine.SpriteRenderer spr in transform.GetComponentsInChildren<UnityEngine.SpriteRenderer>()) {
                        if (spr.name.Contains("Recipe")) {
                            this.recipe = spr;
                        }
                    }
                }
            }
        }
    }
    public void SetChair(Chair newChair) {
        this._chair = newChair;
    }
    public Chair GetChair() {
        return this._chair;
    }
    /// <summary>
    /// Returns the first walkable neighbour of the table's cell from which at least one supplier
    /// staff position is walkable and every staff-position decoration stays walkable. Order follows
    /// GetNeighboursNode's list; returns null when no neighbour passes both checks.
    /// </summary>
    public Node GetAvailableServeNode() {
        System.Collections.Generic.List<Node> neighbours = this.mapController.GetNeighboursNode(new Node(this.posX, this.posY), null).FindAll(delegate (Node node) {
            return node.walkable;
        });
        System.Collections.Generic.List<StaffPosDecoration> staffPosDecos = this.mapController.GetStaffPosDecoList();
        foreach (Node serveNode in neighbours) {
            bool reachesSupplier = false;
            bool keepsStaffPositions = true;
            foreach (StaffPosition staffPosition in this.mapController.supplierDecoration.GetStaffPositionList()) {
                if (this.mapController.CheckCanWalk(new Node(staffPosition.mapX, staffPosition.mapY), serveNode)) {
                    reachesSupplier = true;
                }
            }
            foreach (StaffPosDecoration staffPosDecoration in staffPosDecos) {
                if (!this.mapController.CheckCanWalk(new Node(staffPosDecoration.staffPosition.mapX, staffPosDecoration.staffPosition.mapY), serveNode)) {
                    keepsStaffPositions = false;
                }
            }
            if (reachesSupplier && keepsStaffPositions) {
                return serveNode;
            }
        }
        return null;
    }
    public void SetRecipeSprite(UnityEngine.Sprite sprite) {
        if (this.recipe != null) {
            this.recipe.sprite = sprite;
        }
    }
    public void SetFinishFood() {
        if (this.recipe != null) {
            this.recipe.sprite = null;
        }
        // Setting both fields here restarts the countdown from the full duration, even if the
        // table was already dirty.
        this.dirtyTimer = this.dirtyDuration;
        this.isDirty = true;
    }
    public void CleanTable() {
        // A clean table is left as it is, so repeated calls and the Update path cannot clear a
        // recipe set after cleaning.
        if (!this.isDirty) {
            return;
        }
        if (this.recipe != null) {
            this.recipe.sprite = null;
        }
        this.dirtyTimer = 0f;
        this.isDirty = false;
    }
    private void OnSetEditMode(bool edit) {
        if (edit) {
            this.recipe.sprite = null;
        }
    }
    public override void OnClick() {
        base.OnClick();
        // A click only does something extra on a dirty table; clean tables just get the base click
        // behaviour.
        if (this.isDirty) {
            this.CleanTable();
        }
    }
}
