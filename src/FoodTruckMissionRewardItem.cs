/*
 * Reward widget that shows an icon and an amount. SetAmount writes the count with an x prefix, so
 * 3 shows x3, and one SetIcon overload also sets the icon's preferred layout size.
 */
using UnityEngine;
using UnityEngine.UI;

public class FoodTruckMissionRewardItem : MonoBehaviour
{
    public Image imageIcon;
    public LayoutElement iconLayout;
    public Text textAmount;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetIcon(Sprite sprite)
    {
        imageIcon.sprite = sprite;
    }

    public void SetIcon(Sprite sprite, float width, float height)
    {
        imageIcon.sprite = sprite;
        iconLayout.preferredWidth = width;
        iconLayout.preferredHeight = height;
    }

    public void SetAmount(int amount)
    {
        textAmount.text = "x" + amount.ToString();
    }
}
