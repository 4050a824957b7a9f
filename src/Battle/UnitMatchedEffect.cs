/*
 * Tints a matched-unit sprite with the configured color for each unit color, and uses white for
 * any other value.
 */
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Battle
{
    public class UnitMatchedEffect : MonoBehaviour
    {
        public SpriteRenderer spriteRenderer;
        public Color redColor;
        public Color blueColor;
        public Color greenColor;
        public Color yellowColor;
        public Color cyanColor;

        /// <summary>
        /// The default branch turns the sprite white for any value outside the five listed colors,
        /// so a previous tint does not stay on.
        /// </summary>
        public UnitColor Color
        {
            set
            {
                switch (value)
                {
                    case UnitColor.Red:
                        spriteRenderer.color = redColor;
                        break;
                    case UnitColor.Blue:
                        spriteRenderer.color = blueColor;
                        break;
                    case UnitColor.Green:
                        spriteRenderer.color = greenColor;
                        break;
                    case UnitColor.Yellow:
                        spriteRenderer.color = yellowColor;
                        break;
                    case UnitColor.Cyan:
                        spriteRenderer.color = cyanColor;
                        break;
                    default:
                        spriteRenderer.color = UnityEngine.Color.white;
                        break;
                }
            }
        }
    }
}
