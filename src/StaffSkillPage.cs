/*
 * Lists the player's active staff skills as icons and manages a shared description tooltip owned
 * by the MainScene page. Start builds the icons only when GetStaffActiveSkill returns a
 * collection, and Back or any scroll movement hides the tooltip.
 */
using SolneNo.UI_Page;
using Dorretra.Network;
using UnityEngine;
using UnityEngine.UI;

public class StaffSkillPage : SubPage {
    public Transform content;
    public GameObject iconBase;
    public int skillIconSize = 85;
    
	protected override void Awake()
	{
		base.Awake();
		
    }

	protected override void Start ()
	{
	    base.Start();
        // With no active skill collection the content is left empty.
        if (Singleton<GameDataManager>.Instance.userData.GetStaffActiveSkill() != null)
            UpdateContent();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void  Update()
    {
        base.Update();
    }


    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);

        switch (button.name)
        {
            case "ButtonBack":
                ((MainScene) mainPage).staffSkillDescTooltip.Hide();
                ClosePage(PageTransitionAniType.PlayTogether);
                break;
        }
    }

    /// <summary>
    /// Any scroll movement hides the tooltip so it does not stay over icons that have moved.
    /// </summary>
    public void OnScrollRectChanged(Vector2 pos)
    {
        ((MainScene)mainPage).staffSkillDescTooltip.Hide();
    }

    void UpdateContent()
    {
        foreach (StaffSkillData skillData in Singleton<GameDataManager>.Instance.userData.GetStaffActiveSkill().Values)
        {
            // One square icon per skill, skillIconSize on each side (85 by default), parented
            // without keeping world position so it follows the layout of content.
            IconBase skillIcon = Instantiate(iconBase).GetComponent<IconBase>();
            skillIcon.iconData = skillData;
            skillIcon.SetSize(skillIconSize, skillIconSize);
            skillIcon.transform.SetParent(content, false);
            ((MainScene)mainPage).staffSkillDescTooltip.SetupListener(skillIcon);
        }
    }   
}
