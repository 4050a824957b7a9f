/*
 * Applies a status effect to one unit: each call instantiates a new effect from the prefab,
 * initialises it with the casting skill's player, caster and duration, and attaches it to the
 * unit.
 */
using Belretec.Battle.StatusEffects;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class AddStatusEffectOneUnit : OneUnitLogic, ISetStatusEffect
    {
        public int time;
        [SerializeField]
        private StatusEffectGeneric statusEffectPrefab;

        public void SetTime(int t)
        {
            time = t;
        }

        StatusEffect<Unit> StatusEffectPrefab
        {
            get { return statusEffectPrefab as StatusEffect<Unit>; }
        }

        public override OneUnitLogicResponse Logic(Unit u)
        {
            StatusEffect<Unit> se = Instantiate(StatusEffectPrefab);
            // time holds whatever SetTime stored last before the skill runs.
            se.Init(caster.Player, caster.Caster, time);
            var statusEffectAnimation = se.AddStatus(u);
            return new OneUnitLogicResponse(statusEffectAnimation, endVisual => { se.SetEndVisual(endVisual); });
        }
    }
}
