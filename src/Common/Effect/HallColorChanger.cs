/*
 * Fades two mesh materials together between the hall's starting color and a darkened copy of it
 * over 1.5 seconds, or sets either color instantly. Init must run first: it takes the renderers'
 * material instances and records the hall color from which all targets derive. Each fade or forced
 * set first stops the running transition, so at most one coroutine changes the colors at a time.
 */
using System.Collections;
using UnityEngine;


namespace Belretec.Common.Effect
{
    public class HallColorChanger : MonoBehaviour
    {
        /// <summary>
        /// Fade duration in seconds.
        /// </summary>
        private const float TransitionTime = 1.5f;

        /// <summary>
        /// Scales the default RGB; for example, default (0.8, 0.6, 0.4) at 0.5 becomes (0.4, 0.3,
        /// 0.2).
        /// </summary>
        [SerializeField]
        private float darkIntensity = 0.5f;

        private Material hallMaterial;
        private Material innerPlateMaterial;
        private Color defaultHallColor;
        private Coroutine colorTransitionCoroutine;

        public void Init(MeshRenderer hallRenderer, MeshRenderer innerPlateRenderer)
        {
            // Renderer.material returns a per-renderer instance, so color changes do not reach
            // other renderers sharing the asset.
            hallMaterial = hallRenderer.material;
            innerPlateMaterial = innerPlateRenderer.material;
            defaultHallColor = hallMaterial.color;
        }

        public void DarkenHallColor()
        {
            FadeHallColor(darkIntensity);
        }

        public void FadeHallColor(float intensity)
        {
            SafeStopTransition();
            // Starting from the current color lets an interrupted fade continue from where it
            // stopped, without a jump.
            var fromColor = hallMaterial.color;
            // The three-argument Color constructor sets alpha to 1, so the target does not keep
            // the default color's alpha.
            var toColor = new Color(defaultHallColor.r * intensity, defaultHallColor.g * intensity, defaultHallColor.b * intensity);
            colorTransitionCoroutine = StartCoroutine(DarkenHallTransition(fromColor, toColor, TransitionTime));
        }

        IEnumerator DarkenHallTransition(Color fromColor, Color toColor, float transitionTime)
        {
            var startTime = Time.time;
            var t = 0f;

            // t is elapsed time divided by the duration; 0.75 seconds into a 1.5-second fade gives
            // t = 0.5, halfway, and the loop ends once t passes 1.
            while (t <= 1)
            {
                hallMaterial.color = Color.Lerp(fromColor, toColor, t);
                // The inner plate copies the hall color every frame, so the two stay identical
                // throughout the fade.
                innerPlateMaterial.color = hallMaterial.color;
                yield return null;
                t = (Time.time - startTime) / transitionTime;
            }
        }

        public void ResetHallColor()
        {
            SafeStopTransition();
            var fromColor = hallMaterial.color;
            var toColor = defaultHallColor;
            colorTransitionCoroutine = StartCoroutine(DarkenHallTransition(fromColor, toColor, TransitionTime));
        }

        void SafeStopTransition()
        {
            if (colorTransitionCoroutine != null)
            {
                StopCoroutine(colorTransitionCoroutine);
                colorTransitionCoroutine = null;
            }
        }

        public void ForceDarkenHallColor()
        {
            SafeStopTransition();
            // This is the same target as DarkenHallColor, applied at once with no fade.
            var toColor = new Color(defaultHallColor.r * darkIntensity, defaultHallColor.g * darkIntensity, defaultHallColor.b * darkIntensity);
            hallMaterial.color = toColor;
            innerPlateMaterial.color = toColor;
        }

        public void ForceResetHallColor()
        {
            SafeStopTransition();
            hallMaterial.color = defaultHallColor;
            innerPlateMaterial.color = defaultHallColor;
        }
    }
}
