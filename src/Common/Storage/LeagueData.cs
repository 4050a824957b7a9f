/*
 * League record: its lower rate bound, experience and rate-change amounts, turn time, pairing
 * range, a beginner flag, and castle and AI parameter ids.
 */
namespace Belretec.Common.Storage
{
    public class LeagueData : BaseStorageData
    {
        public string name;
        public int lowerBoundRate;
        public int winExp;
        public int killExp;
        public bool isBeginner;
        public int turnTime;
        public int upStartRate;
        public int downStartRate;
        public int winAddRate;
        public int loseAddRate;
        public int pairingRateRange;
        public long castleId;
        public long aiParameterId;
    }
}
