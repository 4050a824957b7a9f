/*
 * Supplies treasure icon data for castle tiles. The treasure type is FieldCastle, and the item
 * type, card ID and tile ID are all -1.
 */
using Belretec.Common;
using Belretec.Common.Storage;
using UnityEngine;
using UnityEngine.UI;

using Elrezo;

namespace Belretec.Island.UI.Common
{
    /// <summary>
    /// 城専用のお宝、アイコン表示用
    /// </summary>
    public class CastleTreasure : Belretec.Treasure.ITreasureIconOwner
    {
        public int TreasureType {
            get {
                return Belretec.Common.Storage.TreasureType.FieldCastle.CastValue<int>();
            }
        }
        public int TreasureItemType {
            get {
                // The same -1 is returned by all three ID-like properties below.
                return -1;
            }
        }
        public long TreasureCardId {
            get {
                return -1;
            }
        }
        public long TreasureTileId {
            get {
                return -1;
            }
        }
    }
}
