/*
 * Slider that, after the base release handling, raises onPointerUp with the current value, letting
 * listeners react once when the user lets go instead of on every change.
 */
using Belretec.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Belretec.Settings.UI.Popup
{
    public class VolumeSlider : Slider

    {
        public delegate void OnPointerUpHandler(float value);

        private OnPointerUpHandler pointerUpHandler = null;

        public event OnPointerUpHandler onPointerUp
        {
            add { this.pointerUpHandler += value; }
            remove { this.pointerUpHandler -= value; }
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            pointerUpHandler?.Invoke(value);
        }
    }
}
