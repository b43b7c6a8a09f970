/*
 * Extends the base icon with background, selection, tick, help and new markers, a name label and
 * an optional layout size. It forwards pointer click, enter and exit events to assignable
 * callbacks. Awake finds the marker children by name, and the write-only properties toggle those
 * children.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using System;

public class IconBase : SimpleIconBase, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {
	protected RectTransform _rt;
	protected Image _imageBg;
	protected CanvasGroup _canvasGroup;
	protected Transform _tTick;
	protected Image _imageSelected;
	protected Text _textName;
	protected Image _imageHelp;
	protected GameObject _newGo;
	protected LayoutElement _layoutElemet;

	public System.Action<IconBase> clickCallback;
	public System.Action<IconBase> enterCallback;
	public System.Action<IconBase> exitCallback;

	public bool needBackground {
		set { _imageBg.enabled = value; }
	}

	public bool selected {
		set {
			_imageSelected.gameObject.SetActive(value);
		}
	}

	public bool completed {
		set {
			_tTick.gameObject.SetActive(value);
		}
	}

	public bool blockRaycast {
		set { 
			_canvasGroup.blocksRaycasts = value;
		}
	}

	public bool help {
		set { 
			_imageHelp.gameObject.SetActive(value);
		}
	}

	public bool isNew {
		set { 
			_newGo.SetActive(value);
		}
	}
	/// <summary>
	/// The prefab must contain children named TextName, TickContent, ImageSelected, ImageHelp and
	/// IconNew. If one is missing, Find returns null and the lookup throws. A CanvasGroup is added
	/// when absent so that blockRaycast always has a target.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		_rt = GetComponent<RectTransform>();
		_imageBg = transform.GetComponent<Image>();
		_textName = transform.Find("TextName").GetComponent<Text>();
		_tTick = transform.Find("TickContent");
		_imageSelected = transform.Find("ImageSelected").GetComponent<Image>();
		_imageHelp = transform.Find("ImageHelp").GetComponent<Image>();
		_canvasGroup = GetComponent<CanvasGroup>();
		if (_canvasGroup == null) {
			_canvasGroup = gameObject.AddComponent<CanvasGroup>();
		}
		_layoutElemet = GetComponent<LayoutElement>();

		_newGo = transform.Find("IconNew").gameObject;
	}

	protected override void Start() {
		base.Start();
	}

	protected override void Update() {
		base.Update();
	}

	/// <summary>
	/// Each callback is optional, and an unset one makes the event do nothing. This handler is
	/// virtual so subclasses can change click handling.
	/// </summary>
	public virtual void OnPointerClick(PointerEventData eventData) {
		if (clickCallback != null) {
			clickCallback(this);
		}
	}

	public void OnPointerEnter(PointerEventData eventData) {
		if (enterCallback != null) {
			enterCallback(this);
		}
	}

	public void OnPointerExit(PointerEventData eventData) {
		if (exitCallback != null) {
			exitCallback(this);
		}
	}

	public void SetName(string name) {
		_textName.text = name;
		_textName.gameObject.SetActive(true);
	}

	/// <summary>
	/// Does nothing when there is no LayoutElement.
	/// </summary>
	public void SetSize(int width, int height) {
		if (_layoutElemet != null) {
			_layoutElemet.preferredWidth = width;
			_layoutElemet.preferredHeight = height;
		}
	}
}
