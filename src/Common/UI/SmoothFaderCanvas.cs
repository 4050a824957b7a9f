/*
 * Pulses the CanvasGroup alpha between 0 and 1 along a sine of game time; at speed 2, one full
 * cycle takes π seconds.
 */
using UnityEngine;

namespace Belretec.Common.UI
{
    /// <summary>
    /// CanvasGroupのAlphaを滑らかに変更
    /// </summary>
    [RequireComponent(typeof (CanvasGroup))]
    public class SmoothFaderCanvas : MonoBehaviour
    {
        [HideInInspector] public CanvasGroup canvasGroup;
        public float speed = 2.0f;

        private void Awake() {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        private void Update() {
            canvasGroup.alpha = (Mathf.Sin(Time.time * speed) + 1.0f) / 2.0f;
        }
    }
}
