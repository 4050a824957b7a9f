/*
 * Adds a fade to the zoom animation. Each time the base class applies a rate, the CanvasGroup
 * alpha moves from maxAlpha to minAlpha while zooming in and back from minAlpha to maxAlpha while
 * zooming out.
 */
using System;
using UnityEngine;

namespace Belretec.Common.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class FadeZoomView : ZoomView
    {
        [NonSerialized]
        private CanvasGroup m_CanvasGroup;
        private CanvasGroup canvasGroup
        {
            get
            {
                if (m_CanvasGroup == null)
                {
                    m_CanvasGroup = GetComponent<CanvasGroup>();
                }

                return m_CanvasGroup;
            }
        }

        [SerializeField] private float minAlpha = 0f;
        [SerializeField] private float maxAlpha = 1f;

        protected override void UpdateScaling(float rate)
        {
            base.UpdateScaling(rate);

            if (zoomDirection == ZoomDirection.ZoomIn)
            {
                // Mathf.Lerp clamps the rate to 0..1, so Back easings that overshoot stop at the
                // alpha limits, while the base class's own Lerp lets scale overshoot.
                canvasGroup.alpha = Mathf.Lerp(maxAlpha, minAlpha, rate);
            }
            else
            {
                canvasGroup.alpha = Mathf.Lerp(minAlpha, maxAlpha, rate);
            }
        }
    }
}
