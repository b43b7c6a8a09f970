/*
 * Icon and amount label for one piece of a payment package; both properties only write into their
 * linked UI element and do nothing when that element is not assigned.
 */
using UnityEngine;

using UnityEngine.UI;

public class PaymentContentUI : MonoBehaviour
{
    public Text amountText;
    public Image iconImage;

    public string amount
    {
        set
        {
            if (amountText != null)
            {
                amountText.text = value;
            }
        }
    }

    public Sprite iconSprite
    {
        set
        {
            if (iconImage != null)
            {
                iconImage.sprite = value;
            }
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
