/*
 * Drives a button whose click opens a web view popup for the URL most recently given to SetURL.
 */
using Belretec.BattleEntrance;
using Belretec.Common.UI.Input;

namespace Belretec.Quest
{
  public class OpenWebViewButton : ButtonEventTrigger {

    public void SetURL(string url)
    {
      this.onClick.RemoveAllListeners();
      this.onClick.AddListener(() => WebViewForBattlePopupUI.OpenCanvas(url, this.gameObject.scene));
    }
  }
}
