/*
 * Shows one ball for each unit color in the given collection, spaced evenly around the Y axis, and
 * hides the balls of colors that are absent. It also fires the color-change animation when asked.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Battle
{
    public class ColorChange : MonoBehaviour
    {
        #region Public Fields

        public AnimatorHelper animator;

        public GameObject redBall;
        public GameObject blueBall;
        public GameObject greenBall;
        public GameObject yellowBall;
        public GameObject cyanBall;

        #endregion Public Fields

        #region Public Methods

        public void Init(ICollection<UnitColor> colors)
        {
            // The angle step is 360 divided by the number of colors: three colors give 120 degrees
            // each. An empty collection gives an infinite step, but then no ball is shown, so the
            // step is never used.
            var angle = 360.0f / colors.Count; ;
            // The counter starts at 1, so the first shown ball is turned by one step, not zero.
            // Example: Red, Green and Cyan with a 120 step get 120, 240 and 360 degrees.
            int i = 1;
            InitOneBall(colors.Contains(UnitColor.Red), redBall, ref i, angle);
            InitOneBall(colors.Contains(UnitColor.Blue), blueBall, ref i, angle);
            InitOneBall(colors.Contains(UnitColor.Green), greenBall, ref i, angle);
            InitOneBall(colors.Contains(UnitColor.Yellow), yellowBall, ref i, angle);
            InitOneBall(colors.Contains(UnitColor.Cyan), cyanBall, ref i, angle);
        }

        /// <summary>
        /// Advances the shared counter only for shown balls, so hidden colors leave no gap in the
        /// spacing.
        /// </summary>
        private void InitOneBall(bool active, GameObject ball, ref int i, float oneAngle)
        {
            if (active)
            {
                ball.gameObject.SetActive(true);
                ball.transform.rotation = Quaternion.Euler(0, i * oneAngle, 0);
                ++i;
            }
            else
            {
                ball.gameObject.SetActive(false);
            }
        }

        public void TriggerShock()
        {
            animator.animator.SetTrigger("ColorChangeMotion");
        }

        #endregion Public Methods
    }
}
