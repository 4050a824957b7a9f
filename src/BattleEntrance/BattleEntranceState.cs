/*
 * Holds the state key under which the battle entrance registers its normal child view.
 */
namespace Belretec.BattleEntrance
{
    public class BattleEntranceState
    {
        public const int Normal = 1;
    }
}
