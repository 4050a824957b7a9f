/*
 * Withdrawal command that returns a non-castle tile to the warehouse at once, with no confirmation
 * step. It removes the tile through IslandChildRoot with the repository's warehouse handler,
 * clears the selection, commits the edit silently and returns the island to its top state.
 * Withdraw is static, so other flows can call it with a follow-up action.
 */
using Belretec.Common;
using System;
using UnityEngine.SceneManagement;

namespace Belretec.Island.UI.TileCommand
{
    public class TileCommandWithdrawal : TileCommandBase
    {
        protected sealed override TileCommandReasons CheckEnabled(ClientTile coreTile)
        {
            return new TileCommandReasons();
        }

        protected sealed override bool IsVisible(ClientTile coreTile)
        {
            return !coreTile.IsCastle;
        }

        protected override void ClickTileCommand(ClientTile coreTile, Scene scene)
        {
            Withdraw(coreTile.OwnedTileId);
        }

        public static void Withdraw(long ownedTileId, Action additionalAction = null)
        {
            // RemoveToWarehouse is passed as a delegate for IslandChildRoot to call, rather than
            // being called here.
            IslandChildRoot.RemoveClientTile(
                    ownedTileId,
                    OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.RemoveToWarehouse
                );
            OneSceneSingletonMonoBehaviour<IslandVariables>.Instance.SelectingOwnedTileId.SetValue(null);
            IslandUtility.ConfirmEditingSilently();
            IslandSceneRoot.Instance.ChangeState(IslandState.Top);
            // Runs last, after the state change; it is null when the withdrawal starts from
            // ClickTileCommand.
            additionalAction.SafeCall();
        }

        public override string GetIconImageFileName(long ownedTileId)
        {
            return "Withdrawal";
        }
    }
}
