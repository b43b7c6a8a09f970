/*
 * Shows a popup dialog that adds itself to PageManager.popupList when initialised and removes
 * itself when destroyed. Fading in or out scales the content and the alpha of an optional dimming
 * image. Both fades work by subscribing a handler to the popup's own onPopupUpdate event, which
 * Update raises every frame. A fade-out ends by destroying the GameObject, after which OnDestroy
 * raises onPopupDestroy and drops all handlers. Button clicks are accepted only in the Active
 * state, and OutputButtonClick reports the button right away, then again when the fade-out it
 * starts finishes. SubPage, a Page linked to a MainPage, is also declared here.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;

namespace SolneNo.UI_Page
{
    [RequireComponent(typeof(CanvasGroup))]
    public class PopupPage : MonoBehaviour
    {
        /// <summary>
        /// Active is the resting state that clicks and FadeIn require. FadeIn returns to Active
        /// when it finishes, while FadeOut ends in destruction, which sets Destroying.
        /// </summary>
        public enum PageState { Active = 0, FadeIn, FadeOut, Destroying, None }
        public enum PopupTag { Normal = 0, Overlay, DoesNotGetDestroy, Overlay_DoesNotGetDestroy }

        /// <summary>
        /// These static values are shared by every popup and are used by the parameterless FadeIn
        /// and FadeOut.
        /// </summary>
        public static float defualtFadeInDuration = 0.3f;
        public static float defualtFadeOutDuration = 0.3f;

        protected PageState _popupPageState;
        public PageState popupPageState { get { return this._popupPageState; } }

        public PopupTag popupTag;
        private CanvasGroup _canvasGroup;
        public CanvasGroup canvasGroup { get { return this._canvasGroup; } }

        protected RectTransform _rectTransform;
        public RectTransform rectTransform { get { return (RectTransform)this.transform; } }

        protected Animator _animator;
        /// <summary>
        /// The setter ignores an Animator that lives on another GameObject.
        /// </summary>
        public Animator animator { get { return this._animator; } set { if (value.gameObject == this.gameObject) this._animator = value; } }

        protected bool _isInited = false;
        public bool isInited { get { return this._isInited; } }

        [SerializeField]
        protected Image _dimBG;
        public Image dimBG { get { return this._dimBG; } }
        /// <summary>
        /// The alpha the dim image is restored to at the end of a fade-in. It stays 0 when no dim
        /// image is found.
        /// </summary>
        protected float _originDimBGAlphaValue = 0f;

        [SerializeField]
        protected RectTransform _rectContent;
        public RectTransform rectContent { get { return this._rectContent; } }

        /// <summary>
        /// The button from the last accepted click. It is handed to popupFadeOutResultButton when
        /// the fade-out completes.
        /// </summary>
        protected Button _lastBtnClick;

        /// <summary>
        /// Called synchronously from OutputButtonClick, before the fade-out starts.
        /// </summary>
        public System.Action<PopupPage, Button> popupResultButton;
        /// <summary>
        /// Called from the last fade-out frame, just before the GameObject is destroyed.
        /// </summary>
        public System.Action<PopupPage, Button> popupFadeOutResultButton;

        public delegate void OnPageUpdate(PopupPage popup);
        public delegate void OnPageLateUpdate(PopupPage popup);
        public delegate void OnPageDestroy(PopupPage popup);
        public delegate void OnPageButtonClick(PopupPage popup, Button button);
        public event OnPageUpdate onPopupUpdate;
        public event OnPageLateUpdate onPopupLateUpdate;
        public event OnPageDestroy onPopupDestroy;
        public event OnPageButtonClick onPopupBtnClick;

        /// <summary>
        /// Both fields are shared by the fade-in and fade-out handlers, so only one fade runs at a
        /// time.
        /// </summary>
        protected float _fadeDuration;
        protected float _currFadeTime;

        protected virtual void Reset() 
        {
            // Init runs from both Reset and Awake. The Contains check in Init keeps the popup from
            // being listed twice.
            Init();
        }

        protected virtual void Awake() 
        {
            Init();
        }

        protected virtual void OnEnable() 
        {
            
        }

        protected virtual void OnDisable() 
        {

        }

        protected virtual void Start() 
        {
            // Runs once before the first Update, after Awake's Init has set up the content
            // references.
            this.UpdateContent();
        }

        protected virtual void Update() 
        {
            if (this.onPopupUpdate != null)
                onPopupUpdate(this);
        }

        protected virtual void LateUpdate()
        {
            if (this.onPopupLateUpdate != null)
                onPopupLateUpdate(this);
        }

        protected virtual void OnDestroy() 
        {
            // The state is set first, so FadeOut and button clicks triggered from onPopupDestroy
            // handlers return early.
            this._popupPageState = PageState.Destroying;

            if (this.onPopupDestroy != null)
                this.onPopupDestroy(this);

            // Handlers are cleared so that no callback keeps referring to the destroyed popup.
            this.onPopupUpdate = null;
            this.onPopupLateUpdate = null;
            this.onPopupDestroy = null;

            if (PageManager.popupList.Contains(this))
                PageManager.popupList.Remove(this);
        }

        public virtual void Init() 
        {
            if (!PageManager.popupList.Contains(this))
                PageManager.popupList.Add(this);

            this._popupPageState = PageState.Active;
            this._canvasGroup = this.GetComponent<CanvasGroup>();
            this._animator = this.GetComponent<Animator>();

            // A child named "DimBG" is looked up only when none is assigned, and the original
            // alpha is captured in both cases.
            if (this.dimBG == null) 
            {
                Transform tranDimBg = this.transform.Find("DimBG");
                if (tranDimBg != null) 
                {
                    this._dimBG = tranDimBg.GetComponent<Image>();
                    this._originDimBGAlphaValue = this._dimBG.color.a;
                }
            }
            else 
            {
                this._originDimBGAlphaValue = this._dimBG.color.a;
            }

            // If no child named "Content" is found, the popup's own RectTransform is scaled
            // instead.
            if (this.rectContent == null) 
            {
                Transform tranContent = this.transform.Find("Content");
                if (tranContent != null)
                {
                    this._rectContent = (RectTransform)tranContent;
                }
                if (this.rectContent == null)
                {
                    this._rectContent = this.rectTransform;
                }
            }
            // This puts the content at full size, so a popup shown without FadeIn still appears at
            // PageManager.defaultPopupLocalScale.
            this.rectContent.localScale = Vector3.one * PageManager.defaultPopupLocalScale;
            this._isInited = true;
        }

        public virtual void ResetToOrigin() 
        {
            this.rectTransform.anchoredPosition3D = Vector3.zero;
            this.rectTransform.localRotation = Quaternion.identity;
            this.rectTransform.localScale = Vector3.one;
        }

        public virtual void UpdateContent() 
        {
            
        }

        public void FadeIn()
        {
            this.FadeIn(PopupPage.defualtFadeInDuration);
        }

        public virtual void FadeIn(float duration) 
        {
            // Fading in is allowed only from Active, so calling it during a fade or while
            // destroying does nothing.
            if (this.popupPageState != PageState.Active) return;

            this._popupPageState = PageState.FadeIn;
            this._fadeDuration = duration;
            this._currFadeTime = 0f;

            if (this.dimBG != null) 
            {
                Color color = this.dimBG.color;
                color.a = 0;
                this.dimBG.color = color;
            }
            // The fade starts from an invisible dim image and zero-size content, so nothing
            // flashes at full size on the first frame.
            this.rectContent.localScale = Vector3.zero;
            this.onPopupUpdate += FadeInAniUpdate;
        }
        protected virtual void FadeInAniUpdate(PopupPage popup)
        {
            this._currFadeTime += Time.deltaTime;
            // Example with duration 0.3 and 0.1 s frames: delta is about 0.33, then 0.67, then 1.
            // Alpha and scale grow by the same fraction each frame, and the handler unsubscribes
            // on the frame delta reaches 1. A duration of 0 gives +Infinity, which clamps to 1 and
            // finishes on the first frame.
            float delta = this._currFadeTime / this._fadeDuration;

            if (this.dimBG != null)
            {
                Color color = this.dimBG.color;
                color.a = Mathf.Clamp01(delta) * this._originDimBGAlphaValue;
                this.dimBG.color = color;
            }
            this.rectContent.localScale = Vector3.one * PageManager.defaultPopupLocalScale * Mathf.Clamp01(delta);

            if (delta >= 1f) 
            {
                this.onPopupUpdate -= FadeInAniUpdate;
                this._popupPageState = PageState.Active;
            }
        }

        public void FadeOut()
        {
            this.FadeOut(PopupPage.defualtFadeOutDuration);
        }
        public virtual void FadeOut(float duration)
        {
            // Fading out is allowed from Active, FadeIn and FadeOut. Only a popup that is being
            // destroyed refuses it.
            if (this.popupPageState == PageState.Destroying) return;

            PageState oldState = this._popupPageState;
            this._popupPageState = PageState.FadeOut;
            this._fadeDuration = duration;

            // An interrupted fade-in is unsubscribed. The fade-out then starts from full scale and
            // the original alpha, not from the partial fade-in values.
            if(oldState == PageState.FadeIn)
                this.onPopupUpdate -= FadeInAniUpdate;

            // A repeated FadeOut does not subscribe again or restart the timer; it only changes
            // the duration. For example, 0.15 s into a 0.3 s fade-out, FadeOut(0.6) lowers delta
            // from 0.5 to 0.25.
            if (oldState != PageState.FadeOut) 
            {
                this._currFadeTime = 0f;
                this.onPopupUpdate += FadeOutAniUpdate;
            }
        }
        protected virtual void FadeOutAniUpdate(PopupPage popup)
        {
            this._currFadeTime += Time.deltaTime;
            float delta = this._currFadeTime / this._fadeDuration;

            if (this.dimBG != null)
            {
                Color color = this.dimBG.color;
                // The alpha and scale shrink linearly from their full values to 0 as delta goes
                // from 0 to 1.
                color.a = Mathf.Clamp01(1f - delta) * this._originDimBGAlphaValue;
                this.dimBG.color = color;
            }
            this.rectContent.localScale = Vector3.one * PageManager.defaultPopupLocalScale * Mathf.Clamp01(1f - delta);

            if (delta >= 1f) 
            {
                // The callback runs while the popup is still intact. Destroy takes effect at the
                // end of the frame, and OnDestroy runs after that.
                if (this.popupFadeOutResultButton != null)
                    this.popupFadeOutResultButton(this, this._lastBtnClick);

                Destroy(this.gameObject);
            }
        }
        public virtual void ButtonClick(Button button) 
        {
            // Clicks during a fade or while destroying are ignored.
            if (this.popupPageState != PageState.Active) return;

            // The order is: the PageManagerBroadcastEvent notification, then the instance event,
            // and then the button is stored for the fade-out callback.
            PageManagerBroadcastEvent.PopupButtonClick(this, button);

            if (this.onPopupBtnClick != null) 
                this.onPopupBtnClick(this, button);

            this._lastBtnClick = button;
        }

        public virtual void OutputButtonClick(Button button)
        {
            if (this.popupPageState != PageState.Active) return;

            // ButtonClick checks Active again, and this check still passes because the state has
            // not changed yet.
            this.ButtonClick(button);
            
            if (this.popupResultButton != null)
                this.popupResultButton(this, button);

            // FadeOut moves the state out of Active, so further clicks are ignored from here on.
            this.FadeOut();
        }
    }

    /// <summary>
    /// A Page tied to a MainPage, which it notifies when it is destroyed.
    /// </summary>
    public class SubPage : Page {
        public MainPage mainPage;
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // base.OnDestroy runs first, and the owning page is told only if one is assigned.
            if (this.mainPage != null) this.mainPage.OnSubPageDestroy(this);
        }

        public override void OnTransitionEnd(PageTransitionData transitionData)
        {
            // IsSubclassOf is false for MainPage itself, so this branch runs only when the
            // destination is a type derived from MainPage.
            if (transitionData.toPage.GetType().IsSubclassOf(typeof(MainPage))) 
            {
                // The state is set before base.OnTransitionEnd runs. The linked main page is
                // destroyed only when it is not the page being moved to.
                this._pageState = PageState.Destroying;
                if(this.mainPage != null && this.mainPage != transitionData.toPage)
                    Destroy(this.mainPage.gameObject);
            }

            base.OnTransitionEnd(transitionData);
        }
    }
}
