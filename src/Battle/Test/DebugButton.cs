/*
 * Shows or hides five debug buttons (win, lose, draw, danger, charge) as a group, and Switch flips
 * between the two states using a tracked flag.
 */
using System;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Belretec.Battle.Test
{




    public class DebugButton : MonoBehaviour
    {
        public UnityEngine.UI.Button iWinButton;
        public UnityEngine.UI.Button iLoseButton;
        public UnityEngine.UI.Button iDrawButton;
        public UnityEngine.UI.Button dangerButton;
        public UnityEngine.UI.Button chargeButton;

        /// <summary>
        /// Starts false, so the first Switch shows the buttons; it reflects the last Show or Hide
        /// call here, not the buttons' active state.
        /// </summary>
        private bool isShowing = false;

        public void Switch()
        {
            if (isShowing)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }
        

        public void Show()
        {
           isShowing = true;
           iWinButton.gameObject.SetActive(true);
           iLoseButton.gameObject.SetActive(true);
           iDrawButton.gameObject.SetActive(true);
           dangerButton.gameObject.SetActive(true);
           chargeButton.gameObject.SetActive(true);
        }

        public void Hide()
        {
            isShowing = false;
            iWinButton.gameObject.SetActive(false);
            iLoseButton.gameObject.SetActive(false);
            iDrawButton.gameObject.SetActive(false);
            dangerButton.gameObject.SetActive(false);
            chargeButton.gameObject.SetActive(false);
        }
    }
}
