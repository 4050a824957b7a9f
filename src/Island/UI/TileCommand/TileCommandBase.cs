/*
 * Base class for tile commands. Get maps a TileCommandEnum value to a concrete command. Each
 * public method takes an owned tile id, looks the tile up in ClientTileRepository and forwards its
 * CoreClientTile to a protected virtual hook that subclasses override. When the lookup fails, the
 * method logs and returns a conservative result: not visible, a DataError reason, no action, or
 * empty costs. The base hooks hide the command, report Unclassified and do nothing, so an unknown
 * enum value yields a command that is never shown or usable.
 */
using Belretec.Common;
using UnityEngine.SceneManagement;

namespace Belretec.Island.UI.TileCommand
{
    public class TileCommandBase
    {
        /// <summary>
        /// A new command object is created on every call.
        /// </summary>
        public static TileCommandBase Get(TileCommandEnum tileCommandId)
        {
            switch (tileCommandId)
            {
                case TileCommandEnum.Information:
                    return new TileCommandInformation();
                case TileCommandEnum.Lock:
                    return new TileCommandLock();
                case TileCommandEnum.Move:
                    return new TileCommandMove();
                case TileCommandEnum.Upgrade:
                    return new TileCommandUpgrade();
                case TileCommandEnum.Withdrawal:
                    return new TileCommandWithdrawal();
                case TileCommandEnum.Sell:
                    return new TileCommandSell();
                default:
                    Debug.LogError("undefined tile command");
                    // The fallback object spares callers a null check, and through the base hooks
                    // it stays hidden and disabled.
                    return new TileCommandBase();
            }
        }

        public bool IsVisible(long ownedTileId)
        {
            var tileOption = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Get(ownedTileId);
            if (tileOption.IsEmpty)
            {
                Debug.LogError("cannot find display tile: " + ownedTileId);
                return false;
            }
            var displayTile = tileOption.Get();
            return this.IsVisible(displayTile.CoreClientTile);
        }

        public TileCommandReasons CheckEnabled(long ownedTileId)
        {
            var tileOption = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Get(ownedTileId);
            if (tileOption.IsEmpty)
            {
                Debug.LogError("cannot find display tile: " + ownedTileId);
                // A missing tile is reported as a DataError reason, so the caller sees the command
                // as disabled and gets that message to show.
                return new TileCommandReasons(TileCommandReasonCode.DataError);
            }
            var displayTile = tileOption.Get();
            return this.CheckEnabled(displayTile.CoreClientTile);
        }

        public void ClickTileCommand(long ownedTileId, Scene scene)
        {
            var tileOption = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Get(ownedTileId);
            if (tileOption.IsEmpty)
            {
                Debug.LogError("cannot find display tile: " + ownedTileId);
                return;
            }
            var displayTile = tileOption.Get();
            this.ClickTileCommand(displayTile.CoreClientTile, scene);
        }

        public TileCommandCosts ComputeTileCommandCosts(long ownedTileId)
        {
            var tileOption = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Get(ownedTileId);
            if (tileOption.IsEmpty)
            {
                Debug.LogError("cannot find display tile: " + ownedTileId);
                // Empty costs are returned when the tile is missing.
                return new TileCommandCosts();
            }
            var displayTile = tileOption.Get();
            return this.ComputeTileCommandCosts(displayTile.CoreClientTile);
        }

        /// <summary>
        /// Hidden by default; each shown subclass overrides this.
        /// </summary>
        protected virtual bool IsVisible(ClientTile coreTile)
        {
            return false;
        }

        protected virtual TileCommandReasons CheckEnabled(ClientTile coreTile)
        {
            // The default reports Unclassified, so a command that does not override this check is
            // never enabled.
            return new TileCommandReasons(TileCommandReasonCode.Unclassified);
        }

        protected virtual void ClickTileCommand(ClientTile coreTile, Scene scene)
        {
        }

        protected virtual TileCommandCosts ComputeTileCommandCosts(ClientTile coreTile)
        {
            return new TileCommandCosts();
        }

        /// <summary>
        /// Subclasses that don't override this, such as the lock command, get an icon based on lock
        /// state: a locked tile gives "Unlock", while an unlocked or missing tile gives "Lock".
        /// </summary>
        public virtual string GetIconImageFileName(long ownedTileId)
        {
            return !OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Get(ownedTileId)
                .Map(tile => tile.IsLocked).GetOrElse(false) ? "Lock" : "Unlock";
        }
    }
}
