/*
 * Test hook that makes sure the push counter is visible, then plays the soldier's
 * disappear-and-add-push animation.
 */
using UnityEngine;

namespace Belretec.Battle.Test
{
    public class TestPushCharge : TestSomething
    {
        public Soldier       testUnit;
        public PushPowerCounter pushCounter;

        public override void Test()
        {
            var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
            anim.Add(cb => {
                // If the counter is already active, the callback is called right away so the
                // sequence moves on to the push step.
                if (!pushCounter.gameObject.activeSelf) {
                    pushCounter.Show().Execute(cb);
                } else
                    cb.SafeCall();
            });
            anim.Add(testUnit.DisappearAndAddPush());
            anim.Execute();
        }
    }
}
