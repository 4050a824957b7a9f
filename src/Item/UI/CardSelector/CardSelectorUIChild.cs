/*
 * Decides whether a tapped card becomes the selection. Tapping the current card again is ignored,
 * and an id missing from OwnedCardsCache opens an error dialog. A card already at its maximum
 * level is skipped without notice. Otherwise the id is stored here and passed to
 * CardSelectorUIRoot.CardSelected.
 */
using Belretec.Card.UI;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.UI;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using UnityEngine;

namespace Belretec.Item.UI.CardSelector
{
    public class CardSelectorUIChild : CardUIPrefabChildRoot
    {
        private long? selectedOwnedCardId;

        public virtual void ClickScrollViewItem(long ownedCardId)
        {
            // Compares against this child's own copy, which changes only after a successful
            // selection.
            if (selectedOwnedCardId != null && selectedOwnedCardId.Value == ownedCardId) return; // 変更なし

            var cache = OwnedCardsCache.Instance.SafeGetById(ownedCardId);
            if (cache.IsEmpty)
            {
                CommonDialog.OpenDialog("不正なカードが選択されました", gameObject.scene);
                return;
            }
            OwnedCardInfo ownedCard = cache.Get();
            // Follows the same rule as the root's AvalableFilter, which grays these cards out, so
            // tapping one does nothing.
            if (ownedCard.MaxLevel == ownedCard.Level) return;
            selectedOwnedCardId = ownedCardId;
            CardSelectorUIRoot.Instance.CardSelected(selectedOwnedCardId);
        }
    }
}
