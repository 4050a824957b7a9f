/*
 * Provides the shared base for skill visuals that drive unit animations from one area prefab.
 * Subclasses instantiate the prefab, and then these helpers wait on its animation events to start
 * unit animations together, one index per event, or staggered. The prefab is passed as a getter
 * because it does not exist until the subclass's instantiate step has run.
 */
using AnimationBlockLibrary;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public abstract class UnitAreaVisual<TShapeResponse> : UnitVisual<TShapeResponse> where TShapeResponse : ShapeResponse
    {
        public Belretec.Common.AnimatorHelper areaVisualPrefab;

        protected AnimationBlock Fallback(Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals)
        {
            return ApplyPerUnitVisual(individualAnims, individualSetEndVisuals);
        }

        /// <summary>
        /// Waits for the prefab's next animation event, and only then calls action and adds its
        /// block to par, so the unit blocks are built at event time, not while building.
        /// </summary>
        protected AnimationBlock ApplyAllAtOnce(Func<Belretec.Common.AnimatorHelper> areaVisual, Func<AnimationBlock> action)
        {
            var seq = new SequentialAnimationCollection();

            var par = new ParallelAnimationCollection();
            seq.Add((Action callback) =>
            {
                areaVisual().AddAnimationEventOneTimeListener(() =>
                {
                    par.Add(action());
                    callback();
                });
            });
            seq.Add(par);

            return seq;
        }

        /// <summary>
        /// Chains count waits: par is replaced each pass, so the wait for event i+1 runs beside
        /// action(i). With count 3, the events start action(0), action(1), action(2) in turn;
        /// action is called now, while building.
        /// </summary>
        protected AnimationBlock ApplyOneAtATime(int count, Func<Belretec.Common.AnimatorHelper> areaVisual, Func<int, AnimationBlock> action)
        {
            var seq = new SequentialAnimationCollection();

            var par = new ParallelAnimationCollection();
            seq.Add(par);
            for (int i = 0; i < count; i++)
            {
                var timedSeq = new SequentialAnimationCollection();
                par.Add(timedSeq);
                timedSeq.Add(new SingleAnimation((Action callback) =>
                {
                    areaVisual().AddAnimationEventOneTimeListener(callback);
                }));

                par = new ParallelAnimationCollection();
                timedSeq.Add(par);
                par.Add(action(i));
            }

            return seq;
        }

        protected AnimationBlock ApplyStaggered(int count, Func<Belretec.Common.AnimatorHelper> areaVisual, Func<int, AnimationBlock> action)
        {
            var seq = new SequentialAnimationCollection();

            seq.Add((Action callback) =>
            {
                areaVisual().AddAnimationEventOneTimeListener(callback);
            });

            // After one animation event, runs every action(i) with individualStaggerTime between
            // starts, and sets the prefab's "GenericTrigger" only once the stagger completes.
            var stag = new StaggeredAnimationCollection(this, individualStaggerTime);
            seq.Add(stag);
            for (int i = 0; i < count; i++)
            {
                stag.Add(action(i));
            }

            seq.Add(() => areaVisual().animator.SetTrigger("GenericTrigger"));

            return seq;
        }
    }
}
