/*
 * Damages all targeted units in one batch. The damage logic is not run at apply time but inside
 * the visual processor, which passes every unit to Unit.BatchAttacked with the per-unit damage
 * function and a visual that supplies empty end-visual setters.
 */
using System.Collections.Generic;
using UnityEngine;

using System;
using Belretec.Battle.StatusEffects;

namespace Belretec.Battle.Skills
{
    public class PerUnitDamageLogic : PerUnitLogic
    {
        public bool ignoreProtect;
        public bool skipCheckAfterDamage;
        [SerializeField]
        private OneUnitDamageLogic oneDamageUnitLogic;

        public override PerUnitLogicResponse ApplyLogic(TargetResponse<List<Unit>> target)
        {
            return new PerUnitLogicResponse(target.target, visualProcessor: individualVisual =>
            {
                // Adapts a map of per-unit animations into the two-map form that the per-unit
                // visual expects.
                Func<Dictionary<Unit, AnimationBlockLibrary.AnimationBlock>, AnimationBlockLibrary.AnimationBlock> visualDamage = (individualAnims) =>
                {
                    var individualSetEndVisual = new Dictionary<Unit, Action<Func<AnimationBlockLibrary.AnimationBlock>>>();
                    foreach (var keyValue in individualAnims)
                    {
                        individualSetEndVisual.Add(keyValue.Key, endVisual => { }); // the unit damage logic that is currently used doesn't support end visual, ignore these
                    }
                    return individualVisual(individualAnims, individualSetEndVisual);
                };
                // The attacking owner is the casting skill's caster's owner, and both flags are
                // forwarded unchanged.
                return Unit.BatchAttacked(Singletons, caster.Caster.Owner, target.target, u => oneDamageUnitLogic.Logic(u), visualDamage, ignoreProtect, skipCheckAfterDamage);
            });
        }
    }
}
