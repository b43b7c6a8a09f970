using SolneNo.Localization;
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Food street reward dialog.
/// </summary>
public class PopupFoodStreetReward : PopupPage
{
    public Transform rewardContent;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void UpdateContent()
    {
    }

    public override void ButtonClick(Button button)
    {
        base.ButtonClick(button);

        // The listener is told about every button before Confirm closes the dialog.
        if (popupResultButton != null)
        {
            popupResultButton(this, button);
        }

        if (button.name == "ButtonConfirm")
        {
            FadeOut();
        }
    }
}
