using Belretec.Common.UI;
using Belretec.Home;

namespace Belretec.Card.UI.CardEntrance
{
    /// <summary>
    /// The card hub's only state: back leads home.
    /// </summary>
    public class CardEntranceUIChildRoot : UIPrefabChildRoot
    {
        public override void ClickBackButton()
        {
            PlaneParentUIRoot.TransitionAndOpenHomeUI(gameObject.scene);
        }
    }
}
