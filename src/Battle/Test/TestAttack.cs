/*
 * Test hook that runs a captain unit's attack request animation once.
 */
using UnityEngine;

namespace Belretec.Battle.Test
{
    public class TestAttack : TestSomething
    {
        public CaptainUnit testUnit;

        public override void Test()
        {
            testUnit.RequestAttack().Execute();
        }
    }
}
