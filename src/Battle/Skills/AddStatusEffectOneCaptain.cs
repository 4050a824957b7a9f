/*
 * Applies a status effect to one captain by instantiating a new copy of the serialized prefab on
 * each call, so each target gets its own effect instance. That instance is initialised with the
 * casting skill's player, caster and duration.
 */
using Belretec.Battle.StatusEffects;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class AddStatusEffectOneCaptain : OneCaptainLogic, ISetStatusEffect
    {
        public int time;
        [SerializeField]
        private StatusEffectGeneric statusEffectPrefab;

        public void SetTime(int t)
        {
            time = t;
        }

        StatusEffect<Captain> StatusEffectPrefab
        {
            get { return statusEffectPrefab as StatusEffect<Captain>; }
        }

        public override OneCaptainLogicResponse Logic(Captain c)
        {
            StatusEffect<Captain> se = Instantiate(StatusEffectPrefab);
            se.Init(caster.Player, caster.Caster, time);
            var animationBlock = se.AddStatus(c);
            // The end-visual setter is forwarded to this effect instance, so the surrounding skill
            // can hand it a final animation later.
            return new OneCaptainLogicResponse(animationBlock, setEndVisual: endVisual => { se.SetEndVisual(endVisual); });
        }
    }
}
