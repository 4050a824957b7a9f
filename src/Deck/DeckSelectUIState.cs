/*
 * Integer codes for the deck select modes; AttackButton checks VersusByCode to choose its sprite.
 */
using UnityEngine;

namespace Belretec.BattleEntrance
{
    public class DeckSelectUIState
    {
        public const int Undefined = 0;
        public const int Versus = 1;
        public const int Quest = 2;
        public const int VersusByCode = 3;
    }
}
