/*
 * Test hook that plays the captain unit's voice for the chosen situation through its CaptainVoice.
 */
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Battle.Test
{
    public class TestVoice : TestSomething
    {
        public CaptainUnit captainUnit;
        public Situation situation;

        public override void Test()
        {
            captainUnit.CaptainVoice.PlayAB(situation).Execute();
        }
    }
}
