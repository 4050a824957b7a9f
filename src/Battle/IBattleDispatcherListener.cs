using Belretec.Common.Enum;

namespace Belretec.Battle
{
    /// <summary>
    /// Receives the battle API events that BattleDispatcher hands on. Each call returns false while
    /// the listener cannot take the event yet, and the dispatcher tries again on the next frame.
    /// </summary>
    public interface IBattleDispatcherListener
    {
        bool SwitchToSingle(BattleApiEventType? reason = null);
        bool RequestOpponentOperation(PlayerOperation operation, int previousHash);
        bool ResignOpponent();
        bool ReadyBattle();
    }
}
