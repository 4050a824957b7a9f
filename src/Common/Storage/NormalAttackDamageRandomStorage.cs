/*
 * Returns the result for a weapon and input value from the full, id-sorted table; the enum
 * overload casts to the int one.
 */
using Belretec.Common.Enum;

using System.Linq;

namespace Belretec.Common.Storage
{
    public class NormalAttackDamageRandomStorage : BaseStorage<NormalAttackDamageRandomStorage, NormalAttackDamageRandomData>
    {
        public int GetWeaponDamagePercentRandom(WeaponType weaponType, int inputValue)
        {
            return this.GetWeaponDamagePercentRandom((int)weaponType, inputValue);
        }

        public int GetWeaponDamagePercentRandom(int weaponType, int inputValue)
        {
            // The first row matching both fields wins; no match gives 100.
            return GetAll()
                .Where(a => a.weaponId == weaponType)
                .Where(a => a.inputValue == inputValue)
                .Select(a => a.result).FirstOpt().GetOrElse(100);
        }
    }
}
