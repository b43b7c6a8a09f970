/*
 * One row of the gacha detail list, showing either a staff member with a grade-based background
 * and character model, or an item with its icon. Each property setter redraws the row at once. The
 * skill button opens a PopupStaffSkill for the stored staff.
 */
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PopupGachaDetailItem : MonoBehaviour
{
    public Sprite spriteSBg;
    public Sprite spriteABg;
    public Sprite spriteBBg;
    public Sprite spriteCBg;
    public Sprite spriteDBg;
    public Sprite spriteItemBg;

    public Image imageIcon;
    public Image imageBg;
    public UICharacter uiCharacter;
    public Text textName;

    public Button buttonSkill;
    public GameObject emptyContent;

    private StaffData _staffData;
    public StaffData staffData
    {
        get
        {
            return _staffData;
        }
        set
        {
            _staffData = value;
            UpdateContent();
        }
    }

    private ItemData _itemData;
    public ItemData itemData
    {
        get
        {
            return _itemData;
        }
        set
        {
            _itemData = value;
            UpdateContent();
        }
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void UpdateContent()
    {
        // Staff takes precedence: if both staffData and itemData are set, the item branch is never
        // reached.
        if (_staffData != null)
        {
            uiCharacter.UpdateCharacter(_staffData.id, _staffData.id);
            textName.text = _staffData.name;

            // A grade outside S to D leaves the background sprite unchanged.
            switch (_staffData.grade)
            {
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
            // In the staff branch, emptyContent, uiCharacter and buttonSkill keep their prefab
            // state; only the icon is hidden.
            imageIcon.gameObject.SetActive(false);
        }
        else if (_itemData != null)
        {
            // Item rows hide the staff-only parts: the empty placeholder, the character model and
            // the skill button.
            emptyContent.gameObject.SetActive(false);
            uiCharacter.gameObject.SetActive(false);
            buttonSkill.gameObject.SetActive(false);

            imageBg.sprite = spriteItemBg;
            imageIcon.sprite = _itemData.spriteIcon;
            textName.text = _itemData.name;
        }
    }

    public void OnSkillButtonClick()
    {
        // The popup is cast with as, so popupStaffSkill is null if the loaded popup is not a
        // PopupStaffSkill.
        PopupStaffSkill popupStaffSkill = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupStaffSkill", 0.3f) as PopupStaffSkill;
        popupStaffSkill.staffData = _staffData;
    }
}
