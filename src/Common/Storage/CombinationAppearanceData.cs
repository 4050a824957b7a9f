/*
 * Data-only row pairing a combination id, appearance id and team.
 */
namespace Belretec.Common.Storage
{
    public class CombinationAppearanceData : BaseStorageData
    {
        public long combinationId;
        public long appearanceId;
        public int team;
    }
}
