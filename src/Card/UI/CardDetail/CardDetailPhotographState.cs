/*
 * In the photograph state, clicking the card asks the scene's CardDetailRoot to close the
 * photograph view.
 */
using Belretec.Common;
using Belretec.Common.UI;
using UnityEngine;

namespace Belretec.Card.UI.CardDetail
{
    public class CardDetailPhotographState : CardDetailChildRoot
    {
        public override void CardClicked()
        {
            CardDetailRoot.GetInstance(this.gameObject.scene).CloseCardPhotograph();
        }
    }
}
