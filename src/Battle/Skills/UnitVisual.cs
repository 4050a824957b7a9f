/*
 * Base for visuals applied to a set of affected units. ApplyVisual hands ApplyVisualCore to the
 * logic response's visualProcessor, which supplies each unit's logic animation and a setter for
 * that unit's end visual. ApplyPerUnitVisual combines per-unit blocks in parallel, in sequence or
 * staggered according to timing. ApplyIndividualVisual wraps one unit's animation with an optional
 * AnimatorHelper effect whose animation events gate progress. ShowMissIfNeeded yields a miss popup
 * when no unit was affected.
 */
using System;
using System.Collections.Generic;
using AnimationBlockLibrary;
using UnityEngine;

namespace Belretec.Battle.Skills {
    public abstract class UnitVisual<TShapeResponse> : Visual<TShapeResponse, PerUnitLogic.PerUnitLogicResponse>
    where TShapeResponse : ShapeResponse {
        public Common.AnimatorHelper individualVisualPrefab;
        public UnitVisualTiming timing;
        public float individualStaggerTime;
        /// <summary>
        /// When true, the effect stays alive after the unit animation and is closed only by the end
        /// visual.
        /// </summary>
        public bool individualNeedsToBeEnded;

        /// <summary>
        /// Sealed so subclasses customize only ApplyVisualCore, always receiving the dictionaries
        /// from visualProcessor.
        /// </summary>
        public sealed override AnimationBlock ApplyVisual(TShapeResponse shapeResponse, PerUnitLogic.PerUnitLogicResponse logic) {
            return logic.visualProcessor(
                (individualAnims, individualSetEndVisuals) => ApplyVisualCore(shapeResponse, individualAnims, individualSetEndVisuals));
        }

        protected abstract AnimationBlock ApplyVisualCore
            (TShapeResponse shapeResponse, 
             Dictionary<Unit, AnimationBlock> individualAnims, 
             Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals);

        public override AnimationBlock LightsHighlight(TShapeResponse shapeResponse, PerUnitLogic.PerUnitLogicResponse logic) {
            SequentialAnimationCollection allAnimations = new SequentialAnimationCollection();
            // Same lighting setup as ColorChangeVisual: all alive captains plus affected units,
            // advancing when SkillHighlightStart calls back.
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

        /// <summary>
        /// Every key in individualAnims must also be in individualSetEndVisuals, or the lookup
        /// throws. A timing value outside the three handled cases produces no animation at all.
        /// </summary>
        protected AnimationBlock ApplyPerUnitVisual(Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals) {
            if (timing == UnitVisualTiming.Simultaneous) {
                ParallelAnimationCollection allAnimations = new ParallelAnimationCollection();
                foreach (KeyValuePair<Unit, AnimationBlock> ua in individualAnims) {
                    allAnimations.Add(ApplyIndividualVisual(ua.Key, ua.Value, individualSetEndVisuals[ua.Key]));
                }
                return allAnimations;
            } else if (timing == UnitVisualTiming.OneAtATime) {
                SequentialAnimationCollection allAnimations = new SequentialAnimationCollection();
                foreach (KeyValuePair<Unit, AnimationBlock> ua in individualAnims) {
                    allAnimations.Add(ApplyIndividualVisual(ua.Key, ua.Value, individualSetEndVisuals[ua.Key]));
                }
                return allAnimations;
            } else if (timing == UnitVisualTiming.Staggered) {
                // Units start individualStaggerTime apart instead of together or one after
                // another.
                StaggeredAnimationCollection allAnimations = new StaggeredAnimationCollection(this, individualStaggerTime);
                foreach (KeyValuePair<Unit, AnimationBlock> ua in individualAnims) {
                    allAnimations.Add(ApplyIndividualVisual(ua.Key, ua.Value, individualSetEndVisuals[ua.Key]));
                }
                return allAnimations;
            } else {
                return AnimationBlock.EmptyAnimation;
            }
        }

        /// <summary>
        /// With a prefab the steps are: spawn the effect at the unit, wait for its first animation
        /// event, then run the unit animation alongside the effect's closing wait. Without a prefab
        /// only the unit animation plays and setEndVisual is not called.
        /// </summary>
        protected AnimationBlock ApplyIndividualVisual (Unit u, AnimationBlock unitAnim, Action<Func<AnimationBlock>> setEndVisual) {
            SequentialAnimationCollection allAnimations = new SequentialAnimationCollection();
            if (individualVisualPrefab != null) {
                // Set by the spawn step and used by the later steps, which depend on running after
                // it.
                Common.AnimatorHelper ah = null;
                allAnimations.Add(new SingleAnimation(() => {
                    ah = Instantiate(individualVisualPrefab);
                    ah.transform.position = u.transform.position;
                    ah.transform.rotation = caster.Caster.TransformForSkill.rotation;
                }));
                allAnimations.Add(new SingleAnimation((Action callback) => {
                    ah.AddAnimationEventOneTimeListener(callback);
                }));
                ParallelAnimationCollection par = new ParallelAnimationCollection();
                allAnimations.Add(par);
                par.Add(unitAnim);
                // Here the effect ends by itself: the parallel block waits for its deletion and
                // the end visual is empty.
                if (!individualNeedsToBeEnded) {
                    par.Add(new SingleAnimation((Action callback) => {
                        ah.AddAnimationDeletedOneTimeListener(callback);
                    }));
                    setEndVisual(() => AnimationBlock.EmptyAnimation);
                } else {
                    // Here the parallel block waits only for a second animation event; the end
                    // visual fires GenericTrigger and completes once the effect is deleted.
                    par.Add(new SingleAnimation((Action callback) => {
                        ah.AddAnimationEventOneTimeListener(callback);
                    }));
                    setEndVisual(() => {
                        return new SingleAnimation((Action callback) => {
                            ah.AddAnimationDeletedOneTimeListener(callback);
                            ah.animator.SetTrigger("GenericTrigger");
                        });
                    });
                }
            } else {
                allAnimations.Add(unitAnim);
            }
            return allAnimations;
        }

        /// <summary>
        /// Only an empty dictionary triggers the popup, shown at the caster's skill position.
        /// </summary>
        protected AnimationBlock ShowMissIfNeeded(Dictionary<Unit, AnimationBlock> individualAnims) {
            if (individualAnims.Count == 0) {
                return new SingleAnimation((Action callback) => {
                    CachedFactory.PopupCache missCache = Factories.Instance.cached.missPopup;
                    UnitPopup miss = missCache.Get();
                    miss.OpenPopup(caster.Caster.TransformForSkill.position)
                        .Execute(() => {
                            // The callback runs once the popup animation finishes, and only then
                            // is the popup returned to its cache.
                            callback();
                            missCache.Release(miss);
                        });
                });
            } else {
                return AnimationBlock.EmptyAnimation;
            }
        }
    }
}
