/*
 * Drives one customer through a random walk in from the map edge, a meal at a chair and a walk out
 * to another edge. Init rolls the start and end lanes and can spawn a reward icon, then either
 * walks to the door or, for the NoTable type, passes straight by. Each arrival or timer expiry
 * calls NextMove, which moves currentStatus on to the next enum value and starts that stage.
 * Clicking gives the reward or plays a happy animation and talk, and CompleteEvent restores the
 * earlier animation once the happy loop has played.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SolneNo.Localization;
using IsoTools.Physics;
using SolneNo.Audio;
using Spine;
using Spine.Unity;
using System;

public class Customer : Unit
{
    /// <summary>
    /// Stage of the visit. NextMove moves it on by one enum value, so the stages depend on
    /// CustomerStatus being declared in visit order.
    /// </summary>
    CustomerStatus currentStatus;
    public Chair targetChair;
    Node sitNode, doorNode;
    CustomerType type;
    /// <summary>
    /// Used as upper bounds of Random.Range(1, n) == 1, so an emoji shows with odds of 1 in 14
    /// while eating, 1 in 9 on the way to the chair and 1 in 4 when leaving.
    /// </summary>
    const int EMOJI_PERCENT_EAT = 15;
    const int EMOJI_PERCENT_WALKIN = 10;
    const int EMOJI_PERCENT_LEAVE = 5;
    /// <summary>
    /// Seconds to wait before the next NextMove; -1 means no timer is running. deltaTime counts the
    /// time passed so far.
    /// </summary>
    float actionTime = -1;
    float deltaTime = 0;

    CustomerStartPointType startPointType = CustomerStartPointType.kA;
    CustomerEndPointType endPointType = CustomerEndPointType.kA;

    Spine.AnimationState animState;
    IsoBoxCollider isoBoxCollider;
    public int clickedCount;

	/// <summary>
	/// Lane coordinates rolled once per customer in Awake, so the walk in and the walk out stay on
	/// the same lanes.
	/// </summary>
	int startARandY;
	int startBRandX;
	int startCRandX;
	int startAToCRandX;
	int startBToARandY;
	int endARandX;
	int doorToEndBRandY;
	int doorToEndBRandX;
    float eatSpeed = 10;
    protected override void Awake ()
	{
		base.Awake ();
		// Integer Random.Range excludes its upper bound: startARandY 24–27, startBRandX 24–28,
		// startCRandX -7 to -2, startAToCRandX -5 to -2, startBToARandY 24–27, endARandX -21 to
		// -16, doorToEndBRandY -4 to -2, doorToEndBRandX 24–27.
		startARandY = UnityEngine.Random.Range(24, 28);
		startBRandX = UnityEngine.Random.Range(24, 29);
		startCRandX = UnityEngine.Random.Range(-7, -1);
		startAToCRandX = UnityEngine.Random.Range(-5, -1);
		startBToARandY = UnityEngine.Random.Range(24, 28);
		endARandX = UnityEngine.Random.Range(-21, -15);
		doorToEndBRandY = UnityEngine.Random.Range(-4, -1);
		doorToEndBRandX = UnityEngine.Random.Range(24, 28);
	}

	protected override void Start ()
	{
		base.Start ();
		animState = saBody.AnimationState;

		// Hooked here because animState only exists after base.Start; OnDestroy removes the same
		// handler.
		animState.Complete += CompleteEvent;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		animState.Complete -= CompleteEvent;
	}

	protected override void Update ()
    {
    	// A frozen customer skips both the base update and its timer, so waiting is paused too.
    	if(freeze)
    	{
    		return;
    	}
        base.Update();
        if (actionTime != -1)
        {
            // The check comes before the increment, and the time is unscaled, so time-scale
            // changes do not stretch meals. With actionTime 10 the next stage starts on the first
            // frame after 10 seconds have built up.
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

    /// <summary>
    /// Delegates to the id-based Init, which already starts the walk, and only then sets walk and
    /// eat speed. eatSpeed is read later as the meal time in seconds.
    /// </summary>
    public void Init(StaffData _staffData, UnitController _unitController, Chair _chair, Node _doorNode, CustomerType _type = CustomerType.Normal, float _walkSpeed = 0.05f, float _eatSpeed = 10)
    {
        Init(_staffData.id, _staffData.defaultClothId, _unitController, _chair, _doorNode, _type);
        speed = _walkSpeed;
        eatSpeed = _eatSpeed;
    }

    /// <summary>
    /// Sets the start lane and position, the collider and the optional reward icon, then starts
    /// either the walk to the door or the NoTable walk-by.
    /// </summary>
    public void Init(int _headId, int _bodyId, UnitController _unitController, Chair _chair, Node _doorNode, CustomerType _type = CustomerType.Normal)
    {

        // Range(1, 4) gives 1–3 and Range(1, 3) gives 1–2, and each is cast straight to its enum.
        int randomStartPointType = UnityEngine.Random.Range(1, 4);//1~3
        int randomEndPoindType = UnityEngine.Random.Range(1, 3);//1~2
        startPointType = (CustomerStartPointType)randomStartPointType;
        endPointType = (CustomerEndPointType)randomEndPoindType;
        // These defaults stay in place only if the cast start type matches no case.
        int _posX = 43;
        int _posY = 25;
        switch (startPointType)
        {
            case CustomerStartPointType.kA:
                _posX = 43;
                _posY = startARandY;//24~27
                break;
            case CustomerStartPointType.kB:
                _posX = startBRandX;//24~28
                _posY = -23;
                break;
            case CustomerStartPointType.kC:
                _posX = startCRandX;
                _posY = 25;
                break;
        }

    	Init(_posX, _posY, _headId, _bodyId, _unitController);
        
        // A collider already on the object is reused as it is. A new one gets a 1×1×1.5 box
        // centred on the tile. OnClick later destroys it.
        if (gameObject.GetComponent<IsoBoxCollider>() != null)
        {
            isoBoxCollider = gameObject.GetComponent<IsoBoxCollider>();
        }
        else
        {
            isoBoxCollider = gameObject.AddComponent<IsoBoxCollider>();
            isoBoxCollider.size = new Vector3(1, 1, 1.5f);
            isoBoxCollider.offset = new Vector3(0.5f, 0.5f, 0.75f);
        }
        // Only reward types get a floating icon. Normal and NoTable customers go straight to
        // walking.
        if (_type != CustomerType.Normal && _type != CustomerType.NoTable)
        {
            float extraPercent = 1;
            float extraPercent2 = 1;

            collectItem = Instantiate(Singleton<AssetManager>.Instance.GetObjectByName("CollectItem") as GameObject).GetComponent<CollectItem>();
            type = _type;
            // Level brackets of five: level 12 gives (12-1)/5 = 2 in integer division.
            int tempLevelCount = Mathf.FloorToInt((Singleton<GameDataManager>.Instance.userData.level - 1) / 5);
            switch(_type)
            {
                case CustomerType.Coin:
                    collectItem.imageItemSprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kCoin);
                    // With bracket 2 the coin roll is Random.Range(6, 16), so 6–15. extraPercent
                    // is 1, so rounding leaves it unchanged.
                    collectItem.amount = Mathf.RoundToInt(UnityEngine.Random.Range(2 + tempLevelCount * 2 , 8 + tempLevelCount * 4) * extraPercent);
                    break;

                case CustomerType.RealCoin:
                    collectItem.imageItemSprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kRealCoin);
                    collectItem.amount = 0;
                    break;
                case CustomerType.Exp:
                    collectItem.imageItemSprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kExp);
                    // Experience is the same roll times 1.2, rounded up: a roll of 6 gives 7.2,
                    // which becomes 8.
                    collectItem.amount = Mathf.RoundToInt(Mathf.CeilToInt(1.2f * UnityEngine.Random.Range(2 + tempLevelCount * 2, 8 + tempLevelCount * 4)) * extraPercent2);
                    break;
            }
            collectItem.transform.SetParent(mapController.mainScene.inGameItemContainer, false);
            collectItem.parentTransform = mainIsoObj.transform;
            collectItem.deltaPosition = new Vector3(0, 65, 0);
            collectItem.SetCallback(OnClickCollectItem);
            mapController.mainScene.UpdateInGameItemPosition(Camera.main);
        }

        // NoTable customers never reserve a chair or set sitNode and doorNode, and walk past on
        // the outer lanes.
        if (_type != CustomerType.NoTable)
        {
            targetChair = _chair;
            sitNode = new Node(_chair.posX, _chair.posY);
            doorNode = _doorNode;
            StartWalkIn();
        }
        else
        {
            NoTableWalkOut();
        }
        clickedCount = 0;
    }

    /// <summary>
    /// Builds one waypoint per tile from the start lane to the door. Start A runs along y =
    /// startARandY to x = startAToCRandX, then down to the door row, then right to the door. Start
    /// B first walks up x = startBRandX to y = startBToARandY and then joins the same route. Start
    /// C comes down x = startCRandX.
    /// </summary>
    void StartWalkIn()
    {

        List<Waypoint> wayPoints = new List<Waypoint>();
        switch (startPointType)
        {
            case CustomerStartPointType.kA:
                for (int i = 43; i >= startAToCRandX; i--)
                {
                    wayPoints.Add(new Waypoint(new Vector3(i, startARandY), DecorationDirection.LeftBottom));
                }
                for (int i = startARandY; i >= doorNode.y; i--)
                {
                    wayPoints.Add(new Waypoint(new Vector3(startAToCRandX, i), DecorationDirection.RightBottom));
                }
                for (int i = startAToCRandX; i <= doorNode.x; i++)
                {
                    wayPoints.Add(new Waypoint(new Vector3(i, doorNode.y), DecorationDirection.RightTop));
                }
                break;
            case CustomerStartPointType.kB:
                for (int i = -23; i <= startBToARandY; i++)
                {
                    wayPoints.Add(new Waypoint(new Vector3(startBRandX, i), DecorationDirection.LeftTop));
                }
                for (int i = startBRandX; i >= startAToCRandX; i--)
                {
                    wayPoints.Add(new Waypoint(new Vector3(i, startBToARandY), DecorationDirection.LeftBottom));
                }
                for (int i = startBToARandY; i >= doorNode.y; i--)
                {
                    wayPoints.Add(new Waypoint(new Vector3(startAToCRandX, i), DecorationDirection.RightBottom));
                }
                for (int i = startAToCRandX; i <= doorNode.x; i++)
                {
                    wayPoints.Add(new Waypoint(new Vector3(i, doorNode.y), DecorationDirection.RightTop));
                }
                break;
            case CustomerStartPointType.kC:
                for (int i = 25; i >= doorNode.y; i--)
                {
                    wayPoints.Add(new Waypoint(new Vector3(startCRandX, i), DecorationDirection.RightBottom));
                }
                for (int i = startCRandX; i <= doorNode.x; i++)
                {
                    wayPoints.Add(new Waypoint(new Vector3(i, doorNode.y), DecorationDirection.RightTop));
                }
                break;
        }
        currentStatus = CustomerStatus.WalkIn;
        aStatus = AnimationStatus.Walk;
        // The chair is reserved at the start of the walk, so other customers do not choose it
        // while this one is on its way.
        targetChair.availableToSit = false;
        pathArray = wayPoints.ToArray();
        pathIndex = 0;
        StopCoroutine(FollowPathWalk());
        StartCoroutine(FollowPathWalk());
    }

    /// <summary>
    /// Leaves from the door toward the chosen end point. currentStatus is already WalkOut, having
    /// been set by NextMove.
    /// </summary>
    void StartWalkOut()
    {
        List<Waypoint> wayPoints = new List<Waypoint>();
        
        // The first step is to the column x = -1 on the door row, and both exits start from that
        // column.
        wayPoints.Add(new Waypoint(new Vector3(-1, doorNode.y), DecorationDirection.LeftBottom));
        switch (endPointType)
        {
            case CustomerEndPointType.kA:
                // End A goes down to y = -2, left to endARandX and down to y = -34. End B goes
                // down to doorToEndBRandY, right to doorToEndBRandX and down to y = -23.
                for (int i = doorNode.y; i >= -2; i--)
                {
                    wayPoints.Add(new Waypoint(new Vector3(-1, i), DecorationDirection.RightBottom));
                }
                for (int i = -1; i >= endARandX; i--)
                {
                    wayPoints.Add(new Waypoint(new Vector3(i, -2), DecorationDirection.LeftBottom));
                }
                for (int i = -2; i >= -34; i--)
                {
                    wayPoints.Add(new Waypoint(new Vector3(endARandX, i), DecorationDirection.RightBottom));
                }
                break;
            case CustomerEndPointType.kB:
                for (int i = doorNode.y; i >= doorToEndBRandY; i--)
                {
                    wayPoints.Add(new Waypoint(new Vector3(-1, i), DecorationDirection.RightBottom));
                }
                for (int i = -1; i <= doorToEndBRandX; i++)
                {
                    wayPoints.Add(new Waypoint(new Vector3(i, doorToEndBRandY), DecorationDirection.RightTop));
                }
                for (int i = doorToEndBRandY; i >= -23; i--)
                {
                    wayPoints.Add(new Waypoint(new Vector3(doorToEndBRandX, i), DecorationDirection.RightBottom));
                }
                break;
        }

        aStatus = AnimationStatus.Walk;
        pathArray = wayPoints.ToArray();
        pathIndex = 0;
        StopCoroutine(FollowPathWalk());
        StartCoroutine(FollowPathWalk());
    }

    /// <summary>
    /// Uses the same approach lanes as StartWalkIn, but walks down to row y = -2 instead of
    /// stopping at the door, and then goes straight to an exit without entering.
    /// </summary>
    void NoTableWalkOut()
    {
        List<Waypoint> wayPoints = new List<Waypoint>();
        switch (startPointType)
        {
            case CustomerStartPointType.kA:
                for (int i = 43; i >= startAToCRandX; i--)
                {
                    wayPoints.Add(new Waypoint(new Vector3(i, startARandY), DecorationDirection.LeftBottom));
                }
                for (int i = startARandY; i >= -2; i--)
                {
                    wayPoints.Add(new Waypoint(new Vector3(startAToCRandX, i), DecorationDirection.RightBottom));
                }
                break;
            case CustomerStartPointType.kB:
                for (int i = -23; i <= startBToARandY; i++)
                {
                    wayPoints.Add(new Waypoint(new Vector3(startBRandX, i), DecorationDirection.LeftTop));
                }
                for (int i = startBRandX; i >= startAToCRandX; i--)
                {
                    wayPoints.Add(new Waypoint(new Vector3(i, startBToARandY), DecorationDirection.LeftBottom));
                }
                for (int i = startBToARandY; i >= -2; i--)
                {
                    wayPoints.Add(new Waypoint(new Vector3(startAToCRandX, i), DecorationDirection.RightBottom));
                }
                break;
            case CustomerStartPointType.kC:
                for (int i = 25; i >= -2; i--)
                {
                    wayPoints.Add(new Waypoint(new Vector3(startCRandX, i), DecorationDirection.RightBottom));
                }
                break;
        }
        //turn around

        //walk to endPoint
        int turnAroundX = startPointType == CustomerStartPointType.kA || startPointType == CustomerStartPointType.kB ? startAToCRandX : startCRandX;
        // The lane column becomes the turning point: startAToCRandX for starts A and B,
        // startCRandX for start C. From there the exits run as in StartWalkOut, but without
        // passing the door column.
        switch (endPointType)
        {
            case CustomerEndPointType.kA:
                for (int i = turnAroundX; i >= endARandX; i--)
                {
                    wayPoints.Add(new Waypoint(new Vector3(i, -2), DecorationDirection.LeftBottom));
                }
                for (int i = -2; i >= -34; i--)
                {
                    wayPoints.Add(new Waypoint(new Vector3(endARandX, i), DecorationDirection.RightBottom));
                }
                break;
            case CustomerEndPointType.kB:
                for (int i = -2; i >= doorToEndBRandY; i--)
                {
                    wayPoints.Add(new Waypoint(new Vector3(turnAroundX, i), DecorationDirection.RightBottom));
                }
                for (int i = turnAroundX; i <= doorToEndBRandX; i++)
                {
                    wayPoints.Add(new Waypoint(new Vector3(i, doorToEndBRandY), DecorationDirection.RightTop));
                }
                for (int i = doorToEndBRandY; i >= -23; i--)
                {
                    wayPoints.Add(new Waypoint(new Vector3(doorToEndBRandX, i), DecorationDirection.RightBottom));
                }
                break;
        }

        currentStatus = CustomerStatus.WalkOut;
        aStatus = AnimationStatus.Walk;
        pathArray = wayPoints.ToArray();
        pathIndex = 0;
        StopCoroutine(FollowPathWalk());
        StartCoroutine(FollowPathWalk());
    }

    /// <summary>
    /// Called when a path ends or when actionTime expires. It moves to the next status and starts
    /// that stage, and on the last declared status it asks unitController to remove this customer.
    /// </summary>
    public override void NextMove()
    {
        base.NextMove();
        if (currentStatus != Enum.GetValues(typeof(CustomerStatus)).Cast<CustomerStatus>().Last())
        {
            currentStatus = (CustomerStatus)((int)currentStatus + 1);
            switch (currentStatus)
            {
                case CustomerStatus.WalkToChair:
                    // Sits on a reachable walkable neighbour of the chair if one exists. Otherwise
                    // sitNode keeps the chair cell set in Init.
                    Node node = targetChair.GetAvailableSitNode();
                    if (node != null)
                    {
                        sitNode = node;
                    }
                    StartWalk(sitNode);
                    if (UnityEngine.Random.Range(1, EMOJI_PERCENT_WALKIN) == 1)
                    {
                        DoEmoji();
                    }
                    break;
                // Snaps onto the chair, faces its way and is parented to holderTrans so it moves
                // with the chair. It then waits for unitController to serve it.
                case CustomerStatus.Sit:
                    aStatus = AnimationStatus.Sit;
                    SetPosition(targetChair.posX, targetChair.posY);
                    ChangeDirection(targetChair.currentDirection);
                    transform.SetParent(targetChair.holderTrans);
                    unitController.WaitForServe(this);
                    break;
                case CustomerStatus.Eat:
                    aStatus = AnimationStatus.Eat;
                    needChangeAnimation = true;
                    // Starts the meal timer that Update counts down; when it ends, NextMove moves
                    // on again.
                    actionTime = eatSpeed;

                    if (UnityEngine.Random.Range(1, EMOJI_PERCENT_EAT) == 1)
                    {
                        DoEmoji();
                    }
                    break;
                case CustomerStatus.WaitForMore:
                    // With needWaitForMore false, the status is moved on by one and the WalkToDoor
                    // case runs at once in the same call.
                    bool needWaitForMore = false;
                    if (needWaitForMore)
                    {
                        aStatus = AnimationStatus.Sit;
                        needChangeAnimation = true;
                        actionTime = 5;
                    }
                    else
                    {
                        currentStatus = currentStatus + 1;
                        goto case CustomerStatus.WalkToDoor;
                    }
                    break;
                case CustomerStatus.WalkToDoor:
                    // The customer is detached from the chair and placed back on the cell it
                    // walked to. GetTable is expected to return the paired table here.
                    transform.SetParent(mapController.sceneTransform);
                    SetPosition(sitNode.x, sitNode.y);
                    targetChair.GetTable().SetFinishFood();
                    aStatus = AnimationStatus.Walk;
                    StartWalk(doorNode);
                    if (UnityEngine.Random.Range(1, EMOJI_PERCENT_LEAVE) == 1)
                    {
                        DoEmoji();
                    }
                    break;
                // The chair is released before the exit walk, so a new customer can claim it.
                case CustomerStatus.WalkOut:
                    if (targetChair != null)
                    {
                        targetChair.availableToSit = true;
                    }
                    StartWalkOut();
                    break;
            }
        }
        else
        {
            unitController.RemoveCustomer(this);
        }
    }

    void OnClickCollectItem(CollectItem item)
    {
        OnClick();
    }

    /// <summary>
    /// Reward customers add their currency to the local user data and report it to the server.
    /// Other customers play a happy animation and talk once the tutorial is past step 5. The
    /// click-customer mission is checked only on the first click. The collider and reward icon are
    /// then destroyed, so the customer can no longer be tapped through the collider and no icon is
    /// left.
    /// </summary>
    public void OnClick()
    {
        if (type != CustomerType.Normal && type != CustomerType.NoTable)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            string url = string.Empty;
            Vector3 toPos = Vector3.zero;
            AudioClip audioClip = null;
            switch(type)
            {
                case CustomerType.Coin:
                    // Coin and experience share one request endpoint, told apart by "type" "1" or
                    // "2". The "code" is the user's reward code encrypted with RJ128, and the
                    // "hash" is an MD5 of a prefix, the amount, the reward code and a suffix.
                    Singleton<GameDataManager>.Instance.userData.coin += collectItem.amount;
                    url = DessertURL.USER_COLLECT_CUSTOMER_REWARD;
                    param.Add("amount",collectItem.amount.ToString());
                    param.Add("code", Dorretra.Util.Util.EncryptRJ128(Singleton<GameDataManager>.Instance.userData.genRewardCode, "YOUR_KEY_16CHARS", "YOUR_IV_16_CHARS"));
                    param.Add("hash",  Dorretra.Util.Util.MD5("SALT_PREFIX_1" + collectItem.amount.ToString() + Singleton<GameDataManager>.Instance.userData.genRewardCode + "SALT_SUFFIX"));
                    param.Add("type", "1");
                    toPos =  mapController.mainScene.imageCoin.rectTransform.position;
                    mapController.mainScene.coinDelayTime = 1.5f;
                    audioClip = Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_8", true);
                    break;
                case CustomerType.RealCoin:
                    // Real-coin rewards have amount 0 and send no parameters.
                    Singleton<GameDataManager>.Instance.userData.realCoin += collectItem.amount;
                    url = DessertURL.USER_COLLECT_REAL_COIN_REWARD;
                    toPos = mapController.mainScene.imageRealCoin.rectTransform.position;
                    mapController.mainScene.realCoinDelayTime = 1.5f;
                    audioClip = Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_10", true);
                    break;
                case CustomerType.Exp:
                    Singleton<GameDataManager>.Instance.userData.exp += collectItem.amount;
                    url = DessertURL.USER_COLLECT_CUSTOMER_REWARD;
                    param.Add("amount",collectItem.amount.ToString());
                    param.Add("code", Dorretra.Util.Util.EncryptRJ128(Singleton<GameDataManager>.Instance.userData.genRewardCode, "YOUR_KEY_16CHARS", "YOUR_IV_16_CHARS"));
                    param.Add("hash",  Dorretra.Util.Util.MD5("SALT_PREFIX_2" + collectItem.amount.ToString() + Singleton<GameDataManager>.Instance.userData.genRewardCode + "SALT_SUFFIX"));
                    param.Add("type", "2");
                    toPos =  mapController.mainScene.imageExp.rectTransform.position;
                    mapController.mainScene.expDelayTime = 1.5f;
                    audioClip = Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_9", true);
                    break;
            }
            // The balance is already updated locally before the request, and the change is
            // broadcast before the icon flies to its counter.
            Singleton<DessertRequest>.Instance.CallAPI(url, param, mapController.mainScene, false, true, true);
            SimpleBroadcastEvent.UserDataUpdated(Singleton<GameDataManager>.Instance.userData);
            mapController.mainScene.PlayCollectItemAnimation(collectItem, toPos, 50, audioClip, 0);
        }
        else//Emoji and Click animation
        {
        	if(Singleton<TutorialManager>.Instance.tutorialStep > 5)
        	{
				// The happy animation does not interrupt sitting or eating, and it is not
				// restarted while it is playing. lastAStatus keeps the state for CompleteEvent to
				// restore.
				if (currentStatus != CustomerStatus.Sit && currentStatus != CustomerStatus.Eat && !playClickAnimation)
				{
					playClickAnimation = true;
					lastAStatus = aStatus;
					aStatus = AnimationStatus.Happy;
					needChangeAnimation = true;
				}
				DoTalk();
        	}
        }

        if(!mapController.isVisitScene)
        {
            // clickedCount is 0 only on the first click, so each customer can count toward the
            // mission at most once.
            if (clickedCount < 1)
            {
                if (Singleton<GameDataManager>.Instance.CheckClickCustomerMission(staffId))
                {
                    mapController.mainScene.CallClickCustomerAPI(staffId);
                }
            }
        }

        DessertAudio.Instance.PlayDefualtButtonClickSound();

        if (isoBoxCollider != null)
        {
            Destroy(isoBoxCollider);
            isoBoxCollider = null;
        }
        if (collectItem != null)
        {
            Destroy(collectItem.gameObject);
            collectItem = null;
        }
        clickedCount++;
    }
    

    /// <summary>
    /// Spine calls this at the end of each loop. When the happy animation has completed goodNum
    /// loops, the earlier animation state is restored.
    /// </summary>
    void CompleteEvent (Spine.AnimationState state, int trackIndex, int loopCount)
    {
		StaffData staffData = Singleton<GameDataManager>.Instance.GetStaffDataById(staffId);
		// Staff of grade A or above play the happy loop twice, and others play it once.
		int goodNum = staffData != null && staffData.grade >= StaffData.Grade.kA? 2 : 1;
    	if (saBody.AnimationName.Contains(happy) && loopCount == goodNum && playClickAnimation)
		{
			aStatus = lastAStatus;
			needChangeAnimation = true;
			playClickAnimation = false;
		}
    }
}
