/*
 * Keeps the displayed tile objects in step with the client tile repository and offers a per-frame
 * time budget check. On the repository's change event, tiles no longer shown are exited and
 * removed. A DisplayTile is then instantiated under this object for each displaying client tile
 * that lacks one. Finally the repository checks the changed ids. The handler is attached in Start
 * and detached in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Island
{
    public class MapDirector : IslandSingletonMonoBehaviour<MapDirector>
    {
        [SerializeField]
        private DisplayTile TilePrefab;

        public bool IsBuilding
        {
            get
            {
                foreach (var idTile in DisplayTileRepository.Instance.GetAll())
                {
                    var tile = idTile.Value;
                    if (tile.IsBuilding)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Frame budget in seconds. It stays 1/60 unless Start finds a positive target frame rate;
        /// for example, 30 gives about 0.0333.
        /// </summary>
        private float worksTimeSecond = 1 / 60f;

        private void Start()
        {
            if (Application.targetFrameRate > 0) // 60Hz, 30Hz
            {
                worksTimeSecond = 1f / Application.targetFrameRate;
            }
            AddEventHandlers();
        }

        protected override void OnDestroy()
        {
            RemoveEventHandlers();
            base.OnDestroy();
        }

        private void AddEventHandlers()
        {
            Debug.LogWarning("### Add OnClientTilesChanged - " + GetType().Name);
            ClientTileRepository.Instance.ClientTilesChanged += OnClientTilesChanged;
        }

        private void RemoveEventHandlers()
        {
            // The null check lets teardown continue when the repository instance is already gone.
            if (ClientTileRepository.Instance != null)
            {
                ClientTileRepository.Instance.ClientTilesChanged -= OnClientTilesChanged;
            }
        }

        private void OnClientTilesChanged(HashSet<long> changedClientTileIds)
        {
            Debug.LogWarning("### Start OnClientTilesChanged - " + GetType().Name);

            // 残すTileを決める
            var exitIds = new List<long>(); // displayから除外されるデータ
            // Ids are gathered first, so no tile is removed while GetAllIds is being enumerated.
            foreach (var idDisplayTile in DisplayTileRepository.Instance.GetAllIds())
            {
                if (!ClientTileRepository.Instance.ExistsInDisplay(idDisplayTile))
                {
                    exitIds.Add(idDisplayTile);
                }
            }

            foreach (var idExit in exitIds) // 退出
            {
                ExitDisplayTile(idExit);
            }

            foreach (var clientTile in ClientTileRepository.Instance.GetAllDisplayingClientTiles())
            {
                var ownedTileId = clientTile.OwnedTileId;
                if (!DisplayTileRepository.Instance.Exists(ownedTileId))
                {
                    EnterDisplayTile(ownedTileId);
                }
            }
            // Runs after the exits and entries, so the check sees the new set of display tiles.
            DisplayTileRepository.Instance.Check(changedClientTileIds);
        }

        private void EnterDisplayTile(long ownedTileId)
        {
            var tile = Instantiate(TilePrefab);
            tile.gameObject.name = ownedTileId.ToString();
            // Passing false keeps the prefab's local position, rotation and scale under this
            // object.
            tile.transform.SetParent(transform, false);
            tile.SetOwnedTileId(ownedTileId);
            DisplayTileRepository.Instance.Set(ownedTileId, tile);
        }

        private void ExitDisplayTile(long ownedTileId)
        {
            // Exit runs before Remove, while the tile is still in the repository.
            DisplayTileRepository.Instance.Exit(ownedTileId);
            DisplayTileRepository.Instance.Remove(ownedTileId);
        }

        public bool IsOvertime()
        {
            // unscaledTime stays fixed at the start of the frame while realtimeSinceStartup keeps
            // advancing, so the difference is the time spent in this frame so far. The result is
            // true once that time reaches the budget.
            return Time.realtimeSinceStartup - Time.unscaledTime >= worksTimeSecond;
        }
    }
}
