/*
 * Pointer-click responder that runs the base handling, then raises onPointerClick through
 * SafeCall; SummonEffectUI subscribes to it for skipping.
 */
using System;
using Belretec.Common;
using Belretec.Common.UI.Input.Single;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Belretec.Summon.Effect
{
    public class TouchResponder : EventResponder
    {
        public event Action onPointerClick;

        protected override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            onPointerClick.SafeCall();
        }
    }
}
