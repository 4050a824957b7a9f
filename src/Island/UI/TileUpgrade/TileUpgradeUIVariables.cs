/*
 * Holds the state of the tile upgrade screen: the solvent tile id, the tiles that may be consumed,
 * the tiles the player has selected, and this UI's sort keys and filter groups. Init fills the
 * selectable list from the repository with core tiles of the same TileId other than the solvent,
 * filtered and sorted, and trims the selection to match. When the repository changes, selected ids
 * the scroll setting no longer allows are dropped. AddableOwnedTileIds and BenchTileCount feed the
 * root's auto select.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI.SortAndFilter;
using Elrezo;
using UnityEngine;

namespace Belretec.Island.UI.TileUpgrade
{
    public class TileUpgradeUIVariables : MonoBehaviour
    {
        /// <summary>
        /// Prevents the handler from being added twice or removed when it was never added.
        /// </summary>
        private bool areEventListenersAdded;

        public long SolventOwnedTileId { get; protected set; }

        private ListWithChangedEvent<long> selectableOwnedTileIds = new ListWithChangedEvent<long>();
        public ListWithChangedEvent<long> SelectableOwnedTileIds => selectableOwnedTileIds;

        private ListWithChangedEvent<long> selectingOwnedTileIds = new ListWithChangedEvent<long>();
        public ListWithChangedEvent<long> SelectingOwnedTileIds => selectingOwnedTileIds;

        public ClientTileSortKeys SortKeys { get; protected set; }
        public ClientTileFilterGroups FilterGroups { get; protected set; }
        public UIUsingSortAndFilter UIId => UIUsingSortAndFilter.TileUpgrade;

        private void Awake()
        {
            // Done in Awake so the selection exists before other components' Start methods
            // register listeners on it.
            SelectingOwnedTileIds.Set(new List<long>());
            SortKeys = new ClientTileSortKeys(UIId);
            FilterGroups = new ClientTileFilterGroups(UIId);
        }

        private void Start()
        {
            AddEventListeners();
        }

        private void OnDestroy()
        {
            RemoveEventListeners();
        }

        private void AddEventListeners()
        {
            if (areEventListenersAdded)
            {
                return;
            }

            areEventListenersAdded = true;
Debug.LogWarning("### Add OnClientTilesChanged - " + GetType().Name);
            OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.ClientTilesChanged += OnClientTilesChanged;
        }

        private void RemoveEventListeners()
        {
            if (!areEventListenersAdded)
            {
                return;
            }

            areEventListenersAdded = false;
            // The unsubscribe is skipped when the repository is already gone during teardown.
            if (OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance != null)
            {
                OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.ClientTilesChanged -= OnClientTilesChanged;
            }
        }

        private void OnClientTilesChanged(HashSet<long> ownedTileIds)
        {
Debug.LogWarning("### Start OnClientTilesChanged - " + GetType().Name);
            // ToList snapshots the ids first, because removing from the list while the Where still
            // walks it would break the enumeration.
            var unSelectableOwnedTileIds = SelectingOwnedTileIds.Enumerable.Where(
                ownedTileId =>
                {
                    return !OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance.ScrollSetting.CanSelect(ownedTileId);
                }
            ).ToList();

            foreach (var ownedTileId in unSelectableOwnedTileIds)
            {
                SelectingOwnedTileIds.Remove(ownedTileId);
            }
        }

        public void Init(long ownedTileId)
        {
            SolventOwnedTileId = ownedTileId;

            // Filters first, then orders with SortKeys as the comparer, then keeps only the ids.
            var selectableOwnedTileIds = GetSelectableOwnedTiles(ownedTileId)
                .Where(FilterGroups.Filterate).OrderBy(clientTile => clientTile, SortKeys)
                .Select(
                    /// UIに表示するにあたって並び順を保つためにつくる
                    clientTile => clientTile.OwnedTileId
                ).ToList();
            // Keeps the selected ids that are still selectable, in selection order. For example,
            // selected [4, 9] with new selectable [9, 2] gives [9].
            SelectingOwnedTileIds.Set(SelectingOwnedTileIds.Enumerable.Intersect(selectableOwnedTileIds).ToList());
            SelectableOwnedTileIds.Set(selectableOwnedTileIds);
            // Set again so selection listeners also see the replaced selectable list.
            SelectingOwnedTileIds.Set(SelectingOwnedTileIds.Enumerable.ToList());
        }

        public void ClearSelectingOwnedTileIds()
        {
            SelectingOwnedTileIds.Set(new List<long>());
        }

        /// 指定のタイルのIDを渡しておく
        /// ID 0 は強化後に獲得するタイル置き用のためタイルの情報がない
        private IEnumerable<ClientTile> GetSelectableOwnedTiles(long ownedTileId)
        {
            var optTile = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Get(ownedTileId);
            if (optTile.IsEmpty)
            {
                // An unknown id, such as 0, yields no selectable tiles.
                return new List<ClientTile>();
            }

            var tileId = optTile.Get().TileId;
            // This Where is lazy and runs against the repository only when Init calls ToList.
            return OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.GetAll().Values.Where(
                tile =>
                {
                    if (tile.TileId != tileId)
                    {
                        return false;
                    }

                    /// 生態系タイルでないもの
                    if (!tile.IsCore)
                    {
                        return false;
                    }

                    /// 何も考えず同じタイルを使ってないか判定する
                    if (tile.OwnedTileId == ownedTileId)
                    {
                        return false;
                    }

                    return true;
                }
            );
        }

        /// 強化に使えるタイルのIDたちをリストで返す
        public IEnumerable<long> AddableOwnedTileIds
        {
            // Lazy and rebuilt on every read. It takes selectable ids that are unselected, not the
            // solvent and allowed by the scroll setting, resolves them to tiles and keeps only
            // unlocked ones. OrderBy on IsDisplaying puts non-displaying tiles first and, being
            // stable, keeps the sort order inside each group. For example, [a displaying, b not, c
            // not] becomes [b, c, a].
            get => SelectableOwnedTileIds.Enumerable.Except(SelectingOwnedTileIds.Enumerable).Where(
                id => id != SolventOwnedTileId
            ).Where(
                id => OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance.ScrollSetting.CanSelect(id)
            ).Select(
                id => OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Get(id)
            ).Where(
                option => option.IsDefined
            ).Select(
                option => option.Get()
            ).Where(
                tile => !tile.IsLocked
            ).OrderBy(
                tile => tile.IsDisplaying
            ).Select(
                tile => tile.OwnedTileId
            );
        }

        public int BenchTileCount(int countWhenError)
        {
            // Returns countWhenError when the utility has no count for the solvent tile.
            return IslandUtility.GetBenchTileCountToUpgrade(SolventOwnedTileId).GetOrElse(countWhenError);
        }

    }
}
