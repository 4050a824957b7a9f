/*
 * Wires a button so that clicking it opens the billing status popup in this object's scene.
 */
using Belretec.Common.UI.Support;
using Belretec.Common.UI.Input;
using UnityEngine;

namespace Belretec.Island.Etc.Parts
{
    public class BillingStatusButton : MonoBehaviour
    {
        [SerializeField]
        ButtonEventTrigger buttonEventTrigger = default;

        void Start()
        {
            // Clearing first leaves Open as the only click handler, even if listeners were
            // assigned in the Inspector.
            buttonEventTrigger.onClick.RemoveAllListeners();
            buttonEventTrigger.onClick.AddListener(Open);
        }

        public void Open()
        {
            BillingStatusPopupUI.Open(gameObject.scene);
        }
    }
}
