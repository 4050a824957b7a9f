/*
 * Small value type that stores a weapon type as an integer and looks up that weapon's random
 * damage percentage for a given input from NormalAttackDamageRandomStorage.
 */
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using UnityEngine;

namespace Belretec.Battle
{
	public struct WeaponDamageCalculator
    {
        private readonly int weaponType;

        public WeaponDamageCalculator(WeaponType weaponType) : this((int)weaponType)
        {
        }

        public WeaponDamageCalculator(int weaponType)
        {
            this.weaponType = weaponType;
        }

        public int GetRandomPercent(int x)
        {
            return NormalAttackDamageRandomStorage.Instance.GetWeaponDamagePercentRandom(weaponType, x);
        }
    }
}
