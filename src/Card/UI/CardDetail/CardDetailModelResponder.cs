/*
 * A click on the model asks the scene's CardDetailRoot, found through this object's scene on each
 * click, to start a random animation.
 */
using Belretec.Common;
using Belretec.Common.UI.Input.Single;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belretec.Card.UI.CardDetail
{
    public class CardDetailModelResponder : EventResponder
    {
        protected override void OnPointerClick(PointerEventData eventData)
        {
            CardDetailRoot.GetInstance(this.gameObject.scene).StartRandomAnimation();
        }
    }
}
