/*
 * Displays one staff instance as a card with icon, grade sprite, name and level, and forwards
 * clicks to callback. Its selection and active states are write-only flags that only swap images.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StaffItem : MonoBehaviour
{
    public Sprite selectedSprite;
    public Sprite normalSprite;

    public Image imageIcon;
    public Image imageGrade;
    public Image imageActive;

    public Image imageContentBg;
    public Image imageSelected;

    public Text textName;
    public Text textLevel;

    private StaffInstanceData _staffInstnaceData;

    public Action<StaffItem> callback;

    public StaffInstanceData staffInstnaceData
    {
        get { return _staffInstnaceData; }
        set
        {
            // A null value is ignored, leaving the card showing the previous staff.
            if (value != null)
            {
                _staffInstnaceData = value;
                UpdateContent();
            }
        }
    }

    public bool active
    {
        set { imageActive.gameObject.SetActive(value); }
    }

    public bool selected
    {
        set
        {
            // Selection swaps the background sprite and shows the checkmark image together.
            imageContentBg.sprite = value ? selectedSprite : normalSprite;
            imageSelected.gameObject.SetActive(value);
        }
    }

    // Use this for initialization
    private void Start()
    {
        imageSelected.gameObject.SetActive(false);
    }

    // Update is called once per frame
    private void Update()
    {
    }

    void UpdateContent()
    {
        StaffData staffData = _staffInstnaceData.staff;

        imageIcon.sprite = staffData.spriteIcon;
        imageGrade.sprite = staffData.GetGradeSprite();
        textName.text = staffData.name;
        textLevel.text = _staffInstnaceData.level.ToString();
    }

    /// <summary>
    /// Does nothing until a callback is assigned.
    /// </summary>
    public void OnClick()
    {
        if (callback != null)
        {
            callback(this);
        }
    }
}
