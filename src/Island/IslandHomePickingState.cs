/*
 * Handles input during picking. Each stockpile the pointer enters is added, and a plain tile is
 * added only if its stockpile is active. Releasing over either one sends the pick and returns to
 * NormalHome. Map swipe and pinch do nothing here.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.Input.Multi;
using Belretec.Constants;
using Belretec.Home;
using Belretec.Island.UI.TileUpgrade;
using Belretec.Island.UI.TileCommand;

namespace Belretec.Island
{
    public class IslandHomePickingState : IslandHomeBase
    {
        public override void PointerEnterTileStockpile(long ownedTileId)
        {
            // Pick checks CanPick again, so entering a stockpile that cannot be picked only plays
            // the disabled sound.
            Pick(ownedTileId);
        }

        public override void PointerUpTileStockpile(long ownedTileId)
        {
            FinishPicking();
        }

        public override void PointerEnterTile(long ownedTileId, PointerEventData eventData)
        {
            if (StockpileDirector.Instance.IsActive(ownedTileId))
            {
                Pick(ownedTileId);
            }
        }

        public override void PointerUpTile(long ownedTileId, PointerEventData eventData)
        {
            // Releasing over a tile ends picking in the same way as releasing over a stockpile.
            FinishPicking();
        }

        public override void MultiSwipeMap(SwipeSet collection)
        {
        }

        public override void PinchSwirlMap(PinchSwirlSet collection)
        {
        }
    }
}
