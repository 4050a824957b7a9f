/*
 * One row of receipt elements. Init creates an element per receipt and records the widest left and
 * right block seen. Adjust sets the row's minimum width and aligns every element to the given
 * widths.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.PresentBox {
    public class ReceiptResultRow : MonoBehaviour {
        [SerializeField]
        private ReceiptResultElement elementPrefab;

        [SerializeField]
        private LayoutElement layoutElement;

        private List<ReceiptResultElement> elements = new List<ReceiptResultElement>();

        private void Awake() {
            LeftBlockPreferedWidth = 0f;
            RightBlockPreferedWidth = 0f;
        }

        public void Init(List<Receipt> receipts) {
            float maxLeftBlockWidth = 0f;
            float maxRightBlockWidth = 0f;

            receipts.ForEach(receipt => {
                var element = Instantiate<ReceiptResultElement>(elementPrefab);
                element.transform.SetParent(transform, false);
                // Moves each new element in front of the child that was last before it was added.
                element.transform.SetSiblingIndex(transform.childCount - 2);

                var receiptSize = element.Set(receipt);

                elements.Add(element);

                // The widths only grow across elements; Awake starts them at 0.
                LeftBlockPreferedWidth = Mathf.Max(LeftBlockPreferedWidth, receiptSize.LeftBlockWidth);
                RightBlockPreferedWidth = Mathf.Max(RightBlockPreferedWidth, receiptSize.RightBlockWidth);
            });
        }

        public float LeftBlockPreferedWidth { get; private set; }
        public float RightBlockPreferedWidth { get; private set; }

        public void Adjust(float leftBlockWidth, float rightBlockWidth) {
            // For widths 120 and 40 the minimum width is 168, which includes the 8-unit gap.
            layoutElement.minWidth = leftBlockWidth + rightBlockWidth + ReceiptResultElement.BlockInterval;
            elements.ForEach(element => element.Adjust(leftBlockWidth, rightBlockWidth));
        }
    }
}
