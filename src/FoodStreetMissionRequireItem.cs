/*
 * Shows one required ingredient on a mission card: its icon, the amount held over the amount
 * required, a stroke when there is enough, and an invite button when there is not. References are
 * filled in Awake, which runs inside Instantiate, so UpdateContent can be called right after
 * instantiating.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using SolneNo.Localization;

public class FoodStreetMissionRequireItem : MonoBehaviour {
	public Image imageIcon;
	public Image imageStroke;
	public Text textCurrent;
	public Text textRequire;
	public Button buttonInviteFriend;

	private int itemId;
	public Action<int> callback;

	void Awake() {
		if (imageIcon == null) {
			imageIcon = transform.Find("ImageIcon").GetComponent<Image>();
		}
		if (imageStroke == null) {
			imageStroke = transform.Find("ImageStroke").GetComponent<Image>();
		}
		if (textCurrent == null) {
			textCurrent = transform.Find("TextCurrent").GetComponent<Text>();
		}
		if (textRequire == null) {
			textRequire = transform.Find("TextRequire").GetComponent<Text>();
		}
		if (buttonInviteFriend == null) {
			buttonInviteFriend = transform.Find("ButtonInviteFriend").GetComponent<Button>();
		}
	}

	void Start() {
		GetComponent<RectTransform>().localRotation = Quaternion.identity;
		GetComponent<RectTransform>().localScale = Vector3.one;
	}

	/// <summary>
	/// Shows held against required, e.g. "1" and "/2"; a missing amount can be asked of a friend.
	/// </summary>
	public void UpdateContent(int _itemId, int _requireAmount, int _amount) {
		// Kept for InviteFriend.
		itemId = _itemId;
		imageIcon.sprite = Singleton<GameDataManager>.Instance.GetItemDataById(itemId).spriteIcon;
		textCurrent.text = _amount.ToString();
		textRequire.text = "/" + _requireAmount;
		// The stroke and the invite button never show together, e.g. held 1 against 2 hides the
		// stroke and shows the button.
		imageStroke.gameObject.SetActive(_amount >= _requireAmount);
		buttonInviteFriend.gameObject.SetActive(_amount < _requireAmount);
	}

	/// <summary>
	/// Sends the stored item id up; does nothing when no callback is set.
	/// </summary>
	public void InviteFriend() {
		if (callback != null) {
			callback(itemId);
		}
	}
}
