/*
 * A vertical snapping list: items are stacked downward at a fixed spacing, each drag shifts every
 * item by the pointer's y delta, and on release the item nearest y = 0 is chosen and the leftover
 * offset is eased away over several frames in Update. UpdateContent is the only method that moves
 * items; it also scales and dims them by distance from the centre and tracks currentIndex.
 * ResetPosition and AutoScrollToNext only set _resetDeltaY, which Update then uses up. When
 * auto-move is on and the list has been idle for the delay, it steps to the neighbouring item and
 * reverses direction at either end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class AutoPositionScrollRectVertrial : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	/// <summary>
	/// Offsets smaller than this are applied in one final step instead of being eased.
	/// </summary>
	private float minDistance = 20.0f;

	private List<GameObject> _listGO = new List<GameObject>();

	private float _moveFactor = 1.0f;

	private int currentIndex;

	private RectTransform _rectTransform;

	private Action<int> _onStopCallback;

	private Action<UnityEngine.UI.Button> _onClickCallback;

	private AudioClip _audioClip;

	/// <summary>
	/// Signed offset still to remove so the chosen item lands at y = 0; positive values move items
	/// down.
	/// </summary>
	private float _resetDeltaY;

	private float _minScale;

	private int _spacing;

	private bool _startDrag;

	private bool _autoMove;

	private float delay = 4.0f;

	/// <summary>
	/// Idle time counted toward delay, clamped to exactly delay so the equality test in Update can
	/// fire.
	/// </summary>
	private float _delayPass;

	/// <summary>
	/// True while an auto-scroll is settling; clearing it when the offset reaches zero restarts the
	/// idle timer.
	/// </summary>
	private bool _onMove;

	/// <summary>
	/// Auto-scroll step, +1 or -1.
	/// </summary>
	private int direction = 1;

	private bool _onClickChangeIndex;

	public float moveFactor
	{
		set
		{
			this._moveFactor = value;
		}
	}

	public bool autoMove
	{
		set
		{
			this._autoMove = value;
		}
	}

	private void Awake()
	{
		this._rectTransform = base.GetComponent<RectTransform>();
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (!this._startDrag)
		{
			if (this._resetDeltaY > 0f)
			{
				// Large offsets shrink by CalulateDistance each frame, so motion is faster when
				// the target is far away.
				if (this._resetDeltaY >= this.minDistance)
				{
					float d = this.CalulateDistance();
					this._resetDeltaY -= d;
					this.UpdateContent(-d);
				}
				else
				{
					// The remainder is applied exactly; UpdateContent truncates it to whole units.
					this.UpdateContent(-this._resetDeltaY);
					this._resetDeltaY = 0f;
					if (this._onMove)
					{
						this._delayPass = 0f;
						this._onMove = false;
					}
				}
			}
			else if (this._resetDeltaY < 0f)
			{
				if (this._resetDeltaY <= -this.minDistance)
				{
					float d2 = this.CalulateDistance();
					this._resetDeltaY += d2;
					this.UpdateContent(d2);
				}
				else
				{
					this.UpdateContent(-this._resetDeltaY);
					this._resetDeltaY = 0f;
					if (this._onMove)
					{
						this._delayPass = 0f;
						this._onMove = false;
					}
				}
			}
			else if (this._onMove)
			{
				this._delayPass = 0f;
				this._onMove = false;
			}
		}
		// Idle time only counts with no drag and no pending offset; anything else restarts it.
		if (this._autoMove && this._resetDeltaY == 0f && !this._startDrag)
		{
			if (this._delayPass < this.delay)
			{
				this._delayPass += Time.deltaTime;
				if (this._delayPass >= this.delay)
				{
					this._delayPass = this.delay;
				}
			}
			if (this._delayPass == this.delay && this._resetDeltaY == 0f)
			{
				this.AutoScrollToNext();
				this._onMove = true;
			}
		}
		else
		{
			this._delayPass = 0f;
		}
	}

	public virtual void OnBeginDrag(PointerEventData eventData)
	{
		// Drags are ignored entirely during tutorial step 1.
		if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 1)
		{
			return;
		}

        if (this._listGO.Count > 0)
        {
            this.UpdateContent(eventData.delta.y * this._moveFactor);
            this._startDrag = true;
            this._onMove = false;
            this._delayPass = 0f;
        }
		
	}

	public virtual void OnDrag(PointerEventData eventData)
	{
		if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 1)
		{
			return;
		}
        if (this._listGO.Count > 0)
        {
            this.UpdateContent(eventData.delta.y * this._moveFactor);
        }
        
	}

	public virtual void OnEndDrag(PointerEventData eventData)
	{
		if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 1)
		{
			return;
		}
        if (_listGO.Count > 0)
        {
            this.UpdateContent(eventData.delta.y * this._moveFactor);
            // ResetPosition picks the target; clearing _startDrag afterwards lets Update begin
            // easing toward it.
            this.ResetPosition();
            this._startDrag = false;
        }
		
	}

	/// <summary>
	/// Old items are destroyed, then the new ones are parented here and stacked downward. Callbacks
	/// and clip are only replaced when non-null.
	/// </summary>
	public void SetContent(List<GameObject> listGo, int stopIndex = 0, int spacing = 100, float minScale = 1f, bool onClickChangeIndex = false, Action<int> onStopCallback = null, Action<UnityEngine.UI.Button> onClickCallback = null, AudioClip audioClip = null)
	{
		foreach (GameObject go in this._listGO)
		{
			UnityEngine.Object.Destroy(go);
		}
		this._listGO.Clear();
		RectTransform rootRT = base.GetComponent<RectTransform>();
		this._minScale = minScale;
		this._spacing = spacing;
		this._onClickChangeIndex = onClickChangeIndex;
		int i = 1;
		foreach (GameObject go in listGo)
		{
			RectTransform itemRT = go.GetComponent<RectTransform>();
			itemRT.SetParent(rootRT, false);
			// Zero-based item k sits at -spacing*k; with spacing 100 the third item is at -200.
			itemRT.anchoredPosition = new Vector2(0f, (float)(-spacing * (i - 1)));
			this._listGO.Add(go);
			i++;
			if (this._onClickChangeIndex)
			{
				UnityEngine.UI.Button btn = go.GetComponent<UnityEngine.UI.Button>();
				if (btn != null)
				{
					btn.onClick.AddListener(delegate ()
					{
						this.ButtonClick(btn);
					});
				}
			}
		}
		// Shifting by spacing*stopIndex puts that item at y = 0: stopIndex 2 moves -200 to 0.
		this.UpdateContent((float)(spacing * stopIndex));
		this.currentIndex = stopIndex;
		if (onStopCallback != null)
		{
			this._onStopCallback = onStopCallback;
		}
		if (onClickCallback != null)
		{
			this._onClickCallback = onClickCallback;
		}
		if (audioClip != null)
		{
			this._audioClip = audioClip;
		}
	}

	private void UpdateContent(float deltaY)
	{
		GameObject tempGo = null;
		float tempValue = 0f;
		int i = 0;
		foreach (GameObject go in this._listGO)
		{
			RectTransform itemRT = go.GetComponent<RectTransform>();
			// The delta is cast to int, so fractional pointer movement is dropped.
			itemRT.anchoredPosition = new Vector2(itemRT.anchoredPosition.x, itemRT.anchoredPosition.y + (int)deltaY);
			float tempY = Math.Abs(itemRT.anchoredPosition.y);
			float scale = 0f;
			float colorF = 0f;
			// The item with the smallest |y| is kept as the one nearest the centre.
			if (tempGo != null)
			{
				if (tempY < tempValue)
				{
					tempValue = tempY;
					tempGo = go;
				}
			}
			else
			{
				tempValue = tempY;
				tempGo = go;
			}
			// Scale falls linearly from 1 at y = 0 to _minScale at half the height. With height
			// 400, minScale 0.5 and |y| 100, scale is 0.75 and colour is 0.75.
			if (tempY > this._rectTransform.rect.height / 2f)
			{
				scale = this._minScale;
				colorF = 0.5f;
			}
			else
			{
				scale = this._minScale + (1f - this._minScale) * (this._rectTransform.rect.height / 2f - tempY) / (this._rectTransform.rect.height / 2f);
				colorF = 0.5f + 0.5f * (this._rectTransform.rect.height / 2f - tempY) / (this._rectTransform.rect.height / 2f);
			}
			itemRT.localScale = new Vector3(scale, scale);
			// Only items with a UICharacter are tinted; the grey runs from 0.5 to 1.
			if (go.GetComponent<UICharacter>() != null)
			{
				UICharacter uiChara = go.GetComponent<UICharacter>();
				UnityEngine.Color color = new Color(Mathf.Round(255f * colorF) / 255f, Mathf.Round(255f * colorF) / 255f, Mathf.Round(255f * colorF) / 255f, 1f);
				uiChara.color = color;
			}
		}
		i = this._listGO.IndexOf(tempGo);
		// A change of nearest item updates currentIndex and plays the clip, so a sound plays on
		// each item passed.
		if (i != this.currentIndex)
		{
			this.currentIndex = i;
			if (this._audioClip != null)
			{
				DessertAudio.Instance.PlaySound(this._audioClip, 1f, false, true, null);
			}
		}
	}

	private void ResetPosition()
	{
		GameObject tempGo = null;
		float tempValue = 0f;
		foreach (GameObject go in this._listGO)
		{
			RectTransform itemRT = go.GetComponent<RectTransform>();
			float tempY = Math.Abs(itemRT.anchoredPosition.y);
			if (tempGo != null)
			{
				if (tempY < tempValue)
				{
					tempValue = tempY;
					tempGo = go;
				}
			}
			else
			{
				tempValue = tempY;
				tempGo = go;
			}
		}
		// The list must be non-empty here; the drag handlers check the count first.
		this._resetDeltaY = tempGo.GetComponent<RectTransform>().anchoredPosition.y;
		this.currentIndex = this._listGO.IndexOf(tempGo);
		if (this._onStopCallback != null)
		{
			// The stop callback receives a 1-based index.
			this._onStopCallback(this._listGO.IndexOf(tempGo) + 1);
		}
		Debug.Log("reset Delta Y :" + this._resetDeltaY);
	}

	private void AutoScrollToNext()
	{
		if (this._listGO.Count < 2)
		{
			return;
		}
		// The index bounces between the ends; with three items it runs 0, 1, 2, 1, 0, 1.
		if (this.currentIndex + 1 >= this._listGO.Count)
		{
			this.direction = -1;
		}
		else if (this.currentIndex == 0)
		{
			this.direction = 1;
		}
		this.currentIndex += this.direction;
		// The target offset is that item's current y, so Update moves it to 0.
		this._resetDeltaY = this._listGO[this.currentIndex].GetComponent<RectTransform>().anchoredPosition.y;
		if (this._onStopCallback != null)
		{
			this._onStopCallback(this.currentIndex + 1);
		}
	}

	private float CalulateDistance()
	{
		float distance = 10f;
		if (Math.Abs(this._resetDeltaY) > this._rectTransform.rect.height / 2f)
		{
			// The step is 10 within half the height and grows to 100 at a full height away; with
			// height 400 and offset 300 it is 55.
			distance = 10f + 90f * (Math.Abs(this._resetDeltaY) - this._rectTransform.rect.height / 2f) / (this._rectTransform.rect.height / 2f);
		}
		return distance;
	}

	public void ButtonClick(UnityEngine.UI.Button button)
	{
		if (this._onClickCallback != null)
		{
			this._onClickCallback(button);
		}
		if (this._onClickChangeIndex)
		{
			int index = this._listGO.IndexOf(button.gameObject);
			if (index != this.currentIndex)
			{
				// The jump is applied at once without easing; UpdateContent updates currentIndex,
				// so the callback reports the clicked item.
				this.UpdateContent((float)(this._spacing * (index - this.currentIndex)));
				if (this._onStopCallback != null)
				{
					this._onStopCallback(this.currentIndex + 1);
				}
			}
		}
	}
}
