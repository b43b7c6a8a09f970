/*
 * Fills a popup with icons for the items the user data returns for the current sub-mission's
 * amount, and lets the player pick one of them. Assigning subMissionData starts a coroutine. If
 * the user data returns any items, the coroutine shows the food container and spawns one icon per
 * item under content; if it returns none, it shows the text container instead. Each icon's click
 * goes to IconBaseOnClick, which keeps a single selection in _iconBase and enables the confirm
 * button.
 */
using System.Collections;
using System.Collections.Generic;
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.UI;
using HighlightingSystem;

public class PopupSubMissionStar : PopupPage
{
    public GameObject iconBaseGO;
    public Transform content;
    public Transform foodContent;
    public Transform textContent;

    public Button btnConfirm;

    private IconBase _iconBase;

    private FoodTruckSubMissionData _subMissionData;
    /// <summary>
    /// Only a non-null value is stored and triggers a rebuild; assigning null is ignored and the
    /// previous data stays.
    /// </summary>
    public FoodTruckSubMissionData subMissionData
    {
        set
        {
            if(value != null)
            {
                _subMissionData = value;
                StartCoroutine(UpdateContent());
            }
        }
    }

    /// <summary>
    /// Returns the icon the player last picked, or null before any icon has been clicked.
    /// </summary>
    public IconBase iconBase
    {
        get
        {
            if(_iconBase != null)
                return _iconBase;
            return null;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
    }

    private IEnumerator UpdateContent()
    {
        // 食物
        List<ItemInstanceData> listItemInstance = GameDataManager.Instance.userData.GetItemInstanceListBySubMissionRequirement(0, _subMissionData.amount);
        // Exactly one of the two containers is visible: the icon list when there is at least one
        // item, the text otherwise.
        foodContent.gameObject.SetActive(listItemInstance.Count > 0);
        textContent.gameObject.SetActive(listItemInstance.Count <= 0);
        for(int i = 0; i < listItemInstance.Count; ++i)
        {
            ItemInstanceData itemInstance = listItemInstance[i];
            GameObject item = Instantiate(iconBaseGO);
            IconBase iconBase = item.GetComponent<IconBase>();

            ItemData itemData = itemInstance.item;
            iconBase.iconData = itemData;
            // Shows the item's held amount against the amount the sub-mission asks for.
            iconBase.SetAmount(itemInstance.amount, _subMissionData.amount);
            iconBase.clickCallback = IconBaseOnClick;
            iconBase.transform.SetParent(content, false);

            // The current main page is cast to MainScene so the icon can be registered for
            // tooltips; the cast throws if a different page type is current.
            MainScene main = (MainScene)PageManager.Instance.currMainPage;
            main.RegistItemDataTooltip(iconBase);
        }
        yield return 0;
    }

    private void IconBaseOnClick(IconBase iconBase)
    {
        // Clicking the icon that is already selected does nothing. Otherwise the old selection is
        // cleared before the new one is marked, so at most one icon shows as selected.
        if(_iconBase == iconBase)
            return;
        if(_iconBase != null)
            _iconBase.selected = false;
        _iconBase = iconBase;
        _iconBase.selected = true;

        btnConfirm.interactable = true;
    }

    public override void FadeOut(float duration)
    {
        base.FadeOut(duration);
    }
}
