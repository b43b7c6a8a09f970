/*
 * Shows one reward entry of a payment product: assigning data looks up the entry's name and icon
 * by gift type and writes them, plus the amount, into the UI fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPContentItem : MonoBehaviour {

    public Text testItemName;

    public Image imageIconL;

    public Image imageIconS;

    public Text textAmount;

    /// <summary>
    /// Backing field; write through the data property so the UI refreshes.
    /// </summary>
    private PaymentContent _data;
    public PaymentContent data {
        get { return _data; }
        set {
            _data = value;
            UpdateContent();
        }
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Reads data, so it runs from the data setter, and the four Text and Image fields must be
    /// assigned before data is set. A type other than currency, item, decoration or facility leaves
    /// the name empty and both icons null.
    /// </summary>
    private void UpdateContent() {
        string name = string.Empty;
        Sprite spriteIcon = null;

        if (data.type == GiftData.GiftType.kCurrency) {
            CurrencyData.Type curType = (CurrencyData.Type)data.id;
            name = CurrencyData.GetNameByType(curType);
            spriteIcon = CurrencyData.GetSpriteByType(curType);
        } else if (data.type == GiftData.GiftType.kItem) {
            ItemData itemData = GameDataManager.Instance.GetItemDataById(data.id);
            name = itemData.name;
            spriteIcon = itemData.spriteIcon;
        } else if (data.type == GiftData.GiftType.kDecoration) {
            DecorationData decoData = GameDataManager.Instance.GetDecorationDataById(data.id);
            name = decoData.name;
            spriteIcon = decoData.spriteIcon;
        } else if (data.type == GiftData.GiftType.kFacility) {
            FacilityData facilityData = GameDataManager.Instance.GetFacilityDataById(data.id);
            name = facilityData.name;
            spriteIcon = facilityData.spriteIcon;
        }

        testItemName.text = name;
        imageIconL.sprite = spriteIcon;
        imageIconS.sprite = spriteIcon;

        // An amount of 5 shows as x5.
        textAmount.text = "x" + data.amount.ToString();
    }
}
