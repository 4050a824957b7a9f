/*
 * Raises onClick for each pointer click that the EventResponder base passes to this OnPointerClick
 * override.
 */
using System;
using Belretec.Common.UI.Input.Single;
using UnityEngine.EventSystems;


namespace Belretec.Common.Effect
{

    public class TouchResponder : EventResponder
    {
        public event Action onClick;

        protected override void OnPointerClick(PointerEventData eventData)
        {
            onClick.SafeCall();
        }
    }
}
