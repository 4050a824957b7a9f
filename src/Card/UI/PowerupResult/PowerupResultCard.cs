/*
 * Forwards a long press on the result card to the PowerupResultRoot singleton, which opens the
 * card's detail view.
 */
using Belretec.Common.UI.Input.Single;
using JetBrains.Annotations;

namespace Belretec.Card.UI.PowerupResult
{
    [UsedImplicitly]
    public class PowerupResultCard : EventResponder
    {
        protected override void OnLongPress()
        {
            PowerupResultRoot.Instance.OnCardLongPress();
        }
    }
}
