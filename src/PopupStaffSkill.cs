/*
 * Shows a staff member's name, speed, illustration and skills. Awake maps the skill rows already
 * under staffSkillContent to keys 1 to n. Setting staffData fills row i with skill i and hides
 * rows that have no skill.
 */
using UnityEngine;
using System.Collections.Generic;
using SolneNo.UI_Page;
using UnityEngine.UI;

public class PopupStaffSkill : PopupPage
{
	public Transform staffSkillContent;
	public Text textName;
	public Text textSpeed;
	public Image imageIllust; 

	private Dictionary<int, StaffSkillItem> _dicStaffSkillItem;
	private StaffData _staffData;

	public StaffData staffData
	{
		set
		{
			if (value != null)
			{
				_staffData = value;
				UpdateContent();
			}
		}
		get
		{
			return _staffData;
		}
	}

	protected override void Awake ()
	{
		base.Awake ();

		// GetComponentsInChildren skips inactive objects by default, so only rows active at Awake
		// are collected; the staffData setter relies on this map, so staffData must be set after
		// Awake.
		if (_dicStaffSkillItem == null)
		{
			StaffSkillItem[] staffSkillItems = staffSkillContent.GetComponentsInChildren<StaffSkillItem>();
			_dicStaffSkillItem = new Dictionary<int, StaffSkillItem>();
			for (int i = 0;i < staffSkillItems.Length; i++)
			{
				_dicStaffSkillItem.Add(i + 1, staffSkillItems[i]);
			}
		}
	}

	protected override void Start()
	{
		base.Start ();
	}

	protected override void Update ()
	{
		base.Update ();
	}

	private void UpdateContent()
	{
		textName.text = _staffData.name;
		textSpeed.text = _staffData.speed.ToString();
		
		Sprite illustSprite = _staffData.GetIllustSprite();
		if (illustSprite != null)
		{
			imageIllust.sprite = illustSprite;
		}
		else
		{
			imageIllust.gameObject.SetActive(false);
		}

		//增加员工技能可视化   用索引作为临时id
		for (int i = 1; i <= _dicStaffSkillItem.Count; i++)
		{
			// Skills are looked up by the same 1-based key, so with 4 rows and 2 skills, rows 1
			// and 2 show and rows 3 and 4 are hidden.
			if(i <= staffData.skillDataDic.Count)
			{
                int index = i;
				StaffSkillData skillData = staffData.skillDataDic[i];
				StaffSkillItem staffSkillItem = _dicStaffSkillItem[index];
				staffSkillItem.staffSkill = skillData;
				staffSkillItem.isUnlock = false;
				_dicStaffSkillItem[index].gameObject.SetActive(true);
			}
			else
			{
				_dicStaffSkillItem[i].gameObject.SetActive(false);
			}
		}
	}
}
