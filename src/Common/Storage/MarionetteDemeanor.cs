/*
 * Declares rows that link a personality to a demeanor with an action code and a weight, and their
 * plain storage class.
 */
using System;
using Belretec.Common.Enum;

namespace Belretec.Common.Storage
{
    [Serializable]
    public class MarionetteDemeanorData : BaseStorageData
    {
        public long personalityId;

        public long demeanorId;

        public int action;
        // 値が MarionetteDemeanorEnum

        public int weight;
    }

    public class MarionetteDemeanorStorage : BaseStorage<MarionetteDemeanorStorage, MarionetteDemeanorData>
    {
    }

}
