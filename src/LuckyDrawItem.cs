/*
 * Displays one lucky draw option: assigning luckyDrawData at once redraws the currency icon and
 * two localized labels built from the price type.
 */
using UnityEngine;
using UnityEngine.UI;
using SolneNo.Localization;

public class LuckyDrawItem : MonoBehaviour
{
    public Image imagePriceType;
    public Text textChineseName;
    public Text textEnglishName;
    public Image imageLineBottom;

    private LuckyDrawData _luckyDrawData;

    public LuckyDrawData luckyDrawData
    {
        get{
            return _luckyDrawData;
        }
        set
        {
            _luckyDrawData = value;
            UpdateContent();
        }
    }
    
    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Uses only priceType from the data; each label fills its localized format string with the
    /// currency's local or English name.
    /// </summary>
    private void UpdateContent()
    {
        imagePriceType.sprite = CurrencyData.GetSpriteByType(_luckyDrawData.priceType);
        textChineseName.text = string.Format(Localization.Get("lblLuckyDrawItem_Chinese"), CurrencyData.GetNameByType(_luckyDrawData.priceType));
        textEnglishName.text = string.Format(Localization.Get("lblLuckyDrawItem_English"), CurrencyData.GetEnglishNameByType(_luckyDrawData.priceType));
    }

    public void OnButtonClick(Button button)
    {

    }
}
