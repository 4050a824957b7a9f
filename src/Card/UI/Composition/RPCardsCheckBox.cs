/*
 * Checkbox button tied to the root's with-RP-cards flag. Each click asks CompositionRoot to handle
 * the checkbox, then reads the flag back into the toggle.
 */
using Belretec.Common.UI.Input;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.Composition
{
    public class RPCardsCheckBox : ButtonEventTrigger
    {
        [SerializeField]
        private Toggle toggle;

        protected bool WithRPCards {
            get { return CompositionRoot.Instance.WithRPCards; }
        }

        /// <summary>
        /// Syncs the toggle before the listener is added, so it shows the current flag from the
        /// start.
        /// </summary>
        protected override void Start ()
        {
            base.Start ();
            UpdateCheckBox ();
            onClick.AddListener (ChangeFlag);
        }

        protected void ClickCheckBox ()
        {
            CompositionRoot.Instance.ClickRPCardsCheckBox ();
        }

        private void ChangeFlag ()
        {
            ClickCheckBox ();
            UpdateCheckBox ();
        }

        private void UpdateCheckBox ()
        {
            toggle.isOn = WithRPCards;
            // When on, the button tints the toggle's checkmark graphic; when off, it tints the
            // toggle's own target graphic.
            targetGraphic = toggle.isOn ? toggle.graphic : toggle.targetGraphic;
        }
    }
}
