/*
 * Abstract handler for one deck select mode: each mode supplies its own reactions to the screen's
 * navigation and action buttons, and reports the cost of starting a battle.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Belretec.BattleEntrance
{
    [UsedImplicitly]
    public abstract class DeckSelectChildRoot : MonoBehaviour
    {
        public abstract void OnClickBack();
        public abstract void OnClickHome();
        public abstract void OnClickAttack();
        public abstract void OnClickDeckEdit();
        public abstract void OnClickCardComposite();
        public abstract void OnClickOwnedTileSell();
        public abstract int GetBattleCost();
    }
}
