/*
 * Turns a placed production facility's instance data into on-map collect bubbles, animator states
 * and page or network actions. Assigning facilityInstance subscribes OnProductionUpdated to the
 * data's itemUpdateCallback. OnDestroy removes that handler, along with the edit-mode handler
 * added in Awake. Each frame, Update compares server time with productionData.collectTime and
 * spawns a collectItem bubble once production is due, while a lazily built emptyCollectItem shows
 * whenever nothing is producing. Tapping either bubble lands in OnCollect, which checks inventory
 * room, plays the fly-to-inventory animation, calls CollectProduct and the collect API. In a
 * friend's visit scene, AddHelp puts up a speed-up bubble and OnClick spends it on a help request.
 */
using IsoTools.Physics;
using SolneNo.Audio;
using SolneNo.Localization;
using SolneNo.UI_Page;
using System.Collections.Generic;
using UnityEngine;

public class FacilityDecoration : Decoration
{
	/// <summary>
	/// Backing field for facilityInstance; assign through the property so the id and production
	/// callback are wired up too.
	/// </summary>
	private FacilityInstanceData _facilityInstance;

	/// <summary>
	/// Bubble shown while nothing is producing; built on first read of emptyCollectItem, and never
	/// built in a visit scene, where the getter returns null.
	/// </summary>
	private CollectItem _emptyCollectItem;

	/// <summary>
	/// Bubble for finished production, or the help bubble in a visit scene; while it is non-null,
	/// the normal Update path does nothing, so only one bubble exists at a time.
	/// </summary>
	public CollectItem collectItem;

	/// <summary>
	/// True while a FacilityPage opened from here is open; Update skips its production checks until
	/// OnClosePage clears it.
	/// </summary>
	private bool isOpeningPage;

	/// <summary>
	/// Set from outside through SetPlayingCookEffect and cleared by OnCookEffectFinish; while true,
	/// Update neither spawns a bubble nor picks Running/Finish.
	/// </summary>
	private bool isPlayingCookEffect;

	public FacilityInstanceData facilityInstance
	{
		get
		{
			return _facilityInstance;
		}
		// The value must not be null, because its id is read at once; each assignment adds one
		// more OnProductionUpdated subscription to the given data.
		set
		{
			_facilityInstance = value;
			instanceId = _facilityInstance.id;
			_facilityInstance.itemUpdateCallback += OnProductionUpdated;
		}
	}

	public CollectItem emptyCollectItem
	{
		get
		{
			// Created only on the first read outside a visit scene; every later read returns the
			// same object.
			if (_emptyCollectItem == null && !mapController.isVisitScene)
			{
				_emptyCollectItem = ((GameObject)UnityEngine.Object.Instantiate(Singleton<AssetManager>.Instance.GetObjectByName("CollectItem"))).GetComponent<CollectItem>();
				_emptyCollectItem.transform.SetParent(mapController.mainScene.inGameItemContainer, false);
				// The bubble is marked as a menu, its tap is routed to OnCollect, and it follows
				// the main iso object 50 units higher; SetAsFirstSibling puts it first among the
				// container's children.
				_emptyCollectItem.isMenu = true;
				_emptyCollectItem.SetCallback(OnCollect);
				_emptyCollectItem.parentTransform = mainIsoObj.transform;
				_emptyCollectItem.transform.SetAsFirstSibling();
				_emptyCollectItem.deltaPosition = new Vector3(0f, 50f, 0f);
				// Repositions the in-game items against the main camera right after the new bubble
				// is parented.
				mapController.mainScene.UpdateInGameItemPosition(Camera.main);
			}
			return _emptyCollectItem;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Paired with the removal in OnDestroy.
		SimpleBroadcastEvent.eventOnSetEditMode += OnSetEditMode;
	}

	/// <summary>
	/// Places the decoration at the saved x, y and direction, binds the data and marks it as not in
	/// inventory; reading emptyCollectItem here also creates the bubble.
	/// </summary>
	public void Init(FacilityInstanceData _facilityInstance)
	{
		Init(_facilityInstance.x, _facilityInstance.y, _facilityInstance.direction);
		facilityInstance = _facilityInstance;
		_facilityInstance.isInventory = false;
		if (!mapController.isVisitScene)
		{
			// Inside this branch the argument is always true; Update hides the bubble again on its
			// first frame if production is running.
			emptyCollectItem.gameObject.SetActive(!mapController.isVisitScene);
		}
	}

	/// <summary>
	/// Grid placement without data; the facility can be moved and stored, unlike the fixed
	/// buildings.
	/// </summary>
	public void Init(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.None)
	{
		Init(_x, _y, _dir, true, true);
		movable = true;
		storable = true;
	}

	protected override void Update()
	{
		// During tutorial step 3, the sub-step scripts the facility: sub-step 3 hides the empty
		// bubble, sub-step 4 forces Running unless a cook effect plays, and sub-step 7 spawns a
		// bubble with fixed content.
		if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 3)
		{
			if (Singleton<TutorialManager>.Instance.CurrentStep() == 3)
			{
				emptyCollectItem.gameObject.SetActive(false);
				return;
			}
			if (Singleton<TutorialManager>.Instance.CurrentStep() == 4 && !isPlayingCookEffect)
			{
				SetAnimatiorState(AnimatorState.Running);
				return;
			}
			// The collectItem null check keeps this from spawning a new bubble every frame once
			// sub-step 7 is reached.
			if (Singleton<TutorialManager>.Instance.CurrentStep() == 7 && collectItem == null && _facilityInstance.productionData != null)
			{
				collectItem = ((GameObject)UnityEngine.Object.Instantiate(Singleton<AssetManager>.Instance.GetObjectByName("CollectItem"))).GetComponent<CollectItem>();
				collectItem.transform.SetParent(mapController.mainScene.inGameItemContainer, false);
				// The tutorial bubble uses a ProductionData built from constants, not the
				// instance's own production.
				collectItem.UpdateContent(new ProductionData(20001, 3), OnCollect);
				collectItem.parentTransform = mainIsoObj.transform;
				collectItem.transform.SetAsFirstSibling();
				collectItem.deltaPosition = new Vector3(0f, 50f, 0f);
				mapController.mainScene.UpdateInGameItemPosition(Camera.main);
				DessertAudio.Instance.PlaySound("sound_26");
				SetAnimatiorState(AnimatorState.Finish);
			}
		}
		else if (!(stopCheck || mapController.isVisitScene || mapController.isEditMode) && !(collectItem != null) && !isOpeningPage)
		{
			if (_facilityInstance != null && _facilityInstance.productionData != null && !isPlayingCookEffect)
			{
				bool isWorking = false;
				bool isFinished = false;
				// Example: with collectTime 1000, a serverTime of 1000 spawns the bubble this
				// frame, while 999 keeps the facility working.
				if (Singleton<GameDataManager>.Instance.serverTime >= _facilityInstance.productionData.collectTime)
				{
					collectItem = ((GameObject)UnityEngine.Object.Instantiate(Singleton<AssetManager>.Instance.GetObjectByName("CollectItem"))).GetComponent<CollectItem>();
					collectItem.transform.SetParent(mapController.mainScene.inGameItemContainer, false);
					collectItem.UpdateContent(_facilityInstance.productionData, OnCollect);
					collectItem.parentTransform = mainIsoObj.transform;
					collectItem.transform.SetAsFirstSibling();
					collectItem.deltaPosition = new Vector3(0f, 50f, 0f);
					mapController.mainScene.UpdateInGameItemPosition(Camera.main);
					DessertAudio.Instance.PlaySound("sound_26");
					isFinished = true;
				}
				else
				{
					isWorking = true;
				}
				// Works out to Finish only when isFinished is true and isEditMode is false;
				// working, or anything in edit mode, gives Running.
				SetAnimatiorState((isWorking && !isEditMode) ? AnimatorState.Running : ((!isFinished || isEditMode) ? AnimatorState.Running : AnimatorState.Finish));
			}
			else
			{
				// Reached when there is no instance, no production, or a cook effect is playing.
				SetAnimatiorState(AnimatorState.Waiting);
			}
			// Reading emptyCollectItem here creates it if needed. SetActive is called only when
			// its visibility disagrees with the production state: shown while productionData is
			// null, hidden otherwise.
			if (_facilityInstance != null && emptyCollectItem != null)
			{
				if (_facilityInstance.productionData == null && !emptyCollectItem.gameObject.activeSelf)
				{
					emptyCollectItem.gameObject.SetActive(_facilityInstance.productionData == null);
				}
				else if (_facilityInstance.productionData != null && emptyCollectItem.gameObject.activeSelf)
				{
					emptyCollectItem.gameObject.SetActive(_facilityInstance.productionData == null);
				}
			}
		}
	}

	private void OnDestroy()
	{
		// The handler is removed only if the callback has any subscribers.
		if (_facilityInstance != null && _facilityInstance.itemUpdateCallback != null)
		{
			_facilityInstance.itemUpdateCallback -= OnProductionUpdated;
		}
		SimpleBroadcastEvent.eventOnSetEditMode -= OnSetEditMode;
	}

	/// <summary>
	/// Moves the decoration and copies the new cell and direction into the instance data, also
	/// marking it as placed rather than in inventory.
	/// </summary>
	public void SetPosition(int newX, int newY, DecorationDirection newDirection)
	{
		base.SetPosition(newX, newY, newDirection);
		if (_facilityInstance != null)
		{
			_facilityInstance.x = newX;
			_facilityInstance.y = newY;
			_facilityInstance.direction = newDirection;
			_facilityInstance.isInventory = false;
		}
	}

	public override void OnClick()
	{
		base.OnClick();
		// During the tutorial, taps at steps below 4 do nothing past base.OnClick, except at step
		// 3.
		if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep < 4 && Singleton<TutorialManager>.Instance.tutorialStep != 3)
		{
			return;
		}
		if (!mapController.isVisitScene)
		{
			if (!mapController.isEditMode && _facilityInstance != null)
			{
				DessertAudio.Instance.PlaySound("sound_34");
				// The page gets this instance, and OnClosePage is hooked so that isOpeningPage is
				// cleared when the page closes.
				FacilityPage facilityPage = mapController.mainScene.OpenPage(PageManager.pageResourcesPath + "FacilityPage") as FacilityPage;
				facilityPage.facilityInstanceData = _facilityInstance;
				facilityPage.closePageCallback += OnClosePage;
				isOpeningPage = true;
			}
		}
		else
		{
			// In a visit scene, a tap only acts while a help bubble from AddHelp is out.
			if (!(collectItem != null))
			{
				return;
			}
			if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 10 && Singleton<TutorialManager>.Instance.CurrentStep() == 3)
			{
				Singleton<TutorialManager>.Instance.TutorialNext();
			}
			FriendMainScene friendScene = GameObject.Find("FriendMainScene").GetComponent<FriendMainScene>();
			// A tempUserData id of -1 is handled locally by helpNpcFacility. Any other id sends
			// FRIEND_HELP_FACILITY with the friend's id and this facility's id, and friendScene
			// receives the response.
			if (Singleton<GameDataManager>.Instance.tempUserData.id == -1)
			{
				friendScene.helpNpcFacility();
			}
			else
			{
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				parameters.Add("friend_game_user_id", Singleton<GameDataManager>.Instance.tempUserData.id.ToString());
				parameters.Add("facility_instance_id", _facilityInstance.id.ToString());
				Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FRIEND_HELP_FACILITY, parameters, friendScene);
			}
			if (collectItem != null)
			{
				// The bubble is removed and the collider disabled, so the same facility can't be
				// helped again until AddHelp re-enables it.
				UnityEngine.Object.Destroy(collectItem.gameObject);
			}
			collectItem = null;
			IsoBoxCollider boxCollider = mainIsoObj.GetComponent<IsoBoxCollider>();
			boxCollider.enabled = false;
		}
	}

	public void OnClosePage(FacilityPage page)
	{
		// Unsubscribes so that a reused page won't call back here again, and lets Update resume.
		page.closePageCallback -= OnClosePage;
		isOpeningPage = false;
	}

	/// <summary>
	/// Called by taps on both collectItem and emptyCollectItem; ignored in edit mode.
	/// </summary>
	public void OnCollect(CollectItem _collectItem)
	{
		if (!mapController.isEditMode)
		{
			// Tutorial collection clears productionData directly and shows the empty bubble again,
			// with no server call, then finishes tutorial step 3.
			if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 3 && Singleton<TutorialManager>.Instance.CurrentStep() == 8)
			{
				mapController.mainScene.PlayCollectItemAnimation(collectItem, mapController.mainScene.imageInventory.rectTransform.position, 100, Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_6"));
				UnityEngine.Object.Destroy(collectItem.gameObject);
				collectItem = null;
				mapController.DoInventoryCollectEffect(_facilityInstance.productionData.itemId);
				_facilityInstance.productionData = null;
				emptyCollectItem.gameObject.SetActive(true);
				Singleton<TutorialManager>.Instance.FinishTutorialStep(3);
			}
			else
			{
				int itemInstanceTotalCount = Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kInventory);
				if (_facilityInstance.productionData != null)
				{
					// With itemDouble, the collected count doubles. Example: inventory holding 18
					// of size 20 and amount 2 gives 4, and 22 > 20 opens the full popup; without
					// doubling, 20 <= 20 collects.
					int amount = _facilityInstance.itemDouble ? (_facilityInstance.productionData.amount * 2) : _facilityInstance.productionData.amount;
					if (itemInstanceTotalCount + amount <= Singleton<GameDataManager>.Instance.userData.inventoryInfo.size)
					{
						// Holds Update off while the bubble is torn down; OnProductionUpdated sets
						// stopCheck back to false.
						stopCheck = true;
						// The bubble's amount is set to the collected total before it is handed to
						// the animation and destroyed.
						collectItem.amount = amount;
						mapController.mainScene.PlayCollectItemAnimation(collectItem, mapController.mainScene.imageInventory.rectTransform.position, 100, Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_6"));
						UnityEngine.Object.Destroy(collectItem.gameObject);
						collectItem = null;
						mapController.DoInventoryCollectEffect(_facilityInstance.productionData.itemId);
						// Updates local data first, then sends the facility id to the collect API;
						// mainScene handles the response.
						_facilityInstance.CollectProduct();
						Dictionary<string, string> parameters = new Dictionary<string, string>();
						parameters.Add("facility_instance_id", _facilityInstance.id.ToString());
						Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FACILITY_COLLECT_API, parameters, mapController.mainScene);
					}
					else
					{
						// Inventory full: the popup offers a redirect to the inventory page, and
						// its button result goes to mainScene.
						PopupRedirect popupRedirect = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect") as PopupRedirect;
						popupRedirect.title = string.Format(Localization.Get("lblFullTitle"), Localization.Get("lblInventory"));
						popupRedirect.message = string.Format(Localization.Get("lblFullMsg"), Localization.Get("lblInventory"));
						popupRedirect.redirectText = Localization.Get("btnRedirect_Chinese");
						popupRedirect.redirectPage = "inventory";
						popupRedirect.popupResultButton = mapController.mainScene.OnPopupButtonClick;
					}
				}
				else if (emptyCollectItem != null && emptyCollectItem.gameObject.activeSelf)
				{
					DessertAudio.Instance.PlaySound("sound_34");
					FacilityPage facilityPage = mapController.mainScene.OpenPage(PageManager.pageResourcesPath + "FacilityPage") as FacilityPage;
					facilityPage.facilityInstanceData = _facilityInstance;
					facilityPage.closePageCallback += OnClosePage;
					isOpeningPage = true;
				}
			}
		}
	}

	public void OnProductionUpdated()
	{
		// Production cleared elsewhere, such as after a local collect, removes any leftover
		// bubble.
		if (_facilityInstance.productionData == null)
		{
			stopCheck = true;
			if (collectItem != null)
			{
				UnityEngine.Object.Destroy(collectItem.gameObject);
			}
			collectItem = null;
		}
		// Runs in every case, so Update resumes checking on the next frame.
		stopCheck = false;
	}

	private void OnSetEditMode(bool edit)
	{
		if (collectItem != null)
		{
			collectItem.gameObject.SetActive(!edit);
		}
		if (emptyCollectItem != null)
		{
			// Both bubbles hide in edit mode; on leaving it, the empty bubble returns only if
			// nothing is producing. Reading emptyCollectItem can create it here.
			emptyCollectItem.gameObject.SetActive(!edit && (_facilityInstance == null || _facilityInstance.productionData == null));
		}
		if (edit)
		{
			// Only entering edit mode sets a state here; after leaving, Update picks the state
			// again.
			SetAnimatiorState(AnimatorState.Waiting);
		}
	}

	/// <summary>
	/// Visit-scene setup: a speed_up bubble with amount 1 under the friend scene's container, whose
	/// tap is forwarded to OnClick; the collider is enabled so the facility itself is tappable too.
	/// </summary>
	public void AddHelp()
	{
		collectItem = (Object.Instantiate(Singleton<AssetManager>.Instance.GetObjectByName("CollectItem") as GameObject) as GameObject).GetComponent<CollectItem>();
		collectItem.UpdateContent(Singleton<AssetManager>.Instance.GetObjectByName("speed_up") as Sprite);
		collectItem.amount = 1;
		collectItem.transform.SetParent(mapController.friendMainScene.inGameItemContainer, false);
		collectItem.parentTransform = mainIsoObj.transform;
		collectItem.deltaPosition = new Vector3(0f, 50f, 0f);
		collectItem.SetCallback(OnClickCollectItem);
		mapController.friendMainScene.UpdateInGameItemPosition(Camera.main);
		IsoBoxCollider boxCollider = mainIsoObj.GetComponent<IsoBoxCollider>();
		boxCollider.enabled = true;
	}

	private void OnClickCollectItem(CollectItem item)
	{
		OnClick();
	}

	public void SetPlayingCookEffect(bool isPlaying)
	{
		isPlayingCookEffect = isPlaying;
	}

	/// <summary>
	/// listIcon needs at least three sprites, because indexes 0 to 2 are read. The effect is
	/// parented to the main iso object, and its finish callback clears isPlayingCookEffect.
	/// </summary>
	public void DoFacilityCookEffect(List<Sprite> listIcon)
	{
		FacilityCookEffect cookEffect = ((GameObject)UnityEngine.Object.Instantiate(Singleton<AssetManager>.Instance.GetObjectByName("FacilityCookEffect"))).GetComponent<FacilityCookEffect>();
		cookEffect.transform.SetParent(mainIsoObj.transform, false);
		cookEffect.callback = OnCookEffectFinish;
		cookEffect.SetMaterialIcon(listIcon[0], listIcon[1], listIcon[2]);
	}

	public void OnCookEffectFinish()
	{
		isPlayingCookEffect = false;
	}
}
