using Belretec.Network;
using UnityEngine;

namespace Belretec.Common.UI.Support
{
    /// <summary>
    /// Opens a web page in the web view pop-up. A url that does not start with "http" is a path
    /// on the static page server.
    /// </summary>
    public class OpenWebButton : MonoBehaviour
    {
        [SerializeField]
        private string url;

        public string URL
        {
            get { return url.StartsWith("http") ? url : NetworkConfig.StaticPageUrl + url; }
        }

        public void Open()
        {
            WebViewPopupUI.SafeOpenCanvas(URL, gameObject.scene);
        }
    }
}
