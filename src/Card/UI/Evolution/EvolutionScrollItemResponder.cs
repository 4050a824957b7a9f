/*
 * Handles input on an evolution scroll item. A click writes the item's id into the shared selected
 * card id, which drives the selection update through the screen variables. A long press opens the
 * card detail view for that id. Each action plays a sound.
 */
using Belretec.Card.UI.CardDetail;
using Belretec.Common.UI.SavingScroll;
using Belretec.Constants;
using UnityEngine.EventSystems;

namespace Belretec.Card.UI.Evolution
{
    public class EvolutionScrollItemResponder : AutoMoveScrollItemResponder<EvolutionScrollItem>
    {
        /// <see cref="ColorAnimationItemResponder.OnPointerClick" />
        protected override void OnPointerClick(PointerEventData eventData)
        {
            // nullになることはない。
            EvolutionUIRoot.Instance.Variables.SelectedOwnedCardId.SetValue(scrollItem.Id);
            PlaySE(SoundConst.SelectSEPath);
        }

        /// <see cref="BaseScrollItemResponder{TScrollItem}.OnLongPress" />
        override protected void OnLongPress()
        {
            CardDetailUI.OpenByOwnedCardId(scrollItem.Id, gameObject.scene, true);
            PlaySE(SoundConst.OKSEPath);
        }
    }
}
