/*
 * Plays the combine result animation as an overlay. SetResult chooses the slot row and animation
 * for the result grade and fills the slots with the consumed staff, while Start hooks the
 * animation event and loops a blinking hint. Once the animation reports "combine", a click closes
 * the overlay, raising animFinishCallback and destroying it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StaffCombineResultItem : MonoBehaviour
{
    public Image imageSpecialCharacter;

    public SimpleStaffItem resultStaffItem;

    /// <summary>
    /// Slot rows for the consumed staff, one per combine step; each needs at least as many slots as
    /// that step consumes (10, 7, 5 and 3 for A, B, C and D inputs).
    /// </summary>
    public List<SimpleStaffItem> listAtoS = new List<SimpleStaffItem>();
    public List<SimpleStaffItem> listBtoA = new List<SimpleStaffItem>();
    public List<SimpleStaffItem> listCtoB = new List<SimpleStaffItem>();
    public List<SimpleStaffItem> listDtoC = new List<SimpleStaffItem>();

    public Text textClickAnyWhere;

    public Animator animator;

    public AnimationCallback combineAnimationCallback;

    /// <summary>
    /// Set only by the "combine" animation event; until then clicks are ignored.
    /// </summary>
    private bool canClose = false;

    public Action animFinishCallback;

    // Use this for initialization
    private void Awake()
    {
    }

    private void Start()
    {
        combineAnimationCallback.eventCallback = OnAnimationCallback;

        // Fades the hint out over 0.5s and back in over 0.5s with a 0.2s delay, repeating forever
        // since -1 means endless loops.
        DOTween.Sequence()
            .Append(textClickAnyWhere.DOFade(0.0f, 0.5f))
            .Append(textClickAnyWhere.DOFade(1.0f, 0.5f))
            .SetDelay(0.2f)
            .SetLoops(-1);
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void SetResult(StaffInstanceData data, List<int> selectedStaffIds)
    {
        StaffData staff = GameDataManager.Instance.GetStaffDataById(data.staff.id);

        List<SimpleStaffItem> listSelectedStaffItem = new List<SimpleStaffItem>();

        // Only S and A results show the large illustration; B and C results just play their
        // animation.
        switch (data.staff.grade)
        {
            case StaffData.Grade.kS:
                listSelectedStaffItem = listAtoS;
                imageSpecialCharacter.sprite = staff.GetIllustSprite();
                animator.Play("combine_AtoS");
                break;
            case StaffData.Grade.kA:
                listSelectedStaffItem = listBtoA;
                imageSpecialCharacter.sprite = staff.GetIllustSprite();
                animator.Play("combine_BtoA");
                break;
            case StaffData.Grade.kB:
                listSelectedStaffItem = listCtoB;
                animator.Play("combine_CtoB");
                break;
            case StaffData.Grade.kC:
                listSelectedStaffItem = listDtoC;
                animator.Play("combine_DtoC");
                break;
        }

        // Slot i gets the i-th consumed staff, so the chosen row must hold at least
        // selectedStaffIds.Count slots.
        for (int i = 0; i < selectedStaffIds.Count; ++i)
        {
            StaffData selectedStaff = GameDataManager.Instance.GetStaffDataById(selectedStaffIds[i]);
            listSelectedStaffItem[i].staffData = selectedStaff;
        }

        resultStaffItem.staffData = staff;

        DessertAudio.Instance.PlaySound("sound_29", 1f, false, true, null);
    }

    public void OnButtonClick()
    {
        if (!canClose)
            return;

        // The callback runs before the overlay is destroyed.
        if (animFinishCallback != null)
            animFinishCallback();

        Destroy(gameObject);
    }

    public void OnAnimationCallback(string s, GameObject gameObject)
    {
        if (s == "combine")
        {
            canClose = true;
            textClickAnyWhere.gameObject.SetActive(true);
        }
    }
}
