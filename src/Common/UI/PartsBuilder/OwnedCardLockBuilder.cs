using Belretec.Common.Cache;
using UnityEngine;

namespace Belretec.Common.UI.PartsBuilder
{
    /// <summary>
    /// Shows the lock mark of an owned card while the card is locked.
    /// </summary>
    public class OwnedCardLockBuilder : BuilderBase
    {
        [SerializeField]
        private GameObject lockMark;

        public override void Build(long ownedCardId)
        {
            var locked = OwnedCardsCache.Instance.SafeGetById(ownedCardId).Map(card => card.locked).GetOrElse(false);
            if (lockMark != null)
            {
                lockMark.SetActive(locked);
            }
        }
    }
}
