/*
 * Visual that marks each affected unit's square with a pooled AreaHighlight and plays per-unit
 * effects through UnitVisual.ApplyPerUnitVisual. InitHighlight preloads cacheSize inactive
 * highlights. HighlightSkillArea takes one per unit and records it in currentHighlights.
 * HighlightSkillAreaOff moves every recorded highlight back into the pool, so the two must be
 * paired for highlights to be reused.
 */
using System;
using System.Collections.Generic;
using AnimationBlockLibrary;
using UnityEngine;

namespace Belretec.Battle.Skills {
    public class PerUnitVisual : UnitVisual<ShapeResponse> {
        /// <summary>
        /// Number of highlights created up front; also used by DamageReductionVisual for its own
        /// pool.
        /// </summary>
        public int cacheSize = 5;
        private Queue<AreaHighlight> highlightCache = new Queue<AreaHighlight>();
        /// <summary>
        /// Highlights currently shown, kept so HighlightSkillAreaOff can return all of them.
        /// </summary>
        private Queue<AreaHighlight> currentHighlights = new Queue<AreaHighlight>();

        public override void InitHighlight() {
            base.InitHighlight();
            if (highlightAreaPrefab == null) {
                return;
            }

            for (int i = 0; i < cacheSize; i++) {
                AreaHighlight h = CreateHighlight();
                highlightCache.Enqueue(h);
                h.gameObject.SetActive(false);
            }
        }

        private AreaHighlight CreateHighlight() {
            if (highlightAreaPrefab == null) {
                return null;
            }

            AreaHighlight h = Instantiate(highlightAreaPrefab);
            // Each highlight is tinted with the skill area color resolved from highlightAreaColor.
            Color baseColor = Factories.Instance.colors.GetSkillAreaColor(highlightAreaColor);
            h.Init(Singletons, baseColor);
            return h;
        }

        /// <summary>
        /// Creates a new highlight when the pool is empty. Example: with cacheSize 5 and 7 units, 2
        /// are created and the pool holds 7 after the highlight is turned off.
        /// </summary>
        private AreaHighlight GetHighlight() {
            AreaHighlight h = null;
            if (highlightCache.Count > 0) {
                h = highlightCache.Dequeue();
                h.gameObject.SetActive(true);
            } else {
                h = CreateHighlight();
            }
            return h;
        }

        public sealed override AnimationBlock HighlightSkillArea(ShapeResponse shapeResponse, PerUnitLogic.PerUnitLogicResponse logic) {
            ParallelAnimationCollection allAnims = new ParallelAnimationCollection();
            foreach (Unit u in logic.units) {
                // The square is read when the block is built, so the highlight marks where the
                // unit stood at that time.
                Square sq = u.Square;
                allAnims.Add(new SingleAnimation(() => {
                    AreaHighlight h = GetHighlight();
                    if (h == null) {
                        return;
                    }
                    currentHighlights.Enqueue(h);
                    Field.HighlightArea(h, sq.transform.position, caster.Caster.TransformForSkill.rotation);
                    h.SetEnabledCells();
                }));
            }
            return allAnims;
        }

        public sealed override AnimationBlock HighlightSkillAreaOff() {
            SequentialAnimationCollection allAnims = new SequentialAnimationCollection();
            // The base switch-off runs first, then all recorded highlights are hidden and
            // re-parented under the caster's skill transform.
            allAnims.Add(base.HighlightSkillAreaOff());
            allAnims.Add(new SingleAnimation(() => {
                while (currentHighlights.Count > 0) {
                    AreaHighlight h = currentHighlights.Dequeue();
                    highlightCache.Enqueue(h);
                    h.transform.SetParent(caster.Caster.TransformForSkill);
                    h.gameObject.SetActive(false);
                }
            }));
            return allAnims;
        }

        protected override AnimationBlock ApplyVisualCore(ShapeResponse shapeResponse, Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals) {
            return ApplyPerUnitVisual(individualAnims, individualSetEndVisuals);
        }
    }
}
