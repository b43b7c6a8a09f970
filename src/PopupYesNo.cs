/*
 * Fills a confirmation popup's title, message, cost line and currency-change line. Each setter
 * writes its text and turns its element on, so an element appears only after something sets it.
 * Awake fills any unassigned references by looking up fixed child paths under the popup.
 */
using SolneNo.UI_Page;
using SolneNo;
using UnityEngine;
using UnityEngine.UI;

public class PopupYesNo : PopupPage
{
    public Text textTitle;

    /// <summary>
    /// Does nothing when textTitle is null; the message setter has the same guard for textMessage.
    /// </summary>
    public string title
    {
        set
        {
            if(textTitle != null)
            {
                textTitle.text = value;
                textTitle.gameObject.SetActive(true);
            }
        }
    }

    public Text textMessage;

    public string message
    {
        set
        {
            if(textMessage != null)
            {
                textMessage.text = value;
                textMessage.gameObject.SetActive(true);
            }
        }
    }

    public Transform priceContent;
    public Image imagePriceType;
    public Text textPrice;
    private int _price;
    /// <summary>
    /// When the price label or its container is missing, the value is not stored either, so price
    /// keeps its previous value.
    /// </summary>
    public int price
    {
        get { return _price; }
        set
        {
            if(textPrice != null && priceContent != null)
            {
                _price = value;
                textPrice.text = _price.ToString();

                priceContent.gameObject.SetActive(true);
            }
        }
    }


    /// <summary>
    /// One currency icon is applied to both the cost line and the currency-change line; a type with
    /// no sprite leaves both icons as they are.
    /// </summary>
    public CurrencyData.Type priceType
    {
        set
        {
            Sprite icon = CurrencyData.GetSpriteByType(value);
            if (icon != null)
            {
                imagePriceType.sprite = icon;
                imageCurrencyType.sprite = icon;
            }
        }
    }

    public Transform currencyMessage;
    public Image imageCurrencyType;
    public Text textCurrencyBefore;
    public Text textCurrencyAfter;

    /// <summary>
    /// Shows the currency amount before and after, for example 120 and 80; nothing is shown if any
    /// of the three references is missing.
    /// </summary>
    public void SetCurrencyMessage(int before , int after)
    {
        if(textCurrencyBefore != null && textCurrencyAfter != null && currencyMessage != null)
        {
            textCurrencyBefore.text = before.ToString();
            textCurrencyAfter.text = after.ToString();

            currencyMessage.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Each reference already assigned is kept, and only null ones are looked up by child path; if
    /// a path is not found, Find returns null and the GetComponent call on it throws.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if(textTitle == null)
            textTitle = transform.Find("ImageBG/ImageContentBg/TextTitle").GetComponent<Text>();

        if(textMessage == null)
            textMessage = transform.Find("ImageBG/ImageContentBg/TextMessage").GetComponent<Text>();

        if(priceContent == null)
            priceContent = transform.Find("ImageBg/ImageContentBg/CostMessage");

        if(imagePriceType == null)
            imagePriceType = transform.Find("ImageBg/ImageContentBg/CostMessage/ImageIcon").GetComponent<Image>();

        if(textPrice == null)
            textPrice = transform.Find("ImageBg/ImageContentBg/CostMessage/TextAmount").GetComponent<Text>();

        if(currencyMessage == null)
            currencyMessage = transform.Find("ImageBg/ImageContentBg/CurrencyMessage");

        if(imageCurrencyType == null)
            imageCurrencyType = transform.Find("ImageBg/ImageContentBg/CurrencyMessage/ImageIcon").GetComponent<Image>();

        if(textCurrencyBefore == null)
            textCurrencyBefore = transform.Find("ImageBg/ImageContentBg/CurrencyMessage/TextCurrencyBefore").GetComponent<Text>();

        if(textCurrencyAfter == null)
            textCurrencyAfter = transform.Find("ImageBg/ImageContentBg/CurrencyMessage/TextCurrencyAfter").GetComponent<Text>();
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
}
