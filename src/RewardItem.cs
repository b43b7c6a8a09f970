/*
 * Shows one reward's sprite and amount, set either from a RewardData or directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardItem : MonoBehaviour {
	public Image imageReward;
	public Text textAmount;
	public LayoutElement layoutElement;

	[HideInInspector]
	public int id = -1;

	private RewardData _rewardData;
	public RewardData rewardData {
		get {
			return _rewardData;
		}
		// A null assignment is ignored, and the previous data and display stay in place.
		set {
			if (value != null) {
				_rewardData = value;
				UpdateContent();
			}
		}
	}

	public Sprite sprite {
		get { 
			if (imageReward != null) {
				return imageReward.sprite;
			}
			return null;
		}
		set { 
			if (imageReward != null) {
				imageReward.sprite = value;
			}
		}
	}

	public void SetAmount(int amount) {
		SetAmount(amount, DessertConfig.brownColor);
	}

	/// <summary>
	/// Prefixes x, so 3 shows as "x3", and makes the label visible.
	/// </summary>
	public void SetAmount(int amount, Color color) {
		textAmount.text = "x" + amount;
		textAmount.color = color;
		textAmount.gameObject.SetActive(true);
	}

	/// <summary>
	/// Fills any reference not set in the inspector from the children named Image and Text.
	/// </summary>
	void Start() {
		if (imageReward == null) {
			imageReward = transform.Find("Image").GetComponent<Image>();
		}

		if (textAmount == null) {
			textAmount = transform.Find("Text").GetComponent<Text>();
		}

		if (layoutElement == null) {
			layoutElement = GetComponent<LayoutElement>();
		}
	}

	/// <summary>
	/// Writes the bare amount with no x prefix, so 3 shows as "3" rather than "x3".
	/// </summary>
	void UpdateContent() {
		if (_rewardData != null) {
			imageReward.sprite = _rewardData.GetSprite();
			textAmount.text = rewardData.amount + "";
		}
	}
}
