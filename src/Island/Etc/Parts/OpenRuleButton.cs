/*
 * Opens a web view popup canvas on a fixed help page, in this object's scene.
 */
using Belretec.Common.UI;
using UnityEngine;

namespace Belretec.Island.Etc.Parts
{
    public class OpenRuleButton : MonoBehaviour
    {
        public void Open()
        {
            WebViewPopupUI.OpenCanvas("https://game-help.example/help.html?api=true", gameObject.scene);
        }
    }
}
