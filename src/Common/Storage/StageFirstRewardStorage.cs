/*
 * Lists a stage's first rewards and resolves each reward's item type, card id or tile id from its
 * companion storage. Each resolver checks treasureType first. It then takes the first companion
 * row whose stageFirstRewardId equals this reward's id.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Enum;
using Belretec.Treasure;
using Elrezo;

namespace Belretec.Common.Storage
{
    public class StageFirstRewardStorage : BaseStorage<StageFirstRewardStorage, StageFirstRewardData>
    {
        /// <summary>
        /// Loads all rows, then filters; an unknown stage gives an empty list.
        /// </summary>
        public List<StageFirstRewardData> GetDataListByStageId(long stageId)
        {
            LoadAll();
            return dataList.Where(data => data.stageId == stageId).ToList();
        }
    }

    public class StageFirstRewardData : BaseStorageData, ITreasureIconOwner, IQuantifiableTreasureIconOwner
    {
        public long stageId;
        public int treasureType;
        public int quantity;

        public int TreasureType { get { return treasureType; } }
        
        /// <summary>
        /// -1 when the treasure is not an Item or no item row exists; each read queries
        /// StageFirstRewardItemStorage again.
        /// </summary>
        public int TreasureItemType
        {
            get
            {
                if (treasureType != (int)TreasureEnum.Item)
                {
                    return -1;
                }

                return StageFirstRewardItemStorage.Instance.GetDataByStageFirstRewardId(id).Map(data => data.itemType).GetOrElse(-1);
            }
        }

        /// <summary>
        /// Same pattern for cards: -1 unless treasureType is Card and a card row exists.
        /// </summary>
        public long TreasureCardId {
            get { 
                if (treasureType != (int)TreasureEnum.Card)
                {
                    return -1;
                }
            
                return StageFirstRewardCardStorage.Instance.GetDataByStageFirstRewardId(id).Map(data => data.cardId).GetOrElse(-1);
            } }

        /// <summary>
        /// Island treasures map to tiles; any other type or a missing row gives -1.
        /// </summary>
        public long TreasureTileId
        {
            get
            {
                if (treasureType != (int)TreasureEnum.Island)
                {
                    return -1;
                }

                return StageFirstRewardTileStorage.Instance.GetDataByStageFirstRewardId(id).Map(data => data.tileId).GetOrElse(-1);
            }
        }
        
        /// <summary>
        /// Always has a value, taken from quantity.
        /// </summary>
        public int? Quantity { get { return quantity; } }
    }
}
