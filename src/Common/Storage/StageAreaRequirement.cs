/*
 * Declares rows that gate a stage area, at a given difficulty, behind an opening stage, and their
 * plain storage class.
 */
using System;
using Belretec.Common.Enum;

namespace Belretec.Common.Storage
{
    // stage_area_requirementデータ型
    [Serializable]
    public class StageAreaRequirementData : BaseStorageData
    {
        public long areaId; // stage_areaのid
        public int difficulty;
        public long openStageId; // 開放条件のステージ
    }

    // stage_area_requirementストレージ
    public class StageAreaRequirementStorage
        : BaseStorage<StageAreaRequirementStorage, StageAreaRequirementData>
    {
    }
}
