/*
 * Runs a visiting staff candidate as a small state machine: it walks down column x = -1 toward the
 * door, waits to be clicked, plays a happy animation if hired, then walks off to row -5 and asks
 * the unit controller to remove it. States advance in their declared enum order through NextMove,
 * and timed states use actionTime with an unscaled timer in Update. Clicking opens the hire popup,
 * and ResponseAction ends the wait with the hire decision.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;
using SolneNo.UI_Page;

public class RandomStaff : Unit
{
    public RandomStaff() { }

    RandomStaffStatus currentStatus;
    private StaffData staffData;
    /// <summary>
    /// Seconds to wait before the next state; -1 means no timer is running.
    /// </summary>
    private float actionTime = -1;
    private Node doorNode;
    private float deltaTime;

    bool _isHire;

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
        // The timer uses unscaled time, so it is unaffected by the time scale. With actionTime 2
        // and 0.5-second frames, NextMove fires on the fifth update.
        if (actionTime != -1)
        {
            if (deltaTime >= actionTime)
            {
                actionTime = -1;
                deltaTime = 0;
                NextMove();
            }
            else
            {
                deltaTime += Time.unscaledDeltaTime;
            }
        }
    }

    public void Init(int _x, int _y, StaffData _staffData, UnitController _unitController, Node _doorNode)
    {
        staffData = _staffData;
        Init(_x, _y, staffData.id, staffData.defaultClothId, _unitController);
        doorNode = _doorNode;

        var isoBoxCollider = gameObject.AddComponent<IsoTools.Physics.IsoBoxCollider>();
        isoBoxCollider.size = new Vector3(1f, 1f, 2.5f);
        isoBoxCollider.offset = new Vector3(1f, 1f, 1f);

        collectItem = GameObject.Instantiate(Singleton<AssetManager>.Instance.GetObjectByName("CollectItem") as GameObject).GetComponent<CollectItem>();
        collectItem.transform.SetParent(mapController.mainScene.inGameItemContainer, false);
        collectItem.parentTransform = mainIsoObj.transform;
        collectItem.blockRaycast = false;
        // The collect item follows the unit's transform 65 units higher and lets clicks pass
        // through.
        collectItem.deltaPosition = new Vector3(0, 65f);
        mapController.mainScene.UpdateInGameItemPosition(Camera.main);
        StartWalkIn();
    }

    /// <summary>
    /// 유닛의 y좌표에서 y축으로 자기 자리 전까지 이동
    /// </summary>
    private void StartWalkIn()
    {
        List<Waypoint> _path = new List<Waypoint>();
        // One waypoint per row from the current y down to two rows past the door; from y 10 with
        // the door at y 3 this gives rows 10 to 5.
        for (int i = posY; i >= doorNode.y + 2; i--)
        {
            _path.Add(new Waypoint(new Vector3(-1, i, 0), DecorationDirection.RightBottom));
        }

        currentStatus = RandomStaffStatus.WalkToWait;
        aStatus = AnimationStatus.Walk;
        pathArray = _path.ToArray();
        pathIndex = 0;
        StopCoroutine("FollowPathWalk");
        StartCoroutine("FollowPathWalk");
    }

    public override void NextMove()
    {
        base.NextMove();
        // Each call steps to the next declared status; once the last one is reached the staff is
        // removed instead.
        if (currentStatus != System.Enum.GetValues(typeof(RandomStaffStatus)).Cast<RandomStaffStatus>().Last())
        {
            currentStatus++;
            switch (currentStatus)
            {
                case RandomStaffStatus.Wait:
                    aStatus = AnimationStatus.Idle;
                    needChangeAnimation = true;
                    break;
                case RandomStaffStatus.ResponseAnimation:

                    // A declined staff skips the reaction by calling NextMove again straight away.
                    if (_isHire)
                    {
                        aStatus = AnimationStatus.Happy;
                        needChangeAnimation = true;
                        // After two seconds Update calls NextMove to move on.
                        actionTime = 2f;
                    }
                    else
                    {
                        NextMove();
                    }

                    break;
                case RandomStaffStatus.Leave:
                    StartLeave();
                    break;
            }
        }
        else
        {
            unitController.RemoveRandomStaff();
        }
    }

    /// <summary>
    /// y축으로 좌표 제일 끝까지 이동합니다.
    /// </summary>
    public void StartLeave()
    {
        StopCoroutine("FollowPathWalk");

        List<Waypoint> _path = new List<Waypoint>();

        // Walks from the current rounded row down to row -5.
        for (int i = Mathf.RoundToInt(mainIsoObj.position.y); i >= -5; i--)
        {
            _path.Add(new Waypoint(new Vector3(-1, i, 0), DecorationDirection.RightBottom));
        }

        aStatus = AnimationStatus.Walk;
        pathArray = _path.ToArray();
        pathIndex = 0;
        StartCoroutine("FollowPathWalk");
    }

    public void ResponseAction(bool isHire)
    {
        _isHire = isHire;
        // Removing the collider and collect item prevents another click once the decision is made.
        Destroy(GetComponent<IsoTools.Physics.IsoBoxCollider>());

        if (collectItem != null)
        {
            Destroy(collectItem.gameObject);
            collectItem = null;
        }

        if (currentStatus == RandomStaffStatus.WalkToWait)
        {
            StopCoroutine("FollowPathWalk");
        }

        // Setting Wait here makes the increment in NextMove land on the state after Wait, whatever
        // state the staff was in.
        currentStatus = RandomStaffStatus.Wait;
        NextMove();
    }

    public void OnClick()
    {
        var popupHireStaff = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupHireStaff", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as PopupHireStaff;
        popupHireStaff.UpdateContent(staffData, saHead.skeletonDataAsset, saBody.skeletonDataAsset);
        popupHireStaff.popupResultButton = mapController.mainScene.OnPopupButtonClick;
    }
}
