/*
 * Record with an AI type, parameter id and note, keyed by its inherited id.
 */
namespace Belretec.Common.Storage
{
    public class AIParameterData : BaseStorageData
    {
        public int aiType;
        public long parameterId;
        public string note;
    }
}
