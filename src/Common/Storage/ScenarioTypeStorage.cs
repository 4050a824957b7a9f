/*
 * Storage and row type for scenario types, each holding a note and a file name.
 */
namespace Belretec.Common.Storage
{
    public class ScenarioTypeStorage : BaseStorage<ScenarioTypeStorage, ScenarioTypeData>
    {

    }

    public class ScenarioTypeData: BaseStorageData
    {
        public string note;
        public string file;
        
    }
}
