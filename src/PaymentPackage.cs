/*
 * Package version of a shop row that, on top of the base fields, lists the package contents as
 * icons. UpdateContent first runs the base redraw, then empties contentGrid, then instantiates for
 * each entry of data.contentList the prefab matching its gift type: a currency prefab chosen by
 * the currency id, or the cloth prefab. The amount of each entry is written into the
 * PaymentContentUI of its icon.
 */
using UnityEngine;
using SolneNo.Localization;

public class PaymentPackage : PaymentItem
{
    public RectTransform contentGrid;
    public GameObject coinPrefab;
    public GameObject gemPrefab;
    public GameObject goldPrefab;
    public GameObject silverPrefab;
    public GameObject copperPrefab;
    public GameObject clothPrefab;

    /// <summary>
    /// Each call removes the icons already under contentGrid and adds new ones.
    /// </summary>
    public override void UpdateContent()
    {
        if (data == null)
        {
            return;
        }

        base.UpdateContent();

        // Iterates from last to first; Destroy takes effect at the end of the frame, so old icons
        // still sit under contentGrid until then.
        for (int i = contentGrid.childCount - 1; i >= 0; i--)
        {
            GameObject.Destroy(contentGrid.GetChild(i).gameObject);
        }

        foreach (PaymentContent content in data.contentList)
        {
            GameObject contentObject = null;

            if (content.type == GiftData.GiftType.kCurrency)
            {
                // content.id is cast to the currency enum; an id with no matching case gets no
                // icon.
                switch ((CurrencyData.Type)content.id)
                {
                    case CurrencyData.Type.kCoin:
                        {
                            contentObject = GameObject.Instantiate<GameObject>(coinPrefab);
                        }
                        break;
                    case CurrencyData.Type.kRealCoin:
                        {
                            contentObject = GameObject.Instantiate<GameObject>(gemPrefab);
                        }
                        break;
                    case CurrencyData.Type.kCoupon1:
                        {
                            contentObject = GameObject.Instantiate<GameObject>(goldPrefab);
                        }
                        break;
                    case CurrencyData.Type.kCoupon2:
                        {
                            contentObject = GameObject.Instantiate<GameObject>(silverPrefab);
                        }
                        break;
                    case CurrencyData.Type.kCoupon3:
                        {
                            contentObject = GameObject.Instantiate<GameObject>(copperPrefab);
                        }
                        break;
                    default:
                        {
                            contentObject = null;
                        }
                        break;
                }
            }
            else if(content.type == GiftData.GiftType.kCloth)
            {
                contentObject = GameObject.Instantiate<GameObject>(clothPrefab);
            }

            if (contentObject != null)
            {
                contentObject.transform.SetParent(contentGrid);
                contentObject.transform.localScale = Vector3.one;

                PaymentContentUI contentUI = contentObject.GetComponent<PaymentContentUI>();
                if (contentUI != null)
                {
                    // The amount is shown as plain text, e.g. 500 becomes "500".
                    contentUI.amount = content.amount.ToString();
                }
            }
        }
    }
}
