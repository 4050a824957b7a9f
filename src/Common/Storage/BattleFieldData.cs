/*
 * Stage record; its terrain path repeats the file name, so plain gives Battle/Terrain/plain/plain.
 */
namespace Belretec.Common.Storage
{
    public class BattleFieldData : BaseStorageData
    {
        public long fieldId;
        public string file;
        public bool isPublic;

        const string terrainDir = "Battle/Terrain/{0}/{0}";
        public string BattleFieldTerrainFullPath => terrainDir.Fmt(file);
    }
}
