/*
 * Builds the pre-battle presentation of passive skills. When attack-up or health-up blocks are
 * supplied, PassiveSkillAnim lifts both players' GUI frames under this object and plays the attack
 * stage. It then waits and hides the attack numbers, repeats this for health, and returns the
 * frames to their parents. After that, all other passive-skill blocks run in parallel.
 * CombineAnims groups each stage into steps that pair the two players' skills. Per-captain number
 * effects live in attackEffects and healthEffects, so several casters add onto one displayed
 * total.
 */
using AnimationBlockLibrary;
using Belretec.Battle.Skills;
using Belretec.Battle.StatusEffects;
using Belretec.Common.Enum;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle.Introduction
{
    public class PassiveSkillActivateController : MonoBehaviour
    {
        [SerializeField]
        PassiveSkillEffect hpUpEffectPrefab;

        [SerializeField]
        PassiveSkillEffect atkUpEffectPrefab;

        /// <summary>
        /// Seconds to wait before hiding each stage's numbers; the same value goes to each caster's
        /// activation light.
        /// </summary>
        [SerializeField]
        float hideWaitTime;

        protected Singletons singletons;

        /// <summary>
        /// Holds one effect per captain per stat, created on first use and kept afterwards; hiding
        /// only deactivates it.
        /// </summary>
        Dictionary<Captain, PassiveSkillEffect> attackEffects = new Dictionary<Captain, PassiveSkillEffect>();
        Dictionary<Captain, PassiveSkillEffect> healthEffects = new Dictionary<Captain, PassiveSkillEffect>();


        /// <summary>
        /// Must be called before PassiveSkillAnim, which reads the GUI and the players from
        /// singletons while building its blocks.
        /// </summary>
        public void Init(Singletons singletons)
        {
            this.singletons = singletons;
        }

        public AnimationBlock PassiveSkillAnim(IList<Captain> allCaptains, BeforeBattleTriggeredPassiveSkill.BeforeBattleTriggeredPassiveSkillResponse passiveAnims)
        {
            var seq = new SequentialAnimationCollection();

            //Show1 パッシブスキルによるBar上昇表示
            if (passiveAnims.attackUpAnims.Count != 0 || passiveAnims.healthUpAnims.Count != 0)
            {
                var selfGUI = singletons.battleGUI.selfGUI;
                var opponentGUI = singletons.battleGUI.opponentGui;
                Transform selfParent = null;
                Transform opponentParent = null;
                // The original parents are captured when this step runs and restored by the last
                // step. worldPositionStays true keeps the frames where they are on screen, and
                // SetAsLastSibling puts them after this object's other children.
                seq.Add(() =>
                {
                    selfParent = selfGUI.baseFrameTransform.parent;
                    selfGUI.baseFrameTransform.SetParent(transform, true);
                    selfGUI.baseFrameTransform.SetAsLastSibling();
                    selfGUI.SetGradientVisible(true);
                    opponentParent = opponentGUI.baseFrameTransform.parent;
                    opponentGUI.baseFrameTransform.SetParent(transform, true);
                    opponentGUI.baseFrameTransform.SetAsLastSibling();
                    opponentGUI.SetGradientVisible(true);
                });
                // ShowAttackBars is passed as a function, so each caster's step builds bars for
                // that caster only.
                seq.Add(CombineAnims(passiveAnims.attackUpAnims, passiveAnims.afterAttackUpAnim, ShowAttackBars(allCaptains)));
                seq.Add(this.WaitForSeconds(hideWaitTime));
                seq.Add(HideAttacks(allCaptains));
                seq.Add(CombineAnims(passiveAnims.healthUpAnims, passiveAnims.afterHealthUpAnim, ShowHealthBars(allCaptains)));
                seq.Add(this.WaitForSeconds(hideWaitTime));
                seq.Add(HideHealths(allCaptains));
                // Each frame returns as the last child of its old parent, not at its former index.
                seq.Add(() =>
                    {
                        selfGUI.baseFrameTransform.SetParent(selfParent, true);
                        selfGUI.baseFrameTransform.SetAsLastSibling();
                        selfGUI.SetGradientVisible(false);
                        opponentGUI.baseFrameTransform.SetParent(opponentParent, true);
                        opponentGUI.baseFrameTransform.SetAsLastSibling();
                        opponentGUI.SetGradientVisible(false);
                    });
            }

            var parallelOtherAnims = new ParallelAnimationCollection();
            // Added even when otherAnims is empty and placed after the bar stages, so the other
            // passive blocks start only once the frames are restored.
            seq.Add(parallelOtherAnims);
            //Show2 他のパッシブスキル用の演出
            foreach (var i in passiveAnims.otherAnims)
            {
                parallelOtherAnims.Add(i.Value);
            }
            return seq;
        }

        private AnimationBlock CombineAnims(IDictionary<PassiveSkill, AnimationBlock> passiveAnims, AnimationBlock afterPassiveAnims, AnimationBlock barAnim)
        {
            var seq = new SequentialAnimationCollection();
            foreach (var i in passiveAnims)
            {
                var par = new ParallelAnimationCollection();
                seq.Add(par);
                par.Add(i.Key.Caster.ShowPassiveSkillActivationLight(hideWaitTime));
                par.Add(i.Value);
            }
            seq.Add(afterPassiveAnims);
            seq.Add(barAnim);
            return seq;
        }

        /// <summary>
        /// Lays the entries out in as many sequential steps as UnitColor has values, and each
        /// player's nth entry, in dictionary enumeration order, goes into step n. For example, if
        /// self has two entries and the opponent one, step 0 holds self's first and the opponent's
        /// only, step 1 holds self's second, and the other steps stay empty.
        /// </summary>
        private AnimationBlock CombineAnims(IDictionary<PassiveSkill, AnimationBlock> passiveAnims, AnimationBlock afterPassiveAnims, Func<ISkillCaster, AnimationBlock> barFunc)
        {
            var seq = new SequentialAnimationCollection();
            var steps = new Dictionary<int, ParallelAnimationCollection>();
            var stepCount = Enum.GetValues(typeof(UnitColor)).Length;
            for (int step = 0; step < stepCount; step++)
            {
                var stepPar = new ParallelAnimationCollection();
                seq.Add(stepPar);
                steps[step] = stepPar;
            }
            // Each caster's Owner must be the self or the opponent player, and each player may own
            // at most stepCount entries; otherwise the lookups below throw KeyNotFoundException.
            var ownerSteps = new Dictionary<Player, int>();
            ownerSteps[singletons.players.SelfPlayer] = 0;
            ownerSteps[singletons.players.OpponentPlayer] = 0;
            foreach (var i in passiveAnims)
            {
                var par = new ParallelAnimationCollection();
                var caster = i.Key.Caster;
                par.Add(caster.ShowPassiveSkillActivationLight(hideWaitTime));
                par.Add(i.Value);
                // This caster's bars run alongside its activation light and its own skill block.
                par.Add(barFunc(caster));
                var ownerStep = ownerSteps[caster.Owner];
                steps[ownerStep].Add(par);
                ownerSteps[caster.Owner] = ownerStep + 1;
            }
            seq.Add(afterPassiveAnims);
            return seq;
        }

        private Func<ISkillCaster, AnimationBlock> ShowHealthBars(IEnumerable<Captain> allCaptains)
        {
            // For each captain, totals only the changes from status effects cast by this caster,
            // measured against the captain's base health; a zero total gets an empty block from
            // ShowEffect.
            return (caster) =>
            {
                var par = new ParallelAnimationCollection();
                foreach (var captain in allCaptains)
                {
                    var healthChange = 0;
                    foreach (StatusEffectGeneric statusEffect in captain.AffectedByStatusEffects)
                    {
                        var cal = statusEffect as IMaxHealthChangeStatusEffect;
                        if (cal != null && statusEffect.caster == caster)
                        {
                            healthChange += cal.CalculateMaxHealthDifference(captain.BaseHealth);
                        }
                    }
                    par.Add(ShowEffect(hpUpEffectPrefab, healthEffects, captain, healthChange));
                }
                return par;
            };
        }

        protected AnimationBlock HideHealths(IEnumerable<Captain> allCaptains)
        {
            var par = new ParallelAnimationCollection();
            foreach (var captain in allCaptains)
            {
                par.Add(HideEffects(healthEffects, captain));
            }
            return par;
        }

        private Func<ISkillCaster, AnimationBlock> ShowAttackBars(IEnumerable<Captain> allCaptains)
        {
            return (caster) =>
            {
                var par = new ParallelAnimationCollection();
                foreach (var captain in allCaptains)
                {
                    var attackChange = 0;
                    foreach (StatusEffectGeneric statusEffect in captain.AffectedByStatusEffects)
                    {
                        var cal = statusEffect as IDamageChangeStatusEffect;
                        if (cal != null && statusEffect.caster == caster)
                        {
                            // Uses the same scheme as the health bars, measured against the
                            // captain's base mean attack damage.
                            attackChange += cal.CalculateDamageDifference(captain.BaseMeanAttackDamage);
                        }
                    }
                    par.Add(ShowEffect(atkUpEffectPrefab, attackEffects, captain, attackChange));
                }
                return par;
            };
        }

        protected AnimationBlock HideAttacks(IEnumerable<Captain> allCaptains)
        {
            var par = new ParallelAnimationCollection();
            foreach (var captain in allCaptains)
            {
                par.Add(HideEffects(attackEffects, captain));
            }
            return par;
        }

        protected AnimationBlock ShowEffect(PassiveSkillEffect prefab, Dictionary<Captain, PassiveSkillEffect> effects, Captain captain, int effectNumber)
        {
            // For a zero change nothing is created or shown, so a captain untouched by this caster
            // gets no effect.
            if (effectNumber == 0)
            {
                return AnimationBlock.EmptyAnimation;
            }

            var seq = new SequentialAnimationCollection();

            // Both steps share this variable: the first sets it, found or created, and the second
            // reads it. The lookup runs when the block executes, so an effect created by an
            // earlier step is reused.
            PassiveSkillEffect effect = null;
            seq.Add((callback) =>
                {
                    //PassiveSkillEffectがなければ、生成してコールバック、あればそのままコールバック
                    if (!effects.TryGetValue(captain, out effect))
                    {
                        effect = Instantiate(prefab);
                        effects.Add(captain, effect);
                        effect.transform.SetParent(transform);
                        effect.transform.position = captain.PassiveEffectPosition.transform.position;

                        // Only a newly created effect plays Fade before its number changes; an
                        // existing one goes straight to the number step.
                        effect.Fade().Execute(callback);
                    }
                    else
                    {
                        callback();
                    }
                });
            seq.Add((callback) =>
                {
                    if (effect != null)
                    {
                        int currentNumber = effect.CurrentNumber;
                        // Adds onto the current total: +30 from one caster and +20 from another on
                        // the same captain end at 50. CurrentNumber already holds the last target
                        // even while its count is still running.
                        effect.SetNumber(effectNumber + currentNumber).Execute(callback);
                    }
                    else
                    {
                        callback();
                    }
                });

            return seq;
        }

        protected AnimationBlock HideEffects(Dictionary<Captain, PassiveSkillEffect> effects, Captain captain)
        {
            var seq = new SequentialAnimationCollection();
            PassiveSkillEffect effect = null;
            // A captain with no effect in this map completes at once, and nothing is deactivated.
            seq.Add((callback) =>
                {
                    if (effects.TryGetValue(captain, out effect))
                    {
                        effect.Fade().Execute(callback);
                    }
                    else
                    {
                        callback();
                    }
                });
            seq.Add(() =>
                {
                    if (effect != null)
                    {
                        effect.gameObject.SetActive(false);
                    }
                });
            return seq;
        }
    }
}
