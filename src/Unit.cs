/// <summary>
/// Moves a two-part Spine character across the isometric grid and keeps its animation and draw
/// order in step with its movement. StartWalk runs an A* search over a copied grid, turns the chain
/// of nodes into waypoints that each carry the facing used to reach them, and starts
/// FollowPathWalk. That coroutine steps toward each waypoint once per fixed update and calls the
/// overridable NextMove at the end. Facing changes only raise needChangeAnimation; Update applies
/// them through ChangeAnimation and recomputes the sorting order each frame. Waypoint pairs a grid
/// position with the facing used on arrival.
/// </summary>
public struct Waypoint {
    public UnityEngine.Vector3 pos;
    public DecorationDirection direction;
    public Waypoint(UnityEngine.Vector3 _pos, DecorationDirection _direction) {
        this.pos = _pos;
        this.direction = _direction;
    }
}
public class Unit : IsoGameObject {
    protected string bodyPath = "Spine/Body/";
    protected string headPath = "Spine/Head/";
    /// <summary>
    /// Suffix for body animations facing a top direction, e.g. "walk(BACK)"; the head uses the
    /// lowercase headBack with stand instead.
    /// </summary>
    protected string back = "(BACK)";
    protected string headBack = "(back)";
    protected string stand = "normal";
    protected string eat = "eat";
    protected string walk = "walk";
    protected string sit = "sit";
    /// <summary>
    /// Serve status plays the Spine animation named "deliver2".
    /// </summary>
    protected string serve = "deliver2";
    protected string happy = "happy";
    /// <summary>
    /// Steps from the first cell after the start through to the target; the start cell itself is
    /// not included.
    /// </summary>
    protected Waypoint[] pathArray;
    protected int pathIndex;
    /// <summary>
    /// Distance per fixed update passed to MoveTowards; at 0.05 a one-cell step takes 20 fixed
    /// steps.
    /// </summary>
    protected float speed = 0.05f;
    protected DecorationDirection direction;
    protected AnimationStatus aStatus;
    protected AnimationStatus lastAStatus;
    /// <summary>
    /// Raised by ChangeDirection and consumed by the next Update, so any number of facing changes
    /// within one frame rebuild the animation once.
    /// </summary>
    protected bool needChangeAnimation;
    protected Spine.Unity.SkeletonAnimation saHead;
    protected Spine.Unity.SkeletonAnimation saBody;
    protected Spine.Unity.Modules.SkeletonPartsRenderer sprHand;
    protected UnityEngine.Rendering.SortingGroup sortingGroup;
    protected CollectItem collectItem;
    protected UnitController unitController;
    protected EmojiItem emojiItem;
    protected TalkDialogItem talkDialogItem;
    protected int maxEmojiCount = 1;
    protected int emojiCount;
    /// <summary>
    /// Either this or playClickAnimation pauses FollowPathWalk in place; the coroutine keeps
    /// yielding and resumes once both are false.
    /// </summary>
    protected bool freeze;
    protected bool playClickAnimation;
    /// <summary>
    /// Becomes the head id in Init and is the key DoTalk uses for staff data and talk lines; it
    /// stays -1 until Init runs.
    /// </summary>
    public int staffId = -1;
    protected override void Awake() {
        base.Awake();
        // The prefab needs children at Body, Body/Head and Body/1 for these lookups.
        this.saHead = ((UnityEngine.Component)base.transform.Find("Body/Head")).GetComponent<Spine.Unity.SkeletonAnimation>();
        this.saBody = ((UnityEngine.Component)base.transform.Find("Body")).GetComponent<Spine.Unity.SkeletonAnimation>();
        this.sprHand = ((UnityEngine.Component)base.transform.Find("Body/1")).GetComponent<Spine.Unity.Modules.SkeletonPartsRenderer>();
        this.sortingGroup = base.GetComponent<UnityEngine.Rendering.SortingGroup>();
    }
    protected virtual void Start() {
    }
    protected virtual void Update() {
        if (this.needChangeAnimation) {
            this.needChangeAnimation = false;
            this.ChangeAnimation();
        }
        // Uses the rounded live position, so the draw order changes as the unit crosses cell
        // boundaries mid-walk.
        this.SetSortingOrder(UnityEngine.Mathf.RoundToInt(this.mainIsoObj.position.x), UnityEngine.Mathf.RoundToInt(this.mainIsoObj.position.y));
    }
    protected virtual void OnDestroy() {
        // These UI items are not parented under the unit, so they are destroyed explicitly here.
        if (this.collectItem != null) {
            UnityEngine.Object.Destroy(this.collectItem.gameObject);
            this.collectItem = null;
        }
        if (this.emojiItem != null) {
            UnityEngine.Object.Destroy(this.emojiItem.gameObject);
            this.emojiItem = null;
        }
        if (this.talkDialogItem != null) {
            UnityEngine.Object.Destroy(this.talkDialogItem.gameObject);
            this.talkDialogItem = null;
        }
    }
    public void Init(int _x, int _y, int _headId, int _bodyId, UnitController _unitController) {
        base.Init(_x, _y);
        this.aStatus = AnimationStatus.Idle;
        // The id is zero-padded to three digits, so head id 7 loads "head007_SkeletonData" from
        // the "spinedata" bundle.
        this.saHead.skeletonDataAsset = (Singleton<AssetManager>.Instance.LoadFromAssetBundle("spinedata", "head" + _headId.ToString("000") + "_SkeletonData", typeof(Spine.Unity.SkeletonDataAsset)) as Spine.Unity.SkeletonDataAsset);
        this.saHead.Initialize(true);
        this.saBody.skeletonDataAsset = (Singleton<AssetManager>.Instance.LoadFromAssetBundle("spinedata", "body" + _bodyId.ToString("000") + "_SkeletonData", typeof(Spine.Unity.SkeletonDataAsset)) as Spine.Unity.SkeletonDataAsset);
        this.saBody.Initialize(true);
        this.unitController = _unitController;
        // Sets the draw order at once rather than waiting for the first Update.
        this.SetSortingOrder(_x, _y);
        this.staffId = _headId;
    }
    /// <summary>
    /// Cells with a larger x + y draw lower; with maxSize 100, cell (3, 5) gets 400 − 32 = 368.
    /// Sitting or eating units are pinned to 1 regardless of cell.
    /// </summary>
    protected override void SetSortingOrder(int newX, int newY) {
        int cellSum = newX + newY;
        int sortingOrder = this.mapController.maxSize * 4 - cellSum * 4;
        if (this.aStatus == AnimationStatus.Sit || this.aStatus == AnimationStatus.Eat) {
            this.sortingGroup.sortingOrder = 1;
            return;
        }
        this.sortingGroup.sortingOrder = sortingOrder;
    }
    public void StartWalk(Node targetNode) {
        // Stopping by name works because StartWalk starts the coroutine by the same string.
        // Without this, a second walk would run beside the first.
        base.StopCoroutine("FollowPathWalk");
        // Snaps a unit that is between cells to its rounded cell, so the search starts from the
        // cell it is actually on.
        this.SetPosition(UnityEngine.Mathf.RoundToInt(this.mainIsoObj.positionX), UnityEngine.Mathf.RoundToInt(this.mainIsoObj.positionY));
        Waypoint[] pathArray = this.PathFinding(this.mapController.gridMap[this.posX, this.posY], targetNode);
        // Only aStatus changes here; the walk animation appears once FollowPathWalk's
        // ChangeDirection raises needChangeAnimation.
        this.aStatus = AnimationStatus.Walk;
        this.pathArray = pathArray;
        this.pathIndex = 0;
        base.StartCoroutine("FollowPathWalk");
    }
    /// <summary>
    /// Runs A* with hCost from GetDistance to the target and skips unwalkable cells. If the target
    /// cannot be reached, it searches again with walkability ignored, so the unit still gets a
    /// route across blocked cells.
    /// </summary>
    private Waypoint[] PathFinding(Node startNode, Node targetNode) {
        // Works on copies of every map node, so the gCost, hCost and parent written during the
        // search never touch the map's own nodes.
        Node[,] grid = new Node[this.mapController.maxX, this.mapController.maxY];
        for (int i = 0; i < this.mapController.maxX; i++) {
            for (int j = 0; j < this.mapController.maxY; j++) {
                grid[i, j] = new Node(this.mapController.GetGridMapNode(i, j));
            }
        }
        bool found = false;
        // The caller's nodes come from the live map; they are swapped for their copies so the
        // reference checks against the target and the parent chain stay within the copied grid.
        startNode = grid[startNode.x, startNode.y];
        targetNode = grid[targetNode.x, targetNode.y];
        Waypoint[] path = new Waypoint[0];
        Heap<Node> heap = new Heap<Node>(this.mapController.maxSize);
        System.Collections.Generic.HashSet<Node> closedSet = new System.Collections.Generic.HashSet<Node>();
        heap.Add(startNode);
        while (heap.Count > 0) {
            Node node = heap.RemoveFirst();
            // A node is final once it leaves the heap; later neighbours skip it through closedSet.
            closedSet.Add(node);
            if (node == targetNode) {
                found = true;
                break;
            }
            foreach (Node neighbour in this.mapController.GetNeighboursNode(node, grid)) {
                if (!neighbour.walkable || closedSet.Contains(neighbour)) {
                    continue;
                }
                int newCost = node.gCost + this.mapController.GetDistance(node, neighbour);
                // A neighbour is updated when it has not been queued yet or when this route is
                // cheaper. UpdateItem then repositions it inside the heap.
                if (newCost < neighbour.gCost || !heap.Contains(neighbour)) {
                    neighbour.gCost = newCost;
                    neighbour.hCost = this.mapController.GetDistance(neighbour, targetNode);
                    neighbour.parent = node;
                    if (!heap.Contains(neighbour)) {
                        heap.Add(neighbour);
                    } else {
                        heap.UpdateItem(neighbour);
                    }
                }
            }
        }
        if (found) {
            path = this.RetracePath(startNode, targetNode);
        } else {
            // The nodes keep their costs from the first pass, but each one is absent from the
            // fresh heap on its first visit, which overwrites its cost and parent.
            heap = new Heap<Node>(this.mapController.maxSize);
            closedSet = new System.Collections.Generic.HashSet<Node>();
            heap.Add(startNode);
            while (heap.Count > 0) {
                Node node = heap.RemoveFirst();
                closedSet.Add(node);
                if (node == targetNode) {
                    found = true;
                    break;
                }
                foreach (Node neighbour in this.mapController.GetNeighboursNode(node, grid)) {
                    // Unlike the first pass, unwalkable neighbours are accepted here.
                    if (closedSet.Contains(neighbour)) {
                        continue;
                    }
                    int newCost = node.gCost + this.mapController.GetDistance(node, neighbour);
                    if (newCost < neighbour.gCost || !heap.Contains(neighbour)) {
                        neighbour.gCost = newCost;
                        neighbour.hCost = this.mapController.GetDistance(neighbour, targetNode);
                        neighbour.parent = node;
                        if (!heap.Contains(neighbour)) {
                            heap.Add(neighbour);
                        } else {
                            heap.UpdateItem(neighbour);
                        }
                    }
                }
            }
            path = this.RetracePath(startNode, targetNode);
        }
        return path;
    }
    /// <summary>
    /// Walks the parent links back from the end to the start, so the list runs target-first and
    /// excludes the start. Reversing it after simplification gives the walking order.
    /// </summary>
    private Waypoint[] RetracePath(Node startNode, Node endNode) {
        System.Collections.Generic.List<Node> list = new System.Collections.Generic.List<Node>();
        for (Node node = endNode; node != startNode; node = node.parent) {
            list.Add(node);
        }
        Waypoint[] waypoints = this.SimplifyPath(list);
        System.Array.Reverse(waypoints);
        return waypoints;
    }
    private Waypoint[] SimplifyPath(System.Collections.Generic.List<Node> path) {
        System.Collections.Generic.List<Waypoint> list = new System.Collections.Generic.List<Waypoint>();
        for (int i = 0; i < path.Count; i++) {
            int next = i + 1;
            if (next < path.Count) {
                // The list is target-first, so path[next] is the cell walked from and path[i] the
                // cell walked to. From (2,2) to (3,2), x rises by 1 and the waypoint faces
                // RightTop.
                list.Add(new Waypoint(new UnityEngine.Vector3((float)path[i].x, (float)path[i].y, 0f), this.GetDirection(new UnityEngine.Vector3((float)path[next].x, (float)path[next].y, 0f), new UnityEngine.Vector3((float)path[i].x, (float)path[i].y, 0f))));
            } else {
                // The last entry is the first step of the walk; its facing is taken from the
                // unit's current position instead of a neighbouring node.
                list.Add(new Waypoint(new UnityEngine.Vector3((float)path[i].x, (float)path[i].y, 0f), this.GetDirection(this.mainIsoObj.position, new UnityEngine.Vector3((float)path[i].x, (float)path[i].y, 0f))));
            }
        }
        return list.ToArray();
    }
    protected System.Collections.IEnumerator FollowPathWalk() {
        // An empty path, as when the start is the target, skips straight to NextMove.
        if (this.pathArray.Length <= 0) {
            this.NextMove();
            yield break;
        }
        Waypoint currentWaypoint = this.pathArray[0];
        this.ChangeDirection(currentWaypoint.direction);
        while (true) {
            if (!this.freeze && !this.playClickAnimation) {
                // Unity's Vector3 equality is tolerance-based, and MoveTowards lands exactly on
                // the target once it is within speed, so this check fires reliably.
                if (this.mainIsoObj.position == currentWaypoint.pos) {
                    this.pathIndex++;
                    if (this.pathIndex >= this.pathArray.Length) {
                        // Snaps onto the final cell before handing control to the subclass.
                        this.SetPosition(UnityEngine.Mathf.RoundToInt(this.mainIsoObj.positionX), UnityEngine.Mathf.RoundToInt(this.mainIsoObj.positionY));
                        this.NextMove();
                        break;
                    }
                    currentWaypoint = this.pathArray[this.pathIndex];
                    // Facing is refreshed only when it changes, which avoids restarting the
                    // animation on straight runs.
                    if (this.direction != currentWaypoint.direction) {
                        this.ChangeDirection(currentWaypoint.direction);
                    }
                }
                this.mainIsoObj.position = UnityEngine.Vector3.MoveTowards(this.mainIsoObj.position, currentWaypoint.pos, this.speed);
            }
            // Moving once per fixed update ties walking speed to the physics step instead of the
            // frame rate.
            yield return new UnityEngine.WaitForFixedUpdate();
        }
        yield break;
    }
    /// <summary>
    /// Hook for subclasses, called when a walk ends or has no steps.
    /// </summary>
    public virtual void NextMove() {
    }
    public void ChangeDirection(DecorationDirection _direction) {
        this.direction = _direction;
        this.needChangeAnimation = true;
    }
    /// <summary>
    /// Horizontal change takes priority. Positive x is RightTop and negative x is LeftBottom;
    /// otherwise positive y is LeftTop. A zero difference falls through to RightBottom.
    /// </summary>
    protected DecorationDirection GetDirection(UnityEngine.Vector3 currentPos, UnityEngine.Vector3 targetPos) {
        UnityEngine.Vector2 vector = new UnityEngine.Vector2(targetPos.x - currentPos.x, targetPos.y - currentPos.y);
        if (vector.x > 0f) {
            return DecorationDirection.RightTop;
        }
        if (vector.x < 0f) {
            return DecorationDirection.LeftBottom;
        }
        if (vector.y > 0f) {
            return DecorationDirection.LeftTop;
        }
        return DecorationDirection.RightBottom;
    }
    public void ChangeAnimation() {
        // The head always uses the stand animation; only its back variant and the hand's order
        // depend on whether the unit faces a top direction.
        if (this.direction == DecorationDirection.LeftTop || this.direction == DecorationDirection.RightTop) {
            this.saHead.AnimationName = this.stand + this.headBack;
            this.sprHand.MeshRenderer.sortingOrder = 4;
        } else if (this.direction == DecorationDirection.LeftBottom || this.direction == DecorationDirection.RightBottom) {
            this.saHead.AnimationName = this.stand;
            this.sprHand.MeshRenderer.sortingOrder = 5;
        }
        // For every status, the top directions add the back suffix to the body animation.
        // Left-facing directions keep a scale of 1, while right-facing ones use x = −1 to mirror
        // the same art. Any other direction leaves the body unchanged.
        switch (this.aStatus) {
            case AnimationStatus.Idle: {
                    DecorationDirection decorationDirection = this.direction;
                    if (decorationDirection != DecorationDirection.LeftTop) {
                        if (decorationDirection != DecorationDirection.LeftBottom) {
                            if (decorationDirection != DecorationDirection.RightBottom) {
                                if (decorationDirection != DecorationDirection.RightTop) {
                                    break;
                                }
                                // RightTop reuses the LeftTop back animation mirrored, so
                                // "normal(BACK)" with x scale −1.
                                this.saBody.AnimationName = this.stand + this.back;
                                base.transform.localScale = new UnityEngine.Vector3(-1f, 1f, 1f);
                                break;
                            } else {
                                this.saBody.AnimationName = this.stand;
                                base.transform.localScale = new UnityEngine.Vector3(-1f, 1f, 1f);
                                break;
                            }
                        } else {
                            this.saBody.AnimationName = this.stand;
                            base.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                            break;
                        }
                    } else {
                        this.saBody.AnimationName = this.stand + this.back;
                        base.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                        break;
                    }
                }
            case AnimationStatus.Walk: {
                    DecorationDirection decorationDirection2 = this.direction;
                    if (decorationDirection2 != DecorationDirection.LeftTop) {
                        if (decorationDirection2 != DecorationDirection.LeftBottom) {
                            if (decorationDirection2 != DecorationDirection.RightBottom) {
                                if (decorationDirection2 != DecorationDirection.RightTop) {
                                    break;
                                }
                                this.saBody.AnimationName = this.walk + this.back;
                                base.transform.localScale = new UnityEngine.Vector3(-1f, 1f, 1f);
                                break;
                            } else {
                                this.saBody.AnimationName = this.walk;
                                base.transform.localScale = new UnityEngine.Vector3(-1f, 1f, 1f);
                                break;
                            }
                        } else {
                            this.saBody.AnimationName = this.walk;
                            base.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                            break;
                        }
                    } else {
                        this.saBody.AnimationName = this.walk + this.back;
                        base.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                        break;
                    }
                }
            case AnimationStatus.Eat: {
                    DecorationDirection decorationDirection3 = this.direction;
                    if (decorationDirection3 != DecorationDirection.LeftTop) {
                        if (decorationDirection3 != DecorationDirection.LeftBottom) {
                            if (decorationDirection3 != DecorationDirection.RightBottom) {
                                if (decorationDirection3 != DecorationDirection.RightTop) {
                                    break;
                                }
                                this.saBody.AnimationName = this.eat + this.back;
                                base.transform.localScale = new UnityEngine.Vector3(-1f, 1f, 1f);
                                break;
                            } else {
                                this.saBody.AnimationName = this.eat;
                                base.transform.localScale = new UnityEngine.Vector3(-1f, 1f, 1f);
                                break;
                            }
                        } else {
                            this.saBody.AnimationName = this.eat;
                            base.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                            break;
                        }
                    } else {
                        this.saBody.AnimationName = this.eat + this.back;
                        base.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                        break;
                    }
                }
            case AnimationStatus.Sit: {
                    DecorationDirection decorationDirection4 = this.direction;
                    if (decorationDirection4 != DecorationDirection.LeftTop) {
                        if (decorationDirection4 != DecorationDirection.LeftBottom) {
                            if (decorationDirection4 != DecorationDirection.RightBottom) {
                                if (decorationDirection4 != DecorationDirection.RightTop) {
                                    break;
                                }
                                this.saBody.AnimationName = this.sit + this.back;
                                base.transform.localScale = new UnityEngine.Vector3(-1f, 1f, 1f);
                                break;
                            } else {
                                this.saBody.AnimationName = this.sit;
                                base.transform.localScale = new UnityEngine.Vector3(-1f, 1f, 1f);
                                break;
                            }
                        } else {
                            this.saBody.AnimationName = this.sit;
                            base.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                            break;
                        }
                    } else {
                        this.saBody.AnimationName = this.sit + this.back;
                        base.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                        break;
                    }
                }
            case AnimationStatus.Serve: {
                    DecorationDirection decorationDirection5 = this.direction;
                    if (decorationDirection5 != DecorationDirection.LeftTop) {
                        if (decorationDirection5 != DecorationDirection.LeftBottom) {
                            if (decorationDirection5 != DecorationDirection.RightBottom) {
                                if (decorationDirection5 != DecorationDirection.RightTop) {
                                    break;
                                }
                                this.saBody.AnimationName = this.serve + this.back;
                                base.transform.localScale = new UnityEngine.Vector3(-1f, 1f, 1f);
                                break;
                            } else {
                                this.saBody.AnimationName = this.serve;
                                base.transform.localScale = new UnityEngine.Vector3(-1f, 1f, 1f);
                                break;
                            }
                        } else {
                            this.saBody.AnimationName = this.serve;
                            base.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                            break;
                        }
                    } else {
                        this.saBody.AnimationName = this.serve + this.back;
                        base.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                        break;
                    }
                }
            case AnimationStatus.Happy: {
                    DecorationDirection decorationDirection6 = this.direction;
                    if (decorationDirection6 != DecorationDirection.LeftTop) {
                        if (decorationDirection6 != DecorationDirection.LeftBottom) {
                            if (decorationDirection6 != DecorationDirection.RightBottom) {
                                if (decorationDirection6 != DecorationDirection.RightTop) {
                                    break;
                                }
                                this.saBody.AnimationName = this.happy + this.back;
                                base.transform.localScale = new UnityEngine.Vector3(-1f, 1f, 1f);
                                break;
                            } else {
                                this.saBody.AnimationName = this.happy;
                                base.transform.localScale = new UnityEngine.Vector3(-1f, 1f, 1f);
                                break;
                            }
                        } else {
                            this.saBody.AnimationName = this.happy;
                            base.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                            break;
                        }
                    } else {
                        this.saBody.AnimationName = this.happy + this.back;
                        base.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                        break;
                    }
                }
        }
    }
    protected void DoEmoji() {
    }
    private void EndEmoji(EmojiItem emojiItem) {
    }
    /// <summary>
    /// Shows one speech bubble at a time. Staff at grade kA or higher draw from their own
    /// "npcTalk_&lt;id&gt;" list, and fall back to "npcTalk_normal" when that list is empty;
    /// everyone else uses the normal list.
    /// </summary>
    protected void DoTalk() {
        if (this.talkDialogItem == null) {
            StaffData staffDataById = Singleton<GameDataManager>.Instance.GetStaffDataById(this.staffId);
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            if (staffDataById != null && staffDataById.grade >= StaffData.Grade.kA) {
                list = SolneNo.Localization.Localization.GetList("npcTalk_" + this.staffId.ToString());
                if (list.Count <= 0) {
                    list = SolneNo.Localization.Localization.GetList("npcTalk_normal");
                }
            } else {
                list = SolneNo.Localization.Localization.GetList("npcTalk_normal");
            }
            // Random.Range with integer bounds excludes the maximum, so the index falls in [0,
            // list.Count).
            int index = UnityEngine.Random.Range(0, list.Count);
            this.talkDialogItem = ((UnityEngine.GameObject)UnityEngine.Object.Instantiate((UnityEngine.GameObject)Singleton<AssetManager>.Instance.GetObjectByName("TalkDialogItem"))).GetComponent<TalkDialogItem>();
            // Parented to the scene's item container and kept following the unit through
            // parentTransform.
            this.talkDialogItem.transform.SetParent(this.mapController.mainScene.inGameItemContainer, false);
            this.talkDialogItem.parentTransform = this.mainIsoObj.transform;
            this.talkDialogItem.SetText(list[index]);
            // The bubble grows from zero in 0.2 s, holds for 2 s, then shrinks to zero in 0.2 s,
            // so it is gone after 2.4 s.
            DG.Tweening.Sequence s = DG.Tweening.DOTween.Sequence();
            DG.Tweening.TweenSettingsExtensions.Append(s, DG.Tweening.TweenSettingsExtensions.From(DG.Tweening.ShortcutExtensions.DOScale(this.talkDialogItem.transform, UnityEngine.Vector3.zero, 0.2f)));
            DG.Tweening.TweenSettingsExtensions.AppendInterval(s, 2f);
            DG.Tweening.TweenSettingsExtensions.Append(s, DG.Tweening.ShortcutExtensions.DOScale(this.talkDialogItem.transform, UnityEngine.Vector3.zero, 0.2f));
            DG.Tweening.TweenSettingsExtensions.OnComplete(s, delegate {
                UnityEngine.Object.Destroy(this.talkDialogItem.gameObject);
            });
            DG.Tweening.TweenExtensions.Play(s);
        }
    }
    /// <summary>
    /// Pauses or resumes walking without stopping the coroutine, so the current path is kept.
    /// </summary>
    public void Freeze(bool _freeze) {
        this.freeze = _freeze;
    }
}
