/*
 * Turns an overlay text and panel on or off for an element bound to an id. Build stores the id
 * through Init, writes overlayString and enables both parts according to IsDisplay. Setting
 * IsDisplay reruns Build with the stored id, so the change shows at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI.PartsBuilder
{
    public class OverlayBuilder: BuilderBase
    {
        protected long id;
        [SerializeField]
        public string overlayString;
        [SerializeField]
        protected Text overlayText;
        [SerializeField]
        protected Image overlayPanel;

        protected bool isDisplay = false;
        public bool IsDisplay
        {
            get { return isDisplay; }
            // Before any Build call the stored id is the default 0, so setting this first rebuilds
            // with id 0.
            set
            {
                isDisplay = value;
                Build(id);
            }
        }

        public override void Build(long id)
        {
            Init(id);
            if ( overlayText != null )
            {
                overlayText.text = overlayString;
                overlayText.enabled = IsDisplay;
            }
            if ( overlayPanel != null )
            {
                overlayPanel.enabled = IsDisplay;
            }
        }

        /// <summary>
        /// Leaves the enabled state of the text and panel unchanged.
        /// </summary>
        public override void ReleaseResources()
        {
            if ( overlayText != null )
            {
                overlayText.text = string.Empty;
            }
            if ( overlayPanel != null )
            {
                overlayPanel.sprite = null;
            }
        }

        protected virtual void Init(long id)
        {
            this.id = id;
        }
    }
}
