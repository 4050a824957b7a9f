/*
 * Declares the present place row, a single text, and its plain storage class.
 */
using System;

namespace Belretec.Common.Storage
{
    [Serializable]
    public class PresentPlaceData : BaseStorageData
    {
        // 送り状の場所の文章
        public string text;
    }

    public class PresentPlaceStorage : BaseStorage<PresentPlaceStorage, PresentPlaceData>
    {
    }
}
