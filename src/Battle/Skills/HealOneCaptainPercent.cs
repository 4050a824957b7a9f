/*
 * Heals one captain by a percentage of its maximum health, shown as green floating text at its
 * unit, with no end visual.
 */
using UnityEngine;

using Belretec.Battle.StatusEffects;
using Belretec.Common.Enum;
using Belretec;

namespace Belretec.Battle.Skills
{
    public class HealOneCaptainPercent : OneCaptainLogic, ISetPercent
    {
        public int healPercent;
        public bool ignoreReceivedHealingChange;

        public void SetPercent(int p)
        {
            healPercent = p;
        }

        public override OneCaptainLogicResponse Logic(Captain c)
        {
            // Integer maths truncates: max health 90 at 10% heals 900 / 100 = 9, while 1% of 90
            // heals 0.
            var heal = (c.CalculateMaxHealth() * healPercent) / 100;
            var healedAnimation = c.Healed(heal, () => c.Unit.transform.position, FloatingText.FloatingTextColor.Green, ignoreReceivedHealingChange: ignoreReceivedHealingChange);
            return new OneCaptainLogicResponse(healedAnimation, endVisual => { });
        }
    }
}
