/*
 * Sell command that opens the sale confirmation canvas for a single non-castle tile; the sale
 * itself runs in the confirm callback handed to that canvas. A locked tile is disabled with an
 * IsLocked reason. Sell is static, so other screens can reuse the flow and append their own
 * follow-up action.
 */
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace Belretec.Island.UI.TileCommand
{
    public class TileCommandSell : TileCommandBase
    {
        protected sealed override TileCommandReasons CheckEnabled(ClientTile coreTile)
        {
            // Only the lock flag blocks selling; an empty result means the command is enabled.
            var result = new TileCommandReasons();
            if (coreTile.IsLocked)
            {
                result.Add(TileCommandReasonCode.IsLocked);
            }

            return result;
        }

        protected sealed override bool IsVisible(ClientTile coreTile)
        {
            return !coreTile.IsCastle;
        }
        
        protected override void ClickTileCommand(ClientTile coreTile, Scene scene)
        {
            Sell(coreTile.OwnedTileId, scene, null);
        }
        
        public static void Sell(long ownedTileId, Scene scene, Action additionalAction = null)
        {
            // Handed to the sale canvas as its confirm action. It moves the tile to the sell box,
            // closes a canvas on the stack, clears the selection and commits the edit, and only
            // then runs the optional extra action.
            Action confirm = () =>
            {
                OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.MoveToSellBox(ownedTileId);
                SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).CloseCanvas();
                OneSceneSingletonMonoBehaviour<IslandVariables>.Instance.SelectingOwnedTileId.SetValue(null);
                IslandUtility.ConfirmEditingAndWaitAPIFinished();
                // additionalAction is null when the sale starts from ClickTileCommand.
                additionalAction.SafeCall();
            };
            // The sale canvas takes a list of ids, so the single id is wrapped in one.
            var ownedTileIds = new List<long>();
            ownedTileIds.Add(ownedTileId);
            TileSaleUICanvas.Open(new IslandHomeBase.TileSaleUICallerInHomeState(confirm, ownedTileIds), scene);
        }

        public override string GetIconImageFileName(long ownedTileId)
        {
            return "Sell";
        }
    }
}
