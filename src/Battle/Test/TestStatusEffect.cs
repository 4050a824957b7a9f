/*
 * Test hook that attaches a prepared status effect, if not already attached, and then plays one
 * tick of it. The effect's type decides the target. A StatusEffect<Unit> goes on the captain unit,
 * and a StatusEffect<Captain> goes on that unit's captain. The effect is initialised with the
 * subject's owner and captain before it is added.
 */
using UnityEngine;
using Belretec.Battle.StatusEffects;
using Belretec.Common;

namespace Belretec.Battle.Test
{
    public class TestStatusEffect : TestSomething
    {
        public StatusEffectGeneric statusEffect;
        /// <summary>
        /// 予め作成したインスタンスが格納されているべき。
        /// </summary>
        public CaptainUnit subject;

        public override void Test()
        {
            AnimationBlockLibrary.SequentialAnimationCollection gain_status = new AnimationBlockLibrary.SequentialAnimationCollection();
            // Saved so that the effect is put back under its original parent after attaching.
            var parent = statusEffect.transform.parent;
            if (statusEffect is StatusEffect<Unit>) {
                if (!((StatusEffect<Unit>)statusEffect).IsAttached) {
                    statusEffect.Init(subject.Owner, subject.captain, 3);
                    gain_status.Add(((StatusEffect<Unit>)statusEffect).AddStatus(subject));
                }
            }
            if (statusEffect is StatusEffect<Captain>) {
                if (!((StatusEffect<Captain>)statusEffect).IsAttached) {
                    statusEffect.Init(subject.Owner, subject.captain, 3);
                    gain_status.Add(((StatusEffect<Captain>)statusEffect).AddStatus(subject.captain));
                }
            }
            statusEffect.transform.parent = parent;
            // Runs whether or not the effect was attached here, so an effect that is already
            // attached only ticks.
            gain_status.Add(statusEffect.Tick());
            gain_status.Execute();
        }
    }
}
