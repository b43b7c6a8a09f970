/*
 * Displays one staff skill row: an icon and description from the assigned skill, greyed out with a
 * lock overlay while the skill is locked.
 */
using UnityEngine;
using UnityEngine.UI;

public class StaffSkillItem : MonoBehaviour {

    public Text textDesc;
    public Image imageIcon;
    public Transform lockContent;
 
    private StaffSkillData _staffSkill;

    public StaffSkillData staffSkill
    {
        get { return _staffSkill; }
        set
        {
            // A null assignment is ignored, so the previous skill and its display stay in place.
            if (value != null)
            {
                _staffSkill = value;
                UpdateContent();
            }

        }
    }

    public bool isUnlock
    {
        // Write-only: a locked skill shows the lock overlay and a grey icon, while an unlocked one
        // hides the overlay and shows a white icon.
        set
        {
            lockContent.gameObject.SetActive(!value);
            imageIcon.color = value ? Color.white : Color.grey;
        }
    }

    public int skillIndex
    {
        set
        {
        }
    }

    void Start () {
	
	}
	
	void Update () {
	
	}

    void UpdateContent()
    {
        imageIcon.sprite = _staffSkill.spriteIcon;
        textDesc.text = _staffSkill.GetSkillDesc();
    }
}
