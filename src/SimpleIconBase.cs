/*
 * Base icon that finds its icon image and amount label by child name. It offers helpers to set the
 * sprite, the amount text and the icon size. Subclasses override Awake, the Unity callbacks,
 * SetAmount and iconData.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class SimpleIconBase : MonoBehaviour {
	protected Image _imageIcon;
	public Image imageIcon {
		get { 
			return _imageIcon;
		}
	}
	public Sprite sprite {
		get { 
			if (_imageIcon != null) {
				return _imageIcon.sprite;
			}
			return null;
		}
		set { 
			if (_imageIcon != null)
				_imageIcon.sprite = value;
		}
	}


	protected Text _textAmount;
	protected IconData _iconData;
	public virtual IconData iconData {
		set {
			_iconData = value;

			// The value is stored before the sprite is set. Any exception, such as one from a null
			// value, is only logged, so iconData can hold a value whose sprite was never applied.
			try {
				_imageIcon.sprite = _iconData.spriteIcon;
			} catch (Exception e) {
				Debug.Log(e.Message);
			}
		}
		get { 
			return _iconData;
		}
	}

	protected virtual void Awake() {
		_imageIcon = transform.Find("ImageIcon").GetComponent<Image>();
		_textAmount = transform.Find("TextAmount").GetComponent<Text>();
	}

	protected virtual void Start() {
		GetComponent<RectTransform>().localRotation = Quaternion.identity;
		GetComponent<RectTransform>().localScale = Vector3.one;
	}

	protected virtual void Update() {
	}

	public virtual void SetSprite(Sprite sprite) {
		try {
			_imageIcon.sprite = sprite;
		} catch (Exception e) {
			Debug.Log(e.Message);
		}
	}

	public virtual void SetAmount(int amount) {
		_textAmount.text = "x" + amount;
		_textAmount.gameObject.SetActive(true);
	}

	/// <summary>
	/// An amount of -1 shows "??/require" in red. Otherwise the text turns white once amount
	/// reaches require: 2 of 3 is red, and 3 of 3 is white.
	/// </summary>
	public virtual void SetAmount(int amount, int require) {
		if (amount == -1) {
			_textAmount.text = "??/" + require;
			_textAmount.color = DessertConfig.redColor;
		} else {
			_textAmount.text = amount + "/" + require;

			_textAmount.color = amount >= require ? Color.white : DessertConfig.redColor;
		}
		_textAmount.gameObject.SetActive(true);
	}

	public void SetIconNativeSize() {
		if (_imageIcon != null) {
			// After native sizing, both anchors move to the centre so the rect no longer stretches
			// with its parent.
			_imageIcon.SetNativeSize();
			_imageIcon.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			_imageIcon.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
		}
	}

	public void SetIconSizeDelta(int widthDelta, int heightDelta) {
		if (_imageIcon != null) {
			// Keeps the current anchors and sets the icon's width and height to these values.
			_imageIcon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, widthDelta);
			_imageIcon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, heightDelta);
		}
	}
}
