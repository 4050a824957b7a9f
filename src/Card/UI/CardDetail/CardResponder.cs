/*
 * Forwards a card click to whatever child state CardDetailRoot currently reports, so the effect
 * depends on that state's CardClicked override.
 */
using Belretec.Common;
using Belretec.Common.UI.Input.Single;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belretec.Card.UI.CardDetail
{
    public class CardResponder : EventResponder
    {
        protected override void OnPointerClick(PointerEventData eventData)
        {
            CardDetailRoot.GetInstance(this.gameObject.scene).CurrentChild.CardClicked();
        }
    }
}
