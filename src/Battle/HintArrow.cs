/*
 * Arrow sprite for hints. Setting Color swaps in the sprite for that unit color, and Slanted moves
 * the sprite to a configured offset or back to its origin.
 */
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Battle
{
    public class HintArrow : MonoBehaviour
    {
        #region Public Fields

        public SpriteRenderer spriteRenderer;
        public Sprite redSprite;
        public Sprite blueSprite;
        public Sprite greenSprite;
        public Sprite yellowSprite;
        public Sprite cyanSprite;
        public Vector3 slantAmount;

        #endregion

        #region Public Properties

        /// <summary>
        /// A value outside the five listed colors leaves the current sprite unchanged.
        /// </summary>
        public UnitColor Color
        {
            set
            {
                switch (value)
                {
                    case UnitColor.Red:
                        spriteRenderer.sprite = redSprite;
                        break;
                    case UnitColor.Blue:
                        spriteRenderer.sprite = blueSprite;
                        break;
                    case UnitColor.Green:
                        spriteRenderer.sprite = greenSprite;
                        break;
                    case UnitColor.Yellow:
                        spriteRenderer.sprite = yellowSprite;
                        break;
                    case UnitColor.Cyan:
                        spriteRenderer.sprite = cyanSprite;
                        break;
                }
            }
        }

        /// <summary>
        /// Moves only the sprite's transform, not the arrow's own. slantAmount is a local offset
        /// from the arrow: true applies it, false returns the sprite to local zero.
        /// </summary>
        public bool Slanted
        {
            set
            {
                if(value)
                {
                    spriteRenderer.transform.localPosition = slantAmount;
                }
                else
                {
                    spriteRenderer.transform.localPosition = Vector3.zero;
                }
            }
        }

        #endregion
    }
}
