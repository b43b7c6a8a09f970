/*
 * Shows one food-truck sub-mission as an item icon and an "amount/target" counter, and colours the
 * text and its outlines by whether the target is met. A click reports the item itself through
 * onClickCallback. Awake caches the Outline components on the amount text. SetContent therefore
 * has to run after Awake, or SetTextOutlineColor would loop over a null array.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using SolneNo.Localization;
using SolneNo.UI_Page;

public class FoodTruckSubMissionItem : MonoBehaviour
{
    [HideInInspector]
    public int index;

    FoodTruckSubMissionData _subMission;

    public Image imageIcon;
    public Text textAmount;
    public Image completeIcon;

    Outline[] _textOutlineArray;

    public Color completeTextColor;
    public Color completeTextOutlineColor;
    public Color incompleteTextColor;
    public Color incompleteTextOutlineColor;

    public Action<FoodTruckSubMissionItem> onClickCallback;

    public FoodTruckSubMissionData subMission
    {
        get
        {
            return _subMission;
        }
    }

    // Use this for initialization
    void Awake()
    {
        _textOutlineArray = textAmount.GetComponents<Outline>();
    }

    public void SetContent(int index, FoodTruckSubMissionData subMission, int currentAmount)
    {
        this.index = index;
        _subMission = subMission;

        var itemData = Singleton<GameDataManager>.Instance.GetItemDataById(subMission.itemId);
        imageIcon.sprite = itemData.spriteIcon;
        // A sub-mission flagged completed always shows target/target, whatever currentAmount is.
        // For example, a target of 10 with currentAmount 3 shows "10/10".
        if (_subMission.completed)
        {
            textAmount.text = _subMission.amount + "/" + _subMission.amount;
            textAmount.color = completeTextColor;
            SetTextOutlineColor(completeTextOutlineColor);
        }
        else if (currentAmount >= _subMission.amount)
        {
            // If the target is reached but the flag is not set, the text still gets the complete
            // colours but shows the real count, for example "12/10". Only the completed flag turns
            // on completeIcon.
            textAmount.text = currentAmount + "/" + _subMission.amount;
            textAmount.color = completeTextColor;
            SetTextOutlineColor(completeTextOutlineColor);
        }
        else
        {
            textAmount.text = currentAmount + "/" + _subMission.amount;
            textAmount.color = incompleteTextColor;
            SetTextOutlineColor(incompleteTextOutlineColor);
        }
        completeIcon.gameObject.SetActive(subMission.completed);
    }

    void SetTextOutlineColor(Color color)
    {
        foreach (var outline in _textOutlineArray)
        {
            outline.effectColor = color;
        }
    }

    public void OnClick()
    {
        if (onClickCallback != null)
        {
            onClickCallback(this);
        }
    }
}
