/*
 * Drives one supplier production slot in the UI, deriving a five-way status from the assigned
 * production record, the lock flags and the game's server time. Each setter for canUnlock,
 * isLocked and productionData re-runs UpdateContent, which switches the child panels on or off for
 * the current status and arms the countdown. Update then ticks that countdown every frame, raises
 * doneCallback once when it reaches zero, and loops a fade pulse on the finish light while it is
 * shown. Button clicks are routed by status to the collect, instant-complete or unlock callbacks,
 * which the owner of the slot assigns.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class SupplierBuySlotItem : MonoBehaviour
{
    public enum Status
    {
        Empty,
        Producing,
        Completed,
        Locked,
        CanUnlock
    }

    /// <summary>
    /// Slot position, used to find the matching supplier instance for the doubling flag and to look
    /// up the unlock price.
    /// </summary>
    public int index;

    private bool _canUnlock;
    private bool _isLocked;
    private ProductionData _productionData;

    /// <summary>
    /// True while Update should refresh the countdown text and slider; cleared once the timer
    /// reaches zero so doneCallback fires only once per run.
    /// </summary>
    private bool _startCount;

    public bool canUnlock
    {
        get
        {
            return _canUnlock;
        }
        set
        {
            _canUnlock = value;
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

    /// <summary>
    /// Seconds left until collectTime, clamped to 0..duration and computed in float; returns -1
    /// when no production is assigned. Example: collectTime 1000, serverTime 940, duration 120
    /// gives 60.
    /// </summary>
    public double remainTime
    {
        get
        {
            if (productionData == null) return -1.0;

            return Mathf.Clamp((float)(productionData.collectTime - Singleton<GameDataManager>.Instance.serverTime), 0, (float)productionData.duration);
        }
    }

    /// <summary>
    /// canUnlock is tested before isLocked, so a slot with both flags set reports CanUnlock. With a
    /// production assigned, the slot is Completed as soon as serverTime reaches collectTime.
    /// </summary>
    public Status status
    {
        get
        {
            if (_productionData == null)
            {
                if (canUnlock)
                {
                    return Status.CanUnlock;
                }
                else if (isLocked)
                {
                    return Status.Locked;
                }
                else
                {
                    return Status.Empty;
                }
            }
            else
            {
                if (Singleton<GameDataManager>.Instance.serverTime >= productionData.collectTime)
                {
                    return Status.Completed;
                }
                else
                {
                    return Status.Producing;
                }
            }
        }
    }


    public Transform producingContent;
    public Transform lockContent;
    public Transform unlockContent;
    public Image imageIcon;
    public Text textAmount;
    public Transform countDownContent;
    public Text textCountDownTime;
    public Text textUnlockPrice;
    public Image imageLock;
    public Image imageFinishLight;
    public Slider sliderCountDownTime;

    public Action doneCallback;
    public Action<SupplierBuySlotItem> collectCallback;
    public Action<SupplierBuySlotItem> instantCompleteCallback;
    public Action unlockCallback;

    private void Awake()
    {
        // Fills any reference left unset in the inspector by searching child paths. The order
        // matters because later lookups start from earlier results. imageLock has no fallback
        // here, so it must be assigned in the inspector before UpdateContent reaches a locked
        // status.
        if (producingContent == null) producingContent = transform.Find("ProducingContent");
        if (lockContent == null) lockContent = transform.Find("LockContent");
        if (unlockContent == null) unlockContent = lockContent.transform.Find("UnlockContent");
        if (imageIcon == null) imageIcon = producingContent.transform.Find("ImageIcon").GetComponent<Image>();
        if (textAmount == null) textAmount = imageIcon.transform.Find("TextAmount").GetComponent<Text>();
        if (countDownContent == null) countDownContent = producingContent.transform.Find("SliderCountDownTime");
        if (textCountDownTime == null) textCountDownTime = countDownContent.transform.Find("TextCountDownTime").GetComponent<Text>();
        if (textUnlockPrice == null) textUnlockPrice = unlockContent.Find("ImageBg/TextUnlockPrice").GetComponent<Text>();
        if (imageFinishLight == null) imageFinishLight = producingContent.transform.Find("ImageFinsihLight").GetComponent<Image>();
        if (sliderCountDownTime == null) sliderCountDownTime = countDownContent.GetComponent<Slider>();

        ((RectTransform)transform).localRotation = Quaternion.identity;
        ((RectTransform)transform).localScale = Vector3.one;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // During tutorial step 2 the whole frame is skipped, so the countdown and the pulse both
        // freeze.
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 2) return;
        if (_startCount)
        {
            double r = remainTime;
            if (r > 0)
            {
                // Builds a DateTime from the remaining ticks only to format it. Example: r = 3725
                // gives "01:02:05", while r = 125 gives "02:05". The slider runs from 1 down to 0,
                // so 60 of 120 seconds gives 0.5.
                textCountDownTime.text = new System.DateTime(System.TimeSpan.FromSeconds(r).Ticks).ToString(r >= 3600 ? "HH:mm:ss" : "mm:ss");
                sliderCountDownTime.value = (float)r / productionData.duration;
            }
            else
            {
                // This branch is also taken when productionData is null, because remainTime then
                // returns -1.
                _startCount = false;

                countDownContent.gameObject.SetActive(false);
                imageFinishLight.gameObject.SetActive(true);

                if (doneCallback != null) doneCallback();
            }
        }

        // Starts a new cycle only when no cycle is running. The sequence sets isAnim itself and
        // then fades the light out over 1 s, back in over 1 s, and waits 0.5 s before clearing
        // isAnim. The next frame then begins another 2.5 s cycle.
        if (imageFinishLight.gameObject.activeSelf && !isAnim)
        {
            Sequence s = DOTween.Sequence();
            s.AppendCallback(
                () =>
                {
                    isAnim = true;
                }
                );
            s.Append(imageFinishLight.DOFade(0, 1));
            s.Append(imageFinishLight.DOFade(1, 1));
            s.AppendInterval(0.5f);
            s.AppendCallback(
                () =>
                {
                    isAnim = false;
                }
            );
            s.Play();
        }
    }

    private bool isAnim = false;

    private void UpdateContent()
    {
        // Guards against calls on a destroyed component, using Unity's overloaded null comparison.
        if (this == null || gameObject == null) return;

        switch (status)
        {
            // An empty slot keeps the producing panel visible but hides the icon, timer and light,
            // which leaves a blank frame.
            case Status.Empty:
                {
                    _startCount = false;
                    producingContent.gameObject.SetActive(true);
                    imageIcon.gameObject.SetActive(false);
                    countDownContent.gameObject.SetActive(false);
                    imageFinishLight.gameObject.SetActive(false);
                    lockContent.gameObject.SetActive(false);
                    unlockContent.gameObject.SetActive(false);
                }
                break;
            case Status.Producing:
            case Status.Completed:
                {
                    producingContent.gameObject.SetActive(true);
                    imageIcon.gameObject.SetActive(true);
                    lockContent.gameObject.SetActive(false);
                    unlockContent.gameObject.SetActive(false);

                    ItemData idata = Singleton<GameDataManager>.Instance.GetItemDataById(productionData.itemId);
                    imageIcon.sprite = idata.spriteIcon;
                    var amount = productionData.amount;
                    // The displayed amount doubles when the supplier instance with this slot's
                    // index has itemDouble set. Example: a production amount of 3 shows "x6". The
                    // stored production amount is left unchanged.
                    var supplierData = Singleton<GameDataManager>.Instance.userData.listSupplierInstance.Find(si => si.index == index);
                    if (supplierData != null)
                    {
                        amount = supplierData.itemDouble ? productionData.amount * 2 : productionData.amount;
                    }
                    textAmount.text = "x" + (amount).ToString();

                    imageFinishLight.gameObject.SetActive(false);

                    // status is read again here because serverTime may have moved since the switch
                    // was evaluated.
                    if (status == Status.Producing)
                    {
                        countDownContent.gameObject.SetActive(true);
                        textCountDownTime.text = new System.DateTime(System.TimeSpan.FromSeconds(remainTime).Ticks).ToString(remainTime >= 3600 ? "HH:mm:ss" : "mm:ss");
                        if (remainTime > 0)
                        {
                            sliderCountDownTime.value = (float)remainTime / productionData.duration;

                            // Counting is armed only when time remains; Update then takes over the
                            // text and slider.
                            _startCount = true;
                        }
                        else
                        {
                            if (Singleton<GameDataManager>.Instance.serverTime >= productionData.collectTime)
                            {
                                sliderCountDownTime.value = 0;
                                _startCount = false;
                            }
                        }
                    }
                    else if (status == Status.Completed)
                    {
                        countDownContent.gameObject.SetActive(false);
                        imageFinishLight.gameObject.SetActive(true);
                    }
                }
                break;

            case Status.Locked:
            case Status.CanUnlock:
                {
                    _startCount = false;
                    lockContent.gameObject.SetActive(true);
                    // The padlock image is shown only for Locked. For CanUnlock, the unlock panel
                    // with its price shows instead.
                    imageLock.gameObject.SetActive(status == Status.Locked);
                    producingContent.gameObject.SetActive(false);
                    imageIcon.gameObject.SetActive(false);
                    countDownContent.gameObject.SetActive(false);
                    imageFinishLight.gameObject.SetActive(false);
                    if (status == Status.CanUnlock)
                    {
                        unlockContent.gameObject.SetActive(true);
                        textUnlockPrice.text = Singleton<GameDataManager>.Instance.GetSupplierSlotUnlockPriceByIndex(index).ToString();
                    }
                    else if (status == Status.Locked)
                    {
                        unlockContent.gameObject.SetActive(false);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// UpdateContent runs after the flag is set and may clear it again for Empty, Locked or
    /// CanUnlock slots.
    /// </summary>
    public void StartCount()
    {
        _startCount = true;
        UpdateContent();
    }

    /// <summary>
    /// If the slot is still Producing with time left, the UpdateContent call turns counting back
    /// on.
    /// </summary>
    public void StopCount()
    {
        _startCount = false;
        UpdateContent();
    }

    /// <summary>
    /// Changes only the visuals. It leaves _startCount as it is and does not raise doneCallback.
    /// </summary>
    public void Done()
    {
        countDownContent.gameObject.SetActive(false);
        imageFinishLight.gameObject.SetActive(true);
    }

    public void OnButtonClick()
    {
        // On tutorial steps 8 and 9, any tap is treated as a collect, whatever the status.
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 2)
        {
            if (Singleton<TutorialManager>.Instance.CurrentStep() == 8 || Singleton<TutorialManager>.Instance.CurrentStep() == 9)
            {
                if (collectCallback != null) collectCallback(this);
                return;
            }
        }
        // Empty and Locked slots ignore clicks.
        if (status == Status.CanUnlock)
        {
            if (unlockCallback != null) unlockCallback();
        }
        else if (status == Status.Completed)
        {
            if (collectCallback != null) collectCallback(this);
        }
        else if (status == Status.Producing)
        {
            if (instantCompleteCallback != null) instantCompleteCallback(this);
        }
    }
}
