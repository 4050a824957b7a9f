/*
 * Declares the tips row, a tips type with title and message, and its plain storage class.
 */
using System;

namespace Belretec.Common.Storage
{
    // Tipsテーブルのデータ型
    [Serializable]
    public class TipsData : BaseStorageData
    {
        public int tipsType;

        public string title;

        public string message;
    }

    // Tipsテーブルのストレージクラス
    public class TipsStorage : BaseStorage<TipsStorage, TipsData>
    {
    }
}
