/*
 * Immutable data for one received item line: an optional icon sprite, a head string and a count.
 */
using UnityEngine;

namespace Belretec.PresentBox {
    public class Receipt {
        public Receipt(Sprite iconSprite, string headString, int count) {
            IconSprite = iconSprite;
            HeadString = headString;
            Count = count;
        }

        public Sprite IconSprite { get; private set; }
        public string HeadString { get; private set; }
        public int Count { get; private set; }
    }
}
