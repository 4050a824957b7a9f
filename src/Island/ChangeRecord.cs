/*
 * Captures tile layouts as comparable snapshots and applies them back. TileRecord copies the id,
 * coordinates, state and layer of one ClientTile. ChangeRecord holds one TileRecord per owned tile
 * id; it can be built from the repository's current tiles and written back to it.
 * ChangeRecordDifference compares two records and collects the ids of tiles that differ or exist
 * in only one of them, which ChangeRecord.Equals and the undo history rely on.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Belretec.Island
{

    public class TileRecord
    {
        public long OwnedTileId { get; protected set; }
        public HexagonalCoordinates? Coordinates { get; protected set; }
        public ClientTileState State { get; protected set; }
        public ClientTileLayer Layer { get; protected set; }
        public TileRecord(ClientTile clientTile)
        {
            OwnedTileId = clientTile.OwnedTileId;
            Coordinates = clientTile.Coordinates;
            State = clientTile.State;
            Layer = clientTile.Layer;
        }
        /// <summary>
        /// Compares all four fields. Coordinates are equal when both are null or both hold equal
        /// values, and exactly one null counts as different. arg is dereferenced, so it must not be
        /// null.
        /// </summary>
        public bool Equals(TileRecord arg)
        {
            if (OwnedTileId != arg.OwnedTileId)
            {
                return false;
            }
            else if (State != arg.State)
            {
                return false;
            }
            else if (Layer != arg.Layer)
            {
                return false;
            }
            else if (Coordinates == null ^ arg.Coordinates == null)
            {
                return false;
            }
            else if (Coordinates == null)
            {
                return true;
            }
            else
            {
                return Coordinates.Value.Equals(arg.Coordinates.Value);
            }
        }
    }

    public class ChangeRecord
    {
        /// <summary>
        /// Keyed by OwnedTileId, so a record holds at most one entry per tile.
        /// </summary>
        Dictionary<long, TileRecord> tileRecords = new Dictionary<long, TileRecord>();
        public ChangeRecord(IEnumerable<ClientTile> clientTiles)
        {
            foreach (var clientTile in clientTiles)
            {
                // Dictionary.Add throws ArgumentException if two tiles share an OwnedTileId.
                tileRecords.Add(clientTile.OwnedTileId, new TileRecord(clientTile));
            }
        }

        public static ChangeRecord GetChangeRecordFromClientTiles()
        {
            return new ChangeRecord(ClientTileRepository.Instance.EnumerateObjects());
        }
        /// <summary>
        /// Writes each recorded tile back through the repository according to its state. Lifting
        /// entries are skipped with an error log, and tiles absent from the record are left
        /// untouched. A Display entry reads Coordinates.Value, which throws
        /// InvalidOperationException if the coordinates are null.
        /// </summary>
        public static void SetChangeRecordToClientTiles(ChangeRecord changeRecord)
        {
            foreach (var tileRecord in changeRecord.TileRecords())
            {
                if (tileRecord.Layer == ClientTileLayer.Lifting)
                {
                    Debug.LogError("invalid layer of client tile");
                    continue;
                }
                switch (tileRecord.State)
                {
                    case ClientTileState.Display:
                        ClientTileRepository.Instance.Place(tileRecord.OwnedTileId, tileRecord.Coordinates.Value);
                        break;
                    case ClientTileState.Warehouse:
                        ClientTileRepository.Instance.RemoveToWarehouse(tileRecord.OwnedTileId);
                        break;
                    case ClientTileState.BeingSold:
                        ClientTileRepository.Instance.MoveToSellBox(tileRecord.OwnedTileId);
                        break;
                    default:
                        Debug.LogError("undefined client tile state");
                        break;
                }
            }
        }
        public ChangeRecordDifference GetDifference(ChangeRecord record)
        {
            return new ChangeRecordDifference(this, record);
        }
        public IEnumerable<TileRecord> TileRecords()
        {
            return tileRecords.Values.AsEnumerable();
        }
        public Elrezo.Option<TileRecord> Get(long ownedTileId)
        {
            TileRecord TileRecord;
            if (tileRecords.TryGetValue(ownedTileId, out TileRecord))
            {
                return new Elrezo.Some<TileRecord>(TileRecord);
            }
            else
            {
                return new Elrezo.None<TileRecord>();
            }
        }

        /// <summary>
        /// Equality means no tile id differs in either direction, so records holding the same tiles
        /// are equal regardless of dictionary order.
        /// </summary>
        public bool Equals(ChangeRecord arg)
        {
            return GetDifference(arg).DifferenceCount == 0;
        }
        /// <summary>
        /// True as soon as any entry sits in the Lifting layer; an empty record returns false.
        /// </summary>
        public bool HasLiftingTile()
        {
            foreach (var clientTile in tileRecords.Values.AsEnumerable())
            {
                if (clientTile.Layer == ClientTileLayer.Lifting)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class ChangeRecordDifference
    {
        /// <summary>
        /// Ids of tiles that differ; the set is the same whichever order the two records are passed
        /// in.
        /// </summary>
        HashSet<long> differs = new HashSet<long>();
        /// <summary>
        /// Both directions share checkedOwnedTileIds, so a tile present in both records is compared
        /// once, and a tile present in only one is added because Get returns None. Example: if arg1
        /// holds tiles 1 and 2, arg2 holds 2 and 3, and tile 2 is identical, Differs is {1, 3}.
        /// </summary>
        public ChangeRecordDifference(ChangeRecord arg1, ChangeRecord arg2)
        {
            var checkedOwnedTileIds = new HashSet<long>();

            CheckDiffers(arg1, arg2, checkedOwnedTileIds, differs);
            CheckDiffers(arg2, arg1, checkedOwnedTileIds, differs);
        }

        public HashSet<long> Differs
        {
            get { return differs; }
        }
        private void CheckDiffers(ChangeRecord changeRecord1, ChangeRecord changeRecord2, HashSet<long> checkedOwnedTileIds, HashSet<long> differs)
        {
            foreach (var tileRecord1 in changeRecord1.TileRecords())
            {
                var ownedTileId = tileRecord1.OwnedTileId;
                if (checkedOwnedTileIds.Contains(ownedTileId))
                {
                    continue;
                }
                checkedOwnedTileIds.Add(ownedTileId);
                var tileRecord2 = changeRecord2.Get(ownedTileId);
                if (tileRecord2.IsDefined && tileRecord2.Get().Equals(tileRecord1))
                {
                    continue;
                }
                differs.Add(ownedTileId);
            }
        }

        public int DifferenceCount
        {
            get { return Differs.Count; }
        }


    }

}
