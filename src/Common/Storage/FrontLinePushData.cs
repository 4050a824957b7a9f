/*
 * Record giving an inverse cost for one distance change.
 */
namespace Belretec.Common.Storage
{
    public class FrontLinePushData : BaseStorageData
    {
        public int deltaDistance;
        public int inverseCost;
    }
}
