/*
 * Shows an owned/required count in its own Text, with an Outline, and colours both by whether the
 * requirement is met.
 */
using UnityEngine;
using UnityEngine.UI;

public class RequirementIconBase : SimpleIconBase {
	public Text textOwnedAndRequireAmount;
	public Outline outlineOwnedAndRequireAmount;

	/// <summary>
	/// Skips base.Awake, so no TextAmount child is needed.
	/// </summary>
	protected override void Awake() {
		_imageIcon = transform.Find("ImageIcon").GetComponent<Image>();
	}

	protected override void Start() {
		base.Start();
	}

	protected override void Update() {
		base.Update();
	}

	/// <summary>
	/// For example, 3 and 5 give "3/5" in red with a red outline, while 5 and 5 give white text
	/// with a green outline. An amount of -1 shows "??/5" in red.
	/// </summary>
	public override void SetAmount(int amount, int require) {
		if (amount == -1) {
			textOwnedAndRequireAmount.text = "??/" + require;
			textOwnedAndRequireAmount.color = DessertConfig.redColor;
			outlineOwnedAndRequireAmount.effectColor = DessertConfig.redColorOutline;
		} else {
			textOwnedAndRequireAmount.text = amount + "/" + require;

			if (amount >= require) {
				textOwnedAndRequireAmount.color = Color.white;
				outlineOwnedAndRequireAmount.effectColor = DessertConfig.greenColor;
			} else {
				textOwnedAndRequireAmount.color = DessertConfig.redColor;
				outlineOwnedAndRequireAmount.effectColor = DessertConfig.redColorOutline;
			}
		}
	}
}
