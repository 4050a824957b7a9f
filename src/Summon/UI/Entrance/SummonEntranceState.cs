/*
 * Integer state IDs used by ChangeState: 0 initial, 1 result, 2 summoning.
 */
namespace Belretec.Summon.UI.Entrance
{
    public class SummonEntranceState
    {
        public const int Initial = 0;
        public const int Result = 1;
        public const int Summoning = 2;
    }
}
