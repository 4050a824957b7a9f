/*
 * Declares the battle event row, which stores a featured reward id, and a storage class with no
 * lookups of its own.
 */
using System;
using Belretec.Common.Enum;

namespace Belretec.Common.Storage
{
    [Serializable]
    public class BattleEventData : BaseStorageData
    {
        public long featuredRewardId;
    }

    public class BattleEventStorage : BaseStorage<BattleEventStorage, BattleEventData>
    {
    }
}
