/*
 * Links the result canvas to its builder. Each Init method stores the caller's callback and builds
 * the window with a fixed title and bottom message, passing Close as the window's close action.
 * Close hides the canvas and calls the stored onClose through SafeCall from the hide callback.
 */
using Belretec.Common;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.PresentBox
{
    public class ReceiptResultUIRoot : MonoBehaviour
    {
        private System.Action onClose;

        [SerializeField] private ReceiptResultUICanvas uiCanvas;

        [SerializeField] private ReceiptResultUIBuilder uiBuilder;

        public void InitAsReceipt(Dictionary<PresentType, int> counts, string additionalMessage, System.Action onClose)
        {
            this.onClose = onClose;

            var bottomMessage = "を受け取りました。";
            // A non-empty additional message is appended directly after the base line, with no
            // separator.
            if (!additionalMessage.IsNullOrEmpty())
            {
                bottomMessage += additionalMessage;
            }

            uiBuilder.Build(counts, "受取完了", bottomMessage, Close);
        }

        public void InitAsPresentToBox(Dictionary<PresentType, int> counts, System.Action onClose)
        {
            this.onClose = onClose;

            uiBuilder.Build(counts, "報酬獲得", "をプレゼントボックスに送りました。", Close);
        }

        public void Close()
        {
            uiCanvas.Hide(() =>
            {
                onClose.SafeCall();
            });
        }
    }
}
