/*
 * Widths reported by one element: the head text plus any shown icon on the left, and the count
 * text on the right.
 */
using UnityEngine;

namespace Belretec.PresentBox {
    public class ReceiptSize {
        public ReceiptSize(float leftBlockWidth, float rightBlockWidth) {
            LeftBlockWidth = leftBlockWidth;
            RightBlockWidth = rightBlockWidth;
        }

        public float LeftBlockWidth { get; private set; }
        public float RightBlockWidth { get; private set; }
    }
}
