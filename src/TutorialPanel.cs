/*
 * Base for tutorial prefabs: Awake binds the Canvas, the panel's own Image and Button, and the
 * TalkingPanel, NoticeBox and finger children, and Start makes the first TutorialNext call.
 * Subclasses override TutorialNext to run one scripted step per call, using currentStep and
 * maxStep. The helpers here move or resize the notice box and decide when the full-screen button
 * stops taking taps.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TutorialPanel : MonoBehaviour
{
    protected CanvasScaler _canvasScaler;
    protected RectTransform _rtCanvas;
    protected Image _imageButton;
    protected Button _buttonPanel;
    protected TalkingPanel _talkingPanel;
    protected Image _imageNoticeBox;
    protected Image _imageFinger;
    protected int currentStep;
    protected int maxStep;
    /// <summary>
    /// Set by SetButtonPanelActive(false) and consumed by OnUpdateTextEndCallback, which switches
    /// the button off once text output ends.
    /// </summary>
    protected bool _needButtonPanelInactive = false;
    #region unity

    protected virtual void Awake()
    {
        GameObject canvasGo = GameObject.Find("Canvas");
        _canvasScaler = canvasGo.GetComponent<CanvasScaler>();
        _rtCanvas = canvasGo.GetComponent<RectTransform>();
        _imageButton = GetComponent<Image>();
        _buttonPanel = GetComponent<Button>();
        _talkingPanel = transform.Find("TalkingPanel").GetComponent<TalkingPanel>();
        _talkingPanel.updateTextEndCallback = OnUpdateTextEndCallback;
        _imageNoticeBox = transform.Find("NoticeBox").GetComponent<Image>();
        _imageFinger = transform.Find("NoticeBox/ImageFinger").GetComponent<Image>();
        // Pulses the notice box from scale 1 to 1.1 and back, 0.5 seconds each way, looping
        // forever; SetUpdate(true) keeps it running while Time.timeScale is 0.
        DOTween.Sequence()
            .Append(_imageNoticeBox.rectTransform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.5f))
            .Append(_imageNoticeBox.rectTransform.DOScale(new Vector3(1, 1, 1), 0.5f))
            .SetUpdate(true)
            .SetLoops(-1);
    }

    protected virtual void Start()
    {
        if(_talkingPanel != null)
        {
            TutorialNext();
        }
    }


    protected virtual void Update()
    {

    }

    #endregion

    public virtual void TutorialNext()
    {
        // A call while text is still appearing skips the text to its end; subclasses call this
        // first.
        if (_talkingPanel.isUpdateText)
        {
            _talkingPanel.SkipText();
        }
    }

    public virtual void TutorialSetStep(int step)
    {
        // Steps above maxStep are ignored; an accepted step runs at once through TutorialNext.
        if(step <= maxStep)
        {
            currentStep = step;
            TutorialNext();
        }
    }

    public virtual void SetNoticeBoxWorldPosition(Vector3 position , float anchorMaxX = 0.5f, float anchorMaxY = 0.5f, float anchorMinX = 0.5f , float anchorMinY = 0.5f)
    {
        if (_imageNoticeBox != null)
        {
            _imageNoticeBox.rectTransform.position = position;
            _imageNoticeBox.rectTransform.anchorMax = new Vector2(anchorMaxX, anchorMaxY);
            _imageNoticeBox.rectTransform.anchorMin = new Vector2(anchorMinX, anchorMinY);
        }
    }

    public virtual void SetNoticeBoxPosition(Vector2 position, float anchorMaxX = 0.5f, float anchorMaxY = 0.5f, float anchorMinX = 0.5f, float anchorMinY = 0.5f)
    {
        if (_imageNoticeBox != null)
        {
            _imageNoticeBox.rectTransform.anchoredPosition = position;
            _imageNoticeBox.rectTransform.anchorMax = new Vector2(anchorMaxX, anchorMaxY);
            _imageNoticeBox.rectTransform.anchorMin = new Vector2(anchorMinX, anchorMinY);
        } 
    }

	public virtual int CurrentStep()
	{
		return currentStep;
	}

    /// <summary>
    /// Hides the finger, then, for a non-zero endSize, snaps to startSize, fades the box to full
    /// opacity and grows it to endSize, each over delayTime, and shows the finger; with the default
    /// 0.2 that takes 0.4 seconds. A zero endSize just collapses the box and leaves the finger
    /// hidden.
    /// </summary>
    protected void SetDelayImageNoticeBox(Vector2 endSize , Vector2 startSize = new Vector2(), float delayTime = 0.2f)
    {
        _imageFinger.gameObject.SetActive(false);

        if (endSize != Vector2.zero)
        {
            DOTween.Sequence()
                    .Append(_imageNoticeBox.rectTransform.DOSizeDelta(startSize, 0))
                    .Append(_imageNoticeBox.DOFade(1, delayTime))
                    .Append(_imageNoticeBox.rectTransform.DOSizeDelta(endSize, delayTime))
                    .AppendCallback(
                        () =>
                        {
                            _imageFinger.gameObject.SetActive(true);
                        }
                    );
        }

        else
        {
            _imageNoticeBox.rectTransform.sizeDelta = endSize;
        }
    }

    protected void SetButtonPanelActive(bool active)
    {
        // The button is always made tappable now; when active is false it is turned off only after
        // the talking text finishes, so the player can still tap through the text.
        _imageButton.raycastTarget = true;
        _buttonPanel.interactable = true;
        _buttonPanel.image.raycastTarget = true;
        _needButtonPanelInactive = !active;
    }

    public void OnUpdateTextEndCallback()
    {
        if(_needButtonPanelInactive)
        {
            _imageButton.raycastTarget = false;
            _buttonPanel.interactable = false;
            _buttonPanel.image.raycastTarget = false;
            _needButtonPanelInactive = false;
        }
    }

    public void SetTalkingPanelActive(bool active)
    {
        // Panel and button hits switch together, so hiding the talking panel also lets taps
        // through the button.
        _talkingPanel.gameObject.SetActive(active);
        _imageButton.raycastTarget = active;
        _buttonPanel.interactable = active;
        _buttonPanel.image.raycastTarget = active;
    }
}
