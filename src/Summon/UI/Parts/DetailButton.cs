/*
 * Button that opens the URL stored by Build in a web view popup on click.
 */
using Belretec.Common.UI;
using Belretec.Common.UI.Input;

namespace Belretec.Summon.UI.Parts
{
    public class DetailButton : ButtonEventTrigger
    {
        string url;
        public void Build(string url)
        {
            this.url = url;
            // Clearing listeners first keeps a single handler across repeated Build calls. A null
            // URL leaves the click doing nothing.
            onClick.RemoveAllListeners();
            onClick.AddListener(OpenDetail);
        }

        void OpenDetail()
        {
            if (url == null)
            {
                return;
            }
            WebViewPopupUI.OpenCanvas(url, gameObject.scene);
        }
    }
}
