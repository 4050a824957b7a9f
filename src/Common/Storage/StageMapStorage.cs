/*
 * Storage and row type for stage maps, with a map image path built from the file name.
 */
using Elrezo;

namespace Belretec.Common.Storage
{
    public class StageMapStorage : BaseStorage<StageMapStorage, StageMapData>
    {
        
    }

    public class StageMapData : BaseStorageData
    {
        public string name;
        public bool enabled;
        public int clientVersion;
        public string file;
        public long clearScenarioId;
        public long questModeId;

        /// <summary>
        /// Example: file "m1" gives "Quest/WorldMap/m1/m1".
        /// </summary>
        public string MapImageFullPath
        {
            get { return "Quest/WorldMap/{0}/{0}".Fmt(file); }
        }
    }
}
