/*
 * Exposes clicks on a disabled button through the public PointerClickWhenDisabledEvent delegate,
 * passing on the pointer data.
 */
using Belretec.Common;
using Belretec.Common.UI.Input;
using System;
using UnityEngine.EventSystems;

namespace Belretec.Battle
{
    public class ReportButtonEventTrigger : ButtonEventTrigger
    {

        public Action<PointerEventData> PointerClickWhenDisabledEvent;

        protected override void OnPointerClickWhenDisabled(PointerEventData eventData)
        {
            PointerClickWhenDisabledEvent.SafeCall(eventData);
        }
    }
}
