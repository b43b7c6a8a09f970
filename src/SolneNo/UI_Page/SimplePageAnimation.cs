/*
 * Drives page transitions through SimpleAnimation.SimpleAnimationProperty entries:
 * SimplePageAnimation has one entry per transition type, and SimplePageAnimation_Multi has a list
 * of entries per type. ResetData picks the entry or list that matches the PageTransitionType. It
 * then copies its duration into the base duration and prepares each target's start and end pose.
 * Each frame of the base duration phase, AniDurationUpdate evaluates the same selection with a
 * progress value clamped to 0–1. Unlike the base class, these ResetData overrides do not restore
 * the recorded default pose. In the editor, Reset builds default horizontal slides one
 * reference-resolution width to either side of the page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SolneNo.UI_Page 
{
    /// <summary>
    /// Uses a single animation property for each of the four transition types.
    /// </summary>
    public class SimplePageAnimation : PageTransitionAnimation
    {
        /// <summary>
        /// Field initialisers make all four properties non-null by default. Which one runs is
        /// chosen by transition in ResetData and AniDurationUpdate.
        /// </summary>
        public SimpleAnimation.SimpleAnimationProperty pageInAni = new SimpleAnimation.SimpleAnimationProperty();
        public SimpleAnimation.SimpleAnimationProperty pageOutAni = new SimpleAnimation.SimpleAnimationProperty();
        public SimpleAnimation.SimpleAnimationProperty parentPageInAni = new SimpleAnimation.SimpleAnimationProperty();
        public SimpleAnimation.SimpleAnimationProperty parentPageOutAni = new SimpleAnimation.SimpleAnimationProperty();

        /// <summary>
        /// Normalised progress of the duration phase. Example: with duration 0.5 and _currDuration
        /// 0.2, it is 0.4. The overshooting last frame clamps to 1.
        /// </summary>
        public float deltaTime { get { return Mathf.Clamp01(this._currDuration / this.duration); } }


        protected override void Reset()
        {
            base.Reset();

            // GetComponentInParent also checks this GameObject before its ancestors.
            CanvasScaler canvasScaler = this.GetComponentInParent<CanvasScaler>();
            if (canvasScaler != null)
            {
                Vector3 pos = this.page.rectTransform.anchoredPosition3D;

                // Example with referenceResolution.x 1080 and pos.x 0: the parent position is x
                // -1080 and the sub-page position is x 1080. So the page enters from and leaves to
                // the right, and the parent page enters from and leaves to the left.
                Vector3 parentPagePos = new Vector3(pos.x - canvasScaler.referenceResolution.x, pos.y, pos.z);
                Vector3 subPagePos = new Vector3(pos.x + canvasScaler.referenceResolution.x, pos.y, pos.z);

                this.pageInAni = new SimpleAnimation.SimpleAnimationProperty(this.transform, subPagePos, pos);
                this.pageOutAni = new SimpleAnimation.SimpleAnimationProperty(this.transform, pos, subPagePos);
                this.parentPageInAni = new SimpleAnimation.SimpleAnimationProperty(this.transform, parentPagePos, pos);
                this.parentPageOutAni = new SimpleAnimation.SimpleAnimationProperty(this.transform, pos, parentPagePos);
            }
            else
            {
                // Without a CanvasScaler there is no width to offset by, so each property is built
                // from the target transform alone.
                this.pageInAni = new SimpleAnimation.SimpleAnimationProperty(this.transform);
                this.pageOutAni = new SimpleAnimation.SimpleAnimationProperty(this.transform);
                this.parentPageInAni = new SimpleAnimation.SimpleAnimationProperty(this.transform);
                this.parentPageOutAni = new SimpleAnimation.SimpleAnimationProperty(this.transform);
            }
        }

        protected override void AniDurationUpdate()
        {
            SimpleAnimation.SimpleAnimationProperty aniProperty = null;
            // Transition values other than these four leave aniProperty null, so nothing moves.
            // DelayUpdate is not overridden, so nothing moves during the delay either.
            switch (this.transition)
            {
                case PageTransitionType.PageIn: aniProperty = this.pageInAni; break;
                case PageTransitionType.ParentPageIn: aniProperty = this.parentPageInAni; break;
                case PageTransitionType.PageOut: aniProperty = this.pageOutAni; break;
                case PageTransitionType.ParentPageOut: aniProperty = this.parentPageOutAni; break;
            }
            if(aniProperty != null) aniProperty.EvaluateAnimation(this.deltaTime);
        }

        /// <summary>
        /// The base Awake calls this, so this override runs at startup as well as when called
        /// directly.
        /// </summary>
        public override void SetDefualtData()
        {
            base.SetDefualtData();
            if (this.pageInAni != null)
            {
                // For From animations the target's current pose is the end point, so it is
                // captured as the "to" pose. Other animation types are left as configured.
                switch (this.pageInAni.aniType)
                {
                    case SimpleAnimation.SimpleAnimationProperty.AnimationType.From:
                        if (this.pageInAni.targetTransform != null)
                        {
                            this.pageInAni.toPos = ((RectTransform)this.pageInAni.targetTransform).anchoredPosition3D;
                            this.pageInAni.toEulerAngle = this.pageInAni.targetTransform.localEulerAngles;
                            this.pageInAni.toScale = this.pageInAni.targetTransform.localScale;
                        }
                        break;
                }
            }
            if (this.pageOutAni != null)
            {
                switch (this.pageOutAni.aniType)
                {
                    case SimpleAnimation.SimpleAnimationProperty.AnimationType.From:
                        if (this.pageOutAni.targetTransform != null)
                        {
                            this.pageOutAni.toPos = ((RectTransform)this.pageOutAni.targetTransform).anchoredPosition3D;
                            this.pageOutAni.toEulerAngle = this.pageOutAni.targetTransform.localEulerAngles;
                            this.pageOutAni.toScale = this.pageOutAni.targetTransform.localScale;
                        }
                        break;
                }
            }
            // Same capture for the parent-page entry animation.
            if (this.parentPageInAni != null)
            {
                switch (this.parentPageInAni.aniType)
                {
                    case SimpleAnimation.SimpleAnimationProperty.AnimationType.From:
                        if (this.parentPageInAni.targetTransform != null)
                        {
                            this.parentPageInAni.toPos = ((RectTransform)this.parentPageInAni.targetTransform).anchoredPosition3D;
                            this.parentPageInAni.toEulerAngle = this.parentPageInAni.targetTransform.localEulerAngles;
                            this.parentPageInAni.toScale = this.parentPageInAni.targetTransform.localScale;
                        }
                        break;
                }
            }
            // Same capture for the parent-page exit animation.
            if (this.parentPageOutAni != null)
            {
                switch (this.parentPageOutAni.aniType)
                {
                    case SimpleAnimation.SimpleAnimationProperty.AnimationType.From:
                        if (this.parentPageOutAni.targetTransform != null)
                        {
                            this.parentPageOutAni.toPos = ((RectTransform)this.parentPageOutAni.targetTransform).anchoredPosition3D;
                            this.parentPageOutAni.toEulerAngle = this.parentPageOutAni.targetTransform.localEulerAngles;
                            this.parentPageOutAni.toScale = this.parentPageOutAni.targetTransform.localScale;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Timers and transition are reset as in the base, but the pose recorded in Awake is not
        /// written back here.
        /// </summary>
        public override void ResetData(PageTransitionType transitionType)
        {
            this._curryDelay = 0f;
            this._currDuration = 0f;

            this.transition = transitionType;
            SimpleAnimation.SimpleAnimationProperty aniProperty = null;
            switch (this.transition)
            {
                case PageTransitionType.PageIn: aniProperty = this.pageInAni; break;
                case PageTransitionType.ParentPageIn: aniProperty = this.parentPageInAni; break;
                case PageTransitionType.PageOut: aniProperty = this.pageOutAni; break;
                case PageTransitionType.ParentPageOut: aniProperty = this.parentPageOutAni; break;
            }
            if (aniProperty != null)
            {
                // The inspector's base duration is overwritten on every reset, while delay is
                // kept. With no matching property, the previous duration stays in effect.
                this.duration = aniProperty.duration;
                // With no target, only the duration is taken and no pose is captured or applied.
                if (aniProperty.targetTransform != null)
                {
                    switch (aniProperty.aniType)
                    {
                        // The current pose is recaptured as the end point on every reset, and then
                        // control falls through to FromTo to move the target to its start.
                        case SimpleAnimation.SimpleAnimationProperty.AnimationType.From:
                            // This cast needs the target to be a RectTransform; any other
                            // Transform throws InvalidCastException.
                            aniProperty.toPos = ((RectTransform)aniProperty.targetTransform).anchoredPosition3D;
                            aniProperty.toEulerAngle = aniProperty.targetTransform.localEulerAngles;
                            aniProperty.toScale = aniProperty.targetTransform.localScale;
                            goto case SimpleAnimation.SimpleAnimationProperty.AnimationType.FromTo;
                        // The start pose is applied at once, so the page sits at its start
                        // position during the delay phase. Disabled channels keep their current
                        // values.
                        case SimpleAnimation.SimpleAnimationProperty.AnimationType.FromTo:
                            if(!aniProperty.disablePosition)
                                ((RectTransform)aniProperty.targetTransform).anchoredPosition3D = aniProperty.fromPos;
                            if(!aniProperty.disableAngle)
                                aniProperty.targetTransform.localEulerAngles = aniProperty.fromEulerAngle;
                            if(!aniProperty.disableScale)
                                aniProperty.targetTransform.localScale = aniProperty.fromScale;
                            break;
                        // For To animations the current pose becomes the start point, and the
                        // target is not moved until evaluation begins.
                        case SimpleAnimation.SimpleAnimationProperty.AnimationType.To:
                            aniProperty.fromPos = ((RectTransform)aniProperty.targetTransform).anchoredPosition3D;
                            aniProperty.fromEulerAngle = aniProperty.targetTransform.localEulerAngles;
                            aniProperty .fromScale = aniProperty.targetTransform.localScale;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// This adds nothing to the base behaviour. Play with reset true, or from Stop, calls the
        /// ResetData override above.
        /// </summary>
        public override void Play(PageTransitionType transitionType, bool reset = true)
        {
            base.Play(transitionType, reset);
        }

        public override void Pause()
        {
            base.Pause();
        }

        public override void Stop()
        {
            base.Stop();
        }
    }

    /// <summary>
    /// Uses a list of animation properties for each transition type. Each entry has its own
    /// duration and target.
    /// </summary>
    public class SimplePageAnimation_Multi : PageTransitionAnimation
    {
        public List<SimpleAnimation.SimpleAnimationProperty> pageInAni = new List<SimpleAnimation.SimpleAnimationProperty>();
        public List<SimpleAnimation.SimpleAnimationProperty> pageOutAni = new List<SimpleAnimation.SimpleAnimationProperty>();
        public List<SimpleAnimation.SimpleAnimationProperty> parentPageInAni = new List<SimpleAnimation.SimpleAnimationProperty>();
        public List<SimpleAnimation.SimpleAnimationProperty> parentPageOutAni = new List<SimpleAnimation.SimpleAnimationProperty>();

        /// <summary>
        /// Existing lists are replaced with one default entry each, and all of them target the
        /// page's RectTransform.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            this.pageInAni = new List<SimpleAnimation.SimpleAnimationProperty>();
            this.pageOutAni = new List<SimpleAnimation.SimpleAnimationProperty>();
            this.parentPageInAni = new List<SimpleAnimation.SimpleAnimationProperty>();
            this.parentPageOutAni = new List<SimpleAnimation.SimpleAnimationProperty>();

            CanvasScaler canvasScaler = this.GetComponentInParent<CanvasScaler>();
            if (canvasScaler != null)
            {
                Vector3 pos = this.page.rectTransform.anchoredPosition3D;

                // Same offsets as SimplePageAnimation: one reference width to the left for the
                // parent page and one to the right for the sub-page.
                Vector3 parentPagePos = new Vector3(pos.x - canvasScaler.referenceResolution.x, pos.y, pos.z);
                Vector3 subPagePos = new Vector3(pos.x + canvasScaler.referenceResolution.x, pos.y, pos.z);

                this.pageInAni.Add(new SimpleAnimation.SimpleAnimationProperty(this.pageRectTransform, subPagePos, pos));
                this.pageOutAni.Add(new SimpleAnimation.SimpleAnimationProperty(this.pageRectTransform, pos, subPagePos));
                this.parentPageInAni.Add(new SimpleAnimation.SimpleAnimationProperty(this.pageRectTransform, parentPagePos, pos));
                this.parentPageOutAni.Add(new SimpleAnimation.SimpleAnimationProperty(this.pageRectTransform, pos, parentPagePos));
            }
            else
            {
                this.pageInAni.Add(new SimpleAnimation.SimpleAnimationProperty(this.pageRectTransform));
                this.pageOutAni.Add(new SimpleAnimation.SimpleAnimationProperty(this.pageRectTransform));
                this.parentPageInAni.Add(new SimpleAnimation.SimpleAnimationProperty(this.pageRectTransform));
                this.parentPageOutAni.Add(new SimpleAnimation.SimpleAnimationProperty(this.pageRectTransform));
            }
        }

        protected override void AniDurationUpdate()
        {
            List<SimpleAnimation.SimpleAnimationProperty> aniTransformProperties = null;
            switch (this.transition)
            {
                case PageTransitionType.PageIn: aniTransformProperties = this.pageInAni; break;
                case PageTransitionType.ParentPageIn: aniTransformProperties = this.parentPageInAni; break;
                case PageTransitionType.PageOut: aniTransformProperties = this.pageOutAni; break;
                case PageTransitionType.ParentPageOut: aniTransformProperties = this.parentPageOutAni; break;
            }

            // An empty list or an unmatched transition leaves every target unchanged.
            if (aniTransformProperties != null && aniTransformProperties.Count > 0)
            {
                foreach (SimpleAnimation.SimpleAnimationProperty aniProperty in aniTransformProperties)
                {
                    // Each entry's progress uses its own duration. Example: with entries of 0.3
                    // and 0.6 at _currDuration 0.3, the first is at 1 and the second at 0.5. The
                    // shorter entry holds its end pose until the longest one finishes. A
                    // zero-duration entry clamps to 1 and jumps straight to its end.
                    float deltaTime = Mathf.Clamp01(this._currDuration / aniProperty.duration);
                    aniProperty.EvaluateAnimation(deltaTime);
                }
            }
        }

        /// <summary>
        /// Runs from the base Awake, like the single-property version, but applies the From capture
        /// to every entry in every list.
        /// </summary>
        public override void SetDefualtData()
        {
            base.SetDefualtData();
            if (this.pageInAni != null)
            {
                foreach (SimpleAnimation.SimpleAnimationProperty aniProperty in this.pageInAni)
                {
                    // Only From entries get their "to" pose taken from their target's current
                    // pose.
                    switch (aniProperty.aniType)
                    {
                        case SimpleAnimation.SimpleAnimationProperty.AnimationType.From:
                            if (aniProperty.targetTransform != null)
                            {
                                aniProperty.toPos = ((RectTransform)aniProperty.targetTransform).anchoredPosition3D;
                                aniProperty.toEulerAngle = aniProperty.targetTransform.localEulerAngles;
                                aniProperty.toScale = aniProperty.targetTransform.localScale;
                            }
                            break;
                    }
                }
            }
            if (this.pageOutAni != null)
            {
                foreach (SimpleAnimation.SimpleAnimationProperty aniProperty in this.pageOutAni)
                {
                    switch (aniProperty.aniType)
                    {
                        case SimpleAnimation.SimpleAnimationProperty.AnimationType.From:
                            if (aniProperty.targetTransform != null)
                            {
                                aniProperty.toPos = ((RectTransform)aniProperty.targetTransform).anchoredPosition3D;
                                aniProperty.toEulerAngle = aniProperty.targetTransform.localEulerAngles;
                                aniProperty.toScale = aniProperty.targetTransform.localScale;
                            }
                            break;
                    }
                }
            }
            if (this.parentPageInAni != null)
            {
                foreach (SimpleAnimation.SimpleAnimationProperty aniProperty in this.parentPageInAni)
                {
                    switch (aniProperty.aniType)
                    {
                        case SimpleAnimation.SimpleAnimationProperty.AnimationType.From:
                            if (aniProperty.targetTransform != null)
                            {
                                aniProperty.toPos = ((RectTransform)aniProperty.targetTransform).anchoredPosition3D;
                                aniProperty.toEulerAngle = aniProperty.targetTransform.localEulerAngles;
                                aniProperty.toScale = aniProperty.targetTransform.localScale;
                            }
                            break;
                    }
                }
            }
            if (this.parentPageOutAni != null)
            {
                foreach (SimpleAnimation.SimpleAnimationProperty aniProperty in this.parentPageOutAni)
                {
                    switch (aniProperty.aniType)
                    {
                        case SimpleAnimation.SimpleAnimationProperty.AnimationType.From:
                            if (aniProperty.targetTransform != null)
                            {
                                aniProperty.toPos = ((RectTransform)aniProperty.targetTransform).anchoredPosition3D;
                                aniProperty.toEulerAngle = aniProperty.targetTransform.localEulerAngles;
                                aniProperty.toScale = aniProperty.targetTransform.localScale;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Like the single version, this does not restore the recorded default pose.
        /// </summary>
        public override void ResetData(PageTransitionType transitionType)
        {
            this._curryDelay = 0f;
            this._currDuration = 0f;

            this.transition = transitionType;
            List<SimpleAnimation.SimpleAnimationProperty> aniTransformProperties = null;
            switch (this.transition)
            {
                case PageTransitionType.PageIn: aniTransformProperties = this.pageInAni; break;
                case PageTransitionType.ParentPageIn: aniTransformProperties = this.parentPageInAni; break;
                case PageTransitionType.PageOut: aniTransformProperties = this.pageOutAni; break;
                case PageTransitionType.ParentPageOut: aniTransformProperties = this.parentPageOutAni; break;
            }
            // With an empty list or an unmatched transition, duration keeps whatever value the
            // previous run left.
            if (aniTransformProperties != null && aniTransformProperties.Count > 0)
            {
                // Duration is zeroed before taking the maximum, so a shorter set of entries cannot
                // keep an earlier, longer value.
                this.duration = 0f;
                foreach (SimpleAnimation.SimpleAnimationProperty aniProperty in aniTransformProperties)
                {
                    // This keeps the longest duration among the properties of the current
                    // transition.
                    if (aniProperty.duration > this.duration)
                        this.duration = aniProperty.duration;

                    // Entries without a target still count toward the longest duration but are not
                    // posed.
                    if (aniProperty.targetTransform != null)
                    {
                        switch (aniProperty.aniType)
                        {
                            // The current pose is captured as the end point, then control falls
                            // through to apply the start pose, the same as in SimplePageAnimation.
                            case SimpleAnimation.SimpleAnimationProperty.AnimationType.From:
                                aniProperty.toPos = ((RectTransform)aniProperty.targetTransform).anchoredPosition3D;
                                aniProperty.toEulerAngle = aniProperty.targetTransform.localEulerAngles;
                                aniProperty.toScale = aniProperty.targetTransform.localScale;
                                goto case SimpleAnimation.SimpleAnimationProperty.AnimationType.FromTo;
                            case SimpleAnimation.SimpleAnimationProperty.AnimationType.FromTo:
                                if(!aniProperty.disablePosition)
                                    ((RectTransform)aniProperty.targetTransform).anchoredPosition3D = aniProperty.fromPos;
                                if(!aniProperty.disableAngle)
                                    aniProperty.targetTransform.localEulerAngles = aniProperty.fromEulerAngle;
                                if(!aniProperty.disableScale)
                                    aniProperty.targetTransform.localScale = aniProperty.fromScale;
                                break;
                            // For To entries the current pose is taken as the start point, and the
                            // target stays where it is.
                            case SimpleAnimation.SimpleAnimationProperty.AnimationType.To:
                                aniProperty.fromPos = ((RectTransform)aniProperty.targetTransform).anchoredPosition3D;
                                aniProperty.fromEulerAngle = aniProperty.targetTransform.localEulerAngles;
                                aniProperty.fromScale = aniProperty .targetTransform.localScale;
                                break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// This adds nothing to the base behaviour. Play with reset true, or from Stop, calls the
        /// ResetData override above.
        /// </summary>
        public override void Play(PageTransitionType transitionType, bool reset = true)
        {
            base.Play(transitionType, reset);
        }
        
        public override void Pause()
        {
            base.Pause();
        }

        public override void Stop()
        {
            base.Stop();
        }
    }


}
