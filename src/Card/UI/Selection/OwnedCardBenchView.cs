/*
 * Bench view for owned-card slots; the non-generic class fixes the item type to
 * OwnedCardBenchItem.
 */
using UnityEngine;

namespace Belretec.Card.UI.Selection
{
    public class OwnedCardBenchView : OwnedCardBenchView<OwnedCardBenchItem>
    {
    }

    public class OwnedCardBenchView<TItem> : SelectableBenchView<TItem>
        where TItem : OwnedCardBenchItem
    {
    }
}
