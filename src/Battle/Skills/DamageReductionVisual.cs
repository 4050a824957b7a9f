/*
 * Shows, for each affected unit, a damage-reduction area highlight that follows the unit while its
 * logic animation runs. The highlight is then returned to a pool through that unit's end visual.
 * Highlights are pooled in areaHighlightCache, preloaded with PerUnitVisual's cacheSize entries.
 * They are taken by GetAreaHighlight and re-queued when the end visual plays. Square ownerships
 * and the shape's visual center are read once when the animation is built and shared by every
 * unit.
 */
using System;
using System.Collections.Generic;
using AnimationBlockLibrary;
using UnityEngine;

namespace Belretec.Battle.Skills {
    public class DamageReductionVisual : PerUnitVisual {
        public DamageReductionAreaHighlight areaHighlightPrefab;

        public ColumnShape shape;

        /// <summary>
        /// Pool of inactive highlights, separate from the base class's AreaHighlight pool, which
        /// base.InitHighlight fills.
        /// </summary>
        private Queue<DamageReductionAreaHighlight> areaHighlightCache = new Queue<DamageReductionAreaHighlight>();

        public override void InitHighlight() {
            base.InitHighlight();
            if (areaHighlightPrefab == null) {
                return;
            }

            for (int i = 0; i < cacheSize; i++) {
                DamageReductionAreaHighlight h = CreateAreaHighlight();
                areaHighlightCache.Enqueue(h);
                h.gameObject.SetActive(false);
            }
        }

        protected DamageReductionAreaHighlight CreateAreaHighlight() {
            if (areaHighlightPrefab == null) {
                return null;
            }

            DamageReductionAreaHighlight h = Instantiate(areaHighlightPrefab);
            h.Init(Singletons);
            return h;
        }

        /// <summary>
        /// Reuses a pooled highlight when one exists, otherwise creates a new one; released
        /// highlights are always re-queued, so the pool can grow past cacheSize.
        /// </summary>
        protected DamageReductionAreaHighlight GetAreaHighlight() {
            DamageReductionAreaHighlight h = null;
            if (areaHighlightCache.Count > 0) {
                h = areaHighlightCache.Dequeue();
                h.gameObject.SetActive(true);
            } else {
                h = CreateAreaHighlight();
            }
            return h;
        }

        protected override AnimationBlock ApplyVisualCore(ShapeResponse shapeResponse, Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals) {
            ParallelAnimationCollection allAnims = new ParallelAnimationCollection();
            // Taken at build time, so every unit's highlight shows the ownerships as they were
            // before any step runs.
            Field.FieldSquareOwnerships sqOwners = caster.Field.GetCurrentSquareOwnerships();
            Vector3 center = shape.GetShape().shape.visualCenter;
            foreach(KeyValuePair<Unit, AnimationBlock> kvp in individualAnims) {
                Unit u = kvp.Key;
                // Assigned when the first step runs and read by the end visual; it stays null if
                // no prefab is set, making the end visual do nothing.
                DamageReductionAreaHighlight h = null;

                SequentialAnimationCollection unitAnim = new SequentialAnimationCollection();
                allAnims.Add(unitAnim);
                
                unitAnim.Add(new SingleAnimation(() => {
                    h = GetAreaHighlight();
                    if (h == null) {
                        return;
                    }
                    h.Init(Singletons, caster.Caster, sqOwners);
                    Field.HighlightArea(h, center, caster.Caster.TransformForSkill.rotation);
                    h.SortVerticalCells();
                    h.SetEnabledCells();
                    // Attaching the follower keeps the highlight on the unit while the unit
                    // animation plays.
                    TransformFollower tf = h.GetComponent<TransformFollower>();
                    if (tf != null) {
                        tf.SetParent(u.transform);
                    }
                }));

                unitAnim.Add(kvp.Value);

                // Registered at build time; the end visual pools the highlight, hides it and
                // parents it back under the caster's skill transform.
                individualSetEndVisuals[u](() => {
                    return new SingleAnimation(() => {
                        if (h == null) {
                            return;
                        }
                        areaHighlightCache.Enqueue(h);
                        h.gameObject.SetActive(false);
                        h.transform.SetParent(caster.Caster.TransformForSkill);
                    });
                });
            }
            return allAnims;
        }
    }
}
