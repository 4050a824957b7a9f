/*
 * Creates, shows, hides, picks and destroys a stockpile object for each displayed island tile,
 * keyed by owned tile id. Events from IslandVariables, IslandSceneRoot and ClientTileRepository
 * only set needUpdate, and DoUpdateWhenStarted then runs UpdateStockpiles on its next counted call
 * or every cycleFrame counted calls, so bursts of events collapse into one refresh.
 * UpdateStockpiles walks DisplayTileRepository, dispatches on each stockpile's state, then
 * destroys stockpiles whose tiles are no longer displayed. Treasure changes instead recheck the
 * ration threshold straight away and raise RationFullFlagChanged when the flag flips.
 */
using Belretec.Common.Enum;
using Belretec.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Elrezo;
using Belretec.Network.API.Models;
using Belretec.Common.Cache;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Island
{
    public class StockpileDirector : IslandDirector<StockpileDirector>
    {
        //状態通知.
        public delegate void OnRationFullFlagChangedEventHandler(bool isRationFull);
        /// <summary>
        /// Raised only when the ration crosses the full threshold in either direction, not on every
        /// treasure change.
        /// </summary>
        public event OnRationFullFlagChangedEventHandler RationFullFlagChanged;

        /// <summary>
        /// Set by event handlers and consumed by DoUpdateWhenStarted, so several events between
        /// calls lead to a single refresh.
        /// </summary>
        private bool needUpdate = false;
        private int count = 0;
        /// <summary>
        /// Counted calls between periodic refreshes; it must be above zero, since
        /// DoUpdateWhenStarted takes count modulo this value.
        /// </summary>
        [SerializeField] private int cycleFrame = 600;

        /// <summary>
        /// One builder per owned tile id; an id is added only by CreateStockpile and removed only
        /// by DestroyStockpile.
        /// </summary>
        private Dictionary<long, TileStockpileBuilder> stockpiles = new Dictionary<long, TileStockpileBuilder>();
        private bool isRationFull = false;

        // ---------- Overrider ---------- //
        protected override System.Collections.IEnumerator DoLateStart()
        {
            // Builds the first set of stockpiles without waiting for an event or the periodic
            // cycle.
            UpdateStockpiles();

            yield return null;
        }

        public bool IsRationFull => isRationFull;

        // ---------- Overrider ---------- //
        protected override void DoUpdateWhenStarted()
        {
            // Calls made while a loading screen animates neither count toward the cycle nor run a
            // pending refresh; needUpdate stays set until afterwards.
            if (SceneTransitionManager.Instance.IsLoadingScreenAnimating) return;

            count++;
            // With cycleFrame 600, count runs 1 to 599 and wraps to 0 on the 600th counted call,
            // which triggers the periodic refresh.
            count %= cycleFrame;
            if (needUpdate || count == 0)
            {
                // Cleared before the refresh, so an event raised during UpdateStockpiles schedules
                // another pass on a later call.
                needUpdate = false;
                UpdateStockpiles();
            }
        }

        // ---------- Overrider ---------- //
        protected override void DoOnDestroy()
        {
        }

        // ---------- Overrider ---------- //
        protected override void AddEventHandlers()
        {
            IslandVariables.Instance.PickOwnedTileIdAdded += OnPickOwnedTileIdAdded;
            IslandSceneRoot.Instance.StateChanging += OnStateChanging;
            ClientTreasure.Instance.ValueChanged += OnTreasureValueChanged;
            Debug.LogWarning("### Add OnClientTilesChanged - " + GetType().Name);
            ClientTileRepository.Instance.ClientTilesChanged += OnClientTilesChanged;
        }

        // ---------- Overrider ---------- //
        protected override void RemoveEventHandlers()
        {
            // Each singleton may already be destroyed when this director goes away, so every
            // unsubscription is guarded by its own null check.
            if (IslandVariables.Instance != null)
            {
                IslandVariables.Instance.PickOwnedTileIdAdded -= OnPickOwnedTileIdAdded;
            }

            if (IslandSceneRoot.Instance != null)
            {
                IslandSceneRoot.Instance.StateChanging -= OnStateChanging;
            }

            if (ClientTreasure.Instance != null)
            {
                ClientTreasure.Instance.ValueChanged -= OnTreasureValueChanged;
            }
            if (ClientTileRepository.Instance != null)
            {
                ClientTileRepository.Instance.ClientTilesChanged -= OnClientTilesChanged;
            }
        }

        // ---------- Event ---------- //
        //--------- start ----------//
        private void OnStateChanging(int currentState, int newState)
        {
            needUpdate = true;
        }
        //--------- end ----------//

        //--------- start ----------//
        private void OnPickOwnedTileIdAdded(long ownedTileId)
        {
            needUpdate = true;
        }
        //--------- end ----------//

        //--------- start ----------//
        private void OnTreasureValueChanged()
        {
            // Treasure changes recheck the ration flag at once instead of scheduling a stockpile
            // refresh.
            CheckRationFullFlag();
        }
        //--------- end ----------//

        //--------- start ----------//
        private void OnClientTilesChanged(HashSet<long> ownedTileIds)
        {
            Debug.LogWarning("### Start OnClientTilesChanged - " + GetType().Name);
            needUpdate = true;
        }
        //--------- end ----------//

        // ---------- Privater ---------- //
        //--------- start ----------//
        private void CreateStockpile(long ownedTileId)
        {
            Debug.LogWarning("###" + GetType().Name + " - create stockpile: " + Time.realtimeSinceStartup * 1000);
            // Instantiating the builder component clones its prefab object and returns the
            // component on the copy; the prefab comes from this scene's IslandAssets.
            var stockpile = Instantiate(SingletonMonoBehaviour<IslandAssets>.GetInstance(gameObject.scene).tileStockpile);
            if (stockpile == null)
            {
                Debug.LogError("cannot get tile stockpile");
                return;
            }

            stockpile.name = ownedTileId.ToString();
            stockpile.transform.SetParent(transform);

            stockpile.Init(ownedTileId);

            // Called only for ids with no entry, since Dictionary.Add throws on a duplicate key.
            stockpiles.Add(ownedTileId, stockpile);
        }
        //--------- end ----------//

        //--------- start ----------//
        private void DestroyStockpile(long ownedTileId)
        {
            if (stockpiles.ContainsKey(ownedTileId) == false)
            {
                return;
            }

            var stockpile = stockpiles[ownedTileId];

            // Tells the builder to tear down, then drops the entry; an unknown id was already
            // ignored above.
            stockpile.DoDestroy();
            stockpiles.Remove(ownedTileId);
        }
        //--------- end ----------//

        //--------- start ----------//
        private void Pick(long ownedTileId)
        {
            // The repository pick runs even when no stockpile exists for the id, in which case the
            // method returns before any effect is shown.
            var quantity = ClientTileRepository.Instance.Pick(ownedTileId);

            if (stockpiles.ContainsKey(ownedTileId) == false)
            {
                return;
            }

            var stockpile = stockpiles[ownedTileId];

            InstantiateVanishingEffect(stockpile.transform.position);
            // A full balloon shows FULL; otherwise the quantity gets group separators and no
            // decimals, so 1234 becomes +1,234 in a culture using commas.
            var quantityString = (stockpile.IsFullBalloon ? "FULL" : "+" + quantity.ToString("n0"));
            InstantiateTilePickResult(stockpile.transform.position, ownedTileId, quantityString);

            // Runs after both effects are placed at the stockpile's current position.
            stockpile.Pick();
        }
        //--------- end ----------//

        //--------- start ----------//
        private void InstantiateVanishingEffect(Vector3 position)
        {
            // Both the prefab and the instantiated copy are checked, logging an error and skipping
            // the effect rather than throwing.
            if (SingletonMonoBehaviour<IslandAssets>.GetInstance(gameObject.scene).pickResultVanishingEffect == null)
            {
                Debug.LogError("vanishing effect is missing");
                return;
            }

            var vanishingEffect = Instantiate(SingletonMonoBehaviour<IslandAssets>.GetInstance(gameObject.scene).pickResultVanishingEffect);
            if (vanishingEffect == null)
            {
                Debug.LogError("cannot instantiate vanishing effect");
                return;
            }

            vanishingEffect.transform.position = position;
        }
        //--------- end ----------//

        //--------- start ----------//
        private void InstantiateTilePickResult(Vector3 position, long ownedTileId, string quantityString)
        {
            if (SingletonMonoBehaviour<IslandAssets>.GetInstance(gameObject.scene).tilePickResult == null)
            {
                Debug.LogError("tile pick result is missing");
                return;
            }

            var tilePickResult = Instantiate(SingletonMonoBehaviour<IslandAssets>.GetInstance(gameObject.scene).tilePickResult);
            if (tilePickResult == null)
            {
                Debug.Log("cannot get tile pick result builder");
                return;
            }

            // Init fills the label and starts the icon load before the result is moved onto the
            // stockpile position.
            tilePickResult.Init(ownedTileId, quantityString);

            tilePickResult.transform.position = position;
        }
        //--------- end ----------//

        //--------- start ----------//
        private bool IsVisibleState()
        {
            return IslandStateFunctions.ShouldEnableStockpile();
        }
        //--------- end ----------//

        //--------- start ----------//
        private void CheckRationFullFlag()
        {
            // Threshold for the ration full flag: a ration going from 9999 to 10000 flips the flag
            // to true and raises the event, while 12000 to 15000 keeps it true and raises nothing.
            var fullAmount = 10000;
            var current = UserStatusCache.Instance.GetTreausreByEnum(TreasureEnum.Ration);

            var tempFull = current >= fullAmount;  //フルかどうか.
            if (isRationFull != tempFull)
            {

                isRationFull = tempFull;
                if (RationFullFlagChanged != null) RationFullFlagChanged(isRationFull);
                return;
            }
        }
        //--------- end ----------//

        //--------- start ----------//
        public void UpdateStockpiles()
        {
            Debug.LogWarning("###" + GetType().Name + " - start update stockpile: " + Time.realtimeSinceStartup * 1000);
            // The ration flag is rechecked on every refresh, not only on treasure events.
            CheckRationFullFlag();
            Debug.LogWarning("###" + GetType().Name + " - update stockpile (after check ration full): " + Time.realtimeSinceStartup * 1000);

            Debug.LogWarning("###" + GetType().Name + " - display tile count: " + DisplayTileRepository.Instance.Count);
            foreach (var displayTilePair in DisplayTileRepository.Instance.GetAll())
            {
                var ownedTileId = displayTilePair.Key;

                // A displayed tile with no client tile is logged and skipped, so its stockpile, if
                // any, is left unchanged in this pass.
                var ownedTileOption = ClientTileRepository.Instance.Get(ownedTileId);
                if (ownedTileOption.IsEmpty)
                {
                    Debug.LogError("cannot find client tile: " + ownedTileId);
                    continue;
                }
                var ownedTile = ownedTileOption.Get();

                TileStockpileBuilder stockpile = null;
                if (!stockpiles.TryGetValue(ownedTileId, out stockpile))
                {
                    // Tiles without a stockpile get one only when it should be shown; otherwise
                    // nothing is created.
                    UpdateStockpileNone(ownedTile);
                    continue;
                }

                switch (stockpile.State)
                {
                    case StockpileState.Showing:
                        UpdateStockpileShowing(ownedTile);
                        break;
                    case StockpileState.Hidden:
                        UpdateStockpileHidden(ownedTile);
                        break;
                    case StockpileState.Picked:
                        UpdateStockpilePicked(ownedTile);
                        break;
                    default:
                        // Unknown states are logged and left as they are.
                        Debug.LogError("Undefined stockpile state: " + stockpile.State);
                        break;
                }
            }

            Debug.LogWarning("###" + GetType().Name + " - update stockpile (before destroy): " + Time.realtimeSinceStartup * 1000);
            // Runs after the loop, so stockpiles for tiles that left the display repository are
            // removed in the same refresh.
            DestroyUnusingStockpiles();

            Debug.LogWarning("###" + GetType().Name + " - end update stockpile: " + Time.realtimeSinceStartup * 1000);
        }
        //--------- end ----------//

        //--------- start ----------//
        private bool ShouldShowStockpile(ClientTile clientTile)
        {
            // A stockpile shows only when the scene state allows stockpiles and the tile itself
            // can be picked.
            return IsVisibleState() && clientTile.CanPick();
        }
        //--------- end ----------//

        //--------- start ----------//
        private void UpdateStockpileNone(ClientTile clientTile)
        {
            if (ShouldShowStockpile(clientTile))
            {
                CreateStockpile(clientTile.OwnedTileId);
            }
        }
        //--------- end ----------//

        //--------- start ----------//
        private void UpdateStockpileShowing(ClientTile clientTile)
        {
            var ownedTileId = clientTile.OwnedTileId;

            // A pick recorded in IslandVariables takes priority: the tile is picked even if it
            // should no longer be shown.
            if (IslandVariables.Instance.PickedOwnedTileIds.Contains(ownedTileId))
            {
                Pick(ownedTileId);
            }
            else if (!ShouldShowStockpile(clientTile))
            {
                HideStockpile(ownedTileId);
            }
        }
        //--------- end ----------//

        //--------- start ----------//
        private void UpdateStockpileHidden(ClientTile clientTile)
        {
            var ownedTileId = clientTile.OwnedTileId;

            if (ShouldShowStockpile(clientTile))
            {
                ShowStockpile(ownedTileId);
            }
        }
        //--------- end ----------//

        //--------- start ----------//
        private void UpdateStockpilePicked(ClientTile clientTile)
        {
            var ownedTileId = clientTile.OwnedTileId;

            // Picked stockpiles stay while the scene is in PickingHome and are removed on the first
            // refresh after it leaves.
            if (IslandSceneRoot.Instance.CurrentState != (int)IslandState.PickingHome)
            {
                DestroyStockpile(ownedTileId);
            }
        }
        //--------- end ----------//

        //--------- start ----------//
        private void DestroyUnusingStockpiles()
        {
            // ToList takes a snapshot of the ids first, because Except is lazy over the dictionary
            // keys and removing entries while enumerating them would throw.
            var keys = stockpiles.Keys.Except(DisplayTileRepository.Instance.GetAllIds()).ToList();
            foreach (var ownedTileId in keys)
            {
                DestroyStockpile(ownedTileId);
            }
        }
        //--------- end ----------//

        //--------- start ----------//
        private void ShowStockpile(long ownedTileId)
        {
            if (stockpiles.ContainsKey(ownedTileId))
            {
                stockpiles[ownedTileId].Show();
            }
        }

        private void HideStockpile(long ownedTileId)
        {
            if (stockpiles.ContainsKey(ownedTileId))
            {
                stockpiles[ownedTileId].Hide();
            }
        }
        //--------- end ----------//

        //--------- start ----------//
        public bool IsActive(long ownedTileId)
        {
            if (!stockpiles.ContainsKey(ownedTileId))
            {
                return false;
            }
            TileStockpileBuilder stockpile = stockpiles[ownedTileId];
            return stockpile.IsActive;
        }
        //--------- end ----------//

        //--------- start ----------//
        public bool CanPick(long ownedTileId)
        {
            // Gives the same result as IsActive for every id: false when there is no stockpile,
            // otherwise the builder's IsActive flag.
            if (!stockpiles.ContainsKey(ownedTileId))
            {
                return false;
            }

            var stockpile = stockpiles[ownedTileId];
            if (!stockpile.IsActive)
            {
                return false;
            }
            return true;
        }
        //--------- end ----------//
    }
}
