/*
 * Heals one captain by a fixed amount, shown as green floating text at the captain unit's
 * position; the heal brings no end visual.
 */
using Belretec.Battle.StatusEffects;
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class HealOneCaptain : OneCaptainLogic, ISetDirect
    {
        public int healAmount;
        public bool ignoreReceivedHealingChange;

        public void SetDirect(int d)
        {
            healAmount = d;
        }

        public override OneCaptainLogicResponse Logic(Captain c)
        {
            // Passing the position as a function lets Healed read it when needed rather than at
            // this call.
            var healedAnimation = c.Healed(healAmount, () => c.Unit.transform.position, FloatingText.FloatingTextColor.Green, ignoreReceivedHealingChange: ignoreReceivedHealingChange);
            return new OneCaptainLogicResponse(healedAnimation, setEndVisual: endVisual => { });
        }
    }
}
