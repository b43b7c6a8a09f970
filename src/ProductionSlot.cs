/*
 * Drives one production slot's UI: locked, empty, or holding a production job whose countdown runs
 * against the server time. Assigning productionData or isLocked, or calling StartCount or
 * StopCount, redraws the slot through UpdateContent, which picks the child panels to show from the
 * derived status. While counting, Update refreshes the fill, remaining time and instant-complete
 * price each frame and fires doneCallback once when the time runs out. Button clicks are passed
 * out through the callbacks, so the owner decides what unlocking, collecting and instant
 * completion do.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ProductionSlot : MonoBehaviour
{
	public enum Status : int
	{
		Empty,
		Waiting,
		Producing,
		Completed,
		Locked
	}

    /// <summary>
    /// True only between StartCount and either StopCount, a Locked redraw, or the countdown
    /// reaching zero; it is what separates Waiting from Producing.
    /// </summary>
    private bool _startCount = false;

    public Transform unlockContent;
    public Transform productionContent;
    public Transform countDownContent;

    public Text textPrice;
    public Text textWait;
    public Image imageIcon;
    public Image imageCountDown;
    public Image imageInstantCompletePrice;
    public Text textQuantity;
    public Text textInstantCompleteCost;
    public Text textRemainTime;

    /// <summary>
    /// Set by the owner; each callback is null-checked before use, so an unset one makes the
    /// matching click or completion do nothing.
    /// </summary>
    public Action unlockCallback;
    public Action<ProductionSlot> collectCallback;
    public Action doneCallback;
    public Action<ProductionSlot> instantCompleteCallback;

    private ProductionData _productionData = null;

    private bool _isLocked = false;

    /// <summary>
    /// Seconds until collectTime, clamped to 0..duration, or -1 without data; e.g. collectTime
    /// 1000, serverTime 940 and duration 300 give 60, while serverTime 1200 gives 0.
    /// </summary>
    public double remainTime
    {
        get
        {
            if(productionData == null)
            {
                return -1;
            }
            return Mathf.Clamp((float)(productionData.collectTime - Singleton<GameDataManager>.Instance.serverTime), 0, productionData.duration);
        }
    }

    public ProductionData productionData
    {
        get
        {
            return _productionData;
        }
        set
        {
            _productionData = value;
            UpdateContent();
        }
    }

    public bool isLocked
    {
        get
        {
            return _isLocked;
        }
        set
        {
            _isLocked = value;
            UpdateContent();
        }
    }

    public Status status
    {
        get
        {
            // Locked is reported only for a slot without data, so a locked slot that is given data
            // shows as waiting, producing or completed.
            if(_productionData == null)
            {
                if (_isLocked)
                {
                    return Status.Locked;
                }
                return Status.Empty;
            }
            else
            {
                // Completion is checked before _startCount, so a finished job shows Completed even
                // if its countdown was never started.
                if(Singleton<GameDataManager>.Instance.serverTime >= productionData.collectTime)
                {
                    return Status.Completed;
                }
                else if(!_startCount)
                {
                    return Status.Waiting;
                }
                return Status.Producing;
            }
        }
    }

    void Awake()
    {
        if (unlockContent == null)
        {
            unlockContent = transform.Find("UnlockContent");
        }
        if (productionContent == null)
        {
            productionContent = transform.Find("ProductionContent");
        }
        if (countDownContent == null)
        {
            countDownContent = transform.Find("CountDownContent");
        }
        if (textPrice == null)
        {
            textPrice = unlockContent.Find("PriceContent/Text").GetComponent<Text>();
        }
        if (imageIcon == null)
        {
            imageIcon = transform.Find("ProductionContent/ImageIcon").GetComponent<Image>();
        }
        if (imageCountDown == null)
        {
            imageCountDown = transform.Find("CountDownContent/ImageCountDown").GetComponent<Image>();
        }
        if(textQuantity == null)
        {
            textQuantity = transform.Find("ProductionContent/TextQuantity").GetComponent<Text>();
        }
        if(imageInstantCompletePrice == null)
        {
            imageInstantCompletePrice = transform.Find("CountDownContent/ImageInstantBg").GetComponent<Image>();
        }
        if(textInstantCompleteCost == null)
        {
            textInstantCompleteCost = imageInstantCompletePrice.transform.Find("InstantContent/TextInstant").GetComponent<Text>();
        }
        if (textRemainTime == null)
        {
            textRemainTime = transform.Find("CountDownContent/TextCountDown").GetComponent<Text>();
        }
        if (textWait == null)
        {
            textWait = transform.Find("CountDownContent/TextWaiting").GetComponent<Text>();
        }
        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    // Use this for initialization
    void Start ()
    {
	    
	}

    // Update is called once per frame
    void Update ()
    {
        if (_startCount)
        {
            double remainTime = this.remainTime;
            if (remainTime > 0)
            {
                // The fill shrinks from 1 to 0 as remainTime falls; e.g. 150 of 300 seconds left
                // gives 0.5.
                imageCountDown.fillAmount = (float)remainTime / productionData.duration;
                // The seconds become a DateTime counted from tick zero just for formatting: 3725
                // seconds shows 01:02:05 and 125 seconds shows 02:05.
                textRemainTime.text = new DateTime(TimeSpan.FromSeconds(remainTime).Ticks).ToString(remainTime >= 3600 ? "HH:mm:ss" : "mm:ss");
                // One price unit per started 300 seconds, so 301 seconds costs 2; a result of zero
                // or less still shows 1.
                int price = Mathf.CeilToInt((float)remainTime / 300.0f);
                textInstantCompleteCost.text = price > 0 ? price.ToString() : "1";
            }
            else
            {
                // Clearing _startCount first makes this branch run only once, so doneCallback
                // fires a single time per countdown.
                _startCount = false;
                imageCountDown.fillAmount = 0;
                countDownContent.gameObject.SetActive(false);

                if(doneCallback != null)
                {
                    doneCallback();
                }
            }
        }
    }

    private void UpdateContent()
    {
        // Unity's overloaded equality makes this true once the component is destroyed, so setters
        // called on a destroyed slot return without touching its children.
        if(this == null || gameObject == null)
        {
            return;
        }
        switch(status)
        {
            case Status.Locked:
                unlockContent.gameObject.SetActive(true);
                productionContent.gameObject.SetActive(false);
                // Locked also stops any running countdown, so Update stops refreshing this slot.
                imageCountDown.fillAmount = 1;
                _startCount = false;
                countDownContent.gameObject.SetActive(false);
                break;
            case Status.Empty:
                unlockContent.gameObject.SetActive(false);
                imageCountDown.fillAmount = 0;
                productionContent.gameObject.SetActive(false);
                countDownContent.gameObject.SetActive(false);
                break;
            case Status.Waiting:
            case Status.Producing:
            case Status.Completed:
                unlockContent.gameObject.SetActive(false);
                productionContent.gameObject.SetActive(true);

                // Icon and quantity come from the item table by itemId and are shown in each state
                // that has data.
                ItemData item = Singleton<GameDataManager>.Instance.GetItemDataById(productionData.itemId);
                imageIcon.sprite = item.spriteIcon;
                textQuantity.text = productionData.amount.ToString();

                if(status == Status.Waiting)
                {
                    textWait.gameObject.SetActive(true);
                    textRemainTime.gameObject.SetActive(false);
                    countDownContent.gameObject.SetActive(true);
                    // A waiting job shows a full dial and the waiting text; its cost is still
                    // written, but the price badge stays hidden.
                    imageInstantCompletePrice.gameObject.SetActive(false);
                    imageCountDown.fillAmount = 1;
                    int price = Mathf.CeilToInt((float)remainTime / 300.0f);
                    textInstantCompleteCost.text = price > 0 ? price.ToString() : "1";
                }
                else if (status == Status.Producing)
                {
                    textWait.gameObject.SetActive(false);
                    textRemainTime.gameObject.SetActive(true);
                    countDownContent.gameObject.SetActive(true);
                    imageInstantCompletePrice.gameObject.SetActive(true);
                    textRemainTime.text = new DateTime(TimeSpan.FromSeconds(remainTime).Ticks).ToString(remainTime >= 3600 ? "HH:mm:ss" : "mm:ss");
                    imageCountDown.fillAmount = (float)remainTime / productionData.duration;
                    int price = Mathf.CeilToInt((float)remainTime / 300.0f);
                    textInstantCompleteCost.text = price > 0 ? price.ToString() : "1";
                }
                else if (status == Status.Completed)
                {
                    countDownContent.gameObject.SetActive(false);
                    imageCountDown.fillAmount = 0;
                }
                break;
        }
    }

    public void StartCount()
    {
        _startCount = true;
        UpdateContent();
    }

    public void StopCount()
    {
        _startCount = false;
        UpdateContent();
    }

    /// <summary>
    /// Hides the countdown without changing _startCount or status; the next UpdateContent redraws
    /// from status again.
    /// </summary>
    public void Done()
    {
        imageCountDown.fillAmount = 0;
        countDownContent.gameObject.SetActive(false);
    }

    public void OnButtonClick(Button button)
    {
        // Routing is by substring of the button name, so a button whose name contains Unlock takes
        // this branch even if it also contains Production.
        if(button.name.Contains("Unlock"))
        {
            if(unlockCallback != null)
            {
                unlockCallback();
            }
        }
        else if(button.name.Contains("Production"))
        {
            // Any status other than Completed, Empty included, goes to the instant-complete
            // callback.
            if(status == Status.Completed)
            {
                if(collectCallback != null)
                {
                    collectCallback(this);
                }
            }
            else
            {
                if (instantCompleteCallback != null)
                {
                    instantCompleteCallback(this);
                }
            }
        }
    }
}
