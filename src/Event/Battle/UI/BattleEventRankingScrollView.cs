using Belretec.Common.UI.SavingScroll;

namespace Belretec.Event.Battle.UI
{
    /// <summary>
    /// The scroll list of the battle event ranking, one item per ranked player.
    /// </summary>
    public class BattleEventRankingScrollView : AutoMoveScrollView
    {
    }
}
