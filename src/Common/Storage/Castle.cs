/*
 * Declares the castle row, which holds three tile ids and a marionette count, and its storage
 * class with no lookups of its own.
 */
using System;

namespace Belretec.Common.Storage
{
    [Serializable]
    public class CastleData : BaseStorageData
    {
        public long firstTileId;

        public long secondTileId;

        public long thirdTileId;

        public int marionetteCount;
    }

    public class CastleStorage : BaseStorage<CastleStorage, CastleData>
    {
    }
}
