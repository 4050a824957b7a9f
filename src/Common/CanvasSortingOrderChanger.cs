/*
 * Shifts the assigned Canvas's sortingOrder by a signed amount relative to its current value, so
 * repeated calls add up.
 */
using UnityEngine;

namespace Belretec.Common
{
    /// <summary>
    /// Canvas.sortingOrderを変更する。
    /// </summary>
    public class CanvasSortingOrderChanger : MonoBehaviour
    {
        [SerializeField]
        private Canvas canvas;

        public void ChangeCanvasSortingOrder(int amount) {
            canvas.sortingOrder += amount;
        }
    }
}
