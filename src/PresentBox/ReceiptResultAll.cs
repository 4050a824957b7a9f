/*
 * Lays out receipts in up to three ReceiptResultRow rows. It uses a fixed row split for up to 12
 * receipts and an even three-way split beyond that. The rows are filled in order, then aligned so
 * that all but the last share the widest right block width.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belretec.PresentBox {
    public class ReceiptResultAll : MonoBehaviour {
        [SerializeField]
        private ReceiptResultRow rowPrefab;

        /// <summary>
        /// Maps the receipt count to items per row; 0 maps to no rows, which ends Init before any
        /// width is measured.
        /// </summary>
        private static readonly Dictionary<int, int[]> allotments = new Dictionary<int, int[]> {
            { 0, new int [] { } },
            { 1, new int [] { 1 } },
            { 2, new int [] { 2 } },
            { 3, new int [] { 3 } },
            { 4, new int [] { 2, 2 } },
            { 5, new int [] { 3, 2 } },
            { 6, new int [] { 3, 3 } },
            { 7, new int [] { 3, 2, 2 } },
            { 8, new int [] { 3, 3, 2 } },
            { 9, new int [] { 3, 3, 3 } },
            { 10, new int [] { 4, 3, 3 } },
            { 11, new int [] { 4, 4, 3 } },
            { 12, new int [] { 4, 4, 4 } },
        };

        public void Init(List<Receipt> receipts) {
            int[] allotment;

            if (!allotments.TryGetValue(receipts.Count, out allotment)) {
                var receiptsCount = receipts.Count;
                // Beyond 12 the first rows take the remainder: 14 gives 4 with remainder 2, so the
                // rows hold 5, 5 and 4.
                var rawRowsCount = receiptsCount / 3;
                var remainder = receiptsCount % 3;

                allotment = new int[] {
                    rawRowsCount + (remainder<1 ? 0 : 1),
                    rawRowsCount + (remainder<2 ? 0 : 1),
                    rawRowsCount,
                };
            }

            int offset = 0;

            // offset advances inside the lambda, so this depends on ToList enumerating once and in
            // order.
            var rows = allotment.Select(count => {
                var row = Instantiate<ReceiptResultRow>(rowPrefab);
                row.transform.SetParent(transform, false);
                // After parenting, the new row is last, so this moves it in front of the child
                // that was last until now.
                row.transform.SetSiblingIndex(transform.childCount - 2);
                row.Init(receipts.Skip(offset).Take(count).ToList());

                offset += count;

                return row;
            }).ToList();

            if (rows.Count == 0) {
                return;
            }

            var maxRightBlockWidth = rows.Select(row => row.RightBlockPreferedWidth).Max();

            for (int i = 0; i < rows.Count - 1; i++) {
                rows[i].Adjust(rows[i].LeftBlockPreferedWidth, maxRightBlockWidth);
            }

            var lastRow = rows.Last();
            // The last row keeps its own right width instead of the shared maximum.
            lastRow.Adjust(lastRow.LeftBlockPreferedWidth, lastRow.RightBlockPreferedWidth);
        }
    }
}
