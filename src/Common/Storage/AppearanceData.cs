/*
 * Record pairing a note with an integer priority, keyed by its inherited id.
 */
namespace Belretec.Common.Storage
{
    public class AppearanceData : BaseStorageData
    {
        public string note;
        public int priority;
    }
}
