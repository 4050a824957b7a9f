/*
 * Adds to the owned-card scroll item a predicate, keyed by card id, that tells whether the card
 * can be picked. It defaults to allowing every card, and assigning null restores that default, so
 * IsSelectable can always be called without a null check.
 */
using System;
using Belretec.Common.UI.SavingScroll;
using Belretec.Common.UI.UICanvas;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Belretec.Item.UI.CardSelector
{
    /// <summary>
    /// CardListSelectorに渡すスクロールアイテム
    /// 
    /// 継承してフィールドを追加
    /// </summary>
    public class CardSelectorScrollItem : OwnedCardScrollItem
    {
        private Func<long, bool> isSelectable = (id) => true;
        public Func<long, bool> IsSelectable
        {
            get => isSelectable;
            set
            {
                if (value == null)
                {
                    isSelectable = (id) => true;
                }
                else
                {
                    isSelectable = value;
                }
            }
        }
    }
}
