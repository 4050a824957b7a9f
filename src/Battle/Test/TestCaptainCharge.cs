/*
 * Test hook that plays the chosen soldier's captain-charge animation once when Test is called.
 */
using UnityEngine;

namespace Belretec.Battle.Test
{
    public class TestCaptainCharge : TestSomething
    {
        public Soldier testUnit;

        public override void Test()
        {
            testUnit.ChargeCaptain().Execute();
        }
    }
}
