/*
 * Moves a mission NPC through the NPCMissionUnitStatus values in order. It first walks in along
 * column x=-1 to the door row, then each NextMove advances the status by one and starts the
 * matching walk, until the last value removes the NPC. Init adds a click collider and a collect
 * item above the head only when mission data is given. Leave cuts the sequence short: it turns
 * back at once if the NPC is still walking in, otherwise it jumps to Happy so that the walk to the
 * door and the leave follow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IsoTools;
using IsoTools.Physics;

public class NPCMissionUnit : Unit
{
    //===========Public===============
    #region Public
    public bool isLeaving {
        // True in both phases of the way out, walking to the door and leaving.
        get { return currentStatus == NPCMissionUnitStatus.Leave || currentStatus == NPCMissionUnitStatus.WalkToDoor; }
    }
    #endregion

    //===========Private==============
    private NPCMissionUnitStatus currentStatus;
    private Node doorNode;
    private TimeLimitMissionData missiondata;
    private float deltaTime;
    private float actionTime = -1f;
    #region Unity
    protected override void Awake() 
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }
    protected override void Update()
    {
        base.Update();
        if (actionTime != -1) {
            if (deltaTime >= actionTime) {
                
                
                actionTime = -1;
                deltaTime = 0;
                NextMove();
            } else {
                deltaTime += Time.unscaledDeltaTime;
            }
        }
    }
    #endregion
    //===============================
    #region Public func

    public void Init(int _x, int _y, int _headId, int _bodyId, UnitController _unitController, Node _doorNode, TimeLimitMissionData _missionData)
    {
        Init(_x, _y, _headId, _bodyId, _unitController);
        doorNode = _doorNode;
        // Only a mission NPC gets the collider and collect item; without data it just walks in and
        // follows the status sequence.
        if(_missionData != null){
            missiondata = _missionData;

            var boxCollider = gameObject.AddComponent<IsoBoxCollider>();
            boxCollider.size = new Vector3(1f, 1f, 2.5f);
            boxCollider.offset = new Vector3(1f, 1f, 1f);

            //NPC TO collect box
            collectItem = ((GameObject)Instantiate(Singleton<AssetManager>.Instance.GetObjectByName("CollectItem"))).GetComponent<CollectItem>();
            collectItem.transform.SetParent(mapController.mainScene.inGameItemContainer, false);
            // Places the collect item 65 units above its anchor; UpdateInGameItemPosition then
            // puts it in place at once.
            collectItem.deltaPosition = new Vector3(0f, 65f, 0f);
            collectItem.parentTransform = mainIsoObj.transform;
            collectItem.blockRaycast = false;
            //refresh position
            mapController.mainScene.UpdateInGameItemPosition(Camera.main);

        }
        StartWalkIn();
    }

    private void StartWalkIn()
    {
        // One waypoint per row from posY down to the door row on x=-1, then a step to x=0 on that
        // row; e.g. from y=6 with the door at y=2 that is rows 6, 5, 4, 3, 2, then (0,2). If posY
        // is already below the door row only the last waypoint is added.
        List<Waypoint> points = new List<Waypoint>();
        //向餐廳移動
        for (int y = posY; y >= doorNode.y; y--)
        {
            points.Add(new Waypoint(new Vector3(-1, y, 0), DecorationDirection.RightBottom));
        }

        points.Add(new Waypoint(new Vector3(0, doorNode.y, 0), DecorationDirection.RightTop));
        currentStatus = NPCMissionUnitStatus.WalkToRestaurant;
        aStatus = AnimationStatus.Walk;
        pathArray = points.ToArray();
        pathIndex = 0;

        // Stopping by name first keeps only one path coroutine running when a new path replaces
        // the old one.
        StopCoroutine("FollowPathWalk");
        StartCoroutine("FollowPathWalk");
    }

    private void RandomWalk()
    {
        // Serves both RandomWalk and LoopStatus; the target comes from
        // mapController.GetAvaiableNode around the current cell.
        currentStatus = NPCMissionUnitStatus.RandomWalk;
        //隨機找是否有空座.
        StartWalk(mapController.GetAvaiableNode(posX, posY));
    }

    private void StartLeave()
    {
        List<Waypoint> points = new List<Waypoint>();
        points.Add(new Waypoint(new Vector3(-1, doorNode.y, 0), DecorationDirection.LeftBottom));
        // After a step to the door row on x=-1, walks rows from the current posY down to -5.
        for (int y = posY; y >= -5; y--)
        {
            points.Add(new Waypoint(new Vector3(-1, y, 0), DecorationDirection.RightBottom));
        }
        aStatus = AnimationStatus.Walk;
        pathArray = points.ToArray();
        pathIndex = 0;

        StopCoroutine("FollowPathWalk");
        StartCoroutine("FollowPathWalk");
    }
    /// <summary>
    /// 已經無法info.notSatisfied.else情況下直接往右下角移動
    /// </summary>
    private void FroceLeave()
    {
        StopCoroutine("FollowPathWalk");
        List<Waypoint> points = new List<Waypoint>();
        // Starts from the main part's rounded live position instead of posY, as the NPC may be
        // between waypoints.
        for (int y = Mathf.RoundToInt(mainIsoObj.position.y); y >= -5; y--)
        {
            points.Add(new Waypoint(new Vector3(-1, y, 0), DecorationDirection.RightBottom));
        }
        aStatus = AnimationStatus.Walk;
        pathArray = points.ToArray();
        pathIndex = 0;

        StartCoroutine("FollowPathWalk");
    }

    public override void NextMove()
    {
        base.NextMove();
        //如果不是time limited event結束狀態
        if (currentStatus != Enum.GetValues(typeof(NPCMissionUnitStatus)).Cast<NPCMissionUnitStatus>().Last())
        {
            currentStatus = currentStatus + 1;
            switch (currentStatus)
            {
                case NPCMissionUnitStatus.RandomWalk:
                case NPCMissionUnitStatus.LoopStatus:
                    RandomWalk();
                    break;
                case NPCMissionUnitStatus.Happy:
                    // Happy starts no walk of its own, so it advances straight to the following
                    // status.
                    NextMove();
                    break;
                case NPCMissionUnitStatus.WalkToDoor:
                    StartWalk(doorNode);
                    break;
                case NPCMissionUnitStatus.Leave:
                    StartLeave();
                    break;
            }
        }
        else
        {
            unitController.RemoveNpc();
        }
    }

    public void Leave(bool isComplete)
    {
        //remove boxcollider
        Destroy(GetComponent<IsoBoxCollider>());
        // Collider and collect item are removed before any leave walk starts.
        if (collectItem != null) {
            Destroy(collectItem.gameObject);
            collectItem = null;
        }
        // Still walking in: jump to Leave and head down from the live position; otherwise NextMove
        // moves on from Happy.
        if (currentStatus == NPCMissionUnitStatus.WalkToRestaurant) {
            currentStatus = NPCMissionUnitStatus.Leave;
            FroceLeave();
        } else {
            currentStatus = NPCMissionUnitStatus.Happy;
            NextMove();
        }
    }

    public void OnClick() {
        // Only mission data in the "cd" status starts the time-limit quest request; other clicks
        // do nothing.
        if (missiondata != null && missiondata.status == "cd"){
            mapController.mainScene.StartTimeLimitQuestAPI();
        }
    }
    #endregion
}
