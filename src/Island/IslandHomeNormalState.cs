/*
 * Handles everyday input in the home island state. Pressing a tile with an active stockpile starts
 * picking. Otherwise the first press selects the tile and a second press on the selected tile
 * lifts it. Tile commands run against the selected tile, blank-plane clicks clear the selection,
 * and upgrade clicks go to the shared upgrade routine.
 */
using System.Collections.Generic;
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
    public class IslandHomeNormalState : IslandHomeBase
    {
        public override void PointerDownTile(long ownedTileId, PointerEventData eventData)
        {
            // Picking is tried only when the tile's stockpile is active; if StartPicking refuses,
            // the press falls through to the selection logic.
            if (StockpileDirector.Instance.IsActive(ownedTileId) && StartPicking(ownedTileId))
            {
                return;
            }

            UpdatePointerPosition(eventData);
            
            var selectingOwnedTileId = IslandVariables.Instance.SelectingOwnedTileId.Value;
            
            // The nullable comparison means a press on a different tile, or on any tile when
            // nothing is selected, selects it; with tile 5 selected, pressing 5 again lifts it,
            // while pressing 8 selects 8.
            if (selectingOwnedTileId != ownedTileId || selectingOwnedTileId == null)
            {
                IslandVariables.Instance.SelectingOwnedTileId.SetValue(ownedTileId);
                
            }
            else
            {
                LiftTile(ownedTileId);
            }
        }

        public override void PointerClickBlankPlane(PointerEventData eventData)
        {
            IslandVariables.Instance.SelectingOwnedTileId.SetValue(null);
        }

        public override void PointerDownTileStockpile(long ownedTileId)
        {
            // A refused pick only plays the disabled-tap sound; the selection is left unchanged.
            if (!StartPicking(ownedTileId))
            {
                IslandSoundRoot.Instance.PlaySELoadASync(SoundConst.TapDisabledButtonSEPath, 0.1f);
            }
        }

        public override void ClickTileCommand(TileCommandEnum tileCommandId)
        {
            var selectingOwnedTileId_ = IslandVariables.Instance.SelectingOwnedTileId.Value;

            // A command needs a selected tile; without one it logs an error and does nothing.
            if (selectingOwnedTileId_ == null)
            {
                Debug.LogError("selecting owned tile id is null");
                return;
            }

            var selectingOwnedTileId = IslandVariables.Instance.SelectingOwnedTileId.Value.Value;

            var tileCommand = TileCommandBase.Get(tileCommandId);

            tileCommand.ClickTileCommand(
                selectingOwnedTileId, 
                gameObject.scene);
        }

        public override void ClickUpgradeOwnedTileButton(long solventOwnedTileId, List<long> benchOwnedTileIds)
        {
            UpgradeOwnedTile(solventOwnedTileId, benchOwnedTileIds);
        }
    }
}
