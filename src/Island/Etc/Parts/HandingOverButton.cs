/*
 * Wires a button so that clicking it calls SetHandingOverSourceDevice on this scene's
 * HandingOverManager.
 */
using Belretec.Common;
using Belretec.Common.HandingOver;
using Belretec.Common.UI.Input;
using UnityEngine;

namespace Belretec.Island.Etc.Parts
{
    public class HandingOverButton : MonoBehaviour
    {
        [SerializeField]
        ButtonEventTrigger buttonEventTrigger = default;

        void Start()
        {
            // Clearing first leaves Open as the only click handler, even if listeners were
            // assigned in the Inspector.
            this.buttonEventTrigger.onClick.RemoveAllListeners();
            this.buttonEventTrigger.onClick.AddListener(Open);
        }

        public void Open()
        {
            SingletonMonoBehaviour<HandingOverManager>.GetInstance(gameObject.scene)
                .SetHandingOverSourceDevice();
        }
    }
}
