/*
 * Holds the client-side state of one owned tile: its server ids, where it sits (placed on the
 * board, lifted, in the warehouse or in the sell box) and when its treasure was last picked. Init
 * copies a ServerTile. After that, the state shown here changes through the explicit
 * IClientTileUpdateAccessor members. TileId resolves the id used for data lookups, mapping castle
 * tiles onto the current user's castle, and caches it. TileData, TileNodes, LandingSpots and the
 * pick checks all read through TileId. A pick moves the produced stockpile into the matching
 * resource up to a per-type cap and stores any surplus as carry-over seconds.
 */
namespace Belretec.Island
{
    using UnityEngine;
    using Elrezo;
    using Belretec.Common;
    using Belretec.Common.Enum;
    using Belretec.Common.Storage;
    using Belretec.Common.Cache;
    using Belretec.Treasure;
    using System;
    using TreasureType = Belretec.Common.Storage.TreasureType;

    public class ClientTile : MonoBehaviour, IOwnedTile, IClientTileUpdateAccessor
    {
        /// <summary>
        /// オーナータイルID。
        /// サーバーと通信する際はこのIDを利用する必要がある。
        /// </summary>
        public long OwnedTileId { get; protected set; }

        /// <summary>
        /// 配置を持っていない土台タイルの場合、そのタイルの上に設置してあるオーナータイルID。
        /// </summary>
        public long CoreOwnedTileId { get; protected set; }

        /// <summary>
        /// タイルID。
        /// クライアントでタイル情報を取得する際はTileIdを利用する必要がある。
        /// </summary>
        private long? tileId = null;
        /// <summary>
        /// This is the id exactly as received from the server. For castle tiles, TileId can differ
        /// from it.
        /// </summary>
        public long OriginalTileId { get; protected set; }

        /// <summary>
        /// 座標情報。
        /// nullの場合はインベントリにあるということ。
        /// </summary>
        public HexagonalCoordinates? Coordinates { get; protected set; }

        /// <summary>
        /// 獲得レベル。
        /// 
        /// ここにある情報は生産されるアイテムレベルを示すためではなく、あくまで
        /// 獲得時に生産していたトレジャープラントのレバルを示すためだけのものであるため、
        /// レアリティ報酬等でアイテムレベルの値を操作する場合等、必ずしも
        /// トレジャーレベルとアイテムレベルが一致するとは限らない点に注意。
        /// </summary>
        public int Level { get; protected set; }

        /// <summary>
        /// サーバー最終取得時刻。
        /// </summary>
        public DateTime LastPick { get; protected set; }

        /// <summary>
        /// 引き継ぎ秒数
        /// </summary>
        public long CarryOver { get; protected set; }

        /// <summary>
        /// 非表示フラグ。
        /// メテオドローンの落下地点にまだタイルが出現していない場合にtrueとする。
        /// </summary>
        public bool IsLocked { get; protected set; }

        /// <summary>
        /// Starts far in the past, so the five-minute rule in CanPick does not block the first
        /// check. Init does not set it; only Pick and ConfirmTakingOut do, so it tracks picks made
        /// through this instance.
        /// </summary>
        private DateTime lastPickInScene = new DateTime(1970, 1, 1);

        public ClientTileState State { get; protected set; }

        public ClientTileLayer Layer { get; protected set; }

        /// <summary>
        /// A tile is the core when its CoreOwnedTileId points to itself. A base tile that has
        /// another tile set on it points to that tile instead.
        /// </summary>
        public bool IsCore { get { return OwnedTileId == CoreOwnedTileId; } }

        /// <summary>
        /// OriginalTileIdを元に、城タイルの場合はユーザーの城に対応するタイルIDを求めて返却する。
        /// </summary>
        /// <returns>タイル情報の取得に利用するタイルID。</returns>
        public long TileId
        {
            get
            {
                // The mapping runs once, on the first read, and the result is kept; nothing shown
                // resets tileId, so it is not recomputed later.
                if (tileId.HasValue) return tileId.Value;
                tileId = FixTileId();
                return tileId.Value;
            }
        }

        /// <summary>
        /// 下地と積み上げ一合体。
        /// </summary>
        public ClientTile CoreClientTile
        {
            get
            {
                if (IsCore) return this;
                Option<ClientTile> coreTile = ClientTileRepository.Instance.Get(CoreOwnedTileId);
                // A missing core is only logged, and the caller gets a new, uninitialised
                // ClientTile rather than null.
                if (coreTile.IsEmpty)
                {
                    Debug.Log("cannot defined display tile: " + CoreOwnedTileId);
                    return new ClientTile();
                }
                return coreTile.Get();
            }
        }

        private long FixTileId()
        {
            // Castle data with id 1 is used as the reference set. The slot (first, second or
            // third) where OriginalTileId appears there picks the same slot in the user's castle.
            // For example, a match on origin.secondTileId returns current.secondTileId. If data is
            // missing or no slot matches, the error is logged and OriginalTileId is kept.
            if (!IsCastle) return OriginalTileId;
            Option<CastleData> cd = IslandSceneRoot.Instance.CurrentChild.GetUserCastleData();
            Option<CastleData> od = CastleStorage.Instance.GetDataById(1);
            if (cd.IsEmpty || od.IsEmpty)
            {
                Debug.LogError("cannot find valid castle tile id");
                return OriginalTileId;
            }
            CastleData origin = od.Get();
            CastleData current = cd.Get();

            if (OriginalTileId == origin.firstTileId) return current.firstTileId;
            if (OriginalTileId == origin.secondTileId) return current.secondTileId;
            if (OriginalTileId == origin.thirdTileId) return current.thirdTileId;

            Debug.LogError("cannot find valid castle tile id");
            return OriginalTileId;
        }

        /// <summary>
        /// サーバーサイドから送られてきた情報を元に、ClientTileの属性を初期化する。
        /// </summary>
        /// <param name="serverTile">初期化に利用する情報。</param>
        public void Init(ServerTile serverTile)
        {
            // On null input, every property keeps its default value.
            if (serverTile == null)
            {
                Debug.LogError("server tile is null");
                return;
            }
            OwnedTileId = serverTile.ownedTileId;
            CoreOwnedTileId = serverTile.coreOwnedTileId;
            OriginalTileId = serverTile.tileId;
            Coordinates = serverTile.Coordinates;
            LastPick = serverTile.lastPick;
            CarryOver = serverTile.carryOver;
            IsLocked = serverTile.locked;
            // Visible server tiles start out displayed and all others start in the warehouse.
            // Layer is always Placing, so a freshly initialised tile is never lifting.
            if (serverTile.IsVisible)
            {
                State = ClientTileState.Display;
            }
            else {
                State = ClientTileState.Warehouse;
            }
            Layer = ClientTileLayer.Placing;
        }

        /// <summary>
        /// タイルIDに紐付く情報を返却する。
        /// </summary>
        public Option<TileData> TileData
        {
            get
            {
                return TileStorage.Instance.GetDataById(TileId);
            }
        }

        /// <summary>
        /// タイルIDに紐付く入れ物のインスタンスを返却する。
        /// </summary>
        public Option<TileNodes> TileNodes
        {
            get
            {
                // While the prefab is not prepared, this read asks the yard to prepare it and
                // returns None. Readers such as LandingSpots get nothing until a later read after
                // preparation.
                if (!TileNodesYard.Instance.IsPrepared(TileId))
                {
                    Debug.Log("tile nodes prefab is being prepared: " + TileId);
                    TileNodesYard.Instance.Use(TileId);
                    return Option<TileNodes>.None();
                }
                Option<TileNodes> result = TileNodesYard.Instance.Get(TileId);
                if (result.IsEmpty)
                {
                    Debug.LogError("cannot find tile nodes prefab: " + TileId);
                }
                return result;
            }
        }

        /// <summary>
        /// 置かれている土台、もしくはドローンが持っている土台の座標を返す。
        /// </summary>
        public HexagonalCoordinates PlacingCoordinates
        {
            get
            {
                // Throws unless the tile is displayed, on the Placing layer and has coordinates. A
                // lifted tile has Zero coordinates, so it fails on the layer check.
                if (!Coordinates.HasValue) throw new Exception("does not have coordinates");
                if (State != ClientTileState.Display) throw new Exception("does not display");
                if (Layer != ClientTileLayer.Placing) throw new Exception("does not place");
                return Coordinates.Value;
            }
        }

        /// <summary>
        /// このタイルが建造中であるかどうかのフラグを返す。
        /// </summary>
        public bool IsFixing
        {
            get
            {
                Option<TileData> td = TileData;
                // A tile with no data counts as not under construction.
                if (td.IsEmpty) return false;
                TileData data = td.Get();
                return data.IsFixing;
            }
        }

        public bool IsPlacing
        {
            get { return State == ClientTileState.Display && Layer == ClientTileLayer.Placing; }
        }

        public bool IsLifting
        {
            get { return State == ClientTileState.Display && Layer == ClientTileLayer.Lifting; }
        }

        public bool IsDisplaying
        {
            get { return State == ClientTileState.Display; }
        }

        public bool IsBeingSold
        {
            get { return State == ClientTileState.BeingSold; }
        }

        public bool IsCastle
        {
            get
            {
                // Reads OriginalTileId rather than TileId, because FixTileId calls this before any
                // resolved id exists. A missing entry counts as not a castle.
                return TileStorage.Instance.GetDataById(OriginalTileId).Map(tile => tile.IsCastle).GetOrElse(false);
            }
        }

        public string TreasureIconImagePath
        {
            get
            {
                Option<TileData> od = TileData;
                // With no tile data the path is an empty string.
                if (od.IsDefined) return TreasureUtility.GetThumbnaiTreasureImagePath(od.Get());
                else return string.Empty;
            }
        }

        /// <summary>
        /// 設置可能なタイルの着陸点を返す。
        /// </summary>
        public System.Collections.Generic.List<LandingSpot> LandingSpots
        {
            get
            {
                System.Collections.Generic.List<LandingSpot> result = new System.Collections.Generic.List<LandingSpot>();
                Option<TileNodes> on = TileNodes;
                // Produces one spot per node, tagged with the owned id, the resolved TileId and
                // the node id. The list is empty while the nodes are not ready.
                if (on.IsEmpty) return result;

                TileNodes nodes = on.Get();
                foreach (TileNode node in nodes.nodes)
                {
                    result.Add(new LandingSpot(OwnedTileId, TileId, node.id));
                }
                return result;
            }
        }

        public bool CanProduce()
        {
            // False when there is no tile data or when the plant reports that it cannot produce.
            Option<TileData> od = TileData;
            if (od.IsEmpty)
            {
                return false;
            }
            ITreasurePlant data = od.Get();
            bool canProduce = data.CanProduceTreasure();
            if (!canProduce)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// タイルからトレジャーを獲得出来るかを判定して返却する。
        /// </summary>
        public bool CanPick()
        {
            return CanPick(TimeUtility.GetNowWithoutMillseconds());
        }

        /// <summary>
        /// 指定した時間で現在のタイルからトレジャーを獲得出来るかを判定して返却する。
        /// </summary>
        /// <param name="pickTime">獲得時間。</param>
        public bool CanPick(DateTime pickTime)
        {

            // Checks run in order: the ability to produce, then at least 300 seconds since the
            // last in-scene pick, then enough stockpile.
            if (!CanProduce())
            {
                return false;
            }

            // For example, a check 299 seconds after the last in-scene pick returns false, and one
            // at 300 seconds goes on to the stockpile check.
            TimeSpan span = pickTime - lastPickInScene;
            if (span.TotalSeconds < 5 * 60) // 最後に取得した時間から５分経過していない場合はまだ取得しない
            {
                return false;
            }

            Option<TileData> od = TileData;
            if (od.IsEmpty)
            {
                return false;
            }
            // For example, with MaxStockpile 500 the threshold is 5, so a stockpile that has
            // produced 5 or fewer units is not picked.
            ITreasurePlant data = od.Get();
            // 生成した数がMaxStockpileの1%以下の場合はまだ取得しない
            if (IslandUtility.CalcStockpile(this, pickTime).produce <= data.MaxStockpile / 100)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Pairs a produced amount with a carry-over in seconds.
        /// </summary>
        public class PickResult
        {
            public int produce;
            public long carryOver;

            public PickResult(int produce, long carryOver)
            {
                this.produce = produce;
                this.carryOver = carryOver;
            }
        }

        /// <summary>
        /// Places the tile on the board at the given coordinates, on the Placing layer.
        /// </summary>
        void IClientTileUpdateAccessor.Place(HexagonalCoordinates coordinates)
        {
            State = ClientTileState.Display;
            Layer = ClientTileLayer.Placing;
            Coordinates = coordinates;
        }

        /// <summary>
        /// Coordinates become Zero rather than null, so Coordinates.HasValue stays true while the
        /// tile is lifted.
        /// </summary>
        void IClientTileUpdateAccessor.Lift()
        {
            State = ClientTileState.Display;
            Layer = ClientTileLayer.Lifting;
            Coordinates = HexagonalCoordinates.Zero;
        }

        /// <summary>
        /// Clears the coordinates and resets the layer to Placing, the same state that Init gives a
        /// non-visible tile.
        /// </summary>
        void IClientTileUpdateAccessor.MoveToWarehouse()
        {
            Coordinates = null;
            State = ClientTileState.Warehouse;
            Layer = ClientTileLayer.Placing;
        }

        /// <summary>
        /// A tile waiting in the sell box has no coordinates.
        /// </summary>
        void IClientTileUpdateAccessor.MoveToSellBox()
        {
            State = ClientTileState.BeingSold;
            Coordinates = null;
            Layer = ClientTileLayer.Placing;
        }

        void IClientTileUpdateAccessor.Lock(bool isLocked)
        {
            IsLocked = isLocked;
        }

        /// <summary>
        /// Computes the stockpile at clientDate, adds it to the matching resource up to that
        /// resource's cap, and returns the amount actually added. The part that does not fit
        /// becomes extra carry-over seconds. Without tile data it returns 0 and leaves the
        /// timestamps untouched.
        /// </summary>
        int IClientTileUpdateAccessor.Pick(DateTime clientDate)
        {
            Option<TileData> od = TileData;
            if (od.IsEmpty) return 0;
            ITreasurePlant data = od.Get();

            var pr = IslandUtility.CalcStockpile(this, clientDate);
            int produce = pr.produce;
            long presentCarryOver = pr.carryOver;

            int currentStock = 0;
            int overflow = 0;
            // When nothing was produced, no resource changes and overflow stays 0. CarryOver then
            // becomes the computed carry-over, and both timestamps still advance.
            if (pr.produce > 0)
            {
                switch (data.TreasureType)
                {
                    case TreasureType.Monster:
                        int itemType = data.TreasureItemType;
                        Option<ClientItem> co = ClientItemRepository.Instance.Get(itemType);
                        ClientItem item;
                        if (co.IsDefined) item = co.Get();
                        else item = ClientItemRepository.Instance.Add(data.TreasureItemType);
                        Option<ItemData> idc = ItemStorage.Instance.GetDataByItemType(itemType);
                        // Without item data the case ends with 0 added and 0 overflow. By this
                        // point the item may already have been created in the repository.
                        if (idc.IsEmpty) break;
                        ItemData itemData = idc.Get();
                        // The new total is min(held + produce, max(held, cap)), so a holding
                        // already above the cap is never reduced. For example, held 95, cap 100
                        // and produce 10 give 100, so 5 are added and 5 overflow. Held 120 with
                        // the same cap gives 120, so 0 are added and all 10 overflow.
                        int maxMonster = Mathf.Min(item.Quantity + produce, Mathf.Max(item.Quantity, itemData.maxStock));
                        if (maxMonster < 0) maxMonster = 0;
                        currentStock = maxMonster - item.Quantity;  // 実際に加算した量
                        overflow = produce - currentStock;          // 加算しきれなかった余剰分の量
                        item.Add(currentStock);
                        break;
                    case TreasureType.Gold:
                        int gold = ClientTreasure.Instance.Get(TreasureEnum.Gold);
                        // Gold uses the same formula with a fixed cap, as do gems and the base
                        // ration below.
                        int maxGold = Mathf.Min(gold + produce, Mathf.Max(gold, 999999999));
                        if (maxGold < 0) maxGold = 0;
                        ClientTreasure.Instance.SetGold(maxGold);
                        currentStock = maxGold - gold;    // 実際に加算した量
                        overflow = produce - currentStock;                                        // 加算しきれなかった余剰分の量
                        break;
                    case TreasureType.Gem:
                        int gem = ClientTreasure.Instance.Get(TreasureEnum.Gem);
                        int maxGem = Mathf.Min(gem + produce, Mathf.Max(gem, 9999999));
                        if (maxGem < 0) maxGem = 0;
                        ClientTreasure.Instance.SetGem(maxGem);
                        currentStock = maxGem - gem;    // 実際に加算した量
                        overflow = produce - currentStock; // 加算しきれなかった余剰分の量
                        break;
                    case TreasureType.Ration:
                        int baseRation = ClientTreasure.Instance.GetBaseRation();
                        // This uses the stored base ration, not the time-adjusted quantity that
                        // ClientTreasure.Get returns.
                        int maxRation = Mathf.Min(baseRation + produce, Mathf.Max(baseRation, 10000));
                        if (maxRation < 0) maxRation = 0;
                        ClientTreasure.Instance.SetBaseRation(maxRation);
                        currentStock = maxRation - baseRation;  // 実際に加算した量
                        overflow = produce - currentStock;  // 加算しきれなかった余剰分の量
                        break;
                    default:
                        break;
                }
            }
            // overflowの内容を、data.SecondsToProduceMaxとdata.MaxStockpileを用いて秒に変換したものと、
            // CarryOverを足した値がこのタイルにセットされるべきCarryOverとなる。
            long carryOver = Mathf.FloorToInt((float)(overflow * ((double)data.SecondsToProduceMax / data.MaxStockpile)));
            // Overflow becomes seconds at the rate SecondsToProduceMax / MaxStockpile. For
            // example, overflow 5, 3600 seconds and a stockpile of 100 give 5 × 36 = 180 seconds,
            // added to the carry-over from the stockpile calculation.
            CarryOver = presentCarryOver + carryOver;

            LastPick = clientDate;
            // Setting this starts the five-minute wait that CanPick checks.
            lastPickInScene = clientDate;
            return currentStock;
        }

        /// <summary>
        /// Adds sellValue to gold directly, with no cap, and then runs a pick at the same time.
        /// </summary>
        void IClientTileUpdateAccessor.ConfirmSelling(DateTime clientDate)
        {
            Option<TileData> od = TileData;
            if (od.IsEmpty)
            {
                Debug.LogError("cannot find tile data: " + TileId);
                return;
            }
            TileData data = od.Get();
            ClientTreasure.Instance.SetGold(ClientTreasure.Instance.Get(TreasureEnum.Gold) + data.sellValue);

            // A tile missing from the cache counts as invisible. For such tiles, LastPick already
            // equals clientDate when Pick computes the stockpile.
            if (OwnedTilesCache.Instance.SafeGetById(OwnedTileId).Map(serverTile => serverTile.IsInvisible).GetOrElse(true))
            {
                LastPick = clientDate;
            }
            ((IClientTileUpdateAccessor)this).Pick(clientDate);
        }

        /// <summary>
        /// Replaces CarryOver with the production seconds accumulated since LastPick, taking the
        /// boost end time for this treasure type into account, capped at SecondsToProduceMax.
        /// LastPick itself is not changed here.
        /// </summary>
        void IClientTileUpdateAccessor.ConfirmWithdrawing(DateTime clientDate)
        {
            Option<TileData> od = TileData;
            if (od.IsEmpty)
            {
                Debug.LogError("cannot find tile data: " + TileId);
                return;
            }
            TileData data = od.Get();
            DateTime boostTime = UserStatusCache.Instance.GetBoostEnd(data.TreasureType);
            long accumulateDuration = IslandUtility.CalcProduceSeconds(CarryOver, LastPick, clientDate, boostTime);
            CarryOver = Math.Min(accumulateDuration, data.SecondsToProduceMax);
        }

        /// <summary>
        /// Sets LastPick to clientDate and resets lastPickInScene to
        /// TimeUtility.AbsolutelyPastTime, replacing the in-scene pick time that the five-minute
        /// check reads.
        /// </summary>
        void IClientTileUpdateAccessor.ConfirmTakingOut(DateTime clientDate)
        {
            LastPick = clientDate;
            lastPickInScene = TimeUtility.AbsolutelyPastTime;
        }
    }
}
