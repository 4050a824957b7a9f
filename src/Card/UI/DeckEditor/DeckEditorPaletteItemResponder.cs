/*
 * Handles a tap on a deck-editor palette card. Cards the selection manager rejects only play the
 * disabled sound. In favorite mode an accepted card goes straight to the bench. In normal mode a
 * comparison UI opens first, showing the card in the last selected bench slot beside the tapped
 * card, and selection happens only if the user confirms.
 */
namespace Belretec.Card.UI.DeckEditor
{
    using Belretec.Card.UI.Comparizon;
    using Belretec.Card.UI.Selection;
    using Belretec.Common.Cache;
    using Belretec.Common.Storage;
    using Belretec.Constants;
    using Belretec.Network.API.Models;
    using Belretec.Network.API.Models.Responses;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class DeckEditorPaletteItemResponder : PaletteItemResponder
    {
        protected override void OnPointerClick(PointerEventData eventData)
        {
            DeckEditorSelectManager selectionManager = base.scrollItem.SelectionManager as DeckEditorSelectManager;
            // The cast assumes the palette's selection manager is a DeckEditorSelectManager.
            if (!selectionManager.CanSelectPalette(this.Id))
            {
                base.PlaySE(SoundConst.TapDisabledButtonSEPath);
            }
            else
            {
                base.PlaySE(SoundConst.TapEnabledButtonSEPath);
                if (!DeckEditorRoot.Instance.IsFavoriteMode)
                {
                    // Reads the bench slot the user last picked, the one the tapped card would
                    // replace.
                    int benchIndex = base.scrollItem.SelectionManager.LastSelectedBenchIndex.Value;
                    List<long?> nullableBenchCardIdList = base.scrollItem.SelectionManager.GetNullableBenchCardIdList();
                    long? benchCardId = nullableBenchCardIdList[benchIndex];
                    // An empty slot passes null as the bench card, so the comparison shows only
                    // the palette card against nothing.
                    OwnedCardInfo benchOwnedCardInfo = !benchCardId.HasValue ? null : BaseCache<OwnedCardsCache, OwnedCardsResponseInfo>.Instance.GetById(benchCardId.Value).GetOrElse(null);
                    OwnedCardInfo paletteOwnedCardInfo = BaseCache<OwnedCardsCache, OwnedCardsResponseInfo>.Instance.GetById(this.Id).GetOrElse(null);
                    CardComparisonUI.Open(ComparizonType.DeckEdit, benchOwnedCardInfo, paletteOwnedCardInfo, base.gameObject.scene, delegate {
                        // Selection and the entry voice run only on confirm; the cancel callback
                        // does nothing.
                        base.scrollItem.SelectionManager.SelectPaletteItem(this.Id);
                        DeckEditorRoot.PlayDeckEntryVoice(paletteOwnedCardInfo.cardId);
                    }, () => {
                    });
                }
                else
                {
                    base.scrollItem.SelectionManager.SelectPaletteItem(this.Id);
                }
            }
        }
    }
}
