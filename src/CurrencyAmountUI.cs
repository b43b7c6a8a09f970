using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An icon with an amount beside it: a price, a shop score, an inventory count or a reward.
/// Coin, real coin and friend point take their sprites from CurrencyData; the other kinds use the
/// sprites set on the prefab.
/// </summary>
public class CurrencyAmountUI : MonoBehaviour
{
    public enum UICurrencyType
    {
        Coin,
        RealCoin,
        FriendPoint,
        ShopScore1,
        ShopScore2,
        Inventory
    }

    public Image currencyImage;
    public Text amountText;
    public Sprite shopScore1Sprite;
    public Sprite shopScore2Sprite;
    public Sprite inventorySprite;

    private int _amount;
    public int amount { get { return _amount; } }

    void Awake()
    {
        if (currencyImage == null) currencyImage = transform.Find("ImageCurrency").GetComponent<Image>();
        if (amountText == null) amountText = transform.Find("TextAmount").GetComponent<Text>();
    }

    public void SetContent(UICurrencyType type, int amount)
    {
        _amount = amount;
        currencyImage.sprite = GetSprite(type);
        amountText.text = amount.ToString("N0");
    }

    /// <summary>
    /// Shows a reward's own sprite and amount; a null reward shows nothing.
    /// </summary>
    public void SetRewardData(RewardData rewardData)
    {
        if (rewardData == null)
        {
            gameObject.SetActive(false);
            return;
        }
        _amount = rewardData.amount;
        currencyImage.sprite = rewardData.GetSprite();
        amountText.text = rewardData.amount.ToString("N0");
    }

    private Sprite GetSprite(UICurrencyType type)
    {
        switch (type)
        {
            case UICurrencyType.RealCoin:
                return CurrencyData.GetSpriteByType(CurrencyData.Type.kRealCoin);
            case UICurrencyType.FriendPoint:
                return CurrencyData.GetSpriteByType(CurrencyData.Type.kFriendPoint);
            case UICurrencyType.ShopScore1:
                return shopScore1Sprite;
            case UICurrencyType.ShopScore2:
                return shopScore2Sprite;
            case UICurrencyType.Inventory:
                return inventorySprite;
            default:
                return CurrencyData.GetSpriteByType(CurrencyData.Type.kCoin);
        }
    }
}
