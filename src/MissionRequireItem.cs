/*
 * Displays one mission requirement: an item icon with a tooltip hook and a row of five marks
 * showing how many of the required units the player has. Awake caches the five mark images and
 * pairs each position with its own white and grey sprite, all keyed 1 to 5, so UpdateContent can
 * look up image and sprite by the same index. Awake must therefore run before UpdateContent is
 * called. Start resets rotation and scale so the item sits upright when placed under a layout
 * parent.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Dorretra.Network;
using SimpleJSON;
using SolneNo;
using SolneNo.UI_Page;

public class MissionRequireItem : MonoBehaviour
{
    public Sprite whiteSprite1;
    public Sprite whiteSprite2;
    public Sprite whiteSprite3;
    public Sprite whiteSprite4;
    public Sprite whiteSprite5;
    public Sprite greySprite1;
    public Sprite greySprite2;
    public Sprite greySprite3;
    public Sprite greySprite4;
    public Sprite greySprite5;

    private Image _imageIcon;
    /// <summary>
    /// Keys 1-5 match the child names Image1-Image5; if a child is missing from the prefab, Find
    /// returns null and Awake throws at GetComponent.
    /// </summary>
    private Dictionary<int, Image> _dicImage = new Dictionary<int, Image>();
    private Dictionary<int, Sprite> _dicWhiteSprite = new Dictionary<int, Sprite>();
    private Dictionary<int, Sprite> _dicGreySprite = new Dictionary<int, Sprite>();
    private List<Image> _listImage = new List<Image>();

    void Awake()
    {
        _dicImage.Add(1, transform.Find("Image1").GetComponent<Image>());
        _dicImage.Add(2, transform.Find("Image2").GetComponent<Image>());
        _dicImage.Add(3, transform.Find("Image3").GetComponent<Image>());
        _dicImage.Add(4, transform.Find("Image4").GetComponent<Image>());
        _dicImage.Add(5, transform.Find("Image5").GetComponent<Image>());

        _dicWhiteSprite.Add(1, whiteSprite1);
        _dicWhiteSprite.Add(2, whiteSprite2);
        _dicWhiteSprite.Add(3, whiteSprite3);
        _dicWhiteSprite.Add(4, whiteSprite4);
        _dicWhiteSprite.Add(5, whiteSprite5);

        _dicGreySprite.Add(1, greySprite1);
        _dicGreySprite.Add(2, greySprite2);
        _dicGreySprite.Add(3, greySprite3);
        _dicGreySprite.Add(4, greySprite4);
        _dicGreySprite.Add(5, greySprite5);

        _imageIcon = transform.Find("ImageIcon").GetComponent<Image>();
    }

    // Use this for initialization
    void Start()
    {
        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Marks above requireAmount are hidden and marks within it are shown, so this item can be
    /// reused with any requirement. Example: requireAmount 3, amount 2 shows marks 1-2 tinted,
    /// 3 grey, 4-5 hidden.
    /// </summary>
    public void UpdateContent(int id, int requireAmount, int amount, Color color)
    {
        _imageIcon.sprite = Singleton<GameDataManager>.Instance.GetItemDataById(id).spriteIcon;
        // The trigger is reused across calls and its entries are cleared first, so repeated
        // UpdateContent calls on the same item don't stack tooltip handlers.
        var trigger = _imageIcon.GetComponent<EventTrigger>();
        if (trigger == null)
        {
            trigger = _imageIcon.gameObject.AddComponent<EventTrigger>();
        }
        trigger.triggers.Clear();
        ((MainScene)Singleton<PageManager>.Instance.currMainPage).RegistItemDataTooltip(trigger, id);

        // Visibility and sprite are decided separately: a mark past requireAmount is hidden but
        // still gets its sprite, and a requireAmount above 5 shows all five marks.
        for (int i = 1; i <= 5; i++)
        {
            if (i > requireAmount)
            {
                _dicImage[i].gameObject.SetActive(false);
            }
            else
            {
                _dicImage[i].gameObject.SetActive(true);
            }

            // Owned marks take the white sprite tinted with the caller's color; the rest use the
            // grey sprite with Color.white, which leaves it untinted.
            if (amount >= i)
            {
                _dicImage[i].sprite = _dicWhiteSprite[i];
                _dicImage[i].color = color;
            }
            else
            {
                _dicImage[i].sprite = _dicGreySprite[i];
                _dicImage[i].color = Color.white;
            }
        }
    }

    public void UpdateColor(Color color)
    {
        foreach(Image img in _listImage)
        {
            img.color = color;
        }
    }
}
