/*
 * Turns single-finger and two-finger touches into camera pans, pinch zooms, taps on scene objects
 * and an edit mode in which one isometric object is picked up, dragged on the grid and then
 * dropped, rotated, cancelled, stored or used to fill every tile. Update reads touch 0 each frame
 * and routes its phase to Began, Hold, Drag or Click, which share a set of touch flags that are
 * cleared when the touch ends. The held object lives in one property whose setter shows or hides
 * the edit buttons and switches MapController's edit state. ChangeHoldObject is the one path that
 * swaps the held object, so the previous and the new one are both adjusted before that setter
 * runs. LateUpdate then keeps the orthographic camera inside a fixed background rectangle and
 * repositions in-game items.
 */
using DG.Tweening;
using Dorretra;
using SolneNo.Effect;
using System.Linq;
using IsoTools;
using IsoTools.Physics;
using UnityEngine;
using UnityEngine.EventSystems;
public class InputController : MonoBehaviour
{
	/// <summary>
	/// Found in Start; Update does nothing until both isoWorld and mapController are set.
	/// </summary>
	private IsoWorld isoWorld;
	private Camera worldCamera;
	private MapController mapController;

	private string smokeEffectPath = "Prefabs/InGameObject/Other/Smoke";

	/// <summary>
	/// Backing field for currentHoldObject. FillAll writes it directly so that the setter's FreeAll
	/// and button hiding are skipped.
	/// </summary>
	private IsoGameObject _currentHoldObject;

	private string debugText = string.Empty;
	private string debugText2 = string.Empty;
	/// <summary>
	/// Assigning this is the only way the edit UI follows the held object: a non-null value shows
	/// the edit buttons, raises sprite order (except for instanceId -8) and turns on edit mode,
	/// while null hides the buttons and calls FreeAll. SetEditButtonActive reads the property, so
	/// the field must be written before it is called.
	/// </summary>
	private IsoGameObject currentHoldObject
	{
		get { return _currentHoldObject; }
		set
		{
			_currentHoldObject = value;
			if (_currentHoldObject != null)
			{
				SetEditButtonActive(true);
				if(_currentHoldObject.instanceId != -8)
					_currentHoldObject.SetHighestSpriteSortingOrder();
				mapController.SetEditMode(true, true);
			}
			else
			{
				SetEditButtonActive(false);
				mapController.FreeAll();
			}
		}
	}
	/// <summary>
	/// True only for a touch that began outside UI elements. All later phases of touch 0 are
	/// ignored unless it is set.
	/// </summary>
	private bool isTouchingGameWorld = false;
	/// <summary>
	/// Set by Began when the touch lands on a pickable object, and cleared by Drag once the finger
	/// moves away. While it is false, Update lets TouchCamera pan.
	/// </summary>
	private bool isTouchingIsoGameObject = false;
	/// <summary>
	/// Once set, the release does not count as a Click and TouchCamera stops panning and zooming.
	/// </summary>
	private bool isDraggingIsoGameObject = false;
	/// <summary>
	/// Iso position where the touch on an object began. Drag measures how far the finger has
	/// travelled from here.
	/// </summary>
	private Vector2? lastTouchIsoGameObjectPos = null;
	/// <summary>
	/// Suppresses Click on touch end. Nothing in this class sets it to true; it is reset to false
	/// when every touch ends.
	/// </summary>
	public bool isClickingButton = false;

	/// <summary>
	/// Last rounded grid cell that CheckPosition validated. -1 in both means nothing has been
	/// checked yet, which forces a check.
	/// </summary>
	private int lastDragX = -1;
	private int lastDragY = -1;

	/// <summary>
	/// Seconds a touch must stay stationary on an object before Hold picks it up, when edit mode is
	/// off.
	/// </summary>
	public float enterEditModeTime = 1f;
	/// <summary>
	/// Centre and size of the background rectangle in world units. LateUpdate keeps the camera view
	/// inside it only when both have a value.
	/// </summary>
	public Vector2? bgPos = null;
	public Vector2? bgSize = null;
	/// <summary>
	/// Scales the change in pinch distance, in pixels, into orthographicSize units.
	/// </summary>
	public float zoomSpeed = 0.5f;
	/// <summary>
	/// Screen position of the previous pan sample. It is null whenever panning restarts, so the
	/// first sample of a pan does not move the camera.
	/// </summary>
	private Vector2? lastTouchCameraPos = null;

	/// <summary>
	/// While true, Update returns at once, so touches, Escape and CheckPosition are all skipped.
	/// </summary>
	public bool forceStopCheck = false;

	[HideInInspector] public bool isDoingEscape = false;

	/// <summary>
	/// Accumulated stationary time toward enterEditModeTime. It is reset only when a touch ends.
	/// </summary>
	float dragCount = 0f;
	private string unlockText = "1";

	/// <summary>
	/// Must run before any other method here, because all of them use isoWorld, worldCamera or
	/// mapController.
	/// </summary>
	void Start()
	{
		isoWorld = IsoWorld.GetWorld(0);
		worldCamera = Camera.main;
		mapController = FindObjectOfType<MapController>();
		// Lets mouse input be simulated from touches; the touch handling below itself reads only
		// Input.GetTouch.
		Input.simulateMouseWithTouches = true;

		//設定世界最大座標
		bgPos = new Vector2(-120, 85);
		// With these values the bounds run from -120 - 723.635 = -843.635 to 603.635 in x, and
		// from 85 - 456.704 = -371.704 to 541.704 in y.
		bgSize = new Vector2(1447.27f, 913.408f);
	}

	/// <summary>
	/// The order within a frame is: touch-phase handlers, then camera pan or zoom, then Escape,
	/// then CheckPosition against the held object's new position.
	/// </summary>
	void Update()
	{
		if (Debug.isDebugBuild)
		{
			debugText = "Fps:" + Mathf.RoundToInt(1 / Time.deltaTime) ;
		}

		// Skips the FPS text above but nothing else in the frame.
		if(forceStopCheck)
			return;

		if (isoWorld != null && mapController != null)
		{
			// Only touch 0 drives object interaction. A second finger is read only by TouchCamera
			// for pinch zoom.
			if (Input.touchCount > 0)
			{
				//判斷是否在遊戲世界
				if (Input.GetTouch(0).phase == TouchPhase.Began)
				{
					// A touch that starts over a UI element never sets isTouchingGameWorld, so the
					// whole gesture is left to the UI.
					if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
					{
						isTouchingGameWorld = true;
					}
				}

				// The phases are tested independently, in the order Began, Stationary, Moved and
				// Ended/Canceled, and each one runs its own handler.
				if (isTouchingGameWorld)
				{
					if (Input.GetTouch(0).phase == TouchPhase.Began)
					{
						Began();
					}

					if (Input.GetTouch(0).phase == TouchPhase.Stationary)
					{
						Hold();
					}

					if (Input.GetTouch(0).phase == TouchPhase.Moved)
					{
						Drag();
					}

					if(Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
					{
						// A touch that dragged an object, or was marked as a button press, ends
						// without a tap.
						if (!isDraggingIsoGameObject && !isClickingButton)
						{
							Click();
						}
						// Every piece of per-touch state is reset here, so the next touch starts
						// again from Began.
						dragCount = 0f;

						//表示Touch結束
						isTouchingGameWorld = false;
						isTouchingIsoGameObject = false;
						isDraggingIsoGameObject = false;
						lastTouchIsoGameObjectPos = null;
						isClickingButton = false;

						debugText2 = string.Empty;
					}
				}
			}

			// Pans or zooms only when the touch is in the world but not on a pickable object.
			// Otherwise the pan anchor is dropped so that a later pan does not jump.
			if(isTouchingGameWorld && !isTouchingIsoGameObject)
				TouchCamera();
			else
				lastTouchCameraPos = null;

			// isDoingEscape is set by DoEscape, and while it stays true further Escape presses are
			// ignored.
			if (!isDoingEscape && Input.GetKeyUp (KeyCode.Escape))
				DoEscape ();

			// Runs every frame, even without touches, so a held object moved by Drop, Rotate or
			// Cancel is revalidated and the edit buttons follow it.
			CheckPosition();
		}
	}

	/// <summary>
	/// Clamping happens in LateUpdate, after TouchCamera has moved the camera in Update, so the
	/// clamped position is the one that gets rendered.
	/// </summary>
	void LateUpdate()
	{
		if (worldCamera.orthographic && isTouchingGameWorld)
		{
			//如果有設置邊界，用邊界來控制camera移動
			if (bgPos.HasValue && bgSize.HasValue)
			{
				//取得目前相機可視大小
				float camHalfWidth = worldCamera.orthographicSize;
				// camHalfWidth holds orthographicSize, the vertical half-extent, and camHalfHeight
				// holds that value times the aspect ratio, the horizontal half-extent. The x
				// clamps use camHalfHeight and the y clamps use camHalfWidth. For example, a size
				// of 100 on 1920x1080 gives 177.78 horizontally, so x stays within [-665.86,
				// 425.86].
				float camHalfHeight = camHalfWidth * Screen.width / Screen.height;

				//取得左右上下邊緣
				Vector3 campos = worldCamera.transform.position;
				// Edges of the visible area in world space, computed from the camera position and
				// the two half-extents above.
				float camLeft = campos.x - camHalfHeight;
				float camRight = campos.x + camHalfHeight;
				float camDown = campos.y - camHalfWidth;
				float camUp = campos.y + camHalfWidth;

				//計算邊緣
				float bgWorldLeft = bgPos.Value.x - bgSize.Value.x / 2;
				// Edges of the background rectangle, computed from its centre position and half
				// its size.
				float bgWorldRight = (bgSize.Value.x / 2 )+ bgPos.Value.x;
				float bgWorldDown = bgPos.Value.y - bgSize.Value.y / 2;
				float bgWorldUp = (bgSize.Value.y / 2 )+ bgPos.Value.y;

				//如果移動超過邊界則修正
				if (camLeft < bgWorldLeft)
					campos.x = bgWorldLeft + camHalfHeight;

				// Each axis is corrected separately. If the view were wider than the background,
				// the right-edge correction would run last and win.
				if (camRight > bgWorldRight)
					campos.x = bgWorldRight - camHalfHeight;

				if (camDown < bgWorldDown)
					campos.y = bgWorldDown + camHalfWidth;

				if (camUp > bgWorldUp)
					campos.y = bgWorldUp - camHalfWidth;

				// Writing the position back even when nothing was clamped keeps the code simple;
				// the value is unchanged in that case.
				worldCamera.transform.position = campos;
			}
		}

		//更新世界中的物品的位置
		if(!mapController.isVisitScene)
			mapController.mainScene.UpdateInGameItemPosition(worldCamera);
		else if(mapController.isVisitScene && mapController.friendMainScene != null)
			mapController.friendMainScene.UpdateInGameItemPosition(worldCamera);
	}

	#region Public Function

	/// <summary>
	/// 增加一個Isometric的物品
	/// </summary>
	/// <param name="data"></param>
	public void AddIsoGameObject(BaseData data)
	{
		// Any object already held is settled first: it is dropped, or cancelled if it is a
		// Wallpaper or FloorTile (see DropCheck).
		if (currentHoldObject != null)
		{
			DropCheck();
		}

		// The branches compare exact runtime types, so a subclass of one of these data types
		// spawns nothing and leaves isoGO null.
		IsoGameObject isoGO = null;
		if (data.GetType() == typeof(FacilityData))
		{
			FacilityData facilityData = (FacilityData)data;
			isoGO = mapController.SpawnDecoration(facilityData.GetResourcesName(), facilityData.id);
		}
		else if (data.GetType() == typeof(DecorationData))
		{
			DecorationData decoData = (DecorationData)data;
		    // A template decoration is spawned by resource name and id. The spawned object is not
		    // marked as coming from inventory, so Drop can keep spawning copies of it.
		    if (decoData.type == DecorationData.DecorationType.kDecoration || decoData.type == DecorationData.DecorationType.kTable || decoData.type == DecorationData.DecorationType.kChair || decoData.type == DecorationData.DecorationType.kFDecoration || decoData.type == DecorationData.DecorationType.kStaffPos)
		    {
		        isoGO = mapController.SpawnDecoration(decoData.GetResourcesName(), decoData.id);
		    }
		    else if (decoData.type == DecorationData.DecorationType.kFloor)
		    {
		        // Floor tiles and wallpapers turn off the decorations' colliders while they are
		        // placed. In this class only Cancel turns them back on.
		        isoGO = mapController.SpawnFloorTile(decoData.GetResourcesName(), decoData.decorationId);
		        // This call belongs to the floor-tile branch. Unlike the wall-decoration branch,
		        // it turns decoration colliders off for as long as the tile is placed.
		        mapController.SetDecorationColliderActive(false);
		    }
		    else if (decoData.type == DecorationData.DecorationType.kWallPaper)
		    {
		        isoGO = mapController.SpawnWallpaper(decoData.GetResourcesName(), decoData.decorationId);
		        mapController.SetDecorationColliderActive(false);
		    }
		    else if (decoData.type == DecorationData.DecorationType.kWallDecoration)
		    {
		        isoGO = mapController.SpawnWallDecoration(decoData.GetResourcesName(), decoData.decorationId);
		    }

		}
		else if (data.GetType() == typeof(FacilityInstanceData))
		{
			// Facility instances are taken from inventory, so the flag set below makes Cancel
			// return them there and not to a map position.
			FacilityInstanceData facilityInstanceData = (FacilityInstanceData)data;
			// This overload takes the instance data rather than a resource name.
			isoGO = mapController.SpawnDecoration(facilityInstanceData);
			((FacilityDecoration)isoGO).getFromInventory = true;
		}
		else if (data.GetType() == typeof(DecorationInstanceData))
		{
			DecorationInstanceData decoInstanceData = (DecorationInstanceData)data;
			DecorationData decoData = decoInstanceData.decoration;
		    if (decoData.type == DecorationData.DecorationType.kWallPaper || decoData.type == DecorationData.DecorationType.kFloor || decoData.type == DecorationData.DecorationType.kCarpet)
		    {
		        if (decoData.type == DecorationData.DecorationType.kFloor)
		        {
		            isoGO = mapController.SpawnFloorTile(decoData.GetResourcesName(), decoData.decorationId);
		            mapController.SetDecorationColliderActive(false);
		        }
		        else if (decoData.type == DecorationData.DecorationType.kWallPaper)
		        {
		            isoGO = mapController.SpawnWallpaper(decoData.GetResourcesName(), decoData.decorationId);
		            mapController.SetDecorationColliderActive(false);
		        }
		        else if (decoData.type == DecorationData.DecorationType.kCarpet)
		        {
		            // The carpet id is staged in tempCarpetId. Drop copies it into
		            // userData.carpetId, and Cancel clears it and respawns the saved carpet.
		            mapController.tempCarpetId = decoData.decorationId;
		            isoGO = mapController.SpawnCarpet(Singleton<GameDataManager>.Instance.userData);
		        }
		    }
		    else if (decoData.type != DecorationData.DecorationType.kWallDecoration)
		    {
		        // Any type other than wallpaper, floor, carpet or wall decoration spawns as a
		        // regular decoration taken from inventory.
		        isoGO = mapController.SpawnDecoration(decoInstanceData);
		        ((Decoration)isoGO).getFromInventory = true;
		    }
		    else
		    {
		        isoGO = mapController.SpawnWallDecoration(decoInstanceData);
		        ((WallDecoration)isoGO).getFromInventory = true;
		    }

		}

	    // Marks the current touch as already dragging the new object, so the finger moves it at
	    // once and lifting the finger does not count as a click.
	    if (isoGO != null)
		{
			ChangeHoldObject(isoGO);
			isTouchingGameWorld = true;
			isTouchingIsoGameObject = true;
			isDraggingIsoGameObject = true;
		}
	}

	/// <summary>
	/// Spawns a fixed object at a fixed grid cell for Shop steps 5, 9 and 13. Drop then checks for
	/// steps 6, 10 and 14 to advance the tutorial.
	/// </summary>
	public void AddTutorialIsoGameObject(TutorialManager.TutorialStep step, int currentStep)
	{
		IsoGameObject isoGO = null;

		switch (step)
		{
			case TutorialManager.TutorialStep.Shop:
				// Any other step or tutorial stage leaves isoGO null and changes nothing.
				if (currentStep == 5)
					isoGO = mapController.SpawnDecoration("Facility_1", 3, 6, DecorationDirection.LeftBottom, true, true);
				else if (currentStep == 9)
				    isoGO = mapController.SpawnDecoration("Table_30001", 5, 4, DecorationDirection.LeftTop, true, true);
				else if (currentStep == 13)
				    isoGO = mapController.SpawnDecoration("Chair_40001", 6, 4, DecorationDirection.LeftBottom, true, true);
				break;
		}

		if (isoGO != null)
		{
			ChangeHoldObject(isoGO);
			isTouchingGameWorld = true;
			isTouchingIsoGameObject = true;
			isDraggingIsoGameObject = true;
		}
	}

	/// <summary>
	/// Passes a viewport position of zero when nothing is held.
	/// </summary>
	void SetEditButtonActive(bool active)
	{
		Vector2 viewportPos = Vector2.zero;
		bool canRotate = false;
		bool canFillAll = false;
		bool canStore = false;

		if (currentHoldObject != null)
		{
			// The button position is the held object's main iso object projected into viewport
			// space, where 0 to 1 covers the screen.
			viewportPos = worldCamera.WorldToViewportPoint(currentHoldObject.mainIsoObj.transform.position);
			if (currentHoldObject.GetType() == typeof(Decoration) || currentHoldObject.GetType().IsSubclassOf(typeof(Decoration)))
			{
				if (currentHoldObject.instanceId != -8)
				{
					canRotate = true;
				}
			}
			else if (currentHoldObject.GetType() == typeof(WallDecoration) || currentHoldObject.GetType() == typeof(Wallpaper))
			{
				// Wall items can be rotated only in the corner cell (maxX-1, maxY-1), where the
				// two walls meet.
				if (Mathf.RoundToInt(currentHoldObject.mainIsoObj.positionX) == mapController.maxX - 1 && Mathf.RoundToInt(currentHoldObject.mainIsoObj.positionY) == mapController.maxY - 1)
				{
					canRotate = true;
				}
			}

			// Exact type checks, so fill-all is offered only for plain Wallpaper and FloorTile
			// objects.
			if (currentHoldObject.GetType() == typeof(Wallpaper) || currentHoldObject.GetType() == typeof(FloorTile))
			{
				canFillAll = true;
			}

            if (currentHoldObject.GetType() == typeof(Decoration) || currentHoldObject.GetType().IsSubclassOf(typeof(Decoration)))
            {
                // Store is offered only when instanceId is not -1 and the object is storable.
                if (((Decoration)currentHoldObject).instanceId != -1 && ((Decoration)currentHoldObject).storable)
                {
                    canStore = true;
                }
            }
            else if (currentHoldObject.GetType() == typeof(WallDecoration) || currentHoldObject.GetType().IsSubclassOf(typeof(WallDecoration)) && currentHoldObject.GetType() != typeof(Wallpaper))
            {
                if (((WallDecoration)currentHoldObject).instanceId != -1 && ((WallDecoration)currentHoldObject).storable)
                {
                    canStore = true;
                }
            }
        }

		// The final false argument is always passed from this method.
		mapController.mainScene.SetEditButtonActive(active, canRotate, canFillAll, canStore, false);
		mapController.mainScene.SetEditButtonPosition(viewportPos);
	}

	#endregion

	#region Touch Function

	/// <summary>
	/// Casts a ray from the touch point and inspects up to 5 hits, because the buffer holds 5.
	/// While an object is held, only a hit on that same object counts as touching an object; other
	/// hits leave the flag false.
	/// </summary>
	void Began()
	{
		Vector3 touchIsoPosition = isoWorld.TouchIsoPosition(0);
		Ray ray = isoWorld.RayFromIsoCameraToIsoPoint(touchIsoPosition);
		// Fixed-size buffer for the non-allocating raycast; any hits past 5 are dropped.
		IsoRaycastHit[] isoHits = new IsoRaycastHit[5];
		int hitCount = IsoPhysics.RaycastNonAlloc(ray, isoHits);
		for (int i = 0; i < hitCount; i++)
		{
			IsoGameObject isoGO = isoHits[i].collider.gameObject.GetComponentInParent<IsoGameObject>();
			if (isoGO != null)
			{
				// A hit on another object clears the flag but the loop goes on, so a later hit on
				// the held object can still set it.
				if(currentHoldObject != null)
				{
					if (currentHoldObject == isoGO)
					{
						isTouchingIsoGameObject = true;
						break;
					}
					else
					{
						isTouchingIsoGameObject = false;
					}
				}
				else
				{
					isTouchingIsoGameObject = true;
					break;
				}
			}
		}

		// The anchor is recorded only once per touch. Drag compares against it, and it is cleared
		// when the touch ends.
		if (isTouchingIsoGameObject && !lastTouchIsoGameObjectPos.HasValue)
		{
			lastTouchIsoGameObjectPos = isoWorld.TouchIsoPosition(0);
		}
	}

	/// <summary>
	/// Starts holding the touched object: at once in edit mode or mid-drag, and otherwise after it
	/// has been stationary for enterEditModeTime seconds in total.
	/// </summary>
	void Hold()
	{
		if(Singleton<TutorialManager>.Instance.needBlockInput)
			return;

		// Only runs when nothing is held, the touch began on an object, it is not a button press
		// and the scene is not a visit.
		if (currentHoldObject == null && isTouchingIsoGameObject && !isClickingButton && !mapController.isVisitScene)
		{
			Vector3 touchIsoPosition = isoWorld.TouchIsoPosition(0);
			Ray ray = isoWorld.RayFromIsoCameraToIsoPoint(touchIsoPosition);
			IsoRaycastHit isoHit;
			if (IsoPhysics.Raycast(ray, out isoHit))
			{
				IsoGameObject isoGO = isoHit.collider.gameObject.GetComponentInParent<IsoGameObject>();
				// Walls, floors, units and pets, along with any object whose instanceId is -8,
				// cannot be picked up by a long press.
				if (isoGO != null && isoGO.GetType() != typeof(Wall) && isoGO.GetType() != typeof(Wallpaper) && isoGO.GetType() != typeof(Floor) && isoGO.GetType() != typeof(FloorTile) && isoGO.GetType() != typeof(Unit) && isoGO.GetType() != typeof(Pet) && !isoGO.GetType().IsSubclassOf(typeof(Unit)) && isoGO.instanceId != -8) //移除牆壁、地板、Unit、Pet
				{
					// For example, with enterEditModeTime 1 at 60 fps, about 60 stationary frames
					// are needed before the object is picked up.
					if ((dragCount >= enterEditModeTime || isDraggingIsoGameObject || mapController.isEditMode))
					{
						ChangeHoldObject(isoGO);
					}
					else
					{
						// Time counts only on frames where touch 0 is Stationary. Moved frames add
						// nothing, but they do not reset the count either.
						dragCount += Time.deltaTime;
					}
				}
			}
		}
	}

	/// <summary>
	/// Moves the held object to follow touch 0 and snaps wall items onto a wall. When nothing is
	/// held, it tells a pan apart from a touch on an object.
	/// </summary>
	void Drag()
	{
		if(Singleton<TutorialManager>.Instance.needBlockInput)
			return;

		if (currentHoldObject != null && isTouchingIsoGameObject)
		{
			Vector3 touchIsoPosition = isoWorld.TouchIsoPosition(0);

			// Objects with instanceId -8 are never moved by dragging.
			if (currentHoldObject.instanceId == -8)
				return;

			// Centres the object's footprint under the finger and keeps the cell on the grid. For
			// example, a touch at x 5.4 with sizeX 2 gives round(4.4) = 4, clamped to [0, maxX-1].
			int dropPosX = Mathf.Clamp(Mathf.RoundToInt(touchIsoPosition.x - currentHoldObject.mainIsoObj.sizeX / 2), 0, mapController.maxX - 1);
			int dropPosY = Mathf.Clamp(Mathf.RoundToInt(touchIsoPosition.y - currentHoldObject.mainIsoObj.sizeY / 2), 0, mapController.maxY - 1);
			// Wall items snap to whichever wall lies nearer the finger: x > y picks the x = maxX-1
			// wall facing Right, and anything else picks the y = maxY-1 wall facing Left.
			if (currentHoldObject.GetType() == typeof(WallDecoration) || currentHoldObject.GetType().IsSubclassOf(typeof(WallDecoration)))
			{
				// The rotation can change here, so SetEditButtonActive is called again to update
				// the rotate option.
				if (dropPosX > dropPosY)
				{
					dropPosX = mapController.maxX - 1;
					((WallDecoration)currentHoldObject).StartRotate(WallDecorationDirection.Right);
				}
				else
				{
					dropPosY = mapController.maxY - 1;
					((WallDecoration)currentHoldObject).StartRotate(WallDecorationDirection.Left);
				}
				SetEditButtonActive(true);
			}
			// The grid cell is set first. The 0.3 wall offset below then overrides one axis.
			currentHoldObject.SetPositionInEditMode(dropPosX, dropPosY);

			isDraggingIsoGameObject = true;

			// Pulls wall items 0.3 units off the wall while they are being dragged.
			// ChangeHoldObject puts them back flush against the wall when they are released.
			if (currentHoldObject.GetType() == typeof(WallDecoration) || currentHoldObject.GetType().IsSubclassOf(typeof(WallDecoration)) || currentHoldObject.GetType() == typeof(Wallpaper))
			{
				if (((WallDecoration)currentHoldObject).currentDirection == WallDecorationDirection.Left)
				{
					currentHoldObject.mainIsoObj.positionY = mapController.maxY - 1 - 0.3f;
				}
				else
				{
					currentHoldObject.mainIsoObj.positionX = mapController.maxX - 1 - 0.3f;
				}
			}
		}
		else
		{
			// Not holding anything: if the finger moves more than 1 iso unit from where it touched
			// an object, the touch turns into a camera pan.
			if (lastTouchIsoGameObjectPos.HasValue)
			{
				Vector2 temP = isoWorld.TouchIsoPosition(0);

				if (Debug.isDebugBuild)
					debugText2 = (lastTouchIsoGameObjectPos - temP).Value.magnitude.ToString();

				// For example, a touch starting at (3,3) and now at (3.8,3.7) is 1.06 away, so
				// Update hands the touch to TouchCamera.
				if ((lastTouchIsoGameObjectPos - temP).Value.magnitude > 1f)
				{
					isTouchingIsoGameObject = false;
				}
			}
		}
	}

	/// <summary>
	/// Handles a tap. In edit mode it swaps the held object; otherwise it calls OnClick on the
	/// tapped object according to its type.
	/// </summary>
	void Click()
	{
		// Taps are ignored during tutorial stage 1 and earlier.
		if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep <= 1)
			return;

		Vector3 touchIsoPosition = isoWorld.TouchIsoPosition(0);
		Ray ray = isoWorld.RayFromIsoCameraToIsoPoint(touchIsoPosition);
		IsoRaycastHit isoHit;
		if (IsoPhysics.Raycast(ray, out isoHit))
		{
			IsoGameObject isoGO = isoHit.collider.gameObject.GetComponentInParent<IsoGameObject>();

			// In edit mode, tapping another pickable object drops the current one and picks the
			// tapped one up, via Drop's needChangeObject argument.
			if (mapController.isEditMode)
			{
				// Walls, floors, floor tiles, objects with instanceId -8 and the held object
				// itself cannot be switched to by tapping.
				if (isoGO != null && isoGO.GetType() != typeof(Wall) && isoGO.GetType() != typeof(Wallpaper) && isoGO.GetType() != typeof(Floor) && isoGO.GetType() != typeof(FloorTile) && isoGO.instanceId != -8 && isoGO != currentHoldObject)
				{
					if (currentHoldObject != null)
					{
						// Switching is refused while holding a wallpaper, a floor tile or an
						// object with instanceId -1, so those must be confirmed or cancelled
						// first.
						if (currentHoldObject.instanceId == -1 || currentHoldObject.GetType() == typeof(Wallpaper) || currentHoldObject.GetType() == typeof(FloorTile))
						{
							return;
						}
					}

					Drop(isoGO);
				}
			}
			else
			{
				// Outside edit mode, a tap acts only if the touch started on an object and was not
				// turned into a pan by Drag.
				if (isoGO != null && isTouchingIsoGameObject)
				{
					// Exact type comparisons decide which types react. A subclass of a listed type
					// gets no OnClick unless it is listed itself.
					if (mapController.isVisitScene)
					{
						if (isoGO.GetType() == typeof(MenuDecoration))
						{
						    ((MenuDecoration)isoGO).OnClick();
						}
						else if (isoGO.GetType() == typeof(Trash))
						{
						    ((Trash)isoGO).OnClick();
						}
						else if (isoGO.GetType() == typeof(Staff))
						{
						    ((Staff)isoGO).OnClick();
						}
						else if (isoGO.GetType() == typeof(FacilityDecoration))
						{
						    ((FacilityDecoration)isoGO).OnClick();
						}
					}
					else
					{
						// On the player's own map the first matching branch wins, so plain
						// Decoration, the last one, only handles objects of exactly that type.
						if (isoGO.GetType() == typeof(InventoryDecoration))
						{
						    ((InventoryDecoration)isoGO).OnClick();
						}
						else if (isoGO.GetType() == typeof(FridgeDecoration))
						{
						    ((FridgeDecoration)isoGO).OnClick();
						}
						else if (isoGO.GetType() == typeof(SupplierDecoration))
						{
						    ((SupplierDecoration)isoGO).OnClick();
						}
						else if (isoGO.GetType() == typeof(MenuDecoration))
						{
						    ((MenuDecoration)isoGO).OnClick();
						}
						else if (isoGO.GetType() == typeof(FacilityDecoration))
						{
						    ((FacilityDecoration)isoGO).OnClick();
						}
						else if (isoGO.GetType() == typeof(MenuDecoration))
						{
						    ((MenuDecoration)isoGO).OnClick();
						}
						else if (isoGO.GetType() == typeof(FoodTruckMissionDecoration))
						{
						    ((FoodTruckMissionDecoration)isoGO).OnClick();
						}
						else if (isoGO.GetType() == typeof(NPCMissionUnit))
						{
						    ((NPCMissionUnit)isoGO).OnClick();
						}
						else if (isoGO.GetType() == typeof(Customer))
						{
						    ((Customer)isoGO).OnClick();
						}
						else if (isoGO.GetType() == typeof(RandomStaff))
						{
						    ((RandomStaff)isoGO).OnClick();
						}
						else if (isoGO.GetType() == typeof(Staff))
						{
						    ((Staff)isoGO).OnClick();
						}
						else if (isoGO.GetType() == typeof(Pet))
						{
						    ((Pet)isoGO).OnClick();
						}
						else if (isoGO.GetType() == typeof(RankingDecoration))
						{
						    ((RankingDecoration)isoGO).OnClick();
						}
						else if (isoGO.GetType() == typeof(DailyLuckyDrawDecoration))
						{
						    ((DailyLuckyDrawDecoration)isoGO).OnClick();
						}
						else if (isoGO.GetType() == typeof(TransactionDecoration))
						{
						    ((TransactionDecoration)isoGO).OnClick();
						}
						else if (isoGO.GetType() == typeof(AdvertisementDecoration))
						{
						    ((AdvertisementDecoration)isoGO).OnClick();
						}
						else if (isoGO.GetType() == typeof(FoodStreetDecoration))
						{
						    ((FoodStreetDecoration)isoGO).OnClick();
						}
						else if (isoGO.GetType() == typeof(Decoration))
						{
						    ((Decoration)isoGO).OnClick();
						}
					}
				}
			}
		}
	}
	#endregion

	#region Public Function

	/// <summary>
	/// 放下
	/// </summary>
	/// <param name="needChangeObject">放下後要Hold的物件</param>
	public void Drop(IsoGameObject needChangeObject = null)
	{
		// Confirms placement of the held object. How it is committed and what is held next depend
		// on the object's type, and needChangeObject, if given, becomes the next held object.
		if (currentHoldObject != null)
		{
			int holdObjPosX = currentHoldObject.mainObjPosX;
			int holdObjPosY = currentHoldObject.mainObjPosY;

			// During tutorial steps 6, 10 and 14, the drop is handed to TutorialDropIsoGameObject
			// and skips the usual checks.
			if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 1 && Singleton<TutorialManager>.Instance.CurrentStep() == 6 || (Singleton<TutorialManager>.Instance.CurrentStep() == 10 || Singleton<TutorialManager>.Instance.CurrentStep() == 14))
			{
				Singleton<TutorialManager>.Instance.TutorialNext();
				mapController.TutorialDropIsoGameObject(currentHoldObject);
				ChangeHoldObject(null);
				DessertAudio.Instance.PlaySound("sound_18");
				ShakeCamera();
				return;
			}

			// Covers Decoration and every subclass of it.
			if (currentHoldObject.GetType() == typeof(Decoration) || currentHoldObject.GetType().IsSubclassOf(typeof(Decoration)))
			{
				// Objects with instanceId -8 commit the staged carpet id into user data and are
				// pushed back to the lowest sorting order, with no overlap check.
				if (currentHoldObject.instanceId == -8)
				{
					if (mapController.tempCarpetId != -1)
					{
						Singleton<GameDataManager>.Instance.userData.carpetId = mapController.tempCarpetId;
					}
					mapController.tempCarpetId = -1;
					currentHoldObject.SetLowestSpriteSortingOrder();
					ChangeHoldObject(needChangeObject);
				}
				else if (!mapController.DecorationIsOutOfRangeOrIsOverLap(currentHoldObject, currentHoldObject.PreviewCoordinates(holdObjPosX, holdObjPosY)))
				{
					// A table or chair looks for a partner before it is placed. ChangeHoldObject
					// unlinks the pair when one of them is picked up again.
					if (currentHoldObject.GetType() == typeof(Table))
					{
						mapController.TableFindChair((Table)currentHoldObject);
					}
					else if (currentHoldObject.GetType() == typeof(Chair))
					{
						mapController.ChairFindTable((Chair)currentHoldObject);
					}

					// The footprint tested is PreviewCoordinates at the current main cell, and
					// reaching this call means that test found no overlap.
					mapController.DropIsoGameObject(currentHoldObject);

					// A tap on another object takes priority over the automatic next object below.
					if (needChangeObject != null)
					{
						ChangeHoldObject(needChangeObject);
					}
					else
					{
						Decoration deco = (Decoration)currentHoldObject;
						// Placing a plain Decoration with instanceId -1 spawns another copy of the
						// same resource, so several can be placed in a row. Staff-position
						// decorations do not repeat, and a null decorationInstance leaves
						// needChangeObject null.
						if (deco.instanceId == -1) //自己產生出來的，不可以從玻璃櫃拿出來的
						{
							if (deco.GetType() == typeof(Decoration))
							{
								if (deco.decorationInstance != null && deco.decorationInstance.decoration.type != DecorationData.DecorationType.kStaffPos)
								{
									// Unity appends "(Clone)" to instantiated names. Removing it
									// gives back the resource name that was used to spawn the
									// object.
									string resourceName = deco.name.Replace("(Clone)", string.Empty);
									needChangeObject = mapController.SpawnDecoration(resourceName, deco.id);
								}
							    else
							    {
							        needChangeObject = null;
							    }
							}
						}
						else //玻璃櫃拿出來的
						{
							// For inventory decorations other than the facility, fridge, supplier
							// and inventory types, the next inventory instance with the same
							// decorationId is spawned, so identical items can be placed one after
							// another.
							if (!(currentHoldObject.GetType() == typeof(FacilityDecoration) || currentHoldObject.GetType() == typeof(FridgeDecoration) || currentHoldObject.GetType() == typeof(SupplierDecoration) || currentHoldObject.GetType() == typeof(InventoryDecoration)))
							{
							    // Depends on the just-placed instance no longer having isInventory
							    // set; otherwise the same instance would be found again.
							    var findInventoryDeco = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.FindAll(new System.Predicate<DecorationInstanceData>(
							        (DecorationInstanceData d) =>
							        {
							            return (d.decorationId == deco.decorationInstance.decorationId && d.isInventory);
							        }
							    ));
							    if (findInventoryDeco.Count > 0)
							    {
							        needChangeObject = mapController.SpawnDecoration(findInventoryDeco.First());
							        ((Decoration)needChangeObject).getFromInventory = true;
							    }
							}
						}
						// needChangeObject can still be null here, which ends edit holding.
						ChangeHoldObject(needChangeObject);
					}

					// The camera shakes only for a valid placement. An overlap goes to Cancel.
					ShakeCamera();
				}
				else
				{
					// An invalid spot cancels the move, as if Cancel had been pressed, and then
					// switches to needChangeObject.
					Cancel(needChangeObject);
				}
				DessertAudio.Instance.PlaySound("sound_18");
			}
			else if (currentHoldObject.GetType() == typeof(WallDecoration) || currentHoldObject.GetType().IsSubclassOf(typeof(WallDecoration)) && currentHoldObject.GetType() != typeof(Wallpaper))
			{
				// The test is the same as for decorations, but uses the wall-decoration overlap
				// check.
				if (!mapController.WallDecorationIsOutOfRangeOrIsOverLap(currentHoldObject, currentHoldObject.PreviewCoordinates(holdObjPosX, holdObjPosY)))
				{
					mapController.DropIsoGameObject(currentHoldObject);
					ChangeHoldObject(needChangeObject);

					ShakeCamera();
				}
				else
				{
					Cancel(needChangeObject);
				}
			    
			    DessertAudio.Instance.PlaySound("sound_17");
			}
			else if (currentHoldObject.GetType() == typeof(Wallpaper))
			{
				// Wallpaper is written at the current cell, and then the same object steps along
				// the walls so the player can keep painting.
				mapController.UpdateWallpaper(((Wallpaper)currentHoldObject).id, holdObjPosX, holdObjPosY, ((Wallpaper)currentHoldObject).currentDirection);
				// At the corner facing Left it rotates to the other wall; on the x wall it moves
				// one cell down in y (never below 0); on the y wall it moves one cell up in x (at
				// most maxX-1). The held object itself is never released here.
				if (holdObjPosX == mapController.maxX - 1 && holdObjPosY == mapController.maxY - 1 && ((Wallpaper)currentHoldObject).currentDirection == WallDecorationDirection.Left)
				{
					((Wallpaper)currentHoldObject).StartRotate();
					ChangeHoldObject(currentHoldObject);

					ShakeCamera();
				}
				else if (holdObjPosX == mapController.maxX - 1)
				{
					// The 0.3 subtracted from x keeps the preview slightly off the wall, matching
					// the offset used while dragging.
					currentHoldObject.SetPositionInEditMode(holdObjPosX - 0.3f, Mathf.Max(holdObjPosY -= 1, 0));
					ShakeCamera();
				}
				else if (holdObjPosY == mapController.maxY - 1)
				{
					// The 0.3 subtracted from y keeps the preview slightly off the wall, matching
					// the offset used while dragging.
					currentHoldObject.SetPositionInEditMode(Mathf.Min(holdObjPosX += 1, mapController.maxX - 1), holdObjPosY - 0.3f);
					ShakeCamera();
				}
				DessertAudio.Instance.PlaySound("sound_17");
			}
			else if (currentHoldObject.GetType() == typeof(FloorTile))
			{
				// The tile is written, and then the preview moves to the first neighbouring node
				// so painting can continue. It is destroyed only when the cell has no neighbours.
				mapController.UpdateFloorTile(((FloorTile)currentHoldObject).id, holdObjPosX, holdObjPosY);
				// Only the first entry is used, so the order GetNeighboursNode returns decides the
				// direction painting moves.
				var nearbyNodes = mapController.GetNeighboursNode(new Node(holdObjPosX, holdObjPosY));
				if (nearbyNodes.Count > 0)
				{
					currentHoldObject.SetPositionInEditMode(nearbyNodes[0].x, nearbyNodes[0].y);
					ShakeCamera();
				}
				else
				{
					Destroy(currentHoldObject.gameObject);
					ChangeHoldObject(needChangeObject);
				}
				DessertAudio.Instance.PlaySound("sound_19");
			}
		}
		else
		{
			// With nothing held, Drop confirms a pending fill-all. FillAll leaves the edit buttons
			// visible with no object held for this purpose.
			mapController.FillAllResponse(true);
			ChangeHoldObject(null);
		}
	}

	/// <summary>
	/// 旋轉
	/// </summary>
	public void Rotate()
	{
		// Calls StartRotate on the concrete type, then reselects the same object with isRotating
		// true. That refreshes the buttons and offsets without the smoke effect or wall
		// re-snapping meant for a released object.
		if (currentHoldObject != null)
		{
			if (currentHoldObject.GetType().IsSubclassOf(typeof(Decoration)) || currentHoldObject.GetType() == typeof(Decoration))
			{
				if (currentHoldObject.GetType() == typeof(PetDecoration))
				{
					((PetDecoration)currentHoldObject).StartRotate();
				}
				else if (currentHoldObject.GetType() == typeof(StaffPosDecoration))
				{
					((StaffPosDecoration)currentHoldObject).StartRotate();
				}
				else
				{
					((Decoration)currentHoldObject).StartRotate();
				}

				// Reselecting runs the property setter again, so the edit buttons are rebuilt for
				// the new orientation.
				ChangeHoldObject(currentHoldObject, true);
			}
			else if (currentHoldObject.GetType() == typeof(WallDecoration) || currentHoldObject.GetType().IsSubclassOf(typeof(WallDecoration)))
			{
				((WallDecoration)currentHoldObject).StartRotate();
				ChangeHoldObject(currentHoldObject, true);
			}
		}
	    // The sound plays even when nothing is held.
	    DessertAudio.Instance.PlaySound("sound_2");
	}

	/// <summary>
	/// 取消
	/// </summary>
	/// <param name="needChangeObject">取消後要Hold的物件</param>
	public void Cancel(IsoGameObject needChangeObject = null)
	{
		// Undoes the current hold according to where the object came from, then switches to
		// needChangeObject. With nothing held, it rejects a pending fill-all.
		if (currentHoldObject != null)
		{
			if (currentHoldObject.GetType() == typeof(Wallpaper) || currentHoldObject.GetType() == typeof(FloorTile))
			{
				//永遠都是原始的pos刪掉 不檢查可不可放
				Destroy(currentHoldObject.gameObject);
				// Turns decoration colliders back on, which AddIsoGameObject turned off for floor
				// and wallpaper previews.
				mapController.SetDecorationColliderActive(true);
			}
			else if (currentHoldObject.instanceId == -1) //自己 Spawn出來的東西
			{
				Destroy(currentHoldObject.gameObject);
			}
			else if (currentHoldObject.GetType() == typeof(Decoration) || currentHoldObject.GetType().IsSubclassOf(typeof(Decoration)))
			{
				// Discards the staged carpet id and respawns the carpet from the saved user data.
				if (currentHoldObject.instanceId == -8)
				{
					mapController.tempCarpetId = -1;
					mapController.SpawnCarpet(Singleton<GameDataManager>.Instance.userData); 
				}
				else if (((Decoration)currentHoldObject).getFromInventory)
				{
					// Facilities keep their inventory flag on facilityInstance, while every other
					// decoration keeps it on decorationInstance.
					if (currentHoldObject.GetType() == typeof(FacilityDecoration))
					{
						((FacilityDecoration)currentHoldObject).facilityInstance.isInventory = true;
					}
					else
					{
						((Decoration)currentHoldObject).decorationInstance.isInventory = true;
					}
					Destroy(currentHoldObject.gameObject);
				}
				else if (!mapController.DecorationIsOutOfRangeOrIsOverLap(currentHoldObject, currentHoldObject.GetCurrentCoordinates()))
				{
					// The move back to the old position happens only when the current coordinates
					// pass the overlap check; otherwise the object stays where it is.
					mapController.ReturnToOldPosition(currentHoldObject);
					ShakeCamera();
				}
			}
			else if (currentHoldObject.GetType() == typeof(WallDecoration) || currentHoldObject.GetType().IsSubclassOf(typeof(WallDecoration)) && currentHoldObject.GetType() != typeof(Wallpaper))
			{
				// Inventory wall decorations go back to inventory and are destroyed, and placed
				// ones return to their old position when the overlap check allows it.
				if (((WallDecoration)currentHoldObject).getFromInventory)
				{
					((WallDecoration)currentHoldObject).decorationInstance.isInventory = true;
					Destroy(currentHoldObject.gameObject);
				}
				else if (!mapController.WallDecorationIsOutOfRangeOrIsOverLap(currentHoldObject, currentHoldObject.GetCurrentCoordinates()))
				{
					mapController.ReturnToOldPosition(currentHoldObject);
					ShakeCamera();
				}
			}

			// Runs for every held object, even when none of the branches above applied.
			ChangeHoldObject(needChangeObject);
			DessertAudio.Instance.PlaySound("sound_14");
		}
		else
		{
			// The counterpart of Drop's empty-hold branch: this rejects a pending fill-all.
			mapController.FillAllResponse(false);
			ChangeHoldObject(null);
		}
	}

	/// <summary>
	/// 全部填滿
	/// </summary>
	public void FillAll()
	{
		// Fills every wall or floor with the held item's id and then discards the preview. It does
		// nothing for any other held type.
		if (currentHoldObject != null)
		{
			if (currentHoldObject.GetType() == typeof(Wallpaper))
			{
				mapController.FillAllWallpapers(((Wallpaper)currentHoldObject).id);
				DessertAudio.Instance.PlaySound("sound_17");
			}
			else if (currentHoldObject.GetType() == typeof(FloorTile))
			{
				mapController.FillAllFloorTiles(((FloorTile)currentHoldObject).id);
			    DessertAudio.Instance.PlaySound("sound_19");
			}
			// Only wallpaper and floor tiles get filled, but the held object of any type is
			// destroyed here.
			Destroy(currentHoldObject.gameObject);
			// The backing field is written directly, so the setter's button hiding is skipped.
			// FreeAll is then called by hand below.
			_currentHoldObject = null;
			mapController.FreeAll();
			// The buttons stay visible with every option off, so the next Drop or Cancel finds
			// nothing held and reports FillAllResponse true or false.
			mapController.mainScene.SetEditButtonActive(true, false, false, false, false);
		}
	}

	/// <summary>
	/// 收進玻璃櫃
	/// </summary>
	public void Store()
	{
		// Hands the object to MapController to store, hides it instead of destroying it, and
		// releases the hold.
		if (currentHoldObject != null)
		{
			// Store runs while the object is still active and still held, before it is hidden and
			// the hold is released.
			mapController.Store(currentHoldObject);
			currentHoldObject.gameObject.SetActive(false);
			ChangeHoldObject(null);
			DessertAudio.Instance.PlaySound("sound_20");
		}
	}

	// DropCheck
	public void DropCheck()
	{
		// Settles the current hold before another object is spawned: wallpaper and floor previews
		// are discarded, and anything else is dropped, which may cancel it if it overlaps.
		if (currentHoldObject != null)
		{
			if (currentHoldObject.GetType() == typeof(Wallpaper) || currentHoldObject.GetType() == typeof(FloorTile))
			{
				Cancel();
			}
			else
			{
				Drop();
			}
		}
	}
	#endregion

	/// <summary>
	/// The single path for changing the held object. It resets drag tracking, restores the previous
	/// object, prepares the new one and finally assigns the property. If isoGO is a decoration that
	/// cannot be moved, the method returns early and the current hold stays as it was.
	/// </summary>
	private void ChangeHoldObject(IsoGameObject isoGO, bool isRotating = false)
	{
		// Resetting both values makes CheckPosition validate the new object on the next frame,
		// even if it sits on the same cell.
		lastDragX = -1;
		lastDragY = -1;


		if (isoGO != null)
		{
			if (isoGO.GetType() == typeof(Decoration) || isoGO.GetType().IsSubclassOf(typeof(Decoration)))
			{
				// Objects with instanceId -8 are exempt from the movable check.
				if (!((Decoration)isoGO).movable && isoGO.instanceId != -8) //自己的東西無法被移動
					return;
			}
		}

		//上一個holdObject
		if (currentHoldObject != null)
		{
			// The previous object drops back to ground level. A held object is raised to z 0.2
			// below.
			currentHoldObject.mainIsoObj.positionZ = 0f;
			// When rotating, the previous and new objects are the same, so no smoke is shown and
			// nothing is re-snapped.
			if (!isRotating)
			{
				if ((currentHoldObject.GetType() == typeof(Decoration) || currentHoldObject.GetType().IsSubclassOf(typeof(Decoration))) && currentHoldObject.GetType() != typeof(FloorTile))
				{
					// The smoke is parented to the released object and removes itself through
					// AutoDestroyParticleEffect.
					GameObject smoke = Instantiate(Singleton<AssetManager>.Instance.LoadFromAssetBundle("ingameobject", "Smoke", typeof(GameObject))) as GameObject;
					if (smoke != null)
					{
						smoke.transform.parent = currentHoldObject.transform;
						float sizeXratio = currentHoldObject.mainIsoObj.sizeX;
						float sizeYratio = currentHoldObject.mainIsoObj.sizeY;
						// For example, size 2x1 gives an x offset of 2.5 and a y offset of 20,
						// size 1x3 gives -7.5 and 10, and a square footprint gives an x offset of
						// 0.
						float xOffset = sizeXratio > sizeYratio ? sizeYratio * 2.5f : sizeXratio < sizeYratio ? sizeYratio * -2.5f : 0;
						float yOffset = sizeXratio * 10;
						smoke.transform.localPosition = new Vector3(currentHoldObject.mainIsoObj.transform.localPosition.x + xOffset, currentHoldObject.mainIsoObj.transform.localPosition.y + yOffset);
						smoke.AddComponent<AutoDestroyParticleEffect>();
					}
				}
				else if (currentHoldObject.GetType() == typeof(WallDecoration) || currentHoldObject.GetType().IsSubclassOf(typeof(WallDecoration)))
				{
					if (currentHoldObject.GetType() != typeof(Wallpaper))
					{
						if (((WallDecoration)currentHoldObject).currentDirection == WallDecorationDirection.Left)
						{
							// Puts the released wall decoration flush on its wall, undoing the 0.3
							// offset applied while it was held.
							currentHoldObject.mainIsoObj.positionY = mapController.maxY - 1;
						}
						else
						{
							currentHoldObject.mainIsoObj.positionX = mapController.maxX - 1;
						}
					}
				}
			}
		}

		//目前的holdObject
		if (isoGO != null)
		{
			if (isoGO.GetType() == typeof(Decoration) || isoGO.GetType().IsSubclassOf(typeof(Decoration)) || isoGO.GetType() == typeof(FloorTile))
			{
				// Picking up a table or chair breaks the link in both directions. Drop pairs them
				// again through TableFindChair or ChairFindTable.
				if (isoGO.GetType() == typeof(Table))
				{
					if (((Table)isoGO).GetChair() != null)
					{
						((Table)isoGO).GetChair().SetTable(null);
					}
					((Table)isoGO).SetChair(null);
				}
				else if (isoGO.GetType() == typeof(Chair))
				{
					if (((Chair)isoGO).GetTable() != null)
					{
						((Chair)isoGO).GetTable().SetChair(null);
					}
					((Chair)isoGO).SetTable(null);
				}

				// Raised so the held object draws above others on the ground. Objects with
				// instanceId -8 stay at ground level.
				if (isoGO.instanceId != -8)
					isoGO.mainIsoObj.positionZ = 0.2f;
			}
			else if (isoGO.GetType() == typeof(WallDecoration) || isoGO.GetType().IsSubclassOf(typeof(WallDecoration)) || isoGO.GetType() == typeof(Wallpaper))
			{
				// The held wall item is pulled 0.3 off its wall, the same offset Drag applies.
				if (((WallDecoration)isoGO).currentDirection == WallDecorationDirection.Left)
				{
					isoGO.mainIsoObj.positionY = mapController.maxY - 1 - 0.3f;
				}
				else
				{
					isoGO.mainIsoObj.positionX = mapController.maxX - 1 - 0.3f;
				}
			}
		}


		// Assigned last, so the setter's SetEditButtonActive sees the fully prepared object.
		currentHoldObject = isoGO;
	}

	/// <summary>
	/// Placement checks run only when the held object enters a new rounded cell, or right after
	/// ChangeHoldObject. The edit buttons follow the object every frame.
	/// </summary>
	private void CheckPosition()
	{
		//CheckPosition
		if (currentHoldObject != null)
		{
			int x = Mathf.RoundToInt(currentHoldObject.mainIsoObj.position.x);
			int y = Mathf.RoundToInt(currentHoldObject.mainIsoObj.position.y);
			// For example, a position of (4.6, 2.3) rounds to (5, 2). The check runs only if that
			// differs from the last cell checked or the values are still -1.
			if (lastDragX == -1 && lastDragY == -1 || x != lastDragX || y != lastDragY)
			{
				if (currentHoldObject.GetType() == typeof(Wallpaper) || currentHoldObject.GetType() == typeof(FloorTile))
				{
					mapController.CheckWallpaperFloorTilePoision(currentHoldObject, x, y);
				}
				else
				{
					mapController.CheckDecorationPoision(currentHoldObject, x, y);
				}

				lastDragX = x;
				lastDragY = y;
			}

			// The button position is updated every frame even when the cell is unchanged, because
			// the camera may have moved.
			Vector3 viewportPos = worldCamera.WorldToViewportPoint(currentHoldObject.mainIsoObj.transform.position);
			mapController.mainScene.SetEditButtonPosition(viewportPos);
		}
	}

	/// <summary>
	/// One finger pans and two fingers pinch-zoom. Update calls this only when the touch is not on
	/// a pickable object.
	/// </summary>
	private void TouchCamera()
	{
	    if (Singleton<TutorialManager>.Instance.needBlockInput)
	        return;

		if (worldCamera != null)
		{
			// Panning runs only when exactly one finger is down.
			if (Input.touchCount == 1)
			{
				if (!isDraggingIsoGameObject)
				{
					// The first sample only records the anchor, so the camera never jumps at the
					// start of a pan.
					if (!lastTouchCameraPos.HasValue)
					{
						lastTouchCameraPos = Input.GetTouch(0).position;
					}
					else
					{
						Vector2 tempV = Input.GetTouch(0).position;
						// An orthographic camera shows 2*orthographicSize world units over
						// pixelHeight pixels. For example, size 100, height 1000 and a 50 px swipe
						// move the camera 10 units, opposite to the finger, so the world follows
						// the finger.
						worldCamera.transform.position += worldCamera.transform.TransformDirection((((lastTouchCameraPos.Value - tempV) * worldCamera.orthographicSize) / worldCamera.pixelHeight) * 2);
						lastTouchCameraPos = tempV;
					}
				}
				else
				{
					// Clearing the anchor means a pan after dragging an object starts fresh.
					lastTouchCameraPos = null;
				}
			}
			else if (Input.touchCount == 2 && !isDraggingIsoGameObject)
			{
				Touch t1 = Input.GetTouch(0);
				Touch t2 = Input.GetTouch(1);

				// Finger positions in the previous frame, rebuilt from this frame's deltas.
				Vector2 t1v2 = t1.position - t1.deltaPosition;
				Vector2 t2v2 = t2.position - t2.deltaPosition;

				float oldlen = (t1v2 - t2v2).magnitude;
				float len = (t1.position - t2.position).magnitude;

				// Positive when the fingers close, which zooms out. For example, distances of 300
				// to 400 give -100 * 0.5 = -50, which shrinks the size and zooms in, with the
				// result clamped to 80 through 300.
				float incvalue = oldlen - len;

				if (worldCamera.orthographic)
				{
					worldCamera.orthographicSize += incvalue * zoomSpeed;
					// Zoom limits: orthographicSize stays between 80 and 300 world units.
					worldCamera.orthographicSize = Mathf.Clamp(worldCamera.orthographicSize, 80f, 300f);
				}
			}
		}
	}

	/// <summary>
	/// DOTween camera shake: 1 second long, strength 3, vibrato 10, randomness 90.
	/// </summary>
	private void ShakeCamera()
	{
		if (worldCamera != null)
			worldCamera.DOShakePosition(1f, 3f, 10, 90);
	}

	/// <summary>
	/// Hands Escape to the main scene if there is one, otherwise to a FriendMainScene on this
	/// GameObject, and sets isDoingEscape so that Update ignores repeat presses.
	/// </summary>
	private void DoEscape()
	{
		if (Singleton<TutorialManager>.Instance.IsTutorial() || Singleton<TutorialManager> .Instance.needBlockInput)
			return;

		// isDoingEscape is set only when a handler is actually found. Otherwise Escape stays
		// available.
		if (mapController.mainScene != null) {
			isDoingEscape = true;
			mapController.mainScene.DoEscape ();
		}
		else
		{
			var temp = GetComponent<FriendMainScene>();
			if (temp != null)
			{
				isDoingEscape = true;
				temp.DoEscape();
			}
		}
	}
}
