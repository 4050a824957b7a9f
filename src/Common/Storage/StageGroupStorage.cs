/*
 * Storage and row type for stage groups. Each row carries display, background, music and scenario
 * ids, plus paths derived from them.
 */
using Elrezo;

namespace Belretec.Common.Storage
{
    public class StageGroupStorage :BaseStorage<StageGroupStorage,StageGroupData>
    {
        
    }
    
    public class StageGroupData :BaseStorageData
    {
        public long areaId;
        public string name;
        public bool isBoss;
        public string file;
        public string background;
        public long fieldId;
        public string defaultBgm;
        public string defaultDangerBgm;
        public long clearScenarioId;
        
        
        private static string prefabDir = "Prefab/Quest/";
        /// <summary>
        /// Example: file "s01" gives "Prefab/Quest/StageSymbol/s01".
        /// </summary>
        public string symbolPrefabFullPath
        {
            get { return prefabDir + "StageSymbol/" + this.file; }
        }
        
        /// <summary>
        /// Looks up the area on each read; empty when areaId has no row.
        /// </summary>
        public Option<StageAreaData> StageAreaOpt {
            get { return StageAreaStorage.Instance.GetDataById (areaId); }
        }
    }
}
