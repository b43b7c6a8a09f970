/*
 * Shows one staff member as a grade-coloured background, a name and a character, and opens the
 * staff skill popup for that member.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleStaffItem : MonoBehaviour {
	public Sprite spriteSBg;
	public Sprite spriteABg;
	public Sprite spriteBBg;
	public Sprite spriteCBg;
	public Sprite spriteDBg;

	private Image imageBg;
	private UICharacter uiCharacter;
	private Text textName;

	/// <summary>
	/// Assigning redraws at once, so it needs Awake to have run first.
	/// </summary>
	public StaffData staffData {
		set { 
			_staffData = value;
			SetContent();
		}
	}

	private StaffData _staffData;

	void Awake() {
		imageBg = transform.GetComponent<Image>();
		uiCharacter = transform.Find("UICharacter").GetComponent<UICharacter>();
		textName = transform.Find("TextName").GetComponent<Text>();
	}

	void Start() {

	}

	void Update() {

	}

	public void SetContent() {
		// A grade other than these five leaves the previous background, and a null _staffData
		// makes this throw.
		switch (_staffData.grade) {
		case StaffData.Grade.kS:
			imageBg.sprite = spriteSBg;
			break;
		case StaffData.Grade.kA:
			imageBg.sprite = spriteABg;
			break;
		case StaffData.Grade.kB:
			imageBg.sprite = spriteBBg;
			break;
		case StaffData.Grade.kC:
			imageBg.sprite = spriteCBg;
			break;
		case StaffData.Grade.kD:
			imageBg.sprite = spriteDBg;
			break;
		}

		textName.text = _staffData.name;

		uiCharacter.UpdateCharacter(_staffData.id, _staffData.id);
	}

	public void OnSkillButtonClick() {
		// The result is cast with as, so it is null unless the opened popup is a PopupStaffSkill.
		PopupStaffSkill popupStaffSkill = SolneNo.UI_Page.PageManager.OpenPopup(SolneNo.UI_Page.PageManager.popupResourcesPath + "PopupStaffSkill", 0.3f, SolneNo.UI_Page.PopupPage.PopupTag.Normal) as PopupStaffSkill;
		popupStaffSkill.staffData = _staffData;
	}
}
