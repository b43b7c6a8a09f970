/*
 * Plays the reveal of one lucky-draw result as an overlay that closes itself. Start connects both
 * AnimationCallback components to OnAnimationCallback and starts looping fades on the two prompt
 * texts. Named animation events then drive the sequence. "bg" fills in the reward and starts the
 * rank animation, and "sound_16_01" starts a sound that can be skipped. "ball_animation" or a
 * click during that sound starts the ball animation. "end" allows the overlay to close. The result
 * data must be assigned before the "bg" event fires.
 */
using UnityEngine;
using SolneNo.Audio;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Created by LuckyDrawPage.SetLuckyDrawResultData, which assigns luckyDrawResultData right after
/// instantiating it.
/// </summary>
public class LuckyDrawResultItem : MonoBehaviour
{
    public Sprite spriteSBall;
    public Sprite spriteABall;
    public Sprite spriteBBall;
    public Sprite spriteCBall;
    public Sprite spriteDBall;

    public Image imageBall;
    public Image imageSpecialCharacter;
    public Image imageCard;
    public Image imageItem;
    public Text textClickAnyWhere;
    public Text textClickAnyWhereSkip;
    public Text textCharName;
    public UICharacter uiCharacter;
    public Animator animator;
    public AnimationCallback bgAnimationCallback;
    public AnimationCallback gachaAnimationCallback;

    /// <summary>
    /// Read by SetReward and PlayBallAnimation. Nothing here sets it back to null.
    /// </summary>
    private LuckyDrawResultData _luckyDrawResultData;

    /// <summary>
    /// Becomes true only on the "end" animation event. Until then OnButtonClick can skip the sound
    /// but never close the overlay.
    /// </summary>
    private bool canClose = false;

    /// <summary>
    /// Non-null only while the "sound_16_01" sound is playing and has not been skipped. Update ties
    /// the skip prompt's visibility to it.
    /// </summary>
    private AudioController acSkip;

    /// <summary>
    /// Write-only. The value is stored and not used until the "bg" animation event.
    /// </summary>
    public LuckyDrawResultData luckyDrawResultData
    {
        set
        {
            _luckyDrawResultData = value;
        }
    }

    private void Awake()
    {

    }

    private void Start()
    {
        // Both animators report through the same handler, so event names must be unique across the
        // two.
        bgAnimationCallback.eventCallback = OnAnimationCallback;
        gachaAnimationCallback.eventCallback = OnAnimationCallback;

        // Each loop fades the text out over 0.5 s and back in over 0.5 s, after a 0.2 s delay.
        // SetLoops(-1) repeats it forever. The sequence is not stored, so nothing here stops it
        // before the object is destroyed.
        Sequence seq = DOTween.Sequence()
            .Append(textClickAnyWhere.DOFade(0, 0.5f))
            .Append(textClickAnyWhere.DOFade(1, 0.5f))
            .SetDelay(0.2f)
            .SetLoops(-1);

        Sequence seqSkip = DOTween.Sequence()
            .Append(textClickAnyWhereSkip.DOFade(0, 0.5f))
            .Append(textClickAnyWhereSkip.DOFade(1, 0.5f))
            .SetDelay(0.2f)
            .SetLoops(-1);
    }

    private void Update()
    {
        // Runs every frame, so the skip prompt hides as soon as acSkip is cleared by a click or by
        // the "ball_animation" event.
        textClickAnyWhereSkip.gameObject.SetActive(acSkip != null);
    }

    /// <summary>
    /// Staff data is looked up only for Staff results. For other types staffData stays null and the
    /// item branch below is used.
    /// </summary>
    public void SetReward(LuckyDrawResultData data)
    {
        StaffData staffData = null;
        if (data.resultType == LuckyDrawResultData.Type.Staff)
        {
            staffData = Singleton<GameDataManager>.Instance.GetStaffDataById(data.resultId);
        }

        // Only S and A ranks set the special character illustration. B, C and D show just the
        // ball.
        switch (data.grad)
        {
            case LuckyDrawResultData.Grad.S:
                imageBall.sprite = spriteSBall;

                // A staff result whose id is not found leaves the illustration as it was and falls
                // through to the non-staff display.
                if (staffData != null)
                {
                    imageSpecialCharacter.sprite = staffData.GetIllustSprite();
                }

                animator.Play("SRank");
                break;
            case LuckyDrawResultData.Grad.A:
                imageBall.sprite = spriteABall;

                if (staffData != null)
                {
                    imageSpecialCharacter.sprite = staffData.GetIllustSprite();
                }

                animator.Play("ARank");
                break;
            case LuckyDrawResultData.Grad.B:
                imageBall.sprite = spriteBBall;
                animator.Play("BRank");
                break;
            case LuckyDrawResultData.Grad.C:
                imageBall.sprite = spriteCBall;
                animator.Play("CRank");
                break;
            case LuckyDrawResultData.Grad.D:
                imageBall.sprite = spriteDBall;
                animator.Play("DRank");
                break;
        }

        // Staff results hide the item image. Other results hide the character and card and show an
        // icon instead.
        if (staffData != null)
        {
            textCharName.text = staffData.name;
            uiCharacter.UpdateCharacter(staffData.id, staffData.id);
            imageItem.color = Color.clear;
        }
        else
        {
            // For result types other than Item and Currency, imageItem keeps its prefab sprite.
            textCharName.text = string.Empty;
            uiCharacter.color = Color.clear;
            imageCard.color = Color.clear;

            // Currency results store a currency id, which GetTypeById converts before the sprite
            // lookup.
            switch (data.resultType)
            {
                case LuckyDrawResultData.Type.Item:
                    imageItem.sprite = Singleton<GameDataManager>.Instance.GetItemDataById(data.resultId).spriteIcon;
                    break;
                case LuckyDrawResultData.Type.Currency:
                    imageItem.sprite = CurrencyData.GetSpriteByType(CurrencyData.GetTypeById(data.resultId));
                    break;
            }
        }
    }

    /// <summary>
    /// A click during the skippable sound stops it, destroys its object and jumps straight to the
    /// ball animation. The same click then falls through to the close check.
    /// </summary>
    public void OnButtonClick()
    {
        if (acSkip != null)
        {
            acSkip.Stop();
            Destroy(acSkip.gameObject);
            acSkip = null;

            PlayBallAnimation();
        }

        // Clicks before the "end" event are ignored, apart from the skip handling above.
        if (!canClose)
        {
            return;
        }

        // At tutorial step 5, closing the result also closes the lucky draw page and shows the
        // next tutorial.
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 5)
        {
            Singleton<TutorialManager>.Instance.CloseLuckyDrawPage();
            Singleton<TutorialManager>.Instance.ShowTutorial();
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// The event string decides the action. Any name not matched below is played as a sound clip of
    /// that name.
    /// </summary>
    public void OnAnimationCallback(string s, GameObject gameObject)
    {
        // The reward is filled in only when the background animation reaches its "bg" event, so
        // the data must already be assigned by then.
        if (s == "bg")
        {
            SetReward(_luckyDrawResultData);
        }
        else if (s == "end")
        {
            if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.CurrentStep() == 7)
            {
                Singleton<TutorialManager>.Instance.TutorialNext();
            }

            // From here on a click closes the overlay, and the "click anywhere" prompt appears to
            // show it.
            canClose = true;

            textClickAnyWhere.gameObject.SetActive(true);
        }
        else if (s == "ball_animation")
        {
            // Clearing acSkip makes a later click do nothing here, so the ball animation is not
            // started a second time.
            acSkip = null;

            PlayBallAnimation();
        }
        else if (s == "sound_16_01")
        {
            // The returned controller is kept so that a click can stop this one sound. All other
            // sounds are fire-and-forget.
            acSkip = DessertAudio.Instance.PlaySound(s, 1f, false, true, null);
        }
        else
        {
            DessertAudio.Instance.PlaySound(s, 1f, false, true, null);
        }
    }

    /// <summary>
    /// Uses the stored result's grade, so it relies on luckyDrawResultData having been assigned. A
    /// grade outside S–D plays nothing.
    /// </summary>
    void PlayBallAnimation()
    {
        switch (_luckyDrawResultData.grad)
        {
            case LuckyDrawResultData.Grad.S:
                animator.Play("SRank-Ball");
                break;
            case LuckyDrawResultData.Grad.A:
                animator.Play("ARank-Ball");
                break;
            case LuckyDrawResultData.Grad.B:
                animator.Play("BRank-Ball");
                break;
            case LuckyDrawResultData.Grad.C:
                animator.Play("CRank-Ball");
                break;
            case LuckyDrawResultData.Grad.D:
                animator.Play("DRank-Ball");
                break;
        }
    }
}
