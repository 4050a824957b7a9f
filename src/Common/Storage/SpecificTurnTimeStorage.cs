/*
 * Finds the turn time row for a battle type in the full table; the enum overload casts to int.
 */
using System.Linq;

using Elrezo;

using Belretec.Common.Enum;

namespace Belretec.Common.Storage
{
    public class SpecificTurnTimeStorage : BaseStorage<SpecificTurnTimeStorage, SpecificTurnTimeData>
    {
        public Option<SpecificTurnTimeData> GetDataByBattleType(BattleType type)
        {
            return this.GetDataByBattleType((int)type);
        }

        public Option<SpecificTurnTimeData> GetDataByBattleType(int type)
        {
            // Takes the first matching row in id order as an option.
            return GetAll().Where(a => a.BattleType == type).FirstOpt();
        }
    }
}
