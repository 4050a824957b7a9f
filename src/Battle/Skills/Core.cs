/*
 * Runs a skill as a fixed pipeline of four parts supplied by subclasses: shape, target, logic and
 * visual. The shape is computed first, then the target is computed from it, then the logic is
 * applied to both, and finally the visual is built from the shape and the logic result. Each
 * Unleash variant runs the logic at the moment it is called, but it only builds animation blocks;
 * these play later and end with a status effect cache recalculation. The variants differ in how
 * those blocks are nested with the cast, voice and GUI animations from the caller's package.
 */
using System.Collections.Generic;
using Belretec.Common;
using UnityEngine;

namespace Belretec.Battle.Skills {
    /// <summary>
    /// The constraints let one shape result be passed to the target, logic and visual parts, since
    /// TShapeResponse_S must be all three of their shape types. The target result must be usable as
    /// the logic's target type, and the logic result must be usable as the visual's logic type.
    /// </summary>
    public abstract class Core< TShapeResponse_S, TShapeResponse_T, TTargetResponse_T, TShapeResponse_L, TTargetResponse_L, TLogicResponse_L, TShapeResponse_V, TLogicResponse_V > : Skill, IHasTarget<TTargetResponse_T>
            where TShapeResponse_S : ShapeResponse, TShapeResponse_T, TShapeResponse_L, TShapeResponse_V
            where TShapeResponse_T : ShapeResponse
            where TTargetResponse_T : TargetResponse, TTargetResponse_L
            where TShapeResponse_L : ShapeResponse
            where TTargetResponse_L : TargetResponse
            where TLogicResponse_L : LogicResponse, TLogicResponse_V
            where TShapeResponse_V : ShapeResponse
            where TLogicResponse_V : LogicResponse {

        /// <summary>
        /// Subclasses return the four configured parts; every method below reaches them only
        /// through these getters.
        /// </summary>
        public abstract Shape< TShapeResponse_S > GetShape();
        public abstract Target< TShapeResponse_T, TTargetResponse_T > GetTarget();
        public abstract Logic< TShapeResponse_L, TTargetResponse_L, TLogicResponse_L > GetLogic();
        public abstract Visual< TShapeResponse_V, TLogicResponse_V > GetVisual();

        #region Used in the Visual

        public override void InitHighlight() {
            GetVisual().InitHighlight();
        }

        /// <summary>
        /// Computes a new shape and target on each call, without running the logic. Unlike the
        /// Unleash methods, it has no effect on units.
        /// </summary>
        public TTargetResponse_T GetTargetResponse() {
            var shape = GetShape().GetShape();

            return GetTarget().GetTarget( shape );
        }

        #endregion

        /// <summary>
        /// The shape is computed once and reused for both target and logic, so all steps agree on
        /// the same squares. The block plays only the visual, followed by the cache recalculation.
        /// </summary>
        public sealed override AnimationBlockLibrary.AnimationBlock UnleashRaw() {
            var shape = GetShape().GetShape();
            var target = GetTarget().GetTarget( shape );
            var logic = GetLogic().ApplyLogic( target, shape );

            #region Visual & Post Processing

            var ret = new AnimationBlockLibrary.SequentialAnimationCollection();

            ret.Add( GetVisual().ApplyVisual( shape, logic ) );

            ret.Add( Singletons.statusEffectContainer.RecalculateAllCache() );

            #endregion

            return ret;
        }

        /// <summary>
        /// struckUnits is filled from the target before the logic runs. It stays null for
        /// subclasses that keep the base GetTargetedUnits. Everything inside skillAnim waits for
        /// preSkillStart, while the voice plays in parallel with the whole skill sequence.
        /// </summary>
        public sealed override AnimationBlockLibrary.AnimationBlock UnleashNormal( SkillUnleashNormalPackage package, out List< Unit > struckUnits ) {
            var shape = GetShape().GetShape();
            var target = GetTarget().GetTarget( shape );
            struckUnits = GetTargetedUnits( target );
            var logic = GetLogic().ApplyLogic( target, shape );

            #region Visual & Post Processing
            var ret = new AnimationBlockLibrary.SequentialAnimationCollection();

            var relevantAnim = new AnimationBlockLibrary.ParallelAnimationCollection();
            ret.Add( relevantAnim );

            relevantAnim.Add( package.voice );

            var skillAnim = new AnimationBlockLibrary.SequentialAnimationCollection();
            relevantAnim.Add( skillAnim );

            skillAnim.Add( package.preSkillStart );
            {
                var unitTiles = new AnimationBlockLibrary.ParallelAnimationCollection();
                skillAnim.Add( unitTiles );
                unitTiles.Add( GetVisual().LightsHighlight( shape, logic ) );

                var prep = new AnimationBlockLibrary.ParallelAnimationCollection();
                unitTiles.Add( prep );

                prep.Add( package.poseStart );
                prep.Add( GetVisual().HighlightSkillArea( shape, logic ) );
                prep.Add( package.guiCastStart );
                prep.Add( package.guiLightStart );

                AnimatorHelper inv = null;

                // This block creates the invocation effect only when it starts playing and places
                // it at the caster's skill transform. It completes only when that effect's
                // animation is deleted, so the prep group waits for the invocation to finish.
                prep.Add(
                        ( System.Action callback ) => {
                            inv = OneSceneSingletonMonoBehaviour< Factories >.Instance.factory.SkillInvocation();

                            inv.transform.position = Caster.TransformForSkill.position;
                            inv.transform.rotation = Caster.TransformForSkill.rotation;

                            inv.AddAnimationDeletedOneTimeListener( callback );

                            return;
                        }
                );

                var cutInAnim = new AnimationBlockLibrary.SequentialAnimationCollection();
                prep.Add( cutInAnim );
                {
                    var cast = cutInAnim;
                    cast.Add( package.skillModelCutin );
                    cast.Add( package.skillCardCutin );
                }
                prep.Add( package.guiLightStart );
            }

            skillAnim.Add( GetVisual().ApplyVisual( shape, logic ) );
            skillAnim.Add( Singletons.statusEffectContainer.RecalculateAllCache() );
            {
                // The pose, highlight and GUI shutdown steps start only after the visual and the
                // cache recalculation have finished, because ret is sequential.
                var postProc = new AnimationBlockLibrary.ParallelAnimationCollection();
                ret.Add( postProc );

                postProc.Add( package.poseEnd );
                postProc.Add( GetVisual().LightsHighlightOff() );
                postProc.Add( package.guiLightEnd );
                postProc.Add( package.guiCastEnd );
            }

            ret.Add( GetVisual().HighlightSkillAreaOff() );

            return ret;

            #endregion
        }

        /// <summary>
        /// A single parallel collection, so the voice, preSkillStart and the visual-then-recache
        /// sequence all start together; the visual does not wait for preSkillStart.
        /// </summary>
        public sealed override AnimationBlockLibrary.AnimationBlock UnleashPassive( SkillUnleashPassivePackage package, out List< Unit > struckUnits ) {
            var shape = GetShape().GetShape();

            var target = GetTarget().GetTarget( shape );

            struckUnits = GetTargetedUnits( target );

            var logic = GetLogic().ApplyLogic( target, shape );

            #region Visual & Post Processing

            var ret = new AnimationBlockLibrary.ParallelAnimationCollection();

            ret.Add( package.voice );

            ret.Add( package.preSkillStart );
            {
                var skill = new AnimationBlockLibrary.SequentialAnimationCollection();
                ret.Add( skill );

                skill.Add( GetVisual().ApplyVisual( shape, logic ) );
                skill.Add( Singletons.statusEffectContainer.RecalculateAllCache() );
            }

            return ret;

            #endregion
        }

        public override List< Square > GetShapeInverse( Square target ) {
            return GetShape().GetSquaresInverse( target );
        }

        public override List< Square > GetShapeRaw() {
            return GetShape().GetShape().squares;
        }

        public override Target.FriendOrFoe GetTargetFriendOrFoe() {
            return GetTarget().GetFriendOrFoe();
        }

        /// <summary>
        /// The base returns null; subclasses override it to turn their target response into the
        /// list of units struck.
        /// </summary>
        protected virtual List< Unit > GetTargetedUnits( TTargetResponse_T targetResponse ) {
            return null;
        }
    }
}
