/*
 * Handles taps on a tile scroll item. A tap toggles the owned tile in the setting's selection
 * list. A tile is added only when the setting allows it; otherwise the disabled-tap sound plays. A
 * long press opens the tile information canvas for the tile.
 */
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using Belretec.Constants;
using System.Linq;
using UnityEngine.EventSystems;
using TileInformationUICanvas = Belretec.Island.UI.TileInformation.TileInformationUICanvas;

namespace Belretec.Island.UI.TileScroll
{
    public class TileScrollItemResponder : Belretec.Common.UI.SavingScroll.AutoMoveScrollItemResponder<TileScrollItem>
    {
        ListWithChangedEvent<long> SelectingOwnedTileIds => scrollItem.TileScrollSetting.SelectingOwnedTileIds;

        protected override void OnPointerClick(PointerEventData eventData)
        {
            long ownedTileId = Id;
            // The selected case is checked first, so a tile can still be unselected when the
            // selection is full and CanSelect would refuse.
            if (scrollItem.TileScrollSetting.SelectingOwnedTileIds.Enumerable.Contains(ownedTileId))
            {
                Unselect(ownedTileId);
            }
            else if (scrollItem.TileScrollSetting.CanSelect(ownedTileId))
            {
                Select(ownedTileId);
            }
            else
            {
                FailSelection();
            }
        }

        void Unselect(long ownedTileId)
        {
            SelectingOwnedTileIds.Remove(ownedTileId);
            SoundConst.UnselectSEPath.Play();
        }

        void Select(long ownedTileId)
        {
            // Adding to the list raises its changed event, which the item builders use to redraw
            // their selection numbers.
            SelectingOwnedTileIds.Add(ownedTileId);
            SoundConst.SelectSEPath.Play();
        }

        void FailSelection()
        {
            SoundConst.TapDisabledButtonSEPath.Play();
        }

        protected override void OnLongPress()
        {
            TileInformationUICanvas.Open(Id, gameObject.scene);
        }
    }
}
