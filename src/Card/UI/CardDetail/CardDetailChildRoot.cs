/*
 * Base for the card detail child states; CardClicked does nothing unless a subclass overrides it.
 */
using Belretec.Common;
using Belretec.Common.UI;
using UnityEngine;

namespace Belretec.Card.UI.CardDetail
{
    public class CardDetailChildRoot : UIPrefabChildRoot
    {
        public virtual void CardClicked() { }
    }
}
