/*
 * Child state whose button handlers all do nothing and whose battle cost is zero, so it never
 * changes screens.
 */
namespace Belretec.BattleEntrance
{
    public class DeckSelectUndefinedState : DeckSelectChildRoot
    {
        // unescapable state
        public override void OnClickAttack() { }
        public override void OnClickHome() { }
        public override void OnClickBack() { }
        public override void OnClickDeckEdit() { }
        public override void OnClickCardComposite() { }
        public override void OnClickOwnedTileSell() { }

        public override int GetBattleCost()
        {
            return 0;
        }

    }
}
