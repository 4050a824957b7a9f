/*
 * Record giving a turn time for one integer battle type.
 */
namespace Belretec.Common.Storage
{
    public class SpecificTurnTimeData : BaseStorageData
    {
        public int BattleType;
        public int turnTime;
    }
}
