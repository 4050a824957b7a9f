/*
 * Controller for battle test scenes. On Start it marks the control state as IsBattleTest. Every
 * begin, turn, game-over and pause override is left empty, so nothing in this class advances the
 * battle.
 */
using Belretec.Common;
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Battle
{
    public class TestController : Controller
    {
        void Start() {
            CurrentControlState = ControlState.IsBattleTest;
        }

        public override void Begin()
        {
        }

        protected override void BeginTurn()
        {
        }

        protected override void PerformTurn()
        {
        }

        protected override void PerformGameOver(BattleResultType resultType)
        {
        }

        public override void PauseStart()
        {
        }

        public override void PauseEnd()
        {
        }
    }
}
