/*
 * Builds owned card list thumbnails and sets their cover to Selecting while the card is in a
 * pending lock or unlock list.
 */
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.UI.SavingScroll;

namespace Belretec.Card.UI.OwnedCardList
{
    public class OwnedCardListScrollItemBuilder : OwnedCardScrollItemBuilder<OwnedCardListScrollItem>
    {
        private bool isRegistered = false;

        protected override void Init(long ownedCardId)
        {
            // Builders are reused across ids, so the flag keeps the event subscription to one per
            // builder.
            if (isRegistered == false)
            {
                OwnedCardListRoot.Instance.LockStateChanged += LockStateChangedEventHandler;
                isRegistered = true;
            }

            var isLockingTarget = OwnedCardListRoot.Instance.LockingOwnedCardIdList.Contains(ownedCardId);
            var isUnlockingTarget = OwnedCardListRoot.Instance.UnlockingOwnedCardIdList.Contains(ownedCardId);
            if (isLockingTarget || isUnlockingTarget)
            {
                ThumbnailCardBuilder.SetCoverState(CoverState.Selecting);
            }
            else
            {
                ThumbnailCardBuilder.SetCoverState(CoverState.None);
            }
        
            base.Init(ownedCardId);
        }
    
        /// <summary>
        /// Any lock change redraws this item with its current Id, whichever card changed.
        /// </summary>
        private void LockStateChangedEventHandler(long ownedCardId) => Init(Id);
    }
}
