/*
 * Places an isometric map decoration that shows one of up to four direction-specific child
 * IsoObjects, keeps its placement in a DecorationInstanceData record, and runs a timed collect
 * cycle. Init finds the direction children by name and activates one. StartRotate cycles the
 * facing while remembering the direction held before rotating, until SetPosition commits the move
 * and clears it. Update spawns a CollectItem once server time reaches the record's collectTime,
 * outside visit and edit modes; a click before then shows a short countdown instead. Collecting
 * plays the reward animations and checks storage space, and only when everything fits does it send
 * the collect request and reset collectTime to -1.
 */
using SolneNo.Audio;
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using IsoTools;

public class Decoration : IsoGameObject
{
	// Read/only, property, events
	// ====================================================
	protected bool _movable = true;
	protected bool _storable = true;
	protected bool _clickable = true;
	public bool movable{ get{ return _movable; } protected set{_movable = value;} }
	public bool storable{ get{ return _storable; } protected set{_storable = value;} }
	public bool clickable{ get{ return _clickable; } protected set{_clickable = value;} }

	// public physical properties
	// ====================================================
	public DecorationDirection defaultDirection = DecorationDirection.LeftBottom;
	/// <summary>
	/// Init always overwrites this through SetDirection, so the initial value is not what a placed
	/// decoration shows.
	/// </summary>
	protected DecorationDirection _currentDirection = DecorationDirection.LeftTop;
	public DecorationDirection currentDirection
	{
		get {return _currentDirection;}
		private set {_currentDirection = value;}
	}	

	/// <summary>
	/// Holds the facing from before the first StartRotate of a rotation session and is set back to
	/// None by EndRotate.
	/// </summary>
	protected DecorationDirection _lastDirection;
	public DecorationDirection lastDirection
	{
		get { return _lastDirection; }
		private set { _lastDirection = value; }
	}

	/// <summary>
	/// Filled in Init from child names; SetDirection indexes it directly, so a direction with no
	/// matching child throws KeyNotFoundException.
	/// </summary>
	protected Dictionary<DecorationDirection, IsoObject> directionIsoObjDic = new Dictionary<DecorationDirection, IsoObject>();
	// public functional properties

	public bool hasRotated = false;
	// protected properties
	// ====================================================

	private DecorationInstanceData _decorationInstance = null;
	public DecorationInstanceData decorationInstance
	{
		get { return _decorationInstance; }
		// The setter reads value.id, so assigning null throws; it also copies the record's id into
		// instanceId.
		set 
		{ 
			_decorationInstance = value;
			instanceId = _decorationInstance.id;
		}
	}

	public bool getFromInventory;

	protected CollectItem _collectItem = null;
	protected DecorationRemainTimeItem _remainTimeItem = null;

	/// <summary>
	/// Rotation order used by StartRotate: LeftTop, RightTop, RightBottom, LeftBottom, then back to
	/// LeftTop.
	/// </summary>
	private List<DecorationDirection> listRotation = new List<DecorationDirection>()
		{
			DecorationDirection.LeftTop,
			DecorationDirection.RightTop,
			DecorationDirection.RightBottom,
			DecorationDirection.LeftBottom
		};
	// Implement
	// ====================================================
	protected override void Awake()
	{
		base.Awake();

		SimpleBroadcastEvent.eventOnSetEditMode += OnSetEditMode;
	}

	/// <summary>
	/// Places the object from the record first and only then stores the record, marking it as
	/// placed on the map rather than in inventory.
	/// </summary>
	public void Init(DecorationInstanceData _decorationInstance)
	{
		Init(_decorationInstance.x, _decorationInstance.y, _decorationInstance.direction);
		this.decorationInstance = _decorationInstance;
		this.decorationInstance.isInventory = false;
	}

	protected override void Update()
	{
		base.Update();

		// 计时
		if (_decorationInstance != null && !mapController.isVisitScene && !mapController.isEditMode)
		{
			// A collectTime of -1 means no timer is running. At most one collect item exists at a
			// time, and none is created while the countdown is showing. For example, with
			// collectTime 1000 nothing appears at server time 999, and the item spawns at 1000.
			if (_decorationInstance.collectTime > -1 && _collectItem == null && _remainTimeItem == null
				&& Singleton<GameDataManager>.Instance.serverTime >= _decorationInstance.collectTime)
			{
				_collectItem = ((GameObject)Instantiate(Singleton<AssetManager>.Instance.GetObjectByName("CollectItem"))).GetComponent<CollectItem>();
				_collectItem.transform.SetParent(mapController.mainScene.inGameItemContainer, false);
				// Only the first drop entry supplies the icon and amount, so dropItemList must
				// hold at least one entry.
				_collectItem.imageItemSprite = _decorationInstance.decoration.dropItemList[0].GetSprite();
				_collectItem.SetCallback(OnCollect);
				_collectItem.parentTransform = mainIsoObj.transform;
				// Moves the item to the front of the shared container's child list, so later
				// siblings draw over it.
				_collectItem.transform.SetAsFirstSibling();
				_collectItem.deltaPosition = new Vector3(0f, 50f, 0f);
				_collectItem.amount = _decorationInstance.decoration.dropItemList[0].amount;
			}
		}
	}

	/// <summary>
	/// Both popups are parented to the scene's shared container rather than to this object, so they
	/// must be destroyed here explicitly. The static event handler is also removed so it no longer
	/// calls into a destroyed object.
	/// </summary>
	void OnDestroy()
	{
		if (_collectItem != null)
		{
			Destroy(_collectItem.gameObject);
			_collectItem = null;
		}

		DestroyRemainTimeItem();

		SimpleBroadcastEvent.eventOnSetEditMode -= OnSetEditMode;
	}

	/// <summary>
	/// m and s set movable and storable. Children are matched by substring, and a later child whose
	/// name matches the same direction replaces an earlier one. A _dir of None falls back to
	/// defaultDirection.
	/// </summary>
	public virtual void Init(int _x=0, int _y=0, DecorationDirection _dir = DecorationDirection.None, bool m= true, bool s = true)
	{ 
		base.Init(_x, _y);
		_movable = m;
		_storable = s;
		foreach(Transform child in this.transform){
			if(child.name.Contains("LeftTop")){
				directionIsoObjDic[DecorationDirection.LeftTop] = child.GetComponent<IsoObject>();
			}
			if(child.name.Contains("RightTop")){
				directionIsoObjDic[DecorationDirection.RightTop] = child.GetComponent<IsoObject>();
			}
			if(child.name.Contains("LeftBottom")){
				directionIsoObjDic[DecorationDirection.LeftBottom] = child.GetComponent<IsoObject>();
			}
			if(child.name.Contains("RightBottom")){
				directionIsoObjDic[DecorationDirection.RightBottom] = child.GetComponent<IsoObject>();
			}
		}
		SetDirection(_dir==DecorationDirection.None ? defaultDirection : _dir);
	}

	public void StartRotate()
	{
		// Only the first rotation of a session records lastDirection, so repeated rotations keep
		// the original facing for GetCoordinatesByLastDirection.
		if(!hasRotated)
		{
			lastDirection = currentDirection;
			hasRotated =  true;
		}
		// IndexOf returns -1 for a direction not in the list, such as None, and that then advances
		// to index 0. For example, RightBottom at index 2 becomes LeftBottom, and LeftBottom at
		// index 3 wraps to LeftTop.
		int direction_index = listRotation.IndexOf(currentDirection);
		if(direction_index < listRotation.Count-1)
		{
			currentDirection = listRotation[++direction_index];
		}else{
			currentDirection = listRotation[0];
		}
		SetDirection(currentDirection);
	}
	protected void EndRotate()
	{
		lastDirection = DecorationDirection.None;
		hasRotated = false;
	}

	/// <summary>
	/// Commits a move in this order: apply the facing, end the rotation session, update the record
	/// if one is attached, then call the two-argument SetPosition to place the object.
	/// </summary>
	public virtual void SetPosition(int newX, int newY, DecorationDirection newDirection)
	{
		SetDirection(newDirection);
		EndRotate();
		if (_decorationInstance != null)
		{
			_decorationInstance.x = newX;
			_decorationInstance.y = newY;
			_decorationInstance.direction = newDirection;
			_decorationInstance.isInventory = false;
		}
		SetPosition(newX, newY);
	}

	/// <summary>
	/// Hides every direction child, then activates and adopts the chosen one as mainIsoObj before
	/// refreshing the animator state.
	/// </summary>
	public virtual void SetDirection(DecorationDirection newDirection)
	{
		currentDirection = newDirection;
		foreach(KeyValuePair<DecorationDirection, IsoObject> kv in directionIsoObjDic){
			kv.Value.gameObject.SetActive(false);
		}
		mainIsoObj = directionIsoObjDic[newDirection];
		mainIsoObj.gameObject.SetActive(true);
		 
		currentDirection = newDirection;
		FroceSetAnimatiorState();
	}

	public List<CoordinateNode> GetCoordinatesByLastDirection()
	{
		// While a rotation is pending, uses the footprint of the pre-rotation facing; otherwise
		// uses the active object. Each relative offset is shifted by posX and posY, so an offset
		// of (1,0) at position (5,3) gives (6,3).
		IsoObject isoObj = lastDirection == DecorationDirection.None ? mainIsoObj : directionIsoObjDic [lastDirection];
		List<CoordinateNode> coordinatesToReturn = dictCoordinates [isoObj];
		List<CoordinateNode> _listCoordinates = new List<CoordinateNode>();
		foreach (var coordinate in coordinatesToReturn) {
			_listCoordinates.Add(new CoordinateNode (posX + coordinate.x, posY+coordinate.y));
		}
		return _listCoordinates;
	}

	// Block && Free
	// ====================================================
	public void Block()
	{
		// Marks every tile in originCoordinates as blocked; Free below reverses this tile by tile.
		originCoordinates.ForEach(delegate(CoordinateNode oc) {
			oc.Block();
		});
	}
	public void Free()
	{
		originCoordinates.ForEach(delegate(CoordinateNode oc) {
			oc.Free();
		});
	}

	public virtual void OnClick()
	{
		Debug.Log(name + ", type: " + GetType().ToString());

		// 计时
		if (_decorationInstance != null && _remainTimeItem == null && _collectItem == null)
		{
			// The countdown appears only while collectTime is still in the future, and it shows
			// the seconds left, so collectTime 1060 at server time 1000 shows 60.
			if (_decorationInstance.collectTime > -1 && _decorationInstance.collectTime > Singleton<GameDataManager>.Instance.serverTime)
			{
				_remainTimeItem = ((GameObject)Instantiate(Singleton<AssetManager>.Instance.GetObjectByName("DecorationRemainTimeItem"))).GetComponent<DecorationRemainTimeItem>();
				_remainTimeItem.transform.SetParent(mapController.mainScene.inGameItemContainer, false);
				_remainTimeItem.UpdateContent(_decorationInstance.collectTime - Singleton<GameDataManager>.Instance.serverTime, mainIsoObj.transform);

				// 更新GameObject坐标
				mapController.mainScene.UpdateInGameItemPosition(Camera.main);

				// The countdown pops in from scale 0 to 1.3, settles at 1, holds for one second,
				// then swells and shrinks to 0. The whole sequence takes 1.4 seconds and destroys
				// the item on completion.
				DOTween.Sequence()
						.Append(_remainTimeItem.GetComponent<RectTransform>().DOScale(0, 0.05f).From())
						.Append(_remainTimeItem.GetComponent<RectTransform>().DOScale(1.3f, 0.05f))
						.Append(_remainTimeItem.GetComponent<RectTransform>().DOScale(1, 0.1f))
						.AppendInterval(1)
						.Append(_remainTimeItem.GetComponent<RectTransform>().DOScale(1.3f, 0.1f))
						.Append(_remainTimeItem.GetComponent<RectTransform>().DOScale(0, 0.1f))
						.OnComplete(DestroyRemainTimeItem);
			}
		}

	}

	/// <summary>
	/// Null-checked because both OnDestroy and the tween's completion call it, and either may run
	/// after the other has cleared the item.
	/// </summary>
	private void DestroyRemainTimeItem()
	{
		if (_remainTimeItem != null)
		{
			Destroy(_remainTimeItem.gameObject);
			_remainTimeItem = null;
		}
	}

	// Broadcast event
	void OnSetEditMode(bool edit)
	{
		// Hides the collect item during edit mode; Update also stops spawning new ones while
		// editing.
		if (_collectItem != null)
		{
			_collectItem.gameObject.SetActive(!edit);
		}
	}

	// getItem event
	public void OnCollect(CollectItem collectItem)
	{
		// Acts only while a collect item exists, so a repeated call after a successful collect
		// does nothing.
		if (_collectItem != null)
		{
			bool doCollectReward = true;

			// 播放动画, 得到奖励
			MainScene main = mapController.mainScene;
			// Shifts the start point 5 units left and 5 up for each index step, so index 2 starts
			// 10 left and 10 up of the item image.
			Vector3 animStartPos = new Vector3(collectItem.imageItem.rectTransform.position.x - (collectItem.index * 5), collectItem.imageItem.rectTransform.position.y + (collectItem.index * 5), collectItem.imageItem.rectTransform.position.z);// 动画的起始坐标(当前collectItem的位置)
			float accDelay = 0f; // 动画的累积延迟
			// Each animated reward starts 0.5 seconds after the one before it through accDelay.
			for (int i = 0; i < _decorationInstance.decoration.dropItemList.Count; ++i)
			{
				DropItemData dropItem = _decorationInstance.decoration.dropItemList[i];
				Vector3 animTarPos = Vector3.zero; // 动画的目标坐标
				AudioClip animSoundClip = null;
				// Currency ids with no matching case keep a zero target and no sound clip, but
				// they are still animated.
				if (dropItem.type == RewardData.RewardType.kCurrency)
				{
					switch (dropItem.id)
					{
						case (int)CurrencyData.Type.kCoin:
							animTarPos = main.imageCoin.rectTransform.position;
							animSoundClip = AudioManager.Instance.LoadAudioClip("AudioClips/SFX/sound_8");
							break;
						case (int)CurrencyData.Type.kRealCoin:
							animTarPos = main.imageRealCoin.rectTransform.position;
							animSoundClip = AudioManager.Instance.LoadAudioClip("AudioClips/SFX/sound_10");
							break;
						case (int)CurrencyData.Type.kExp:
							animTarPos = main.imageExp.rectTransform.position;
							animSoundClip = AudioManager.Instance.LoadAudioClip("AudioClips/SFX/sound_9");
							break;
						default:
							break;
					}
					DessertAudio.Instance.PlayDefualtButtonClickSound();
					main.PlayCollectItemAnimation(CurrencyData.GetSpriteByType((CurrencyData.Type)dropItem.id), animStartPos, animTarPos, dropItem.amount, 50, _audioClip: animSoundClip, delay: accDelay);
					accDelay += 0.5f;
				}
				else if (dropItem.type == RewardData.RewardType.kItem)
				{
					ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(dropItem.id);

					// Fridge items count against the fridge total and all others against the
					// inventory total. For example, 18 stored plus 3 dropped with a limit of 20
					// gives 21, which does not fit.
					int totalCount = (itemData.storageType == ItemData.StorageType.kFridge ? Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kFridge) : Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kInventory));
					int maxCount = Singleton<GameDataManager>.Instance.userData.GetMaxSizeForStorageType(itemData.storageType);
					if (totalCount + dropItem.amount <= maxCount)
					{
						// The flying icon lands 120 units to the right of the fridge or inventory
						// button.
						RectTransform animTarget = itemData.storageType == ItemData.StorageType.kFridge ? mapController.mainScene.csFridge.rectTransform : mapController.mainScene.csInventory.rectTransform;
						main.PlayCollectItemAnimation(itemData.spriteIcon, animStartPos, animTarget.position + new Vector3(120, 0), dropItem.amount, 100, _audioClip: AudioManager.Instance.LoadAudioClip("AudioClips/SFX/sound_6"), delay: accDelay);
						accDelay += 0.5f;
					}
					else
					{
						// Storage that is too full cancels the server request for the whole
						// collect, while animations already started for earlier entries still play
						// and later entries are still processed.
						doCollectReward = false;

						// full redirect
						PopupRedirect popupRedirect = SolneNo.UI_Page.PageManager.OpenPopup(SolneNo.UI_Page.PageManager.popupResourcesPath + "PopupRedirect") as PopupRedirect;
						popupRedirect.title = string.Format(SolneNo.Localization.Localization.Get("lblFullTitle"), SolneNo.Localization.Localization.Get("lblInventory"));
						popupRedirect.message = string.Format(SolneNo.Localization.Localization.Get("lblFullMsg"), SolneNo.Localization.Localization.Get("lblInventory"));
						popupRedirect.redirectText = SolneNo.Localization.Localization.Get("btnRedirect_Chinese");
						popupRedirect.redirectPage = "inventory";
						popupRedirect.popupResultButton = mapController.mainScene.OnPopupButtonClick;
					}
				}
			}


			if (doCollectReward)
			{
				// 请求服务端
				Dictionary<string, string> requestParam = new Dictionary<string, string>();
				requestParam.Add("decoration_instance_id", _decorationInstance.id.ToString());

				Singleton<DessertRequest>.Instance.CallAPI(DessertURL.DECORATION_COLLECT_DROP_ITEM, requestParam, mapController.mainScene);

				// Resetting collectTime to -1 stops Update from spawning another collect item
				// until a new time is set.
				_decorationInstance.collectTime = -1;

				if (_collectItem != null)
				{
					Destroy(_collectItem.gameObject);
					_collectItem = null;
				}
			}
		}
	}
}
