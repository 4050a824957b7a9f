/*
 * Pools area-highlight objects and attaches one to each affected unit while a skill's visual
 * plays. InitHighlight pre-fills a cache of inactive instances. Each unit's sequence first takes a
 * highlight from the cache, or instantiates one, and sets it up against the field's square
 * ownerships and the shape's visual center. It then parents the highlight to the unit and plays
 * that unit's own animation. The highlights in use are tracked in a queue, so EndVisual, run after
 * ApplyVisualCore's block, can hide them, reparent them and return them to the cache.
 */
using System.Collections.Generic;
using AnimationBlockLibrary;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class PerUnitAreaHighlightVisual : PerUnitVisual, INeedsToBeEnded
    {
        public DamageReductionAreaHighlight areaHighlightPrefab;
        /// <summary>
        /// Inactive instances ready for reuse; filled by InitHighlight and refilled by EndVisual.
        /// </summary>
        private Queue<DamageReductionAreaHighlight> areaHighlightCache = new Queue<DamageReductionAreaHighlight>();
        /// <summary>
        /// Highlights handed out during the current visual; EndVisual drains this queue back into
        /// the cache.
        /// </summary>
        private Queue<DamageReductionAreaHighlight> currentAreaHighlights = new Queue<DamageReductionAreaHighlight>();
        public ColumnShape shape;

        public override void InitHighlight()
        {
            base.InitHighlight();
            // Without a prefab no pool is built, and GetAreaHighlight later yields null, so units
            // get no highlight.
            if (areaHighlightPrefab == null) return;

            for(int i=0;i<cacheSize;i++)
            {
                var areaHighlight = CreateAreaHighlight();
                areaHighlightCache.Enqueue(areaHighlight);
                areaHighlight.gameObject.SetActive(false);
            }
        }

        protected DamageReductionAreaHighlight CreateAreaHighlight()
        {
            if (areaHighlightPrefab == null) return null;

            var areaHighlight = UnityEngine.Object.Instantiate(areaHighlightPrefab);
            areaHighlight.Init(Singletons);
            return areaHighlight;
        }

        /// <summary>
        /// Reactivates a cached instance, or creates a new one when the cache is empty, so the pool
        /// grows past cacheSize on demand; extra instances join the cache in EndVisual.
        /// </summary>
        protected DamageReductionAreaHighlight GetAreaHighlight()
        {
            DamageReductionAreaHighlight areaHighlight = null;
            if (areaHighlightCache.Count > 0)
            {
                areaHighlight = areaHighlightCache.Dequeue();
                areaHighlight.gameObject.SetActive(true);
            }
            else
            {
                areaHighlight = CreateAreaHighlight();
            }
            return areaHighlight;
        }


        // 効果の割当
        protected override AnimationBlock ApplyVisualCore(ShapeResponse shapeResponse, Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, System.Action<System.Func<AnimationBlock>>> individualSetEndVisuals)
        {
            var fulAnim = new ParallelAnimationCollection();

            // Taken once when the block is built, then shared by every unit's highlight setup when
            // the actions run later.
            var sqOwners = caster.Field.GetCurrentSquareOwnerships();

            var center = shape.GetShape().shape.visualCenter;

            foreach(var item in individualAnims)
            {
                var unit = item.Key;

                var sem = new SequentialAnimationCollection();
                fulAnim.Add(sem);

                // Setup is wrapped in an action so it runs when the sequence plays, before the
                // unit's own animation; the sequences of all units run in parallel.
                sem.Add(new SingleAnimation(()=> {
                    var areaHighlight = GetAreaHighlight();
                    if (areaHighlight == null) return;

                    currentAreaHighlights.Enqueue(areaHighlight);
                    // Second Init, this time with the caster and the ownerships;
                    // CreateAreaHighlight gave it only Singletons.
                    areaHighlight.Init(Singletons, caster.Caster, sqOwners);
                    Field.HighlightArea(areaHighlight, center, caster.Caster.TransformForSkill.rotation);
                    areaHighlight.SortVerticalCells();
                    areaHighlight.SetEnabledCells();
                    var transformFollower = areaHighlight.GetComponent<TransformFollower>();
                    if (transformFollower != null)
                    {
                        // Makes the highlight follow the unit rather than stay at the shape's
                        // center.
                        transformFollower.SetParent(unit.transform);
                    }
                }));
                sem.Add(item.Value);
            }

            return fulAnim;
        }

        /// <summary>
        /// Nothing is released when EndVisual is called; the highlights return to the cache only
        /// when the returned block executes.
        /// </summary>
        public AnimationBlock EndVisual()
        {
            return new SingleAnimation((callback)=> {
                var fulAnim = new ParallelAnimationCollection();

                while(currentAreaHighlights.Count > 0)
                {
                    var rh = currentAreaHighlights.Dequeue();
                    areaHighlightCache.Enqueue(rh);
                    rh.gameObject.SetActive(false);
                    // Moves the highlight back under the caster so it stops following the unit it
                    // was attached to.
                    rh.transform.SetParent(caster.Caster.TransformForSkill);
                }

                // fulAnim stays empty; the callback is passed on through its Execute.
                fulAnim.Execute(callback);
            });
        }
    }
}
