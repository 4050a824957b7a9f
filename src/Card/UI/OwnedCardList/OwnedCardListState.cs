/*
 * Per-state click handling for the owned card list, plus the integer state ids. In Locking, a
 * click toggles the card's lock through the root and plays the lock sound if the card ends up
 * locked, or the unlock sound if not. In Normal, a click opens the card detail as usable and plays
 * the OK sound.
 */
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI;
using Belretec.Common.UI.SavingScroll;
using Belretec.Network.API.Models;

namespace Belretec.Card.UI.OwnedCardList
{
    public abstract class OwnedCardListChildRoot : CardUIPrefabChildRoot
    {
        public abstract void ClickScrollItem(long ownedCardId);
    }
    
    public class OwnedCardListLockingState : OwnedCardListChildRoot
    {
        public override void ClickScrollItem(long ownedCardId)
        {
            var isLocked = OwnedCardListRoot.Instance.ChangeLock(ownedCardId);
            ISoundPlayable sound = isLocked ? Constants.SoundConst.LockSEPath : Constants.SoundConst.UnlockSEPath;
            sound.Play();
        }
    }

    public class OwnedCardListNormalState : OwnedCardListChildRoot
    {
        public override void ClickScrollItem(long ownedCardId)
        {
            Card.UI.CardDetail.CardDetailUI.OpenByOwnedCardId(ownedCardId, gameObject.scene, true);
            Constants.SoundConst.OKSEPath.Play();
        }
    }

    public class OwnedCardListState
    {
        /// <summary>
        /// These values are the keys in the root's childDictionary; Normal is also its
        /// DefaultState.
        /// </summary>
        public const int Normal = 1;
        public const int Locking = 2;
    }
}
