/*
 * Drives a pet that wanders an isometric grid map. It collects the cells reachable from its tile,
 * picks one at random, finds a route with A* on a private copy of the grid, and walks it waypoint
 * by waypoint in a coroutine before choosing the next target. Animation requests only record a
 * status and raise a flag, and Update applies them on its next run, picking the clip and
 * horizontal flip from the facing direction. A click plays a random reaction that pauses walking
 * until Spine reports the clip complete, and may pop up a short-lived remaining-time label for the
 * linked decoration data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using Spine;
using Spine.Unity;
using DG.Tweening;

public class Pet : IsoGameObject
{
    const string idleAnimationString = "normal";
    const string walkAnimationString = "walkSlow";
    const string onGroundAnimationString = "onGround";
    const string reaction1AnimationString = "reaction1";
    const string reaction2AnimationString = "reaction2";
    /// <summary>
    /// Suffix added to a clip name for the back-facing variant, giving names such as normal(back)
    /// or walkSlow(back).
    /// </summary>
    const string backAnimationString = "(back)";

    /// <summary>
    /// Animation 타입
    /// </summary>
    public enum PetAnimationStatus
    {
        Idle, Walk, OnGround, Reaction1, Reaction2,
    }

    /// <summary>
    /// 클릭했을 때 애니메이션
    /// </summary>
    private List<PetAnimationStatus> listRandomClickAnimation = new List<PetAnimationStatus> { PetAnimationStatus.Reaction1, PetAnimationStatus.Reaction2 };

    /// <summary>
    /// Route built by PathFinding, ordered from the first step to the target; pathIndex is the
    /// waypoint being approached and is reset to 0 with each new route.
    /// </summary>
    private Waypoint[] pathArray;
    private int pathIndex;

    /// <summary>
    /// Facing used by UpdateAnimation to choose clip and flip; it is set only through
    /// ChangeDirection, so a change always flags an animation refresh.
    /// </summary>
    private DecorationDirection direction;

    private SkeletonAnimation skeletonAnimation;
    private Spine.AnimationState animationState;
    private CollectItem collectItem;
    private SortingGroup sortingGroup;
    private IsoTools.Physics.IsoBoxCollider isoBoxCollider;

    /// <summary>
    /// 이동할 수 있는 Grid 노드 리스트
    /// </summary>
    List<Node> listWalkableNode = new List<Node>();

    /// <summary>
    /// Distance moved per fixed step by Vector3.MoveTowards, so crossing one grid cell takes 40
    /// steps.
    /// </summary>
    private float speed = 0.025f;
    private PetAnimationStatus animationStatus = PetAnimationStatus.Idle;
    /// <summary>
    /// Raised whenever the status or facing changes; Update clears it and calls UpdateAnimation
    /// once, so several changes before one Update yield a single clip switch.
    /// </summary>
    private bool needChangeAnimation;
    /// <summary>
    /// True while a click or ground animation plays; FollowPathWalk stops moving while it is set,
    /// and CompleteEvent or an Idle request clears it.
    /// </summary>
    private bool playClickAnimation;

    private DecorationInstanceData _decorationInstance;
    public DecorationInstanceData decorationInstance
    {
        get { return _decorationInstance; }
        // Null assignments are ignored, so once set the value can be replaced but never cleared.
        set
        {
            if (value != null)
                _decorationInstance = value;
        }
    }

    protected CollectItem _collectItem; 
    protected DecorationRemainTimeItem _remainTimeItem;

    protected override void Awake()
    {
        base.Awake();
        skeletonAnimation = transform.Find("Body").GetComponent<SkeletonAnimation>();
        animationState = skeletonAnimation.AnimationState;
        // Spine raises Complete whenever a clip finishes; CompleteEvent uses it to end click
        // reactions.
        animationState.Complete += CompleteEvent;
        sortingGroup = GetComponent<SortingGroup>();
        isoBoxCollider = GetComponent<IsoTools.Physics.IsoBoxCollider>();
    }

    public void Init(DecorationInstanceData _decorationInstance)
    {
        // The decoration id is taken modulo 90000 to get the pet id that selects the skeleton
        // asset; the position is set before the data is stored.
        Init(_decorationInstance.x, _decorationInstance.y, _decorationInstance.decorationId % 90000);
        decorationInstance = _decorationInstance;
    }

    public void Init(int _x, int _y, int _petId)
    {
        Init(_x, _y);
        // The pet id is zero-padded to three digits, so id 7 loads Pet007_SkeletonData from the
        // spinedata bundle.
        skeletonAnimation.skeletonDataAsset = Singleton<AssetManager>.Instance.LoadFromAssetBundle("spinedata", "Pet" + _petId.ToString("000") + "_SkeletonData", typeof(SkeletonDataAsset)) as SkeletonDataAsset;
        skeletonAnimation.Initialize(true);
        // The state is fetched again after Initialize, so the Complete handler is attached to the
        // state that now drives the loaded skeleton.
        animationState = skeletonAnimation.AnimationState;
        animationState.Complete += CompleteEvent;
        SetSortingOrder(_x, _y);
    }

    protected override void Update()
    {
        // Animation changes are applied here, on the next Update after the request, rather than
        // where they are requested.
        if (needChangeAnimation)
        {
            needChangeAnimation = false;
            UpdateAnimation();
        }


        // Draw order is refreshed every frame because the pet's tile changes while it walks.
        SetSortingOrder(mainObjPosX, mainObjPosY);
    }

    private void OnDestroy()
    {
        // The overlay items are separate objects under the item container, so they are removed
        // explicitly when the pet is destroyed.
        if (_collectItem != null)
        {
            Destroy(_collectItem.gameObject);
            _collectItem = null;
        }
        DestroyRemainTimeItem();
    }

    /// <summary>
    /// Also used as the OnComplete callback of the label's pop tween, which is why it clears the
    /// field after destroying the object.
    /// </summary>
    private void DestroyRemainTimeItem()
    {
        if (_remainTimeItem != null)
        {
            Destroy(_remainTimeItem.gameObject);
            _remainTimeItem = null;
        }
    }

    private void CompleteEvent(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Only the two reaction clips end the click state; afterwards the pet walks again if it
        // has more than one reachable cell, otherwise it idles. Ground clips do not clear the flag
        // here.
        if (skeletonAnimation.AnimationName == reaction2AnimationString || skeletonAnimation.AnimationName == reaction1AnimationString)
        {
            playClickAnimation = false;
            if (listWalkableNode.Count > 1)
                SetAnimation(PetAnimationStatus.Walk);
            else
                SetAnimation(PetAnimationStatus.Idle);
        }
    }

    /// <summary>
    /// Rebuilds the reachable cells by testing every grid cell against CheckCanWalk from the
    /// current tile, then walks if more than one qualifies. The position must be set first, since
    /// posX and posY pick the start node.
    /// </summary>
    public void ResetWalkableNode()
    {
        listWalkableNode.Clear();

        var startNode = mapController.gridMap[posX, posY];
        for (var x = 0; x < mapController.maxX; x++)
        {
            for (var y = 0; y < mapController.maxY; y++)
            {
                if (mapController.CheckCanWalk(startNode, mapController.gridMap[x, y]))
                    listWalkableNode.Add(mapController.gridMap[x, y]);
            }
        }

        if (listWalkableNode.Count > 1)
            SetAnimation(PetAnimationStatus.Walk);
        else
            SetAnimation(PetAnimationStatus.Idle);
    }

    protected override void SetSortingOrder(int newX, int newY)
    {
        var pos = newX + newY;
        // Cells with a larger x plus y get a lower order and draw behind; with maxSize 100, tile
        // (3, 5) gives 400 minus 32, order 368, while tile (0, 0) gives 400.
        var order = (mapController.maxSize * 4) - pos * 4;
        sortingGroup.sortingOrder = order;
    }

    public void SetAnimation(PetAnimationStatus status)
    {
        switch (status)
        {
            case PetAnimationStatus.Idle:
                // With more than one reachable cell the pet may be walking, so its route coroutine
                // is stopped where it stands; the click flag is cleared in both branches.
                if (listWalkableNode.Count > 1)
                {
                    StopCoroutine("FollowPathWalk");
                    playClickAnimation = false;
                }
                else
                {
                    playClickAnimation = false;
                }
                break;
            case PetAnimationStatus.Walk:

                StartWalk();
                break;

            case PetAnimationStatus.OnGround:
            case PetAnimationStatus.Reaction1:
            case PetAnimationStatus.Reaction2:
                // This pauses FollowPathWalk without stopping it, so the pet resumes the same
                // route once the flag clears.
                playClickAnimation = true;
                break;
        }
        needChangeAnimation = true;
        animationStatus = status;
    }

    public void StartWalk()
    {
        StopCoroutine("FollowPathWalk");
        // Snaps to the nearest whole tile so the start-node lookup uses the cell the pet stands
        // on.
        SetPosition(Mathf.RoundToInt(mainIsoObj.positionX), Mathf.RoundToInt(mainIsoObj.positionY));

        // The target is drawn uniformly from listWalkableNode, which must not be empty; if it is
        // the current cell or unreachable the route is empty and FollowPathWalk picks again at
        // once.
        var returnWaypoints = PathFinding(mapController.gridMap[posX, posY], listWalkableNode[Random.Range(0, listWalkableNode.Count)]);
        animationStatus = PetAnimationStatus.Walk;
        pathArray = returnWaypoints;
        pathIndex = 0;
        // StopCoroutine with a name only stops coroutines started by that name, which is why both
        // calls use the string form.
        StartCoroutine("FollowPathWalk");
    }

    /// <summary>
    /// A* search returning waypoints from the first step after startNode to targetNode, or an empty
    /// array when the target is the start or cannot be reached.
    /// </summary>
    Waypoint[] PathFinding(Node startNode, Node targetNode)
    {
        // Costs and parent links are written during the search, so it runs on fresh Node copies
        // and leaves the shared grid untouched.
        var _gridMapCopy = new Node[mapController.maxX, mapController.maxY];
        for (var x = 0; x < mapController.maxX; x++)
        {
            for (var y = 0; y < mapController.maxY; y++)
            {
                _gridMapCopy[x, y] = new Node(mapController.GetGridMapNode(x, y));
            }
        }

        bool pathSuccess = false;

        // The search works on the copies, so both ends are replaced with the copies at the same
        // coordinates.
        startNode = _gridMapCopy[startNode.x, startNode.y];
        targetNode = _gridMapCopy[targetNode.x, targetNode.y];

        Waypoint[] waypoints = new Waypoint[0];
        Heap<Node> openSet = new Heap<Node>(mapController.maxSize);
        HashSet<Node> closedSet = new HashSet<Node>();
        openSet.Add(startNode);

        while (openSet.Count > 0)
        {
            Node currentNode = openSet.RemoveFirst();
            closedSet.Add(currentNode);

            if (currentNode == targetNode)
            {
                pathSuccess = true;
                break;
            }

            foreach (Node neighbour in mapController.GetNeighboursNode(currentNode, _gridMapCopy))
            {
                if (!neighbour.walkable || closedSet.Contains(neighbour))
                    continue;

                int newCostToNeighbour = currentNode.gCost + mapController.GetDistance(currentNode, neighbour);
                // A neighbour is updated when it is new to the open set or this route to it is
                // cheaper; its heap position is then refreshed.
                if (newCostToNeighbour < neighbour.gCost || !openSet.Contains(neighbour))
                {
                    neighbour.gCost = newCostToNeighbour;
                    neighbour.hCost = mapController.GetDistance(neighbour, targetNode);
                    neighbour.parent = currentNode;

                    if (!openSet.Contains(neighbour))
                        openSet.Add(neighbour);
                    else openSet.UpdateItem(neighbour);
                }
            }
        }

        if (pathSuccess)
        {
            waypoints = RetracePath(startNode, targetNode);
        }

        return waypoints;
    }

    /// <summary>
    /// Follows parent links from the end back to the start, leaving out the start itself, then
    /// converts and reverses so the result runs start to end.
    /// </summary>
    Waypoint[] RetracePath(Node startNode, Node endNode)
    {
        List<Node> path = new List<Node>();

        Node currentNode = endNode;

        while (currentNode != startNode)
        {
            path.Add(currentNode);
            currentNode = currentNode.parent;
        }
        Waypoint[] waypoints = SimplifyPath(path);
        System.Array.Reverse(waypoints);
        return waypoints;
    }

    /// <summary>
    /// Each node becomes one waypoint and none are dropped. The list arrives end-first, so path[i +
    /// 1] is the cell before path[i] and gives the move direction into it; the last entry is the
    /// first step and takes its direction from the pet's current position.
    /// </summary>
    Waypoint[] SimplifyPath(List<Node> path)
    {
        List<Waypoint> waypoints = new List<Waypoint>();
        for (int i = 0; i < path.Count; i++)
        {
            int index = i + 1;
            if (index < path.Count)
                waypoints.Add(new Waypoint(new Vector3(path[i].x, path[i].y, 0.0f), GetDirection(new Vector3(path[index].x, path[index].y, 0), new Vector3(path[i].x, path[i].y, 0f))));
            else
                waypoints.Add(new Waypoint(new Vector3(path[i].x, path[i].y, 0.0f), GetDirection(mainIsoObj.position, new Vector3(path[i].x, path[i].y, 0))));
        }
        return waypoints.ToArray();
    }

    protected IEnumerator FollowPathWalk()
    {
        // An empty route leaves nothing to walk, so a new random target is chosen straight away.
        if (pathArray.Length <= 0)
        {
            Debug.Log("pathArray.Length >>>" + pathArray.Length);
            StartWalk();
            yield break;
        }

        Waypoint currentWaypoint = pathArray[0];
        ChangeDirection(currentWaypoint.direction);
        while (true)
        {
            if (playClickAnimation == false)
            {
                // Exact equality works because MoveTowards lands exactly on the target once it is
                // within speed of it.
                if (mainIsoObj.position == currentWaypoint.pos)
                {
                    pathIndex++;

                    if (pathIndex >= pathArray.Length)
                    {
                        // At the route's end the pet snaps to its tile and a new target is chosen,
                        // so walking continues until the coroutine is stopped.
                        SetPosition(Mathf.RoundToInt(mainIsoObj.positionX), Mathf.RoundToInt(mainIsoObj.positionY));
                        StartWalk();
                        break;
                    }
                    currentWaypoint = pathArray[pathIndex];
                    if (this.direction != currentWaypoint.direction)
                    {
                        ChangeDirection(currentWaypoint.direction);
                    }
                }

                mainIsoObj.position = Vector3.MoveTowards(mainIsoObj.position, currentWaypoint.pos, speed);
            }
            // Movement advances once per physics step, so walking speed follows the fixed
            // timestep, not the frame rate.
            yield return new WaitForFixedUpdate();
        }
    }

    public void ChangeDirection(DecorationDirection _direction)
    {
        direction = _direction;
        needChangeAnimation = true;
    }

    /// <summary>
    /// Horizontal change takes precedence: positive x gives RightTop, negative x LeftBottom, then
    /// positive y LeftTop, and anything else, including no movement, RightBottom. From (2, 3) to
    /// (2, 4) gives LeftTop.
    /// </summary>
    protected DecorationDirection GetDirection(Vector3 currentPos, Vector3 targetPos)
    {
        Vector2 dirVec = new Vector2(targetPos.x - currentPos.x, targetPos.y - currentPos.y);
        if (dirVec.x > 0)
            return DecorationDirection.RightTop;
        else if (dirVec.x < 0)
            return DecorationDirection.LeftBottom;
        else if (dirVec.y > 0)
            return DecorationDirection.LeftTop;
        else
            return DecorationDirection.RightBottom;
    }

    private void UpdateAnimation()
    {
        switch (animationStatus)
        {
            // LeftTop and RightTop use the back clip, LeftBottom and RightBottom the front clip;
            // LeftTop and RightBottom mirror the body with an x scale of -1.
            case PetAnimationStatus.Idle:

                if (direction == DecorationDirection.LeftTop)
                {
                    // A zero-length scale tween completes at once, and the clip is set in its
                    // callback.
                    transform.DOScaleX(-1f, 0).OnComplete(() =>
                    {
                        animationState.SetAnimation(0, idleAnimationString + backAnimationString, true);
                    });
                }
                else if (direction == DecorationDirection.LeftBottom)
                {
                    transform.DOScaleX(1f, 0).OnComplete(() =>
                    {
                        animationState.SetAnimation(0, idleAnimationString, true);
                    });
                }
                else if (direction == DecorationDirection.RightBottom)
                {
                    transform.DOScaleX(-1f, 0).OnComplete(() =>
                    {
                        animationState.SetAnimation(0, idleAnimationString, true);
                    });
                }
                else if (direction == DecorationDirection.RightTop)
                {
                    transform.DOScaleX(1f, 0).OnComplete(() =>
                    {
                        animationState.SetAnimation(0, idleAnimationString + backAnimationString, true);
                    });
                }

                break;
            // Walk uses the same direction-to-clip and flip mapping as Idle, with the walking
            // clip.
            case PetAnimationStatus.Walk:
                if (direction == DecorationDirection.LeftTop)
                {
                    transform.DOScaleX(-1f, 0).OnComplete(() =>
                    {
                        animationState.SetAnimation(0, walkAnimationString + backAnimationString, true);
                    });
                }
                else if (direction == DecorationDirection.LeftBottom)
                {
                    transform.DOScaleX(1f, 0).OnComplete(() =>
                    {
                        animationState.SetAnimation(0, walkAnimationString, true);
                    });
                }
                else if (direction == DecorationDirection.RightBottom)
                {
                    transform.DOScaleX(-1f, 0).OnComplete(() =>
                    {
                        animationState.SetAnimation(0, walkAnimationString, true);
                    });
                }
                else if (direction == DecorationDirection.RightTop)
                {
                    transform.DOScaleX(1f, 0).OnComplete(() =>
                    {
                        animationState.SetAnimation(0, walkAnimationString + backAnimationString, true);
                    });
                }

                break;
            case PetAnimationStatus.OnGround:
                // Plays the ground sequence once: onGround, onGround2 twice, then onGround3, each
                // queued to start right after the previous one.
                animationState.SetAnimation(0, onGroundAnimationString, false);
                animationState.AddAnimation(0, "onGround2", false, 0);
                animationState.AddAnimation(0, "onGround2", false, 0);
                animationState.AddAnimation(0, "onGround3", false, 0);

                break;
            case PetAnimationStatus.Reaction1:
                animationState.SetAnimation(0, reaction1AnimationString, false);
                break;
            case PetAnimationStatus.Reaction2:
                animationState.SetAnimation(0, reaction2AnimationString, false);
                break;
        }
    }

    /// <summary>
    /// In edit mode the pet cannot be hit by clicks and its collect item is hidden; both return
    /// when edit mode ends.
    /// </summary>
    public void SetEditMode(bool edit)
    {
        isoBoxCollider.enabled = !edit;
        if (_collectItem != null)
        {
            _collectItem.gameObject.SetActive(!edit);
        }
    }

    public void OnClick()
    {
      
        // A new reaction starts only when none is playing; the flag is raised before SetAnimation,
        // which raises it again for reaction states.
        if (!playClickAnimation)
        {
            playClickAnimation = true;
            SetAnimation(listRandomClickAnimation[Random.Range(0, listRandomClickAnimation.Count)]);
        }

        // The label is created only when there is linked data and no label or collect item is
        // already showing.
        if (_decorationInstance != null && _remainTimeItem == null && _collectItem == null)
        {
            // Shown only while the collect time lies ahead of the server time; with collectTime
            // 1000 and serverTime 940 the label receives 60.
            if (_decorationInstance.collectTime > -1 && _decorationInstance.collectTime > Singleton<GameDataManager>.Instance.serverTime)
            {
                _remainTimeItem = GameObject.Instantiate(Singleton<AssetManager>.Instance.GetObjectByName("DecorationRemainTimeItem") as GameObject).GetComponent<DecorationRemainTimeItem>();
                _remainTimeItem.transform.SetParent(mapController.mainScene.inGameItemContainer, false);
                _remainTimeItem.UpdateContent(_decorationInstance.collectTime - Singleton<GameDataManager>.Instance.serverTime, mainIsoObj.transform);
                mapController.mainScene.UpdateInGameItemPosition(Camera.main);

                // Pops the label in from zero, overshoots to 1.3, settles at 1, holds one second,
                // then shrinks to zero and destroys it, about 1.4 seconds in total.
                DOTween.Sequence()
                        .Append(_remainTimeItem.GetComponent<RectTransform>().DOScale(0, 0.05f).From())
                        .Append(_remainTimeItem.GetComponent<RectTransform>().DOScale(1.3f, 0.05f))
                        .Append(_remainTimeItem.GetComponent<RectTransform>().DOScale(1, 0.1f))
                        .AppendInterval(1f)
                        .Append(_remainTimeItem.GetComponent<RectTransform>().DOScale(1.3f, 0.1f))
                        .Append(_remainTimeItem.GetComponent<RectTransform>().DOScale(0, 0.1f))
                        .OnComplete(DestroyRemainTimeItem);
            }
        }
    }

    public void OnCollect(CollectItem collectItem)
    {
    }
}
