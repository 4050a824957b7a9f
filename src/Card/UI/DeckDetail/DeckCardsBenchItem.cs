/*
 * Bench item types for the deck-detail card list. When the item's value changes, the builder shows
 * that owned card in the detail card builder. A long press on a filled slot opens the card detail
 * screen and plays the OK sound.
 */
using Belretec.Card.UI.Selection;
using Belretec.Constants;
using UnityEngine;

namespace Belretec.Card.UI.DeckDetail
{
    public class DeckCardsBenchItem : BenchItem
    {
    }

    public class DeckCardsBenchItemBuilder : BenchItemBuilder<DeckCardsBenchItem>
    {
        [SerializeField]
        DeckDetailCardBuilder detailBuilder;

        protected override void OnValueChanged()
        {
            // The value is a nullable id; null is passed on as is and shows the empty-slot
            // picture.
            detailBuilder.SetOwnedCardId(benchItem.Value);
        }
    }

    public class DeckCardsBenchItemResponder : BenchItemResponder<DeckCardsBenchItem>
    {
        protected override void OnLongPress()
        {
            // Long presses on empty slots do nothing.
            if (benchItem.IsDefined)
            {
                //カード詳細画面を開く
                Card.UI.CardDetail.CardDetailUI.OpenByOwnedCardId(benchItem.Value.Value, gameObject.scene, true);
                //効果音
                PlaySE(SoundConst.OKSEPath);
            }
        }
    }

    public class DeckCardsBenchView : BenchView<DeckCardsBenchItem>
    {
    }
}
