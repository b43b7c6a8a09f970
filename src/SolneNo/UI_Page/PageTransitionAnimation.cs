/*
 * Runs a timed page transition from Unity's per-frame Update: once playing, each frame adds
 * Time.deltaTime first to the delay timer and, after that is used up, to the duration timer,
 * calling a virtual hook and onAniUpdate on every step. When both timers have reached their limits
 * it stops and raises onAniComplete. Awake records the page RectTransform's position, rotation and
 * scale so that ResetData can put them back before a run. Subclasses move the page by overriding
 * DelayUpdate, AniDurationUpdate and ResetData, and Play, Pause and Stop only change the state
 * that Update switches on.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SolneNo.UI_Page
{
    [RequireComponent(typeof(Page))]
    public class PageTransitionAnimation : MonoBehaviour
    {
        /// <summary>
        /// Update advances timers only in Play. Pause and Stop both freeze them, but Play without
        /// reset re-initialises only from Stop.
        /// </summary>
        public enum AnimationState { Stop = 0, Play, Pause }

        public delegate void OnAniUpdate(PageTransitionAnimation animation);
        public delegate void OnAniComplete(PageTransitionAnimation animation);

        public event OnAniUpdate onAniUpdate;
        public event OnAniComplete onAniComplete;

	    /// <summary>
	    /// Filled from the Page on the same GameObject in both Reset and Awake, so a value set in
	    /// the inspector is replaced at runtime.
	    /// </summary>
	    public Page _page;
        public Page page { get { return this._page; } }

        public RectTransform pageRectTransform { get { return this.page.rectTransform; } }

        public float delay;
        /// <summary>
        /// Seconds spent in the delay phase. ResetData sets it to zero, and it can end slightly
        /// above delay because a whole frame's deltaTime is added.
        /// </summary>
        protected float _curryDelay;

        /// <summary>
        /// Length of the main phase in seconds. Subclasses may overwrite it from their own data in
        /// ResetData.
        /// </summary>
        public float duration;
        protected float _currDuration;

        public float currDelay { get { return this._curryDelay; } }
        public float currDuration { get { return this._currDuration; } }

        /// <summary>
        /// Pose captured by SetDefualtData and written back by UpdateToDefualtData.
        /// </summary>
        protected Vector3 _defualtPos;
        protected Vector3 _defualtEulerAngle;
        protected Vector3 _defualtScale;

        public AnimationState aniState;

        public PageTransitionType transition;

        protected virtual void Reset()
        {
            this._page = this.GetComponent<Page>();
        }

        protected virtual void Awake()
        {
            this._page = this.GetComponent<Page>();
            this.SetDefualtData();
            this.aniState = AnimationState.Stop;
        }

        protected virtual void Update()
        {
            switch (this.aniState)
            {
                case AnimationState.Play:
                    // Example with delay 0.2, duration 0.5 and 0.1 s frames: about two frames of
                    // delay, then about five frames of duration, and on the frame after that Stop
                    // and onAniComplete. Completion is therefore reported one frame after the
                    // timers reach their limits. If duration is 0, the middle branch is skipped
                    // entirely.
                    if (this._curryDelay < this.delay)
                    {
                        this._curryDelay += Time.deltaTime;

                        this.DelayUpdate();
                        if (this.onAniUpdate != null) this.onAniUpdate(this);
                    }
                    else if (this._currDuration < this.duration)
                    {
                        this._currDuration += Time.deltaTime;

                        this.AniDurationUpdate();
                        if (this.onAniUpdate != null) this.onAniUpdate(this);
                    }
                    else
                    {
                        // The state is set to Stop before the event, so a handler that calls Play
                        // gets a full ResetData even when it passes reset = false.
                        this.Stop();
                        if (this.onAniComplete != null) this.onAniComplete(this);
                    }
                    break;

                default: break;
            }
        }

        protected virtual void DelayUpdate() { }
        protected virtual void AniDurationUpdate() { }

        public virtual void SetDefualtData()
        {
            // With no page there is nothing to record, and the stored pose keeps its previous
            // values.
            if (this.page == null) return;

            this._defualtPos = page.rectTransform.anchoredPosition3D;
            this._defualtEulerAngle = this.page.rectTransform.localEulerAngles;
            this._defualtScale = this.page.rectTransform.localScale;
        }

        /// <summary>
        /// Each flag leaves one channel of the current pose untouched.
        /// </summary>
        public virtual void UpdateToDefualtData(bool ignorePos = false, bool ignoreAngle = false, bool ignoreScale = false)
        {
            if (this.page == null) return;

            if (!ignorePos) this.page.rectTransform.anchoredPosition3D = this._defualtPos;
            if (!ignoreAngle) this.page.rectTransform.localEulerAngles = this._defualtEulerAngle;
            if (!ignoreScale) this.page.rectTransform.localScale = this._defualtScale;
        }

        /// <summary>
        /// This is the wall time from Play to the last animated frame, not counting the extra
        /// completion frame.
        /// </summary>
        public float GetAnimationTotalDuration()
        {
            return this.delay + this.duration;
        }

        /// <summary>
        /// The order here is: timers are zeroed, the recorded pose is restored, and then the new
        /// transition type is stored for the hooks to read.
        /// </summary>
        public virtual void ResetData(PageTransitionType transitionType)
        {
            this._curryDelay = 0f;
            this._currDuration = 0f;

            this.UpdateToDefualtData();

            this.transition = transitionType;
        }
        public virtual void Play(PageTransitionType transitionType, bool reset = true)
        {
            // With reset false, a paused or running animation keeps its timers and transition type
            // and simply continues.
            if (reset || this.aniState == AnimationState.Stop)
                this.ResetData(transitionType);

            this.aniState = AnimationState.Play;
        }
        public virtual void Pause()
        {
            this.aniState = AnimationState.Pause;
        }
        public virtual void Stop()
        {
            this.aniState = AnimationState.Stop;
        }
    }
    
}
