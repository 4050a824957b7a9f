/*
 * Builds the visual for a skill that makes each affected unit flicker through random colors before
 * the per-unit logic animations play. ApplyVisual passes ApplyVisualCore to the logic response's
 * visualProcessor, which supplies one animation per affected unit. The returned sequence spawns a
 * ColorChange effect at the caster and starts one AnimationCR coroutine per unit. It then waits
 * animationColorChangingTime, fires the effect's shock, stops every coroutine and finally plays
 * all unit animations in parallel. The coroutines list and the cc reference are filled by earlier
 * steps and read by later ones, so the step order matters.
 */
using System;
using AnimationBlockLibrary;
using Belretec.Common.Enum;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace Belretec.Battle.Skills {

    public class ColorChangeVisual : Visual<ShapeResponse, PerUnitLogic.PerUnitLogicResponse> {
        public ColorChange colorChangePrefab;

        public float animationColorChangingTime;
        public float animationTickTime;

        public override void InitHighlight() { }

        /// <summary>
        /// No area highlight is drawn for this skill; only the lighting highlight below is used.
        /// </summary>
        public override AnimationBlock HighlightSkillArea(ShapeResponse shapeResponse, PerUnitLogic.PerUnitLogicResponse logic) {
            return AnimationBlock.EmptyAnimation;
        }

        public override AnimationBlock LightsHighlight(ShapeResponse shapeResponse, PerUnitLogic.PerUnitLogicResponse logic) {
            SequentialAnimationCollection allAnimations = new SequentialAnimationCollection();
            // The lighting highlight covers every alive captain plus each affected unit; the
            // HashSet drops a unit that is both. The sequence advances only when
            // SkillHighlightStart invokes the callback.
            allAnimations.Add((Action callback) => {
                HashSet<GameObject> gos = new HashSet<GameObject>();
                foreach (Captain c in Singletons.players.AllAliveCaptains) {
                    gos.Add(c.Unit.gameObject);
                }
                foreach (Unit u in logic.units) {
                    gos.Add(u.gameObject);
                }
                Singletons.battleLights.SkillHighlightStart(gos, callback);
            });

            return allAnimations;
        }

        public sealed override AnimationBlock ApplyVisual(ShapeResponse shapeResponse, PerUnitLogic.PerUnitLogicResponse logic) {
            return logic.visualProcessor(
                (individualAnims, individualSetEndVisuals) => ApplyVisualCore(shapeResponse, individualAnims, individualSetEndVisuals));
        }

        protected AnimationBlock ApplyVisualCore(ShapeResponse shapeResponse, Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals) {
            SequentialAnimationCollection allAnimations = new SequentialAnimationCollection();

            ColorChange cc = null;
            // The caster camp's colors are read when the block is built, not when the spawn step
            // runs.
            List<UnitColor> ccColors = caster.Player.camp.GetAllAliveColors();
            allAnimations.Add(() => {
                cc = Instantiate(colorChangePrefab);
                cc.transform.position = caster.Caster.TransformForSkill.position;
                cc.transform.rotation = caster.Caster.TransformForSkill.rotation;
                // cc is assigned here and read by the shock step below, which relies on this step
                // running first in the sequence.
                cc.Init(ccColors);
            });

            ParallelAnimationCollection animations = new ParallelAnimationCollection();
            allAnimations.Add(animations);

            // Filled only as each per-unit step runs, so the stop step finds exactly the
            // coroutines that were started.
            List<IEnumerator> coroutines = new List<IEnumerator>();
            foreach (KeyValuePair<Unit, AnimationBlock> u in individualAnims) {
                // Each unit's own colors come from its owner's camp, so a unit only flickers
                // through its own side's alive colors.
                Unit un = u.Key;
                ICollection<UnitColor> colors = un.Owner.camp.GetAllAliveColors();
                animations.Add(new SingleAnimation(() => {
                    IEnumerator cr = AnimationCR(un, colors);
                    coroutines.Add(cr);
                    StartCoroutine(cr);
                }));
            }

            allAnimations.Add(this.WaitForSeconds(animationColorChangingTime));
            allAnimations.Add((Action callback) => {
                // The listener is registered before TriggerShock so the sequence resumes once the
                // shock animation is deleted.
                cc.animator.AddAnimationDeletedOneTimeListener(callback);
                cc.TriggerShock();
            });
            allAnimations.Add((Action callback) => {
                ParallelAnimationCollection pac = new ParallelAnimationCollection();
                // The color loops never end on their own, so they must be stopped here before the
                // real per-unit animations run.
                foreach (IEnumerator cr in coroutines) {
                    StopCoroutine(cr);
                }

                foreach (KeyValuePair<Unit, AnimationBlock> ua in individualAnims) {
                    pac.Add(ua.Value);
                }
                pac.Execute(callback);
            });
            return allAnimations;
        }

        /// <summary>
        /// Runs until stopped, once per frame; the first color change comes only after a full
        /// animationTickTime. Example: with animationTickTime 0.2, colors change roughly every 0.2
        /// seconds of frame time, never repeating the previous color when there are two or more.
        /// </summary>
        private IEnumerator AnimationCR(Unit u, ICollection<UnitColor> colors) {
            float timeLeftTick = animationTickTime;
            UnitColor? lastColor = null;

            while (true) {
                if (timeLeftTick <= 0) {
                    lastColor = RandomColor(colors, lastColor);
                    u.UpdateVisibleColor(lastColor.Value);
                    timeLeftTick = animationTickTime;
                }
                timeLeftTick -= Time.deltaTime;
                yield return null;
            }
        }

        private UnitColor RandomColor(ICollection<UnitColor> colors, UnitColor? disallowed) {
            UnitColor? uc = null;
            while (uc == null) {
                // Picks a random index and walks the collection to it, since ICollection has no
                // indexer. Example: Count 3 and r 2 selects the third element enumerated.
                int r = UnityEngine.Random.Range(0, colors.Count);
                foreach (UnitColor c in colors) {
                    if (r == 0) {
                        uc = c;
                        break;
                    }
                    r--;
                }
                // Rejects a repeat of the previous color and rolls again; with a single color the
                // repeat is accepted so the loop can end.
                if (uc == disallowed && colors.Count > 1) {
                    uc = null;
                }
            }
            return uc.Value;
        }
    }
}
