/*
 * Handles clicks on a palette thumbnail by passing its owned card id to
 * SelectManager.SelectPaletteItem and playing a sound that matches the returned SelectResult.
 */
using Belretec.Common.UI.SavingScroll;
using Belretec.Common.Sounds.CriWare;
using Belretec.Constants;
using UnityEngine.EventSystems;

namespace Belretec.Card.UI.Selection
{
    public class PaletteItemResponder : PaletteItemResponder<PaletteItem>
    {
    }

    public class PaletteItemResponder<TItem> : OwnedCardScrollItemResponder<TItem>
        where TItem : PaletteItem
    {
        protected override void OnPointerClick(PointerEventData eventData)
        {
            // This relies on the storekeeper having already given the item its SelectManager; a
            // null manager here throws.
            var result = scrollItem.SelectionManager.SelectPaletteItem(Id);
            PlayPaletteItemSE(result);
        }

        protected void PlayPaletteItemSE(SelectResult selectResult)
        {
            // Selected, Unselected and CannotSelect each map to their own sound; any other result
            // plays no sound.
            switch(selectResult)
            {
                case SelectResult.Selected:
                    PlaySE(SoundConst.SelectSEPath);
                    break;
                case SelectResult.Unselected:
                    PlaySE(SoundConst.UnselectSEPath);
                    break;
                case SelectResult.CannotSelect:
                    PlaySE(SoundConst.TapDisabledButtonSEPath);
                    break;
            }
        }
    }
}
