/*
 * Declares the cost rows of a stage, a treasure type and a quantity per stage, and their plain
 * storage.
 */
using System;
using Belretec.Common.Enum;

namespace Belretec.Common.Storage
{
    // ステージ開始に必要な種類と数
    // stage_costデータ型
    [Serializable]
    public class StageCostData : BaseStorageData
    {
        public long stageId;
        public int treasureType;
        public int quantity;
    }

    // stage_costストレージ
    public class StageCostStorage : BaseStorage<StageCostStorage, StageCostData>
    {
    }
}
