/*
 * Test hook that plays the battle controller's danger animation once, taken from the shared
 * Singletons.
 */
using UnityEngine;

namespace Belretec.Battle.Test
{
    public class TestDanger : TestSomething
    {
        public Singletons singletons;

        public override void Test()
        {
            singletons.controller.PlayDanger().Execute();
        }

    }
}
