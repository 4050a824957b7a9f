/*
 * Base class for a toggle button that mirrors a sale-permission flag held by TileSaleUIRoot. On
 * click, the subclass flips the flag, the toggle is redrawn from the flag, and then the root
 * re-evaluates its OK button.
 */
using Belretec.Common.UI.Input;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Island
{
    public abstract class CanSellCheckBox : ButtonEventTrigger
    {
        [SerializeField] private Toggle toggle;

        protected abstract bool CanSell { get; }

        protected override void Start()
        {
            base.Start();

            UpdateCheckBox();

            onClick.AddListener(ChangeFlag);
        }

        private void ChangeFlag()
        {
            ClickCheckBox();
            UpdateCheckBox();
            TileSaleUIRoot.Instance.UpdateUI();
        }

        protected abstract void ClickCheckBox();

        private void UpdateCheckBox()
        {
            // The toggle is set from the root's flag rather than flipped locally, so after each
            // click it shows the root's value, and the button's highlight target follows whichever
            // toggle graphic now applies.
            var canSell = CanSell;

            toggle.isOn = canSell;

            if (!toggle.isOn)
            {
                targetGraphic = toggle.targetGraphic;
            }
            else
            {
                targetGraphic = toggle.graphic;
            }
        }
    }
}
