/*
 * On start, loads the serialized URL of the assigned web panel, and does nothing when no panel is
 * assigned.
 */
using UnityEngine;

namespace Belretec.Common.UI
{
    public class WebViewSample : MonoBehaviour
    {
        [SerializeField] private WebViewPanel webViewPanel = default;

        private void Start()
        {
            if (webViewPanel != null)
            {
                webViewPanel.Load(null);
            }
        }
    }
}
