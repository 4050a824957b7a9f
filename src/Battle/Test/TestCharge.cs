/*
 * Test hook that charges the skill of every alive captain through ForceCharge, skipping any
 * captain already shown as dead.
 */
using UnityEngine;

namespace Belretec.Battle.Test
{
    public class TestCharge : TestSomething
    {
        public Singletons singletons;
        public override void Test()
        {
            foreach(var c in singletons.players.AllAliveCaptains) {
                ForceCharge(c);
            }
        }
        public void ForceCharge(Captain c) {
            if (c.IsDeadVisible) return;
            // uint.MaxValue >> 3 is 536870911, which fits in int, so the cast stays positive.
            c.ChargeSkill((int)(uint.MaxValue >> 3)).Execute();
        }
    }
}
