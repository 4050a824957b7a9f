/*
 * Animates a RectTransform zooming between scale 1 and maxScale, moving its local position between
 * the position captured at Start and a target set from a point. ZoomIn and ZoomOut set the
 * direction and return an AnimationBlock. The block wraps a coroutine that applies rate 0, sets
 * isZoom and then waits. Update turns elapsed time into an eased rate each frame, and once
 * duration has passed it applies rate 1 and clears isZoom, which ends the coroutine. UpdateScaling
 * is the one place that writes scale and position, and subclasses override it to drive more
 * properties from the same rate.
 */
using UnityEngine;
using System;
using System.Collections;

using AnimationBlockLibrary;

namespace Belretec.Common.UI
{
    [RequireComponent(typeof(RectTransform))]

    public class ZoomView : MonoBehaviour
    {
        /// <summary>
        /// The Back curves use parameter as their overshoot amount and fall back to 1.70158 when
        /// parameter is not positive.
        /// </summary>
        public enum EasingFunction
        {
            Linear,
            EaseInCubic,
            EaseOutCubic,
            EaseInOutCubic,
            EaseInExpo,
            EaseOutExpo,
            EaseInOutExpo,
            EaseInCirc,
            EaseOutCirc,
            EaseInOutCirc,
            EaseInBack,
            EaseOutBack,
            EaseInOutBack,
        }

        public enum ZoomDirection
        {
            ZoomIn,
            ZoomOut,
        }

        #region Private

        /// <summary>
        /// Full zoom factor, which also scales how far SetTargetPosition moves the view.
        /// </summary>
        [SerializeField] private float maxScale = 6f;
        [SerializeField] private float duration = 1f;
        [SerializeField] private EasingFunction easingFunction;
        [SerializeField] private float parameter;

        protected ZoomDirection zoomDirection;

        /// <summary>
        /// True while an animation runs. Update advances it and clears it, and that also lets
        /// ZoomCR finish.
        /// </summary>
        protected bool isZoom;
        protected float startTime;
        protected float currentScale;
        /// <summary>
        /// Scale at rate 0 when zooming in and at rate 1 when zooming out.
        /// </summary>
        protected float minScale = 1f;
        protected Vector3 defaultPosition = Vector3.zero;
        protected Vector3 targetPosition = Vector3.zero;

        [NonSerialized]
        protected RectTransform m_Rect;
        protected RectTransform rectTransform
        {
            get
            {
                if (m_Rect == null)
                {
                    m_Rect = GetComponent<RectTransform>();
                }

                return m_Rect;
            }
        }

        #endregion

        #region Public

        public float Duration { get { return duration; } }

        protected void Start()
        {
            defaultPosition = rectTransform.localPosition;
        }

        /// <summary>
        /// Does not stop a running zoom, so the next Update overwrites this pose while isZoom is
        /// true.
        /// </summary>
        public virtual void Reset()
        {
            rectTransform.localPosition = defaultPosition;
            rectTransform.localScale = Vector3.one;
        }

        public void SetTargetPosition(float x, float y)
        {
            // Moves the view opposite to the point, scaled by maxScale - 1. For example, maxScale
            // 6 and point (10, 20) give a target of (-50, -100, 0).
            targetPosition = new Vector3(-x, -y, 0) * (maxScale - 1);
        }

        public AnimationBlock ZoomIn()
        {
            zoomDirection = ZoomDirection.ZoomIn;
            // The direction must be set before ZoomCR runs, because UpdateScaling reads it.
            return this.CoroutineAnimation(ZoomCR());
        }

        public AnimationBlock ZoomIn(float x, float y)
        {
            // The target persists, so later calls without coordinates reuse it.
            SetTargetPosition(x, y);
            return ZoomIn();
        }

        public AnimationBlock ZoomOut()
        {
            zoomDirection = ZoomDirection.ZoomOut;
            return this.CoroutineAnimation(ZoomCR());
        }

        public AnimationBlock ZoomOut(float x, float y)
        {
            SetTargetPosition(x, y);
            return ZoomOut();
        }

        protected IEnumerator ZoomCR()
        {
            startTime = Time.timeSinceLevelLoad;
            // Applies rate 0 at once instead of waiting for the first Update.
            UpdateScaling(0f);

            // After rate 0, currentScale is minScale when zooming in and maxScale when zooming
            // out. The anchored position is therefore multiplied by 1 or by maxScale (6 by
            // default).
            rectTransform.anchoredPosition *= currentScale;
            isZoom = true;
            // Yields every frame until Update clears isZoom, so the AnimationBlock lasts exactly
            // as long as the animation.
            while (isZoom)
            {
                yield return null;
            }
        }

        #endregion

        #region Update

        protected void Update()
        {
            if (isZoom)
            {
                var elpasedTime = Time.timeSinceLevelLoad - startTime;
                // Past duration, rate 1 is applied exactly, so the view ends at its final pose
                // whatever the easing or frame timing.
                if (elpasedTime > duration)
                {
                    UpdateScaling(1f);
                    isZoom = false;
                    return;
                }

                // Here elapsed time is within 0..duration, but Back easings can return rates
                // outside 0..1.
                var result = ApplyEasingFunction(elpasedTime, duration);
                UpdateScaling(result);
            }
        }

        /// <summary>
        /// Scale and position move by the same rate. Zooming in goes from minScale and
        /// defaultPosition to maxScale and targetPosition, and zooming out goes the reverse way.
        /// For example, rate 0.5 from scale 1 to 6 gives 3.5.
        /// </summary>
        protected virtual void UpdateScaling(float rate)
        {
            if (zoomDirection == ZoomDirection.ZoomIn)
            {
                currentScale = Lerp(minScale, maxScale, rate);
                rectTransform.localPosition = Lerp(defaultPosition, targetPosition, rate);
            }
            else
            {
                currentScale = Lerp(maxScale, minScale, rate);
                rectTransform.localPosition = Lerp(targetPosition, defaultPosition, rate);
            }

            rectTransform.localScale = Vector3.one * currentScale;
        }

        #endregion

        #region Easing

        /// <summary>
        /// Uses the clamped Mathf.Lerp inside 0..1 and the linear formula outside it, so
        /// overshooting rates extrapolate. For example, start 1, end 6 and rate 1.1 give 6.5.
        /// </summary>
        protected float Lerp(float start, float end, float rate)
        {
            // Unclampでも補間できる
            if (0f <= rate && rate <= 1)
            {
                return Mathf.Lerp(start, end, rate);
            }

            return ((end - start) * rate) + start;
        }

        /// <summary>
        /// Applies the same rule per component.
        /// </summary>
        protected Vector3 Lerp(Vector3 start, Vector3 end, float rate)
        {
            // Unclampでも補間できる
            if (0f <= rate && rate <= 1)
            {
                return Vector3.Lerp(start, end, rate);
            }

            return new Vector3
                (
                Lerp(start.x, end.x, rate),
                Lerp(start.y, end.y, rate),
                Lerp(start.z, end.z, rate)
                );
        }

        /// <summary>
        /// Maps elapsed seconds to an eased rate that starts at 0 and ends at or near 1. Most
        /// curves cap elapsed time at duration first, and any unlisted value behaves as Linear.
        /// </summary>
        protected float ApplyEasingFunction(float elapsedTime, float duration)
        {
            switch (easingFunction)
            {
                default:
                case EasingFunction.Linear:
                    return elapsedTime / duration;

                case EasingFunction.EaseInCubic:
                    elapsedTime = elapsedTime > duration ? 1f : elapsedTime / duration;
                    // Cubic in: at half duration the rate is 0.125.
                    return elapsedTime * elapsedTime * elapsedTime;
                case EasingFunction.EaseOutCubic:
                    elapsedTime = elapsedTime > duration ? 1f : elapsedTime / duration;
                    elapsedTime -= 1;
                    return   elapsedTime * elapsedTime * elapsedTime + 1;
                case EasingFunction.EaseInOutCubic:
                    // In-out curves scale time to 0..2, using the in curve for the first half and
                    // a mirrored out curve for the second. At three quarters of duration t is 1.5,
                    // giving ((-0.5)^3 + 2) / 2 = 0.9375.
                    elapsedTime = elapsedTime > duration ? 2f : elapsedTime / (duration / 2);
                    if (elapsedTime < 1) return elapsedTime * elapsedTime * elapsedTime / 2;
                    else
                    {
                        elapsedTime -= 2;
                        return (elapsedTime * elapsedTime * elapsedTime + 2) / 2;
                    }

                case EasingFunction.EaseInExpo:
                    elapsedTime = elapsedTime > duration ? duration : elapsedTime;
                    // Expo in starts at 2^-10 rather than exactly 0.
                    return Mathf.Pow(2, 10 * (elapsedTime / duration - 1));
                case EasingFunction.EaseOutExpo:
                    elapsedTime = elapsedTime > duration ? duration : elapsedTime;
                    // Expo out ends at 1 - 2^-10; the rate 1 applied after duration closes that
                    // gap.
                    return -Mathf.Pow(2, -10 * elapsedTime / duration) + 1;
                case EasingFunction.EaseInOutExpo:
                    elapsedTime = elapsedTime > duration ? 2f : elapsedTime / (duration / 2);
                    if (elapsedTime < 1) return Mathf.Pow(2, 10 * (elapsedTime - 1)) / 2;
                    else
                    {
                        elapsedTime -= 1;
                        // Both halves give 0.5 at the midpoint.
                        return (-Mathf.Pow(2, -10 * elapsedTime) + 2) / 2;
                    }

                case EasingFunction.EaseInCirc:
                    elapsedTime = elapsedTime > duration ? 1f : elapsedTime / duration;
                    // Circular in: at half duration the rate is 1 - sqrt(0.75), about 0.134.
                    return -(Mathf.Sqrt(1 - (elapsedTime * elapsedTime)) - 1);
                case EasingFunction.EaseOutCirc:
                    elapsedTime = elapsedTime > duration ? 1f : elapsedTime / duration;
                    elapsedTime -= 1;
                    return  Mathf.Sqrt(1 - (elapsedTime * elapsedTime));
                case EasingFunction.EaseInOutCirc:
                    elapsedTime = elapsedTime > duration ? 2f : elapsedTime / (duration / 2);
                    if (elapsedTime < 1) return -(Mathf.Sqrt(1 - (elapsedTime * elapsedTime)) - 1) / 2;
                    else
                    {
                        elapsedTime -= 2;
                        return  (Mathf.Sqrt(1 - (elapsedTime * elapsedTime)) + 1) / 2;
                    }

                case EasingFunction.EaseInBack:
                    var selectedRate = (parameter > 0) ? parameter : 1.70158f;
                    elapsedTime = elapsedTime / duration;
                    // Dips below 0 early. With 1.70158 at t 0.5 the rate is 0.25 * (1.35079 -
                    // 1.70158), about -0.088, so the scale briefly passes minScale.
                    return  elapsedTime * elapsedTime * ((selectedRate + 1) * elapsedTime - selectedRate);
                case EasingFunction.EaseOutBack:
                    var selectedValue = (parameter > 0) ? parameter : 1.70158f;
                    elapsedTime = (elapsedTime / duration) - 1;
                    // Overshoots above 1 before settling at 1 when t reaches 0.
                    return  elapsedTime * elapsedTime * ((selectedValue + 1) * elapsedTime + selectedValue) + 1;
                case EasingFunction.EaseInOutBack:
                    var selectedParam = (parameter > 0) ? parameter : 1.70158f;
                    selectedParam *= 1.525f;
                    elapsedTime = elapsedTime > duration ? 2 : elapsedTime / (duration / 2);
                    if (elapsedTime < 1) return elapsedTime * elapsedTime * ((selectedParam + 1) * elapsedTime - selectedParam) / 2;
                    else
                    {
                        elapsedTime -= 2;
                        return (elapsedTime * elapsedTime * ((selectedParam + 1) * elapsedTime + selectedParam) + 2) / 2;
                    }
            }
        }

        #endregion
    }
}
