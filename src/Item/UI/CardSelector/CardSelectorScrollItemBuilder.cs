/*
 * Prepares each card thumbnail in the selector's scroll list: the selection cover, a gray cover
 * for cards the filter rejects, and a red ribbon for cards in a deck or flaunt list. Each item
 * subscribes once to the root's selection event and re-runs Init when it gains or loses the
 * selection; ReleaseResources drops that subscription.
 */
using UnityEngine;
using Belretec.Common.UI.SavingScroll;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.Cache;
using Belretec.Network.API.Models.Responses;
using Belretec.Common.Enum;

namespace Belretec.Item.UI.CardSelector
{
    public class CardSelectorScrollItemBuilder : OwnedCardScrollItemBuilder<CardSelectorScrollItem>
    {
        /// <summary>
        /// Keeps the subscription to a single one, even though Init runs again for each id and each
        /// selection change; it is cleared in ReleaseResources.
        /// </summary>
        private bool isRegisterd = false;
        /// <summary>
        /// True while this item shows the Selecting cover, so it can redraw itself when the
        /// selection moves away.
        /// </summary>
        private bool isSelected = false;

        protected override void Init(long ownedCardId)
        {
            if (!isRegisterd)
            {
                CardSelectorUIRoot.Instance.OnSelectedCardChanged += OnSelectedCardChanged;
                isRegisterd = true;
            }
            isSelected = false;

            var currentCardId = CardSelectorUIRoot.Instance.SelectedOwnedCardId;
            // A null selection never matches, so with nothing selected every card takes the
            // selectable or gray branch.
            if (currentCardId == ownedCardId && currentCardId != null)
            {
                isSelected = true;
                ThumbnailCardBuilder.SetCoverState(CoverState.Selecting).SetGrayCover(false);
            }
            else
            {
                if (scrollItem.IsSelectable(ownedCardId))
                {
                    ThumbnailCardBuilder.SetCoverState(CoverState.None).SetGrayCover(false);
                }
                else
                {
                    ThumbnailCardBuilder.SetCoverState(CoverState.None).SetGrayCover(true);
                }
            }

            if (DecksCache.Instance.IsOwnedCardIncluding(ownedCardId) || FlauntCardsCache.Instance.IsOwnedCardIncluding(ownedCardId))
            {
                ThumbnailCardBuilder.SetDeckRibbon(UnitColor.Red);
            }
            else
            {
                ThumbnailCardBuilder.HideDeckRibbon();
            }

            base.Init(ownedCardId);
        }

        public override void ReleaseResources()
        {
            if (isRegisterd)
            {
                CardSelectorUIRoot.Instance.OnSelectedCardChanged -= OnSelectedCardChanged;
                isRegisterd = false;
            }
            base.ReleaseResources();
        }

        // カードの選択状態が変更がされた
        private void OnSelectedCardChanged(long? selectedOwnedCardId)
        {
            // Only the previously selected item and the newly selected one redraw. Example: moving
            // the selection from card 5 to card 8 re-inits card 5, because it was selected, and
            // card 8, because its Id now matches; all other items keep their state.
            if (isSelected || CardSelectorUIRoot.Instance.SelectedOwnedCardId == Id && CardSelectorUIRoot.Instance.SelectedOwnedCardId != null) Init(Id);
        }

    }
}
