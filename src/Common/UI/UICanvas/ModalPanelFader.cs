/*
 * Fades the modal panel Image between alpha 0 and 0.75 and switches raycast blocking on or off at
 * once. Show and Hide only set the target alpha and the blocking flag. Update then steps alpha
 * toward the target each frame and keeps the image enabled while it is blocking or still visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI.UICanvas
{
    public class ModalPanelFader : MonoBehaviour
    {
        private const float DurationSeconds = 0.1f;
        private const float MaxAlpha = 0.75f;
        private const float MinAlpha = 0f;

        [SerializeField]
        private Image panel;

        private float destinationAlpha;
        private bool block;

        void Start()
        {
            panel.enabled = false;
        }

        public void Show()
        {
            Change(MaxAlpha, true);
        }

        public void Hide()
        {
            Change(MinAlpha, false);
        }

        private void Change(float alpha, bool raycast)
        {
            destinationAlpha = alpha;
            block = raycast;
            UpdatePanelEnabled();
        }

        void Update()
        {
            UpdatePanelEnabled();
            UpdatePanelAlpha();
        }

        private void UpdatePanelEnabled()
        {
            panel.raycastTarget = block;
            panel.enabled = GetPanelEnabled();
        }

        /// <summary>
        /// During a fade-out the image stays enabled until alpha reaches 0, then turns off.
        /// </summary>
        private bool GetPanelEnabled()
        {
            if (block)
            {
                return true;
            }

            return panel.color.a > MinAlpha;
        }

        private void UpdatePanelAlpha()
        {
            var alpha = panel.color.a;
            if (alpha == destinationAlpha)
            {
                return;
            }

            // During a scene transition, alpha jumps straight to the target.
            if(SceneTransitionManager.Instance.IsTransitioning)
            {
                SetColor(destinationAlpha);
                return;
            }            

            // The step is 0.75 per 0.1 s: at 60 fps delta is 0.125, so a full fade takes six
            // frames, and the clamp stops alpha at 0 or 0.75.
            var delta = MaxAlpha * (Time.deltaTime / DurationSeconds);
            if (alpha > destinationAlpha)
            {
                alpha = Mathf.Max(MinAlpha, alpha - delta);
            }
            else
            {
                alpha = Mathf.Min(MaxAlpha, alpha + delta);
            }
            SetColor(alpha);
        }

        private void SetColor(float alpha)
        {
            panel.color = new Color(
                panel.color.r, panel.color.g, panel.color.b, alpha);
        }
    }
}
