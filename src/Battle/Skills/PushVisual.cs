/*
 * Plays the push skill: one particle object per targeted column, then the logic animation, then
 * cleanup. Particles use the blue prefab when the caster is the local player and the red one
 * otherwise. The sequence waits waitTime after spawning, runs the logic block, waits waitTime
 * again, and destroys every spawned particle. The ps list is filled by the spawn steps and emptied
 * of objects by the final step.
 */
using System.Collections.Generic;
using AnimationBlockLibrary;
using UnityEngine;

namespace Belretec.Battle.Skills {
    public class PushVisual : Visual<ShapeResponse<ColumnShape.ColumnShapeShape>, LogicResponse<AnimationBlock>> {
        public GameObject pushBluePrefab;
        public GameObject pushRedPrefab;

        public float waitTime;
        public override void InitHighlight() { }

        public override AnimationBlock HighlightSkillArea(ShapeResponse<ColumnShape.ColumnShapeShape> shapeResponse, LogicResponse<AnimationBlock> logic) {
            return AnimationBlock.EmptyAnimation;
        }

        public override AnimationBlock ApplyVisual(ShapeResponse<ColumnShape.ColumnShapeShape> shapeResponse, LogicResponse<AnimationBlock> logic) {
            SequentialAnimationCollection allAnimations = new SequentialAnimationCollection();

            // Evaluated when the block is built, not when particles spawn.
            bool blue = caster.Player == Singletons.players.SelfPlayer;
            ParallelAnimationCollection spawnParticles = new ParallelAnimationCollection();
            allAnimations.Add(spawnParticles);
            List<GameObject> ps = new List<GameObject>();
            foreach (int _c in shapeResponse.shape.columns) {
                // Copied into a local so each spawn lambda keeps its own column index.
                int c = _c;
                spawnParticles.Add(() => {
                    GameObject p;
                    if (blue) {
                        p = Instantiate(pushBluePrefab);
                    } else {
                        p = Instantiate(pushRedPrefab);
                    }
                    ps.Add(p);
                    // Each particle is placed at its column's field marker and faces the caster's
                    // skill direction.
                    p.transform.position = Field.GetMarker(c).transform.position;
                    p.transform.rotation = caster.Caster.TransformForSkill.rotation;
                });
            }

            allAnimations.Add(this.WaitForSeconds(waitTime));
            allAnimations.Add(logic.logic);
            allAnimations.Add(this.WaitForSeconds(waitTime));
            // Destroys exactly the objects added by the spawn steps; the list itself is not
            // cleared.
            allAnimations.Add(() => {
                foreach (GameObject p in ps) {
                    Destroy(p);
                }
            });

            return allAnimations;
        }
    }
}
