/*
 * Keeps the island's ClientTile components keyed by owned tile id, answers lookups by coordinates,
 * layer, state and core group, and applies editing actions to single tiles. Add, Remove, Overwrite
 * and every action record the affected id in a pending set, and Update, run each frame by Unity,
 * raises ClientTilesChanged with that set and then clears it. A tile changed several times in one
 * frame is therefore reported once. Actions go through OperateClientTile, which finds the tile,
 * runs the operation on it through IClientTileUpdateAccessor and then marks the id changed.
 */
using Belretec.Common.Cache;
using System;
using System.Collections.Generic;
using System.Linq;
using Elrezo;
using UnityEngine;

namespace Belretec.Island
{
    public class ClientTileRepository : IslandBaseRepository<ClientTileRepository, ClientTile>
    {
        /// <summary>
        /// Handlers get the repository's own pending set, which is cleared right after the event
        /// returns, so a handler that keeps the ids must copy them.
        /// </summary>
        public delegate void ClientTilesChangedEventHandler(HashSet<long> changedClientTileIds);
        /// <summary>
        /// ClientTileの複数個情報が変化した際のイベント
        /// </summary>
        public event ClientTilesChangedEventHandler ClientTilesChanged;

        /// <summary>
        /// ある瞬間に一つのClientTileのOnChangedsがが複数回呼ばれることっがあるので、IDを入れるset
        /// </summary>
        private HashSet<long> changedClientTileIds = new HashSet<long>();

        #region properties

        /// <summary>
        /// 売却中のブロックのIDリスト
        /// </summary>
        public List<long> BeingSoldOwnedTileIds
        {
            get
            {
                // Recomputed on every read by scanning all tiles, so each access returns a new
                // list.
                return objectDictionary
                   .Values
                   .Where(clientTile => clientTile.IsBeingSold)
                   .Select(clientTile => clientTile.OwnedTileId)
                   .ToList();
            }
        }

        /// <summary>
        /// 自分が売却可能な全てのブロックのリスト
        /// </summary>
        public List<long> SellableOwnedTileIds
        {
            get
            {
                // Only tiles passing CanSell are listed, which means core tiles that are not the
                // castle.
                return this.objectDictionary
                    .Values
                    .Where(clientTile => this.CanSell(clientTile))
                    .Select(clientTile => clientTile.OwnedTileId)
                    .ToList();
            }
        }

        /// <summary>
        /// このブロックがユーザーにとって売却可能か
        /// </summary>
        /// <param name="clientTile"></param>
        /// <returns></returns>
        private bool CanSell(ClientTile clientTile)
        {
            // The castle is never sellable, even if it is also a core tile.
            if (clientTile.IsCastle)
            {
                return false;
            }
            // A tile that is not a core tile is never listed as sellable.
            if (!clientTile.IsCore)
            {
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// 全てのClientTileチェンジイベントを詰まらせて、フレーム毎に呼びだす
        /// </summary>
        private void Update()
        {
            // Nothing is raised in a frame in which no tile changed.
            if (changedClientTileIds.Count <= 0)
            {
                return;
            }
            // This warning and the one after the event both log realtimeSinceStartup in
            // milliseconds, so their difference is the time the handlers took.
            Debug.LogWarning("###" + GetType().Name + " - before client tile changed: " + Time.realtimeSinceStartup * 1000);
            // The event field is null when no handler is subscribed.
            if (this.ClientTilesChanged != null)
            {
                this.ClientTilesChanged(changedClientTileIds);
            }
            Debug.LogWarning("###" + GetType().Name + " - after client tile changed: " + Time.realtimeSinceStartup * 1000);

            // Cleared only after every handler has run, so ids marked during the handlers are
            // dropped with the rest.
            changedClientTileIds.Clear();
        }

        /// <summary>
        /// 座標から一致するClientTileを取得する
        /// </summary>
        /// <param name="coordinates"></param>
        /// <returns></returns>
        public Option<ClientTile> GetByCoordinates(HexagonalCoordinates coordinates)
        {
            // Without a layer, only the Placing layer is searched.
            return this.GetByCoordinates(coordinates, ClientTileLayer.Placing);
        }

        /// <summary>
        /// 座標から一致するClientTileを取得する
        /// </summary>
        /// <param name="coordinates"></param>
        /// <param name="layer"></param>
        /// <returns></returns>
        public Option<ClientTile> GetByCoordinates(HexagonalCoordinates coordinates, ClientTileLayer layer)
        {
            // Linear scan over all tiles; only tiles in Display state on the requested layer can
            // match, and the first match in dictionary order is returned.
            foreach (var pair in this.objectDictionary)
            {
                var clientTile = pair.Value;

                //表示してるブロックでない時はスキップ
                if (clientTile.State != ClientTileState.Display)
                {
                    continue;
                }
                if (clientTile.Layer != layer)
                {
                    continue;
                }
                if (clientTile.Coordinates.Equals(coordinates))
                {
                    return new Some<ClientTile>(clientTile);
                }
            }

            return new None<ClientTile>();
        }

        /// <summary>
        /// ブロックの六角状配置においての指定方向にあるブロックを取得
        /// </summary>
        /// <param name="ownedTileId"></param>
        /// <param name="clock"></param>
        /// <returns></returns>
        public Option<ClientTile> NeighborTile(long ownedTileId, int clock)
        {
            // An unknown id yields None before any coordinate work.
            var option_tile = this.Get(ownedTileId);
            if (option_tile.IsEmpty)
            {
                return new None<ClientTile>();
            }
            var tile = option_tile.Get();

            return this.NeighborTile(tile, clock);
        }

        /// <summary>
        /// ブロックの六角状配置においての指定方向にあるブロックを取得
        /// </summary>
        /// <param name="tile"></param>
        /// <param name="clock"></param>
        /// <returns></returns>
        public Option<ClientTile> NeighborTile(ClientTile tile, int clock)
        {
            // A tile whose Coordinates is null has no neighbor and yields None.
            var default_coordinates = tile.Coordinates;
            if (default_coordinates == null)
            {
                return new None<ClientTile>();
            }

            var coordinates = (HexagonalCoordinates)default_coordinates;
            // The neighbor is looked up on the same layer as the given tile, so it is found only
            // if it is displayed there.
            return this.GetByCoordinates(coordinates.Neighbor(clock), tile.Layer);
        }

        /// <summary>
        /// 表示しているタイルの占有座標をHashSetにして返す
        /// </summary>
        /// <returns></returns>
        public HashSet<HexagonalCoordinates> GetPlacingCoordinatesSet()
        {
            // Only placing tiles are counted; when two share a position an error is logged and the
            // position is kept once, so the set can be smaller than the number of placing tiles.
            var coordinatesSet = new HashSet<HexagonalCoordinates>();
            foreach (var pair in this.objectDictionary)
            {
                var clientTile = pair.Value;
                if (!clientTile.IsPlacing)
                {
                    continue;
                }
                if (coordinatesSet.Contains(clientTile.PlacingCoordinates))
                {
                    Debug.LogError("overlap coordinates");
                    continue;
                }
                coordinatesSet.Add(clientTile.PlacingCoordinates);
            }
            return coordinatesSet;
        }

        public ClientTile Add(ServerTile serverTile)
        {
            // The tile is a component on the repository's own GameObject, and Init fills it from
            // the server data before it is stored.
            var tile = this.gameObject.AddComponent<ClientTile>();
            tile.Init(serverTile);

            this.Set(serverTile.ownedTileId, tile);
            // Marked changed so the next Update reports the new tile.
            this.changedClientTileIds.SafeAdd(serverTile.ownedTileId);

            return tile;
        }

        public override void Remove(long id)
        {
            // The component is destroyed before its entry is removed from the dictionary.
            if (this.objectDictionary.ContainsKey(id))
            {
                UnityEngine.Object.Destroy(this.objectDictionary[id]);
                base.Remove(id);
            }

            // The id is marked changed even when it was not stored, so the next event still
            // reports it.
            this.changedClientTileIds.Add(id);
        }

        #region is_on

        // 表示中のブロックかどうか
        public bool ExistsInDisplay(long ownedTileId)
        {
            var option_clientTile = this.Get(ownedTileId);

            if (option_clientTile.IsEmpty)
            {
                return false;
            }

            var clientTile = option_clientTile.Get();

            // A stored tile that is not displaying counts as absent here.
            return clientTile.IsDisplaying;
        }

        public bool ExistsInDisplay(HexagonalCoordinates coordinates)
        {
            // Goes through the default lookup, so only displayed tiles on the Placing layer count.
            var option_clientTile = this.GetByCoordinates(coordinates);
            return option_clientTile.IsDefined;
        }

        /// <summary>
        /// 編集中のすべてのアイランドブロックは土地の範囲内にあるかどうか
        /// </summary>
        /// <returns></returns>
        public bool AreAllTilesInPlacableArea()
        {
            var area = IslandUtility.PlacableArea;
            // True when no placing coordinate lies outside PlacableArea; with no placing tiles it
            // is true.
            return !this.GetPlacingCoordinatesSet().Any(hc => !area.Contains(hc));
        }

        #endregion

        #region getters

        public ClientTileState GetTileState(long ownedTileId)
        {
            return this.Get(ownedTileId).Get().State;
        }

        /// <summary>
        /// 表示中の全てのブロックがFixing状態かを返す
        /// </summary>
        /// <returns></returns>
        public bool AreAllTilesFixing()
        {
            // With no displayed tiles this returns true.
            foreach (var clientTile in GetAllDisplayingClientTiles())
            {
                if (!clientTile.IsFixing)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 配置座標をキーに持つ辞書を返す
        /// </summary>
        /// <returns></returns>
        public Dictionary<HexagonalCoordinates, ClientTile> GetCoordinatesKeyDictionary()
        {
            // Keyed by PlacingCoordinates over every stored tile, in any state; Dictionary.Add
            // throws if two tiles share the same placing coordinates.
            Dictionary<HexagonalCoordinates, ClientTile> dic = new Dictionary<HexagonalCoordinates, ClientTile>();

            foreach (var component in ClientTileRepository.Instance.GetAll())
            {
                var item = component.Value;
                dic.Add(item.PlacingCoordinates, item);
            }

            return dic;
        }

        public IEnumerable<ClientTile> GetCastleClientTiles()
        {
            // Lazy: the filter runs again each time the result is enumerated.
            return this.objectDictionary.Values.Where(clientTile => clientTile.IsCastle);
        }

        public List<ClientTile> GetByCoreOwnedTileId(long coreOwnedTileId)
        {
            var clientTiles = new List<ClientTile>();

            // Collects the tiles grouped under the given core; each core tile is inserted at the
            // front, e.g. finding A (not core), C (core), B gives [C, A, B].
            foreach (var pair in ClientTileRepository.Instance.GetAll())
            {
                var clientTile = pair.Value;
                if (clientTile.CoreOwnedTileId != coreOwnedTileId)
                {
                    continue;
                }

                // Core is first.
                if (clientTile.IsCore)
                {
                    clientTiles.Insert(0, clientTile);
                }
                else
                {
                    clientTiles.Add(clientTile);
                }
            }

            return clientTiles;
        }

        private IEnumerable<ClientTile> GetClientTilesWithCondition(Func<ClientTile, bool> predicate)
        {
            // Lazy: the predicate is applied each time the sequence is enumerated, so counts
            // reflect the tiles stored at that moment.
            return this.objectDictionary
               .Select(pair => pair.Value)
               .Where(predicate);
        }

        /// <summary>
        /// 現在島に配置されているブロックの数を返す(キャッスル無し)
        /// </summary>
        /// <returns></returns>
        public int GetDisplayingClientTilesCountWithoutCastle()
        {
            // Counts displayed tiles only, leaving out the castle.
            return this.GetClientTilesWithCondition(clientTile => clientTile.IsDisplaying && !clientTile.IsCastle).Count();
        }

        /// <summary>
        /// 現在この島が持つブロックの数を返す(キャッスル無し)
        /// </summary>
        /// <returns></returns>
        public int GetClientTilesCountWithoutCastle()
        {
            // Counts every stored tile in any state, leaving out the castle.
            return this.GetClientTilesWithCondition(clientTile => !clientTile.IsCastle).Count();
        }

        /// <summary>
        /// 表示しているブロックを取得
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ClientTile> GetAllDisplayingClientTiles()
        {
            return this.GetClientTilesWithCondition(clientTile => clientTile.IsDisplaying);
        }

        /// <summary>
        /// 配置中のClientTileを取得
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ClientTile> GetAllPlacingClientTiles()
        {
            return this.GetClientTilesWithCondition(clientTile => clientTile.IsPlacing);
        }

        /// <summary>
        /// ある島ブロックと同じ高さにある表示中のブロックをすべて返す
        /// </summary>
        /// <param name="ownedTileId"></param>
        /// <returns></returns>
        public IEnumerable<ClientTile> GetAllClientTilesOnSameLayer(long ownedTileId)
        {
            // The center tile is looked up once, and the predicate checks it for every element, so
            // a missing or hidden center gives an empty sequence.
            var option_centerClientTile = this.Get(ownedTileId);

            return this.GetClientTilesWithCondition(delegate (ClientTile clientTile)
            {
                if (option_centerClientTile.IsEmpty)
                {
                    return false;
                }
                var centerClientTile = option_centerClientTile.Get();

                if (!centerClientTile.IsDisplaying)
                {
                    return false;
                }
                if (!clientTile.IsDisplaying)
                {
                    return false;
                }
                // The center tile itself matches, since it is displayed and shares its own layer.
                return centerClientTile.Layer == clientTile.Layer;
            });
        }

        /// <summary>
        /// アイランドのデータを保存できる状態になっているかチェックする用
        /// <para>できない場合はエラー文を返す</para>
        /// </summary>
        /// <returns></returns>
        public List<string> CanSaveEditing()
        {
            // Every failing check adds its message instead of stopping at the first; an empty list
            // means the edit can be saved.
            List<string> errors = new List<string>();

            // Counts all stored tiles, whatever their state.
            if (this.GetAll().Count <= 0)
            {
                errors.Add("島が一つも配置されていません");
            }

            //全部配置可能範囲にあるかどうか
            if (!this.AreAllTilesInPlacableArea())
            {
                errors.Add("すべての島が配置できる範囲内に入っていません");
            }

            // 配置可能枚数を超えていないかどうか
            if (this.GetDisplayingClientTilesCountWithoutCastle() > 20)
            {
                // The limit applies to displayed non-castle tiles: 20 passes, 21 fails.
                errors.Add("配置可能数を超えています");
            }

            // 島データは、何かしら変更されている
            if (!ChangeHistory.Instance.CanUndo())
            {
                // No undoable record in ChangeHistory is taken to mean nothing was changed.
                errors.Add("何も変更されていません");
            }
            return errors;
        }

        #endregion

        #region actions

        /// <summary>
        /// クライアントからブロックにデータ更新処理を行う
        /// </summary>
        /// <param name="ownedTileId"></param>
        /// <param name="operation"></param>
        private void OperateClientTile(long ownedTileId, Action<IClientTileUpdateAccessor> operation)
        {
            var option_clientTile = this.Get(ownedTileId);

            if (option_clientTile.IsEmpty)
            {
                // A missing tile is only logged; the operation does not run and no id is marked
                // changed.
                Debug.Log("cannot find display tile: " + ownedTileId);
                return;
            }

            IClientTileUpdateAccessor accessor = option_clientTile.Get();

            // The tile is passed as IClientTileUpdateAccessor, so operations reach only its update
            // members.
            operation.SafeCall(accessor);

            // Marked after the operation, so the next frame's event includes this tile.
            this.changedClientTileIds.SafeAdd(ownedTileId);
        }

        /// <summary>
        /// コアの持ち主のブロックにデータ更新処理を行う
        /// </summary>
        /// <param name="ownedTileId"></param>
        /// <param name="operation"></param>
        private void OperateCoreClientTile(long ownedTileId, Action<IClientTileUpdateAccessor> operation)
        {
            var option_clientTile = this.Get(ownedTileId);

            if (option_clientTile.IsEmpty)
            {
                Debug.Log("cannot find display tile: " + ownedTileId);
                return;
            }
            var clientTile = option_clientTile.Get();

            // The operation runs on the core tile of the given tile, and it is the core's id that
            // gets marked changed.
            this.OperateClientTile(clientTile.CoreOwnedTileId, operation);
        }

        public void Place(long ownedTileId, HexagonalCoordinates coordinates)
        {
            this.OperateClientTile(ownedTileId, accessor => accessor.Place(coordinates));
        }

        public void Lift(long ownedTileId)
        {
            this.OperateClientTile(ownedTileId, accessor => accessor.Lift());
        }

        public int Pick(long ownedTileId)
        {
            int result = 0;
            // The lambda writes the pick result back to the local; if the tile is missing, 0 is
            // returned.
            OperateClientTile(ownedTileId,
                accessor => result = accessor.Pick(IslandVariables.Instance.beginPick));
            return result;
        }

        /// <summary>
        /// ブロックを再度サーバーデータをセットして再生成する
        /// </summary>
        /// <param name="serverTile"></param>
        public void Overwrite(ServerTile serverTile)
        {
            // Removing first destroys the old component, so Add can store a fresh one under the
            // same id without the duplicate error in Set.
            this.Remove(serverTile.ownedTileId);
            this.Add(serverTile);

            this.changedClientTileIds.SafeAdd(serverTile.ownedTileId);
        }

        public void RemoveToWarehouse(long ownedTileId)
        {
            this.OperateClientTile(ownedTileId, accessor => accessor.MoveToWarehouse());
        }

        public void MoveToSellBox(long ownedTileId)
        {
            this.OperateClientTile(ownedTileId, accessor => accessor.MoveToSellBox());
        }

        public void Lock(long ownedTileId, bool isLocked)
        {
            this.OperateClientTile(ownedTileId, accessor => accessor.Lock(isLocked));
        }

        public void ConfirmSelling(long ownedTileId, System.DateTime clientDate)
        {
            this.OperateClientTile(ownedTileId, delegate (IClientTileUpdateAccessor accessor)
            {
                accessor.ConfirmSelling(clientDate);
                // The tile is removed and its component destroyed inside the operation, after
                // which OperateClientTile still marks the id changed, so listeners see the
                // removal.
                this.Remove(ownedTileId);
            });
        }

        public void ConfirmWithdrawing(long ownedTileId, System.DateTime clientDate)
        {
            this.OperateClientTile(ownedTileId, accessor => accessor.ConfirmWithdrawing(clientDate));
        }

        public void ConfirmTakingOut(long ownedTileId, System.DateTime clientDate)
        {
            this.OperateClientTile(ownedTileId, accessor => accessor.ConfirmTakingOut(clientDate));
        }

        #endregion
    }
}
