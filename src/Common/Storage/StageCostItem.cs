/*
 * Declares rows that name the item type of a stage cost, linked by stageCostId, and their plain
 * storage.
 */
using System;

namespace Belretec.Common.Storage
{
    // stage_cost_itemデータ型
    [Serializable]
    public class StageCostItemData : BaseStorageData
    {
        public long stageCostId; // stage_costと紐付け
        public int itemType; // 探索時に必要なアイテムID
    }

    // stage_cost_itemストレージ
    public class StageCostItemStorage : BaseStorage<StageCostItemStorage, StageCostItemData>
    {
    }
}
