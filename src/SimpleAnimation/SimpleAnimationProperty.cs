/*
 * Describes one animation of a transform across three channels (position, euler angle and scale)
 * and writes the computed values onto the target. For each channel, the evaluate methods either
 * ease each axis from the from value to the to value using the chosen ease, or, when aniType is
 * Curve, read three per-axis AnimationCurves. EvaluateAnimation is the entry point: it picks the
 * plain Transform or the RectTransform path, then calls EvaluatePos, EvaluateAngle and
 * EvaluateScale for every channel whose disable flag is false. The deltaTime argument is passed
 * unchanged to both the easing call and AnimationCurve.Evaluate, so it acts as the curve time; the
 * default curves span 0 to 1.
 */
using UnityEngine;

namespace SimpleAnimation
{
    [System.Serializable]
    public class SimpleAnimationProperty
    {
        /// <summary>
        /// FromTo, From and To all take the same easing branch in every evaluate method, so only
        /// Curve behaves differently.
        /// </summary>
        public enum AnimationType
        {
            FromTo, From, To, Curve
        }

        //mo ta cac tham so trong animation
        public Transform targetTransform;
        /// <summary>
        /// Switches all three channels at once between the from/to fields and the curve fields.
        /// </summary>
        public AnimationType aniType;
        public float duration;
        /// <summary>
        /// Passed to every easing call and ignored when aniType is Curve.
        /// </summary>
        public EaseEquations.Ease ease;

        //position
        public bool disablePosition;
        /// <summary>
        /// Read only by the easing branch; in Curve mode the position comes only from curvePosX,
        /// curvePosY and curvePosZ.
        /// </summary>
        public Vector3 fromPos;
        public Vector3 toPos;
        /// <summary>
        /// In the first two constructors these curves are flat at 0, so Curve mode sends the target
        /// to the origin until the curves are edited.
        /// </summary>
        public AnimationCurve curvePosX;
        public AnimationCurve curvePosY;
        public AnimationCurve curvePosZ;

        //angle
        public bool disableAngle;
        /// <summary>
        /// Each axis is interpolated separately and then converted with Quaternion.Euler, so the
        /// rotation follows the euler components rather than the shortest turn between the two
        /// orientations.
        /// </summary>
        public Vector3 fromEulerAngle;
        public Vector3 toEulerAngle;
        public AnimationCurve curveAngleX;
        public AnimationCurve curveAngleY;
        public AnimationCurve curveAngleZ;

        //scale
        public bool disableScale;
        /// <summary>
        /// Defaults to one, and the scale curves default to a flat 1, so enabling scale without
        /// editing these values leaves the size unchanged.
        /// </summary>
        public Vector3 fromScale;
        public Vector3 toScale;
        public AnimationCurve curveScaleX;
        public AnimationCurve curveScaleY;
        public AnimationCurve curveScaleZ;

        /// <summary>
        /// animation constructors:
        /// to move around in editor
        /// </summary>
        public SimpleAnimationProperty()
        {
            targetTransform = null;
            aniType = AnimationType.FromTo;
            duration = 0.5f;
            ease = EaseEquations.Ease.Linear;

            // Only position is enabled by default; angle and scale stay off until their flags are
            // cleared.
            disablePosition = false;
            fromPos = Vector3.zero;
            toPos = Vector3.zero;
            // AnimationCurve.Linear(0, 0, 1, 0) is a flat line at 0 from time 0 to time 1.
            this.curvePosX = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            this.curvePosY = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            this.curvePosZ = AnimationCurve.Linear(0f, 0f, 1f, 0f);

            disableAngle = true;
            fromEulerAngle = Vector3.zero;
            toEulerAngle = Vector3.zero;
            this.curveAngleX = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            this.curveAngleY = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            this.curveAngleZ = AnimationCurve.Linear(0f, 0f, 1f, 0f);

            disableScale = true;
            fromScale = Vector3.one;
            toScale = Vector3.one;
            // Flat line at 1, matching the unit default of fromScale and toScale.
            this.curveScaleX = AnimationCurve.Linear(0f, 1f, 1f, 1f);
            this.curveScaleY = AnimationCurve.Linear(0f, 1f, 1f, 1f);
            this.curveScaleZ = AnimationCurve.Linear(0f, 1f, 1f, 1f);
        }

        /// <summary>
        /// Same defaults as the parameterless constructor, but bound to the given target.
        /// </summary>
        public SimpleAnimationProperty(Transform target)
        {
            targetTransform = target;
            aniType = AnimationType.FromTo;
            duration = 0.5f;
            ease = EaseEquations.Ease.Linear;

            disablePosition = false;
            fromPos = Vector3.zero;
            toPos = Vector3.zero;
            this.curvePosX = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            this.curvePosY = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            this.curvePosZ = AnimationCurve.Linear(0f, 0f, 1f, 0f);

            disableAngle = true;
            fromEulerAngle = Vector3.zero;
            toEulerAngle = Vector3.zero;
            this.curveAngleX = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            this.curveAngleY = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            this.curveAngleZ = AnimationCurve.Linear(0f, 0f, 1f, 0f);

            disableScale = true;
            fromScale = Vector3.one;
            toScale = Vector3.one;
            this.curveScaleX = AnimationCurve.Linear(0f, 1f, 1f, 1f);
            this.curveScaleY = AnimationCurve.Linear(0f, 1f, 1f, 1f);
            this.curveScaleZ = AnimationCurve.Linear(0f, 1f, 1f, 1f);
        }

        /// <summary>
        /// Builds the position curves as straight lines through the given endpoints, so Curve mode
        /// follows the same path as linear easing; for example, with fromPos (0,0,0) and toPos
        /// (10,0,0), curvePosX.Evaluate(0.5) gives 5.
        /// </summary>
        public SimpleAnimationProperty(Transform target, Vector3 fromPos, Vector3 toPos)
        {
            targetTransform = target;
            aniType = AnimationType.FromTo;
            duration = 0.5f;
            ease = EaseEquations.Ease.Linear;

            disablePosition = false;
            this.fromPos = fromPos;
            this.toPos = toPos;
            curvePosX = AnimationCurve.Linear(0f, fromPos.x, 1f, toPos.x);
            curvePosY = AnimationCurve.Linear(0f, fromPos.y, 1f, toPos.y);
            curvePosZ = AnimationCurve.Linear(0f, fromPos.z, 1f, toPos.z);

            disableAngle = true;
            fromEulerAngle = Vector3.zero;
            toEulerAngle = Vector3.zero;
            this.curveAngleX = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            this.curveAngleY = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            this.curveAngleZ = AnimationCurve.Linear(0f, 0f, 1f, 0f);

            disableScale = true;
            fromScale = Vector3.one;
            toScale = Vector3.one;
            this.curveScaleX = AnimationCurve.Linear(0f, 1f, 1f, 1f);
            this.curveScaleY = AnimationCurve.Linear(0f, 1f, 1f, 1f);
            this.curveScaleZ = AnimationCurve.Linear(0f, 1f, 1f, 1f);
        }

        /// <summary>
        /// tinh toan chuyen dong cua target trong deltaTime
        /// </summary>
        public Transform EvaluateAnimation(float deltaTime)
        {
            // With no target nothing is written and null is returned.
            if (targetTransform != null)
            {
                // A RectTransform goes through the anchored-position path so that UI elements move
                // relative to their anchors; any other runtime type uses localPosition.
                if (targetTransform.GetType() != typeof(RectTransform))
                {
                    EvaluateTransform(targetTransform, deltaTime);
                }
                else
                {
                    EvaluateRectTransform((RectTransform)targetTransform, deltaTime);
                }
            }

            // Returns the same transform that was animated, or null.
            return targetTransform;
        }

        /// <summary>
        /// tinh toan chuyen dong nay cua transform trong deltaTime
        /// dung cho transform thuong
        /// </summary>
        private void EvaluateTransform(Transform transform, float deltaTime)
        {
            if (transform == null)
            {
                return;
            }

            // Each flag is checked on its own, and a disabled channel keeps whatever value the
            // transform already had.
            if (!disablePosition)
            {
                transform.localPosition = EvaluatePos(deltaTime);
            }

            if (!disableAngle)
            {
                // Euler values are in degrees, as Quaternion.Euler expects.
                transform.localRotation = Quaternion.Euler(EvaluateAngle(deltaTime));
            }

            if (!disableScale)
            {
                transform.localScale = EvaluateScale(deltaTime);
            }
        }

        /// <summary>
        /// tinh toan chuyen dong nay cua transform trong deltaTime.
        /// dung cho rectTransform 
        /// </summary>
        private void EvaluateRectTransform(RectTransform rectTransform, float deltaTime)
        {
            if (rectTransform == null)
            {
                return;
            }

            if (!disablePosition)
            {
                // For UI elements, fromPos and toPos are therefore offsets from the anchors, not
                // local positions.
                rectTransform.anchoredPosition3D = EvaluatePos(deltaTime);
            }

            if (!disableAngle)
            {
                rectTransform.localRotation = Quaternion.Euler(EvaluateAngle(deltaTime));
            }

            if (!disableScale)
            {
                rectTransform.localScale = EvaluateScale(deltaTime);
            }
        }


        /// <summary>
        /// tinh toan pos trong deltaTime
        /// </summary>
        public Vector3 EvaluatePos(float deltaTime)
        {
            // If aniType matches no case, the zero vector is returned.
            Vector3 retVal = Vector3.zero;

            switch (aniType)
            {
                case AnimationType.FromTo:
                case AnimationType.From:
                case AnimationType.To:
                    // Each axis is eased separately with the same ease and the same time value.
                    retVal.x = EaseEquations.EasingFunction.Easing(fromPos.x, toPos.x, deltaTime, ease);

                    retVal.y = EaseEquations.EasingFunction.Easing(fromPos.y, toPos.y, deltaTime, ease);

                    retVal.z = EaseEquations.EasingFunction.Easing(fromPos.z, toPos.z, deltaTime, ease);

                    break;
                case AnimationType.Curve:
                    // The curve branch ignores fromPos, toPos and ease.
                    retVal.x = curvePosX.Evaluate(deltaTime);
                    retVal.y = curvePosY.Evaluate(deltaTime);
                    retVal.z = curvePosZ.Evaluate(deltaTime);

                    break;
            }

            return retVal;
        }

        /// <summary>
        /// tinh toan angle trong deltaTime
        /// </summary>
        public Vector3 EvaluateAngle(float deltaTime)
        {
            Vector3 retVal = Vector3.zero;

            switch (aniType)
            {
                case AnimationType.FromTo:
                case AnimationType.From:
                case AnimationType.To:
                    retVal.x = EaseEquations.EasingFunction.Easing(fromEulerAngle.x, toEulerAngle.x, deltaTime, ease);

                    retVal.y = EaseEquations.EasingFunction.Easing(fromEulerAngle.y, toEulerAngle.y, deltaTime, ease);

                    retVal.z = EaseEquations.EasingFunction.Easing(fromEulerAngle.z, toEulerAngle.z, deltaTime, ease);

                    break;
                case AnimationType.Curve:
                    retVal.x = curveAngleX.Evaluate(deltaTime);
                    retVal.y = curveAngleY.Evaluate(deltaTime);
                    retVal.z = curveAngleZ.Evaluate(deltaTime);

                    break;
            }

            return retVal;
        }

        /// <summary>
        /// tinh toan scale trong deltaTime
        /// </summary>
        public Vector3 EvaluateScale(float deltaTime)
        {
            // Starts at one, so an unmatched aniType gives unit scale instead of collapsing the
            // target to zero.
            Vector3 retVal = new Vector3(1f, 1f, 1f);

            switch (aniType)
            {
                case AnimationType.FromTo:
                case AnimationType.From:
                case AnimationType.To:
                    // With the default Linear ease and equal fromScale and toScale, this returns
                    // that same value at every time.
                    retVal.x = EaseEquations.EasingFunction.Easing(fromScale.x, toScale.x, deltaTime, ease);

                    retVal.y = EaseEquations.EasingFunction.Easing(fromScale.y, toScale.y, deltaTime, ease);

                    retVal.z = EaseEquations.EasingFunction.Easing(fromScale.z, toScale.z, deltaTime, ease);

                    break;
                case AnimationType.Curve:
                    retVal.x = curveScaleX.Evaluate(deltaTime);
                    retVal.y = curveScaleY.Evaluate(deltaTime);
                    retVal.z = curveScaleZ.Evaluate(deltaTime);

                    break;
            }

            return retVal;

        }

    }
}
