/*
 * Shows a web page in the WebViewObject on the same GameObject. Load initialises the view, applies
 * the pixel margins held in the public left, top, right and bottom fields, loads the URL and makes
 * the view visible. Unload only hides it again. Margins must be set before Load for them to take
 * effect.
 */
using UnityEngine;

namespace Belretec.Common.UI
{
    [RequireComponent(typeof(WebViewObject))]
    public class WebViewPanel : MonoBehaviour
    {
        WebViewObject webView;

        [SerializeField] private string url = string.Empty;

        public int left = 50, top = 10, right = 50, bottom = 10;

        public void Load( string requestUrl )
        {
            // A null or empty argument keeps the serialized url, so Load(null) opens the
            // configured page.
            if (requestUrl.IsNullOrEmpty() == false)
            {
                url = requestUrl;
            }

            Debug.Log($"[BeginnerHelp] {Time.time} WebViewPanel.Load1");
            webView = GetComponent<WebViewObject>();
            Debug.Log($"[BeginnerHelp] {Time.time} WebViewPanel.Load2");
            webView.Init(null, true, null);
            Debug.Log($"[BeginnerHelp] {Time.time} WebViewPanel.Load3");
            webView.SetMargins(left, top, right, bottom);
            Debug.Log($"[BeginnerHelp] {Time.time} WebViewPanel.Load4");
            webView.LoadURL(url);
            Debug.Log($"[BeginnerHelp] {Time.time} WebViewPanel.Load5");
            webView.SetVisibility(true);
            Debug.Log($"[BeginnerHelp] {Time.time} WebViewPanel.Load6");
        }

        public void Unload()
        {
            // webView is only assigned in Load, so Unload relies on Load having run first.
            webView.SetVisibility(false);
        }
    }
}
