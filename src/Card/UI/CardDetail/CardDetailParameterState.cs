/*
 * In the parameter state, clicking the card asks the scene's CardDetailRoot to open the photograph
 * view.
 */
using Belretec.Common;
using Belretec.Common.UI;
using UnityEngine;

namespace Belretec.Card.UI.CardDetail
{
    public class CardDetailParameterState: CardDetailChildRoot
    {
        public override void CardClicked()
        {
            CardDetailRoot.GetInstance(this.gameObject.scene).OpenCardPhotograph();
        }
    }
}
