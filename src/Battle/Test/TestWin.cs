/*
 * Test hook that ends the battle at once through the controller, using the chosen result type.
 */
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Battle.Test
{
    public class TestWin : TestSomething
    {
        public BattleResultType testResult;
        public Singletons       singletons;

        public override void Test()
        {
            singletons.controller.ForceGameOver(testResult);
        }
    }
}
