/*
 * Holds the input handling shared by the island home states, which derive from it. It moves tiles
 * among the warehouse, sale and upgrade UIs. Lifting, selecting and picking each validate the
 * tile, set the shared IslandVariables and then call ChangeState to move to the matching home
 * state. Picking runs in two steps: StartPicking records a start time and the first tile, and
 * FinishPicking sends everything gathered to the API. An upgrade opens a loading screen, calls the
 * API, refreshes the owned-tiles cache, swaps to an evolution effect scene and rebuilds this scene
 * when that scene asks for a restart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Elrezo;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Common.UI.Input.Multi;
using Belretec.Common.UI.SceneTransition;
using Belretec.Constants;
using Belretec.Home;
using Belretec.Island.Effect.Evolution;
using Belretec.Island.Marionettes;
using Belretec.Island.UI.TileCommand;
using Belretec.Island.UI.TileUpgrade;
using Belretec.Island.UI.TileWarehouse;
using TileData = Belretec.Common.Storage.TileData;

namespace Belretec.Island
{
    public class IslandHomeBase : IslandChildRoot
    {
        /// <summary>
        /// Links the sale dialog to this state: it hands over the ids being sold and runs the given
        /// action when the dialog's OK button is pressed.
        /// </summary>
        public class TileSaleUICallerInHomeState : ITileSaleUICaller
        {
            private Action onClickOKButton;
            private List<long> beingSoldOwnedTileIds;

            public TileSaleUICallerInHomeState(Action onClickOKButton, IEnumerable<long> beingSoldOwnedTileIds)
            {
                this.onClickOKButton = onClickOKButton;
                // ToList copies the ids into a new list, so later changes to the source sequence
                // do not change what the dialog shows.
                this.beingSoldOwnedTileIds = beingSoldOwnedTileIds.ToList();
            }

            public void ClickOKButton()
            {
                onClickOKButton();
            }

            public List<long> BeingSoldOwnedTileIds
            {
                get { return beingSoldOwnedTileIds; }
            }
        }


        public override void ClickShowWarehouseButton()
        {
            // The tile selection is cleared before the warehouse opens, so no tile stays selected
            // behind it.
            IslandVariables.Instance.SelectingOwnedTileId.SetValue(null);

            ShowWarehousButton();
        }

        public override void ClickTransitionToEditingStateButton()
        {
            IslandVariables.Instance.SelectingOwnedTileId.SetValue(null);

            // The switch to NormalEditing runs only once WaitAPIResult calls it back, so the
            // editing state is entered after pending API work has been awaited.
            CoroutineRunner.Instance.SafeStartCoroutine(
                IslandUtility.WaitAPIResult(
                    () => IslandSceneRoot.Instance.ChangeState(IslandState.NormalEditing)),
                null);
        }

        public override void ClickTransitionToHiddenUIStateButton()
        {
            IslandSoundRoot.Instance.PlaySELoadASync(SoundConst.MoveUISEPath, 0.25f);
            IslandSceneRoot.Instance.ChangeState(SceneState.HiddenUI);
        }

        public override void ClickBackButtonOnIslandBasicUI()
        {
            // The back button behaves exactly like the home button.
            ClickHomeButtonOnIslandBasicUI();
        }

        public override void ClickHomeButtonOnIslandBasicUI()
        {
            TransitionToHomeEntrance();
        }

        private void TransitionToHomeEntrance()
        {
            // Scene navigation to Home also waits on WaitAPIResult first; the loading screen is
            // opened as the PushScene argument when that callback runs.
            CoroutineRunner.Instance.SafeStartCoroutine(
                IslandUtility.WaitAPIResult(() =>
                    SceneTransitionManager.Instance.PushScene(ScenePath.Home, NowLoadingFadeScreen.OpenNowLoadingScreen(true))),
                null);
        }

        public override void ClickUpgradeTileButoon(IEnumerable<long> ownedTileIds)
        {
            // An upgrade needs exactly one chosen tile; the UI is pushed for that tile's core
            // tile, which need not be the id that was passed in.
            var coreTileToUpgrade_ = GetCoreTileToUpgrade(ownedTileIds);

            if (coreTileToUpgrade_.IsEmpty) return;

            var coreTileToUpgrade = coreTileToUpgrade_.Get();

            // The upgrade UI is pushed onto the plane UI root that belongs to the core tile's own
            // scene.
            SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(coreTileToUpgrade.gameObject.scene)
                .PushUI(
                    PlaneUIName.TileUpgrade,
                    new TileUpgradeUIArgument(coreTileToUpgrade.OwnedTileId));
        }

        public override void ClickPlaceTilesButoon(IEnumerable<long> ownedTileIds)
        {
            foreach (var ownedTileId in ownedTileIds)
            {
                // Each tile is placed first, and the edit is confirmed once after the loop rather
                // than once per tile.
                PlaceTileFromNoDisplay(ownedTileId);
            }

            IslandUtility.ConfirmEditingSilently();
        }

        public override void ClickWithdrawTilesButoon(IEnumerable<long> ownedTileIds)
        {
            foreach (var ownedTileId in ownedTileIds)
            {
                RemoveClientTile(ownedTileId, ClientTileRepository.Instance.RemoveToWarehouse);
            }

            IslandUtility.ConfirmEditingSilently();
        }

        public override void ClickSellTilesButoon(IEnumerable<long> ownedTileIds)
        {
            // The ids are copied into a list when the dialog opens, so the OK action moves the
            // same tiles even if the source sequence changes later.
            var soldOwnedTileIds = ownedTileIds.ToList();

            TileSaleUICanvas.Open(
                new TileSaleUICallerInHomeState(
                    onClickOKButton: () =>
                    {
                        foreach (var ownedTileId in soldOwnedTileIds)
                        {
                            // Each tile goes into the sell box on the client first; the
                            // confirmation below then sends the edit, and the warehouse UI
                            // variables are initialised again only after the API call finishes.
                            ClientTileRepository.Instance.MoveToSellBox(ownedTileId);
                        }

                        IslandUtility.ConfirmEditingAndWaitAPIFinished(
                            onAPIFinished: () => TileWarehouseUIRoot.Instance.Variables.Init());
                    },
                    beingSoldOwnedTileIds: ownedTileIds),
                gameObject.scene);
        }

        /// <summary>
        /// Upgrading is allowed only when a single tile is chosen, its core tile exists and
        /// ComputeUsingUpgradeTiles reports the upgrade as enabled.
        /// </summary>
        public override bool CanUpgradeTileFromTileWarehouseUI(IEnumerable<long> ownedTileIds)
        {
            var coreTileToUpgrade_ = GetCoreTileToUpgrade(ownedTileIds);

            if (coreTileToUpgrade_.IsEmpty) return false;

            var result = IslandUtility.ComputeUsingUpgradeTiles(coreTileToUpgrade_.Get());

            return result.IsEnabled;
        }

        private Option<ClientTile> GetCoreTileToUpgrade(IEnumerable<long> ownedTileIds)
        {
            // Count enumerates the sequence; with zero ids or with two or more, for example ids 7
            // and 9, the result is None.
            if (ownedTileIds.Count() != 1) return Option<ClientTile>.None();

            var ownedTileId = ownedTileIds.First();

            var clientTile_ = ClientTileRepository.Instance.Get(ownedTileId);

            if (clientTile_.IsEmpty) return Option<ClientTile>.None();

            var clientTile = clientTile_.Get();

            // The chosen tile's CoreClientTile is returned, not the tile itself.
            return Option<ClientTile>.Some(clientTile.CoreClientTile);
        }

        /// <summary>
        /// Returns false if any id has no client tile or any tile is locked; otherwise it returns
        /// true only if at least one tile is not already being sold. For example, three unlocked
        /// tiles with two already being sold gives true, all three being sold gives false, and an
        /// empty sequence gives false.
        /// </summary>
        public override bool CanSellTilesFromTileWarehouseUI(IEnumerable<long> ownedTileIds)
        {
            var result = false;

            foreach (var ownedTileId in ownedTileIds)
            {
                var clientTile_ = ClientTileRepository.Instance.Get(ownedTileId);

                if (clientTile_.IsEmpty) return false;

                var clientTile = clientTile_.Get();

                if (clientTile.IsLocked) return false;

                if (!clientTile.IsBeingSold)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Lifts a placed tile so it can be moved. It stops with a log message and no state change
        /// when the tile is missing, is fixing, or has no coordinates.
        /// </summary>
        protected void LiftTile(long ownedTileId, Action additionalAction = null)
        {
            var tile_ = ClientTileRepository.Instance.Get(ownedTileId);
            if (tile_.IsEmpty)
            {
                Debug.LogError("cannot find client tile: " + ownedTileId);
                return;
            }

            var tile = tile_.Get();

            if (tile.IsFixing)
            {
                Debug.LogWarning("cannot move fixing tile: ownedTileId = " + ownedTileId);
                return;
            }

            if (tile.Coordinates == null)
            {
                Debug.LogError("client tile does not have coordinates: ownedTileId = " + ownedTileId);
                return;
            }

            // The optional extra action runs only after all three checks have passed, and before
            // any shared variable changes.
            additionalAction.SafeCall();

            // Selection and hold are both cleared because lifting replaces them, and the tile's
            // current coordinates are stored as its original coordinates alongside the moving id.
            IslandVariables.Instance.SelectingOwnedTileId.SetValue(null);
            IslandVariables.Instance.HoldingOwnedTileId.SetValue(null);
            IslandVariables.Instance.MovingOwnedTileId.SetValue(ownedTileId);
            IslandVariables.Instance.SetMovintTileOriginalCoordinates(tile.Coordinates.Value);
            
            ClientTileRepository.Instance.Lift(ownedTileId);

            // The repository lift and the variables are set before the state switch, so
            // LiftingHome begins with the moving tile already in place.
            IslandSceneRoot.Instance.ChangeState(IslandState.LiftingHome);
        }

        protected void SelectTile(long ownedTileId)
        {
            IslandVariables.Instance.SelectingOwnedTileId.SetValue(ownedTileId);

            IslandSceneRoot.Instance.ChangeState(IslandState.NormalHome);
        }

        /// <summary>
        /// Returns false with no side effects when the stockpile cannot be picked; callers use that
        /// result to fall back to other handling or to play a disabled-tap sound.
        /// </summary>
        protected bool StartPicking(long ownedTileId)
        {
            if (!StockpileDirector.Instance.CanPick(ownedTileId))
            {
                return false;
            }

            IslandVariables.Instance.SelectingOwnedTileId.SetValue(null);

            // The same whole-second timestamp is stored as the pick start and passed to the
            // auto-recovery update, so both use one instant.
            var now = TimeUtility.GetNowWithoutMillseconds();
            IslandVariables.Instance.beginPick = now;
            ClientTreasure.Instance.UpdateAutoRecoveryRation(now);

            // The first stockpile is picked here, and PickingHome then collects any further tiles
            // the pointer passes over.
            Pick(ownedTileId);

            IslandSceneRoot.Instance.ChangeState(IslandState.PickingHome);

            return true;
        }

        protected void FinishPicking()
        {
            // The API receives the stored start time and the ids gathered since StartPicking; the
            // ids are read before ClearPickOwnedTileIds empties the list.
            IslandAPI.Instance.Pick(
                IslandVariables.Instance.beginPick, 
                IslandVariables.Instance.GetPickedOwnedTileIdsClone());
            
            IslandVariables.Instance.ClearPickOwnedTileIds();

            IslandSceneRoot.Instance.ChangeState(IslandState.NormalHome);

            CameraDirector.Instance.SetImmovableFrameCount(1);
        }

        protected void Pick(long ownedTileId)
        {
            // CanPick is checked again on every pick, so swiping over a stockpile that cannot be
            // picked plays the disabled sound and adds nothing.
            if (!StockpileDirector.Instance.CanPick(ownedTileId))
            {
                IslandSoundRoot.Instance.PlaySELoadASync(SoundConst.TapDisabledButtonSEPath, 0.1f);
                return;
            }

            IslandVariables.Instance.AddPickOwnedTileId(ownedTileId);
        }

        /// <summary>
        /// Upgrades the solvent tile using the bench tiles. If any tile's data is missing, it logs
        /// and returns before the loading screen opens or the API is called, so nothing has changed
        /// yet.
        /// </summary>
        protected void UpgradeOwnedTile(long solventOwnedTileId, List<long> benchOwnedTileIds)
        {
            var upgradingSolventTileData_ = 
                ClientTileRepository.Instance.Get(solventOwnedTileId)
                    .FlatMap(clientTile => clientTile.TileData);
            
            if (upgradingSolventTileData_.IsEmpty)
            {
                Debug.LogError("cannot upgrade (cannot find tile data): ownedTileId = " + solventOwnedTileId);
                return;
            }

            var upgradingSolventTileData = upgradingSolventTileData_.Get();
            // The effect shows the tile's current id changing into its destinationTileId, each
            // built as a single-tile block at the zero coordinate.
            var oldSolventTileId = upgradingSolventTileData.id;
            var newSolventTileId = upgradingSolventTileData.destinationTileId;
            var baseSolventTile = new TileBlock(new PositionedTile(oldSolventTileId, HexagonalCoordinates.Zero));
            var evolvedTile = new TileBlock(new PositionedTile(newSolventTileId, HexagonalCoordinates.Zero));

            // The solvent block comes first and each bench block follows in the given order; a
            // solvent with two bench tiles yields three base blocks.
            var baseTiles = new List<TileBlock>();
            baseTiles.Add(baseSolventTile);

            foreach (var benchOwnedTileId in benchOwnedTileIds)
            {
                var upgradingBenchTileData_ = 
                    ClientTileRepository.Instance.Get(benchOwnedTileId)
                        .FlatMap(clientTile => clientTile.TileData);
                
                if (upgradingBenchTileData_.IsEmpty)
                {
                    Debug.LogError("cannot upgrade (cannot find tile data): ownedTileId = " + benchOwnedTileId);
                    return;
                }

                var upgradingBenchTileData = upgradingBenchTileData_.Get();
                var oldBenchTile = new TileBlock(
                    new PositionedTile(upgradingBenchTileData.id, HexagonalCoordinates.Zero));

                baseTiles.Add(oldBenchTile);
            }

            // The loading screen is opened before the request and handed on to TwinSwapScene,
            // which takes over the same screen.
            var screen = NowLoadingFadeScreen.OpenNowLoadingScreen(true);

            var now = TimeUtility.GetNowWithoutMillseconds();

            IslandAPI.Instance.UpgradeOwnedTile(
                solventOwnedTileId,
                benchOwnedTileIds,
                now,
                callback: () => 
                {
                    // The callbacks are nested so each step starts only after the one before it:
                    // the API callback, then WaitAPIResult, then a forced owned-tiles cache
                    // update, then the swap to the evolution effect scene.
                    CoroutineRunner.Instance.SafeStartCoroutine(
                        IslandUtility.WaitAPIResult(() => 
                        {
                            CoroutineRunner.Instance.SafeStartCoroutine(
                                OwnedTilesCache.Instance.ForceUpdateCache(_ => 
                                {
                                    SceneTransitionManager.Instance.TwinSwapScene(
                                        screen, 
                                        new IslandEvolutionEffectArgument(
                                            baseTiles,
                                            evolvedTile),
                                        onRestart: () => 
                                        {
                                            // When the effect scene asks to restart, the rebuild
                                            // runs as a coroutine on this component, with the
                                            // upgraded tile's id.
                                            StartCoroutine(RestartIslandSceneFromIslandEvolutionScene(solventOwnedTileId));
                                        });
                                }));
                        }));
                });
        }

        private IEnumerator RestartIslandSceneFromIslandEvolutionScene(long upgradedOwnedTileId)
        {
            // Client tiles are rebuilt from the owned-tiles cache that was force-updated before
            // the swap.
            IslandUtility.SetClientTilesFromOwnedTilesCache();

            // Two frames pass before the building check, and the loop then waits until the map has
            // finished building.
            yield return null;
            yield return null;

            while (MapDirector.Instance.IsBuilding)
            {
                yield return null;
            }

            SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(gameObject.scene)
                .OpenUI(PlaneUIName.IslandHome, null);

            // The selection is cleared, and the upgraded tile is recorded and given its effect,
            // once the home UI is open.
            IslandVariables.Instance.SelectingOwnedTileId.SetValue(null);
            IslandVariables.Instance.UpgradedOwnedTileId.SetValue(upgradedOwnedTileId);
            UpgradedEffectDirector.Instance.GenerateEffect(upgradedOwnedTileId);
            
            // The loading screen is closed and twin mode exited only after the scene is rebuilt.
            SceneTransitionManager.Instance.CompleteAndCloseLoading();
            SceneTransitionManager.Instance.ExitTwinMode();
        }

        public override void ClickMarionette(long marionetteId)
        {
            MarionetteDirector.Instance.TapMarionette(marionetteId);
        }
    }
}
