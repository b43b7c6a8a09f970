/*
 * Routes clicks from the edit-mode buttons to the InputController and switches whether some of
 * those buttons can be pressed. Buttons are told apart by their GameObject names: "Drop",
 * "Rotate", "Cancel", "FillAll" and "Store". The button list is gathered once in Awake, so the Set
 * methods do not reach buttons added as children later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;

public class EditButton : MonoBehaviour
{
    public InputController inputController;
    public RectTransform rt;
    private List<Button> btnList = new List<Button>();

    private void Awake()
    {
        if (rt == null)
        {
            rt = transform.GetComponent<RectTransform>();
        }

        btnList = transform.GetComponentsInChildren<Button>().ToList();
    }

    public void EditBtnClick(Button button)
    {
        // The flag is set before the dispatch, even for names that match no case.
        inputController.isClickingButton = true;
        switch (button.name)
        {
            case "Drop":
                inputController.Drop(null);
                break;
            case "Rotate":
                inputController.Rotate();
                break;
            case "Cancel":
                inputController.Cancel(null);
                break;
            case "FillAll":
                inputController.FillAll();
                break;
            case "Store":
                inputController.Store();
                break;
            default:
                // An unmatched name only logs a message.
                Debug.Log("No this button (" + button.name + ").");
                break;
        }
    }

    public void SetRotateButtonActive(bool active)
    {
        foreach (Button btn in btnList)
        {
            if (btn.name == "Rotate")
            {
                // Interactable is written only when it differs from the requested state, and every
                // child button with this name is changed.
                if (btn.interactable != active)
                {
                    btn.interactable = active;
                }
            }
        }
    }

    public void SetFillAllButtonActive(bool active)
    {
        foreach (Button btn in btnList)
        {
            if (btn.name == "FillAll")
            {
                if (btn.interactable != active)
                {
                    btn.interactable = active;
                }
            }
        }
    }

    public void SetStoreButtonActive(bool active)
    {
        foreach (Button btn in btnList)
        {
            if (btn.name == "Store")
            {
                if (btn.interactable != active)
                {
                    btn.interactable = active;
                }
            }
        }
    }
}
