/*
 * Binds one detail-mode tab to the scene's current mode. At Start it gives the tab's responder
 * this tab's mode and subscribes to mode changes. On each change it moves the tab under the
 * selecting parent when the new mode equals its own, and under the unselecting parent otherwise.
 */
using Belretec.Common;
using UnityEngine;

namespace Belretec.Card.UI.CardDetail
{
    public class DetailModeTabParentChanger : AutoMoveParentChanger
    {
        [SerializeField] private DetailMode mode = DetailMode.Unselected;

        private bool isInitialized = false;

        private void Start()
        {
            this.Init();
        }

        private void Init()
        {
            if (this.isInitialized)
            {
                return;
            }
            this.isInitialized = true;

            var responder = this.element.GetComponent<DetailModeTabResponder>();
            responder.Init(this.mode);

            CardDetailRoot.GetInstance(this.gameObject.scene).onDetailModeChanged += this.OnDetailModeChanged;
            // Applies the current mode once at start, since the event only reports later changes;
            // the old-mode argument is ignored by the handler.
            this.OnDetailModeChanged(DetailMode.Unselected, CardDetailRoot.GetInstance(this.gameObject.scene).CurrentMode);
        }

        private void OnDetailModeChanged(DetailMode currentMode, DetailMode newMode)
        {
            if (newMode == this.mode)
            {
                this.ChangeSelectingParent();
            }
            else
            {
                this.ChangeUnselectingParent();
            }
        }
    }
}
