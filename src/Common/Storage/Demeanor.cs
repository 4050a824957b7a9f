/*
 * Declares the demeanor row, a free-text note, and its plain storage class.
 */
using System;

namespace Belretec.Common.Storage
{
    [Serializable]
    public class DemeanorData : BaseStorageData
    {
        public string note;
    }

    public class DemeanorStorage : BaseStorage<DemeanorStorage, DemeanorData>
    {
    }
}
