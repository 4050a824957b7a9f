/*
 * Wires the receive button on one present row: a normal click passes the row's present id to
 * PresentBoxUIRoot.Instance.CurrentChild.ClickGetPresentButton, and a click while disabled opens a
 * dialog with the stored reason. The row builder stores that reason each time it sets the button's
 * enabled state for cards or islands.
 */
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI;
using Belretec.Common.UI.SavingScroll;
using Belretec.Constants;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Belretec.PresentBox
{
    /// <summary>
    /// プレゼントボックスUIでプレゼントを受け取るときに押すボタン
    /// </summary>
    public class GetPresentButton : ScrollItemPartsButton
    {
        [SerializeField] private PresentBoxScrollItem presentBoxScrollItem;

        private string reason;

        protected override ISoundPlayable[] EnabledButtonSEPaths =>
            new ISoundPlayable[] { SoundConst.OKSEPath };

        protected override void Start()
        {
            base.Start();
            onClick.AddListener(GetPresent);
        }

        private void GetPresent()
        {
            PresentBoxUIRoot.Instance.CurrentChild.ClickGetPresentButton(presentBoxScrollItem.Id);
        }

        public void SetReasonWhyDisabled(string reason)
        {
            this.reason = reason;
        }

        protected override void OnPointerClickWhenDisabled(PointerEventData eventData)
        {
            // Shows the most recently stored reason, in a dialog tied to this button's scene.
            PopUp.OpenDialog(reason, gameObject.scene, null);
        }
    }
}
