using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The menu book: one icon per recipe, in menu level then id order, named after the recipe and
/// showing the dish it makes. Tapping an icon goes to the BookPage that holds the book.
/// </summary>
public class Book : MonoBehaviour
{
    public GameObject iconBaseGO;
    public Transform content;

    private List<IconBase> _listIcon = new List<IconBase>();
    private bool _built;

    void Start()
    {
        BuildIcons();
    }

    private void BuildIcons()
    {
        if (_built)
        {
            return;
        }
        _built = true;

        List<RecipeData> recipes = Singleton<GameDataManager>.Instance.GetRecipeData();
        if (recipes == null)
        {
            return;
        }

        BookPage bookPage = GetComponentInParent<BookPage>();
        foreach (RecipeData recipeData in recipes.OrderBy(r => r.menuLv).ThenBy(r => r.id))
        {
            IconBase iconBase = Instantiate(iconBaseGO).GetComponent<IconBase>();
            iconBase.iconData = Singleton<GameDataManager>.Instance.GetItemDataById(recipeData.produceItemId);
            iconBase.SetName(recipeData.name);
            if (bookPage != null)
            {
                iconBase.clickCallback = bookPage.OnMenuClickback;
            }
            iconBase.transform.SetParent(content, false);
            _listIcon.Add(iconBase);
        }
    }

    /// <summary>
    /// Registers the item tooltip on every icon; only the player's own café has the tooltip, so in
    /// a friend's café this does nothing.
    /// </summary>
    public void SetupItemsTooltip()
    {
        BuildIcons();
        MainScene mainScene = Singleton<SolneNo.UI_Page.PageManager>.Instance.currMainPage as MainScene;
        if (mainScene == null)
        {
            return;
        }
        foreach (IconBase iconBase in _listIcon)
        {
            mainScene.RegistItemDataTooltip(iconBase);
        }
    }
}
