/*
 * Declares the graphic tips row, a tips type with title, image name and message, and its storage
 * with no lookups of its own.
 */
using System;

namespace Belretec.Common.Storage
{
    // graphic_tips テーブルのデータ型
    [Serializable]
    public class GraphicTipsData : BaseStorageData
    {
        public int tipsType;

        public string title;

        public string image;

        public string message;
    }

    // graphic_tips テーブルのストレージクラス
    public class GraphicTipsStorage : BaseStorage<GraphicTipsStorage, GraphicTipsData>
    {
    }
}
