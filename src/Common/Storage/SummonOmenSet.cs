/*
 * Declares the summon omen set row, a note whose id groups ratio rows and gacha rows, and its
 * plain storage.
 */
using System;

namespace Belretec.Common.Storage
{
    [Serializable]
    public class SummonOmenSetData : BaseStorageData
    {
        public string note;
    }

    public class SummonOmenSetStorage : BaseStorage<SummonOmenSetStorage, SummonOmenSetData>
    {
    }
}
