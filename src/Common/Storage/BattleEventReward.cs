/*
 * Holds battle event reward rows and exposes each one as a treasure icon owner. Its item, card or
 * tile id is looked up in the matching per-reward storage, and the id is -1 when the type does not
 * match or no detail row exists. The storage class queries the SQLite database from StorageRoot
 * directly instead of reading its loaded list. One query finds the next reward above a point total
 * and the other lists every reward id of an event, both sorted by point ascending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Enum;
using Belretec.Treasure;

namespace Belretec.Common.Storage
{
    [Serializable]
    public class BattleEventRewardData : BaseStorageData, ITreasureIconOwner, IQuantifiableTreasureIconOwner
    {
        public long eventId;
        public string title;
        public string body;
        public int point;
        public int treasureType;
        public int quantity;

        public int TreasureType
        {
            get { return treasureType; }
        }

        /// <summary>
        /// Returns -1 unless treasureType is Item. Otherwise it returns the itemType of the first
        /// BattleEventRewardItemStorage row whose battleEventRewardId equals this row's id, or -1
        /// when no row matches.
        /// </summary>
        public int TreasureItemType
        {
            get
            {
                if (treasureType != (int) TreasureEnum.Item)
                    return -1;
                return BattleEventRewardItemStorage.Instance.GetDataByBattleEventRewardId(id)
                    .FlatMap(data => new Elrezo.Some<int>(data.itemType))
                    .GetOrElse(-1);
            }
        }

        /// <summary>
        /// Card rewards follow the same lookup: the result is -1 when treasureType is not Card or
        /// when no card row references this reward id.
        /// </summary>
        public long TreasureCardId
        {
            get
            {
                if (treasureType != (int) TreasureEnum.Card)
                    return -1;
                return BattleEventRewardCardStorage.Instance.GetDataByBattleEventRewardId(id)
                    .FlatMap(data => new Elrezo.Some<long>(data.cardId))
                    .GetOrElse(-1L);
            }
        }

        /// <summary>
        /// Tile rewards are keyed by the Island treasure type; any other type, or a missing tile
        /// row, yields -1.
        /// </summary>
        public long TreasureTileId
        {
            get
            {
                if (treasureType != (int) TreasureEnum.Island)
                    return -1;
                return BattleEventRewardTileStorage.Instance.GetDataByBattleEventRewardId(id)
                    .FlatMap(data => new Elrezo.Some<long>(data.tileId))
                    .GetOrElse(-1L);
            }
        }

        /// <summary>
        /// Wraps quantity as a nullable value that is never null here, so a stored 0 still reads as
        /// 0.
        /// </summary>
        public int? Quantity
        {
            get { return quantity; }
        }
    }

    public class BattleEventRewardStorage : BaseStorage<BattleEventRewardStorage, BattleEventRewardData>
    {
        /// <summary>
        /// Database handle taken from the StorageRoot scene singleton on each access; both queries
        /// below use it rather than the storage's loaded list.
        /// </summary>
        private Elrezo.Sqlite.DB Database
        {
            get { return OneSceneSingletonMonoBehaviour<StorageRoot>.Instance.Database; }
        }

        /// <summary>
        /// Returns the reward with the smallest point strictly above currentPoint, because the rows
        /// are sorted by point ascending and the loop returns on the first row. For rewards at 100,
        /// 200 and 300 points, currentPoint 150 gives the 200 row, 200 gives the 300 row, and 300
        /// gives None.
        /// </summary>
        public Elrezo.Option<BattleEventRewardData> GetNextReward(long battleEventId, int currentPoint)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("Select BattleEventRewardData.* From BattleEventRewardData Where ");
            sb.Append("BattleEventRewardData.eventId = {0} ".Fmt(battleEventId));
            sb.Append("And BattleEventRewardData.point > {0} ".Fmt(currentPoint));
            sb.Append("Order by BattleEventRewardData.point Asc");

            var results = Database.Database.ExecuteQuery(sb.ToString());
            // A null result set is treated as having no next reward.
            if (results == null)
                return Elrezo.Option<BattleEventRewardData>.None();

            var operation = Database.GetOperation<BattleEventRewardData>();
            var converter = operation.Converter;

            // The using block disposes the result set, including when the loop returns from inside
            // it.
            using (results)
            {
                while (results.Next())
                {
                    var data = converter.FromRow(results);
                    return Elrezo.Option<BattleEventRewardData>.Some(data);
                }
            }

            return Elrezo.Option<BattleEventRewardData>.None();
        }

        /// <summary>
        /// Returns the ids of all rewards of the event, ordered by point ascending; the list is
        /// empty when the query returns null or no rows.
        /// </summary>
        public List<long> GetRewards(long battleEventId)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("Select BattleEventRewardData.* From BattleEventRewardData Where ");
            sb.Append("BattleEventRewardData.eventId = {0} ".Fmt(battleEventId));
            sb.Append("Order by BattleEventRewardData.point Asc");

            var results = Database.Database.ExecuteQuery(sb.ToString());
            var rewards = new List<long>();
            if (results == null)
                return rewards;

            var operation = Database.GetOperation<BattleEventRewardData>();
            var converter = operation.Converter;

            using (results)
            {
                while (results.Next())
                {
                    var data = converter.FromRow(results);
                    rewards.Add(data.id);
                }
            }

            return rewards;
        }
    }
}
