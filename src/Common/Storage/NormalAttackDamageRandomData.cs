/*
 * Record mapping a weapon id and input value to a result number.
 */
namespace Belretec.Common.Storage
{
    public class NormalAttackDamageRandomData : BaseStorageData
    {
        public int weaponId;
        public int inputValue;
        public int result;
    }
}
