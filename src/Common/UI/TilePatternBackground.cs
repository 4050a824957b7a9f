/*
 * Colours the two graphics of a patterned background and switches between its two effect objects.
 * SetColor records the colours currently shown as the start of a fade and the new colours as its
 * end, then resets the timer. Update blends between them each frame until the timer reaches
 * fadeTime. SetColorImmediately and Apply write the colours directly; either graphic may be
 * unassigned, and it is then skipped.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI
{
    /// <summary>
    /// The tiled background of the UI screens: a bright and a dark colour, and an effect laid
    /// over them. SetColor fades to the new colours; SetColorImmediately sets them at once.
    /// </summary>
    public class TilePatternBackground : MonoBehaviour
    {
        [SerializeField]
        private Graphic brightGraphic;

        [SerializeField]
        private Graphic darkGraphic;

        [SerializeField]
        private GameObject gradationEffect;

        [SerializeField]
        private GameObject spotlightEffect;

        [SerializeField]
        private float fadeTime = 0.3f;

        /// <summary>
        /// The endpoints of the fade. time counts seconds since the last SetColor, and IsFading
        /// stays true while it is below fadeTime.
        /// </summary>
        private Color fromBright;
        private Color fromDark;
        private Color toBright;
        private Color toDark;
        private float time;

        public BackgroundEffectType EffectType { get; private set; }

        public bool IsFading
        {
            get { return time < fadeTime; }
        }

        public void SetColor(Color32 bright, Color32 dark)
        {
            // The fade starts from the colour each graphic shows now, so a fade that is cut off
            // continues smoothly. A missing graphic starts from its target colour instead.
            fromBright = GetColor(brightGraphic, bright);
            fromDark = GetColor(darkGraphic, dark);
            toBright = bright;
            toDark = dark;
            time = 0f;
            // With a zero or negative fadeTime, IsFading is already false and Update would never
            // apply the new colours, so they are set here directly.
            if (fadeTime <= 0f)
            {
                SetColorImmediately(bright, dark);
            }
        }

        public void SetColorImmediately(Color32 bright, Color32 dark)
        {
            toBright = bright;
            toDark = dark;
            // Setting time to fadeTime ends any fade in progress, so Update stops overwriting
            // these colours.
            time = fadeTime;
            Apply(bright, dark);
        }

        public void SetEffectType(BackgroundEffectType effectType)
        {
            EffectType = effectType;
            if (gradationEffect != null)
            {
                // Each effect is active only for its own type; any other type turns both off.
                gradationEffect.SetActive(effectType == BackgroundEffectType.Gradation);
            }
            if (spotlightEffect != null)
            {
                spotlightEffect.SetActive(effectType == BackgroundEffectType.Spotlight);
            }
        }

        private void Update()
        {
            if (!IsFading)
            {
                return;
            }
            time += Time.deltaTime;
            // Clamp01 keeps the last frame from overshooting. With fadeTime 0.3, a time of 0.15
            // gives t = 0.5, halfway; 0.33 clamps to 1, the exact target colours, and the next
            // frame stops because IsFading is false.
            var t = Mathf.Clamp01(time / fadeTime);
            Apply(Color.Lerp(fromBright, toBright, t), Color.Lerp(fromDark, toDark, t));
        }

        private void Apply(Color bright, Color dark)
        {
            if (brightGraphic != null)
            {
                brightGraphic.color = bright;
            }
            if (darkGraphic != null)
            {
                darkGraphic.color = dark;
            }
        }

        private static Color GetColor(Graphic graphic, Color fallback)
        {
            return graphic != null ? graphic.color : fallback;
        }
    }
}
