/*
 * Forwards a tap on a card in the scroll list to the selector's current child root, which decides
 * whether the selection changes, and plays the select sound whatever that outcome is.
 */
using UnityEngine.EventSystems;
using Belretec.Common.UI.SavingScroll;
using System;
using Belretec.Constants;
using Belretec.Common.Sounds.CriWare;

namespace Belretec.Item.UI.CardSelector
{
    public class CardSelectorScrollItemResponder : OwnedCardScrollItemResponder<CardSelectorScrollItem>
    {
        private Action SelectedEvent;
        private Action SelectedButCancelEvent;

        /// <summary>
        /// Nothing is prepared per id; the click handler reads Id directly.
        /// </summary>
        protected override void Init(long id)
        {
        }

        protected override void OnPointerClick(PointerEventData eventData)
        {
            CardSelectorUIRoot.Instance.CurrentChild.ClickScrollViewItem(Id);
            SoundConst.SelectSEPath.Play();
        }

    }
}
