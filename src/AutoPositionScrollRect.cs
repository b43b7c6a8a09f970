/*
 * Lays out a row of child items horizontally, lets the user drag them sideways, and then eases the
 * row so that the item nearest the container's centre (x = 0) lands on it. SetContent places the
 * items. Every drag event and every settle frame goes through UpdateContent, which shifts all
 * items, rescales and tints them by distance from centre, and tracks the nearest one. OnEndDrag
 * calls ResetPosition to record the remaining offset in _resetDeltaX, and Update then works that
 * offset off frame by frame. With autoMove on, an idle period of delay seconds triggers
 * AutoScrollToNext, which sets a new offset and bounces between the two ends of the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class AutoPositionScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
	/// <summary>
	/// Index in _listGO of the item nearest the centre; UpdateContent rewrites it as items pass the
	/// centre, so it can change while the row is still moving.
	/// </summary>
	private int currentIndex = 0;
	private RectTransform _rectTransform = null;
	private Action<int> _onStopCallback = null;
	private Action<Button> _onClickCallback = null;
	private AudioClip _audioClip = null;

	/// <summary>
	/// Remaining horizontal offset of the target item from centre; Update moves the content until
	/// this is 0, and a nonzero value keeps the idle timer cleared.
	/// </summary>
	private float _resetDeltaX = 0;
	private float _minScale = 0;
	private int _spacing = 0;
	private List<GameObject> _listGO = new List<GameObject>();
	private bool _startDrag = false;
	/// <summary>
	/// Once the remaining offset is smaller than this, Update applies the rest in one step instead
	/// of stepping by CalulateDistance.
	/// </summary>
	private float minDistance = 20.0f;
	private float _moveFactor = 1.0f;
	private bool _autoMove = false;
	/// <summary>
	/// Seconds of idle time, counted in _delayPass, before an automatic step.
	/// </summary>
	private float delay = 4.0f;
	private float _delayPass = 0;
	/// <summary>
	/// Either 1 or -1; AutoScrollToNext flips it at the ends of the list and keeps it unchanged in
	/// between.
	/// </summary>
	private int direction = 1; // 往左走
	/// <summary>
	/// True from an automatic step until its settle finishes, at which point _delayPass is cleared
	/// so the idle count starts again.
	/// </summary>
	private bool _onMove = false;

	public AutoPositionScrollRect () {}
	
	public float moveFactor {
		set {
			_moveFactor = value;
		}
	}
	
	public bool autoMove {
		set {
			_autoMove = value;
		}
	}

	// Use this for initialization
	void Awake () {
		_rectTransform = GetComponent<RectTransform>();
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Settling runs only while no drag is active, so a finger on the content stops it.
		if (!_startDrag) {
			// A positive offset means the target item is right of centre, so the content is
			// shifted by a negative delta.
			if (_resetDeltaX > 0) { // move to right
				if (_resetDeltaX >= minDistance) {
					// Example with a container 600 wide and an offset of 450: CalulateDistance
					// gives 55, which leaves 395 for the next frame.
					float distance = CalulateDistance();
					// 距离要减
					_resetDeltaX -= distance;
					// update content
					UpdateContent(-distance);
				}
				else {
					// update content
					UpdateContent(-_resetDeltaX);
					// The short remainder is applied whole and the offset is cleared, which ends
					// the settle.
					_resetDeltaX = 0;
					
					if (_onMove) {
						_delayPass = 0;
						
						_onMove = false;
					}
				}
			}
			else if (_resetDeltaX < 0) { // move to left
				// Mirror case: a negative offset means the item is left of centre, so the content
				// is shifted by a positive delta.
				if (_resetDeltaX <= -minDistance) {
					float distance = CalulateDistance();
					// 距离要加
					_resetDeltaX += distance;
					// update content
					UpdateContent(distance);
				}
				else {
					// update content
					UpdateContent(-_resetDeltaX);
					_resetDeltaX = 0;
					
					if (_onMove) {
						_delayPass = 0;
						
						_onMove = false;
					}
				}
			}
			else { // 停止
				if (_onMove) {
					_delayPass = 0;
					
					_onMove = false;
				}
			}
		}
		
		// The idle timer runs only while autoMove is on, nothing is settling and no drag is
		// active; on any other frame it is cleared.
		if (_autoMove && _resetDeltaX == 0 && !_startDrag) {
			if (_delayPass < delay) {
				_delayPass += Time.deltaTime;
				if (_delayPass >= delay) {
					// Clamped to exactly delay so that the equality test below matches.
					_delayPass = delay;
				}
			}
			
			// AutoScrollToNext makes _resetDeltaX nonzero, so on the next frame the else branch
			// clears the timer before a second step can fire.
			if (_delayPass == delay && _resetDeltaX == 0) {
				// 自动走到下一个目标
				AutoScrollToNext();
				
				// 自动行走
				_onMove = true;
			}
		}
		else {
			_delayPass = 0;
		}
	}

	/// <summary>
	/// Guarded on a non-empty list. Setting _startDrag halts the settle loop in Update, and the
	/// idle timer is reset.
	/// </summary>
	public virtual void OnBeginDrag (PointerEventData eventData) {
		if (_listGO.Count > 0) {
			UpdateContent(eventData.delta.x * _moveFactor); 
			_startDrag = true;
			_onMove = false;
			_delayPass = 0;
		}
	}

	public virtual void OnDrag (PointerEventData eventData) {
		if (_listGO.Count > 0) {
			UpdateContent(eventData.delta.x * _moveFactor); 
		}
	}

	/// <summary>
	/// The last delta is applied before ResetPosition measures positions; clearing _startDrag lets
	/// Update begin settling on the next frame.
	/// </summary>
	public virtual void OnEndDrag (PointerEventData eventData) {
		if (_listGO.Count > 0) {
			UpdateContent(eventData.delta.x * _moveFactor); 
			
			ResetPosition();
			
			_startDrag = false;
		}
	}

	/// <summary>
	/// Destroys the previously held items and then takes over listGo. The callbacks and the clip
	/// replace the stored ones only when they are non-null, so passing null keeps the earlier ones.
	/// </summary>
	public void SetContent(List<GameObject> listGo, int stopIndex = 0, int spacing = 100, float minScale = 1f,
	                       Action<int> onStopCallback = null, Action<Button> onClickCallback = null, AudioClip audioClip = null) {
		// 清空
		foreach (GameObject go in _listGO) {
			Destroy(go);
		}
		_listGO.Clear();

		RectTransform rootRT = GetComponent<RectTransform>();
		_minScale = minScale;
		_spacing = spacing;

		// new 出
		int i = 1; // 顺序
		foreach (GameObject go in listGo) {
			RectTransform itemRT = go.GetComponent<RectTransform>();
			itemRT.SetParent(rootRT, false);
			// Item i (counted from 1) sits at spacing × (i - 1); with spacing 100 the items sit at
			// 0, 100 and 200.
			itemRT.anchoredPosition = new Vector2((spacing * (i - 1)), 0);
			_listGO.Add(go);
			i++;
		}

		// Shifts every item so that item stopIndex sits at 0: with stopIndex 2 the positions
		// become -200, -100 and 0. The clip is stored only after this call, so a sound plays here
		// only if a clip from an earlier SetContent is still held.
		UpdateContent(-spacing * stopIndex);
		currentIndex = stopIndex;

		if (onStopCallback != null) {
			_onStopCallback = onStopCallback;
		}

		if (onClickCallback != null) {
			_onClickCallback = onClickCallback;
		}
		
		if (audioClip != null) {
			_audioClip = audioClip;
		}
	}

	/// <summary>
	/// Shifts every item by deltaX truncated to a whole number. While doing so it finds the item
	/// nearest centre and rescales and recolours each item by its distance from centre.
	/// </summary>
	private void UpdateContent (float deltaX) {
		GameObject tempGo = null;
		float tempValue = 0;
		foreach (GameObject go in _listGO) {
			RectTransform itemRT = go.GetComponent<RectTransform>();
			itemRT.anchoredPosition = new Vector2(itemRT.anchoredPosition.x + (int)deltaX, itemRT.anchoredPosition.y);
			
			//find min x
			float tempX = Math.Abs(itemRT.anchoredPosition.x);
			float scale = 0; // 缩放
			float colorF = 0; // amount型变色
			
			// Ties keep the earlier item because the comparison is strict.
			if (tempGo != null) {
				if (tempX < tempValue) {
					tempValue = tempX;
					tempGo = go;
				}
			}
			else {
				tempValue = tempX;
				tempGo = go;
			}
			
			// change scale
			if (tempX > _rectTransform.rect.width / 2) {
				scale = _minScale;
				colorF = 0.5f;
			}
			else {
				// Example: half width 300, item at x = 150, minScale 0.8 gives scale 0.8 + 0.2 ×
				// 150/300 = 0.9 and colorF 0.75.
				scale = _minScale + (1f - _minScale) * (_rectTransform.rect.width / 2 - tempX) / (_rectTransform.rect.width / 2);
				colorF = 0.5f + 0.5f * (_rectTransform.rect.width / 2 - tempX) / (_rectTransform.rect.width / 2);
			}
			
			itemRT.localScale = new Vector3(scale, scale);
			if (go.GetComponent<UICharacter>() != null) {
				UICharacter uiChara = go.GetComponent<UICharacter>();
				// Each channel is rounded to a step of 1/255, so 0.75 becomes 191/255.
				Color col = new Color(Mathf.Round(255 * colorF) / 255, Mathf.Round(255 * colorF) / 255, Mathf.Round(255 * colorF) / 255, 1.0f);
				uiChara.color = col;
			}
		}
		
		int i = _listGO.IndexOf(tempGo);
		// The sound plays once per change of the nearest item, not once per frame.
		if (i != currentIndex) {
			currentIndex = i;
			if (_audioClip != null) {
				DessertAudio.Instance.PlaySound(_audioClip, 1, false);
			}
		}
	}

	/// <summary>
	/// Picks the item nearest centre by the same strict rule as UpdateContent and needs a non-empty
	/// list, which the drag handlers check. That item's x becomes the offset Update works off, and
	/// the callback receives a 1-based index.
	/// </summary>
	private void ResetPosition () { 
		GameObject tempGo = null;
		float tempValue = 0;
		foreach (GameObject go in _listGO) {
			RectTransform itemRT = go.GetComponent<RectTransform>();
			//find min x
			float tempX = Math.Abs(itemRT.anchoredPosition.x);
			if (tempGo != null) {
				if (tempX < tempValue) {
					tempValue = tempX;
					tempGo = go;
				}
			}
			else {
				tempValue = tempX;
				tempGo = go;
			}
		}
		
		_resetDeltaX = tempGo.GetComponent<RectTransform>().anchoredPosition.x;
		currentIndex = _listGO.IndexOf(tempGo);
		
		if (_onStopCallback != null) {
			_onStopCallback(_listGO.IndexOf(tempGo) + 1);
		} 
		Debug.Log("reset Delta X :" + _resetDeltaX);
	}
	
	private void AutoScrollToNext () {
		// Turns around at either end. With fewer than two items there is nowhere to step.
		if (_listGO.Count < 2) {
			return;
		}
		// Example with three items: at index 2 the direction becomes -1, at index 1 it stays -1,
		// and at index 0 it becomes 1, so the sequence runs 2, 1, 0, 1, 2.
		if (currentIndex + 1 >= _listGO.Count) { // 目前为最后一个
			direction = -1;
		}
		else if (currentIndex == 0) { // 第一个
			direction = 1;
		}
		
		currentIndex += direction;
		
		// The target's current x is the offset Update has to remove to bring it to centre.
		_resetDeltaX = _listGO[currentIndex].GetComponent<RectTransform>().anchoredPosition.x;
		
		if (_onStopCallback != null) {
			_onStopCallback(currentIndex + 1);
		} 
	}
	
	/// <summary>
	/// Step size per frame, not scaled by frame time. It is 10 within half the container width of
	/// the target and rises linearly to 100 at a full width away.
	/// </summary>
	private float CalulateDistance () {
		float distance = 10f;
		if (Math.Abs(_resetDeltaX) > _rectTransform.rect.width / 2) {
			distance = 10f + 90f * (Math.Abs(_resetDeltaX) - _rectTransform.rect.width / 2) / (_rectTransform.rect.width / 2);
		}
		return distance;
	}

	/// <summary>
	/// Passes a button press to the click callback given to SetContent and does nothing if none is
	/// set.
	/// </summary>
	public void ButtonClick (Button button) {
		if (_onClickCallback != null) {
			_onClickCallback(button);
		}
	}
}
