/*
 * Bench item responder for the solvent slot whose click handler is overridden with an empty body,
 * so tapping does nothing.
 */
namespace Belretec.Card.UI.Composition
{
    using Belretec.Card.UI.Selection;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class SolventBenchItemResponder : OwnedCardBenchItemResponder<OwnedCardBenchItem>
    {
        protected override void OnPointerClick(PointerEventData eventData)
        {
        }
    }
}
