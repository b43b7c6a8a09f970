/*
 * Lets the player request a multiple, 1 to 5, of a recipe's produce amount. On request, callback
 * receives the produced item id and the total amount. Assigning a non-null recipeData redraws the
 * name and icon, then the amount text and button states. Presses arrive through the public
 * OnButtonClick, not the ButtonClick override. requestFactor is kept when a new recipe is
 * assigned.
 */
using SolneNo.Localization;
using SolneNo.UI_Page;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PopupFriendMissionRequest : PopupPage
{
    public Text textName;
    public Text textAmount;
    public Image imageIcon;

    public Button buttonMinus;
    public Button buttonPlus;

    private RecipeData _recipeData;
    public RecipeData recipeData
    {
        get
        {
            return _recipeData;
        }
        set
        {
            if (value != null)
            {
                _recipeData = value;
                UpdateContent();
            }
        }
    }

    private int requestFactor = 1;

    /// <summary>
    /// Receives (produceItemId, produceAmount × requestFactor); for example, produce amount 3 at
    /// factor 4 gives 12.
    /// </summary>
    public Action<int, int> callback;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void UpdateContent()
    {
        base.UpdateContent();

        textName.text = _recipeData.name;
        imageIcon.sprite = _recipeData.produceItem.spriteIcon;

        UpdateAmountContent();
    }

    public void OnButtonClick(Button button)
    {
        switch (button.name)
        {
            case "ButtonItemMinus":
                // The factor stays between 1 and 5, matching the interactable states set in
                // UpdateAmountContent.
                if (requestFactor > 1)
                {
                    requestFactor--;
                }
                UpdateAmountContent();
                break;
            case "ButtonItemPlus":
                if (requestFactor < 5)
                {
                    requestFactor++;
                }
                UpdateAmountContent();
                break;
            case "ButtonRequest":

                // The popup is not closed here; the callback decides what happens next.
                if (callback != null)
                {
                    callback(_recipeData.produceItemId, _recipeData.produceAmount * requestFactor);
                }

                break;
        }
    }

    private void UpdateAmountContent()
    {
        textAmount.text = (_recipeData.produceAmount * requestFactor).ToString();

        buttonMinus.interactable = requestFactor > 1;
        buttonPlus.interactable = requestFactor < 5;
    }
}
