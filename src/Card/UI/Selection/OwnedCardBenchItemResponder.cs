/*
 * On a long press over a bench slot, after the base handling, opens the card detail screen for the
 * slot's owned card and plays the confirm sound, but only when the slot holds an id that
 * OwnedCardInfo accepts as valid.
 */
using Belretec.Card.UI.CardDetail;
using Belretec.Common.Sounds.CriWare;
using Belretec.Constants;
using Belretec.Network.API.Models;
using UnityEngine;

namespace Belretec.Card.UI.Selection
{
    public class OwnedCardBenchItemResponder : OwnedCardBenchItemResponder<OwnedCardBenchItem>
    {
    }

    public class OwnedCardBenchItemResponder<TItem> : SelectableBenchItemResponder<TItem>
        where TItem : OwnedCardBenchItem
    {
        protected override void OnLongPress()
        {
            base.OnLongPress();

            if (benchItem.OwnedCardId != null && OwnedCardInfo.IsValidId(benchItem.OwnedCardId.Value))
            {
                CardDetailUI.OpenByOwnedCardId((long)benchItem.OwnedCardId, gameObject.scene, true);
                PlaySE(SoundConst.OKSEPath);
            }
        }
    }
}
