/*
 * Drives a fixed 25-step tutorial script on top of TutorialPanel. Each TutorialNext call runs the
 * case for currentStep, which resizes and moves the inherited notice box, sometimes slides it in
 * with a DOTween From tween, and toggles the talking panel and this object's CanvasGroup raycast
 * blocking. The base Start makes the first call, so step 0 runs on creation. Later calls come from
 * outside, for example through TutorialManager.TutorialNext or TutorialSetStep. After step 24
 * runs, currentStep equals maxStep and the next call destroys the whole tutorial object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TutorialExample : TutorialPanel
{
    /// <summary>
    /// Taken from this same object in Awake; steps 1, 4 and 9 write to it, so the prefab needs a
    /// CanvasGroup here.
    /// </summary>
    CanvasGroup _canvasGroup = null;
    #region unity

    protected override void Awake()
    {
        base.Awake();
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    protected override void Start()
    {
        // Must be set before base.Start, because that call runs TutorialNext at once; with maxStep
        // still 0, currentStep 0 would equal it and the object would be destroyed before step 0
        // ran.
        maxStep = 25;
        base.Start();

        
    }


    protected override void Update()
    {
        base.Update();
    }

    #endregion
    public override void TutorialNext()
    {
        base.TutorialNext();
        Debug.Log("12345");
        // If the talking panel still reports text updating after the base call, the tap ends here
        // without advancing, so currentStep moves only once text output has finished.
        if (_talkingPanel.isUpdateText == true)
        {
            return;
        }

        // Cases 0 to 24 each increment currentStep once, so after 25 advancing calls it reaches 25
        // and the 26th call removes the panel.
        if (currentStep == maxStep)
        {
            Destroy(gameObject);
        }
        else
        {
            switch (currentStep)
            {
                case 0:
                    {
                        _talkingPanel.InputText(string.Empty, string.Empty);
                    }
                    break;
                case 1:
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(100, 100);
                    _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-255, -420);
                    // With raycasts off, taps pass through the tutorial to the UI underneath while
                    // the notice box marks a spot; step 4 turns blocking back on.
                    _canvasGroup.blocksRaycasts = false;
                    _talkingPanel.gameObject.SetActive(false);
                    break;
                case 2:
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(240, 100);
                    _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-187, -135);
                    // From() swaps the ends: the box starts at (453, -135) and slides to the
                    // position set just above, (-187, -135), in 0.5 seconds.
                    _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(453, -135), 0.5f).From();
                    break;

                case 3:
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(520, 110);
                    _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(0, 0);
                    // The slide toward (0, 0) begins only after a 0.5-second delay.
                    _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(640, 0), 0.5f).From().SetDelay(0.5f);
                    break;
                case 4:
                    _talkingPanel.gameObject.SetActive(true);
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(0,0);
                    _canvasGroup.blocksRaycasts = true;
                    break;
                case 5:
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(360, 360);
                    _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-125, 25);
                    break;
                // Steps 6 to 8 change nothing on screen but still advance currentStep, so each
                // takes one call.
                case 6:
                    break;
                case 7:
                    break;
                case 8:
                    break;
                case 9:
                    // From here blocksRaycasts stays false and the talking panel stays hidden
                    // through step 24, since no later case turns them back on.
                    _talkingPanel.gameObject.SetActive(false);
                    _canvasGroup.blocksRaycasts = false;
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(100, 100);
                    _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-127, 153);
                    break;
                // Steps 10, 13, 16, 19 and 22 share this 110 box sliding from (390, 160) to (-250,
                // 160); the steps after each reframe it at 360 by 85, and 12, 15, 18 and 21 use a
                // 100 box that slides in from the left.
                case 10:
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(110, 110);
                    _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-250, 160);
                    _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(390, 160), 0.5f).From();

                    break;
                case 11:
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(360, 85);
                    _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(0, -27);
                    break;
                case 12:
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(100, 100);
                    _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-127, 22);
                    _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(-767, 22), 0.5f).From();

                    break;
                case 13:
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(110, 110);
                    _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-250, 160);
                    _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(390, 160), 0.5f).From();

                    break;
                case 14:
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(360, 85);
                    _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(0, -20);
                    break;
                case 15:
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(100, 100);
                    _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-263, 20);
                    _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(-903, 20), 0.5f).From();

                    break;
                case 16:
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(110, 110);
                    _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-250, 160);
                    _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(390, 160), 0.5f).From();

                    break;
                case 17:
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(360, 85);
                    _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(0, -27);
                    break;
                case 18:
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(100, 100);
                    _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(5, 21);
                    _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(-634, 32), 0.5f).From();
                    break;
                case 19:
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(110, 110);
                    _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-250, 160);
                    _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(390, 160), 0.5f).From();

                    break;
                case 20:
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(360, 85);
                    _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(0, -27);
                    break;
                case 21:
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(100, 100);
                    _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-127, -106);
                    _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(-767, -106), 0.5f).From();
                    break;
                case 22:
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(110, 110);
                    _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-250, 160);
                    _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(390, 160), 0.5f).From();

                    break;
                case 23:
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(360, 85);
                    _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(0, -27);
                    break;
                // The last scripted step; after it currentStep becomes 25, equal to maxStep.
                case 24:
                    {
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(240, 175);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(185, 60);

                        _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(-455, 60), 0.5f).From();
                    }
                    break;
                default:
                    // Any step without a case, such as a negative value passed to TutorialSetStep,
                    // collapses the box to zero size.
                    _imageNoticeBox.rectTransform.sizeDelta = new Vector2(0, 0);
                    break;
            }
            // Incremented only after the case ran, so between calls currentStep names the step the
            // next call will run.
            ++currentStep;
        }
    }
}
