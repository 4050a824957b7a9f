/*
 * Repository of DisplayTile objects keyed by owned tile id, built on IslandBaseRepository. It
 * relays update and exit requests to each tile through IDisplayTileUpdateAccessor, which it must
 * cast to because DisplayTile implements those methods explicitly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belretec.Network;
using Belretec.Common.Storage;

namespace Belretec.Island
{
    /// <summary>
    /// DisplayTileRepository
    /// </summary>
    public class DisplayTileRepository : IslandBaseRepository<DisplayTileRepository, DisplayTile>
    {
        #region メソッド

        /// <summary>
        /// 状態確認
        /// </summary>
        /// <param name="ownedTileIds">Owned tile identifiers.</param>
        public void Check(ICollection<long> ownedTileIds)
        {
            // Walks the ids from GetAllIds and skips those with no entry in objectDictionary. The
            // ownedTileIds argument is not read.
            foreach (long ownedTileId in GetAllIds()) {
                if (!objectDictionary.ContainsKey(ownedTileId)) {
                    continue;
                }

                // check on LateUpdate
                IDisplayTileUpdateAccessor displayTileUpdateAccessor = objectDictionary[ownedTileId];
                // Only flags the tile; the real update runs in that tile's next LateUpdate.
                displayTileUpdateAccessor.Check();
            }
        }

        /// <summary>
        /// 終了イベントチェック
        /// </summary>
        /// <param name="ownedTileId">Owned tile identifier.</param>
        public void Exit(long ownedTileId)
        {
            if (!objectDictionary.ContainsKey(ownedTileId)) {
                return;
            }

            IDisplayTileUpdateAccessor displayTileUpdateAccessor = objectDictionary[ownedTileId];
            // Unknown ids are ignored. Otherwise the tile plays a vanishing effect if its data
            // says so, then destroys its own GameObject.
            displayTileUpdateAccessor.Exit();
        }

        #endregion

        #region プロパティ

        public int Count {
            get { return objectDictionary.Count; }
        }

        #endregion
    }
}
