/*
 * Bench slot item that stores the SelectManager its builder and responder use; SelectableBenchView
 * assigns it.
 */
using UnityEngine;

namespace Belretec.Card.UI.Selection
{
    public class SelectableBenchItem : BenchItem
    {
        public SelectManager SelectManager { get; protected set; }

        public void SetSelectionManager(SelectManager selectionManager)
        {
            this.SelectManager = selectionManager;
        }
    }
}
