/*
 * Tracks every active status effect together with the set of targets it currently affects, and
 * keeps two copies of that mapping. The logical copy changes as soon as Add, Remove or
 * RecacheTarget is called. The visible copy changes only when the animation block returned by
 * those calls plays, so queries prefixed Visible reflect what the player has seen so far. A null
 * target set means the effect has been registered but not cached yet. After a change, every
 * affected target is told through AfterStatusEffectRecache, inside the returned animation.
 */
using System.Collections.Generic;
using Belretec.Battle.LogicalClone;
using Belretec.Battle.StatusEffects;
using Belretec.Common.Collections;
using UnityEngine;
using AnimationBlock = AnimationBlockLibrary.AnimationBlock;
using ParallelAnimationCollection = AnimationBlockLibrary.ParallelAnimationCollection;
using SequentialAnimationCollection = AnimationBlockLibrary.SequentialAnimationCollection;
using SingleAnimation = AnimationBlockLibrary.SingleAnimation;

namespace Belretec.Battle {
    public class StatusEffectContainer : MonoBehaviour, ILogicalCloneInitableGeneric, ILogicalCloneInitable<StatusEffectContainer> {

        #region Private Fields

        /// <summary>
        /// Logical state: it maps each effect to the targets it affects, or to null while uncached.
        /// Game rules read this copy immediately.
        /// </summary>
        private IDictionary< StatusEffectGeneric, LinkedHashSet< IIsStatusEffectTarget >> statusEffects =
            new OrderedDictionary< StatusEffectGeneric, LinkedHashSet< IIsStatusEffectTarget >>();

        /// <summary>
        /// Display state: it lags the logical copy until the queued animation steps run.
        /// </summary>
        private IDictionary< StatusEffectGeneric, LinkedHashSet< IIsStatusEffectTarget >> visibleStatusEffects =
            new OrderedDictionary< StatusEffectGeneric, LinkedHashSet< IIsStatusEffectTarget >>();

        #endregion

        #region Public Properties (Read-Only)

        public ICollection< StatusEffectGeneric > AllStatusEffects => statusEffects.Keys;

        public ICollection< StatusEffectGeneric > VisibleAllStatusEffects => visibleStatusEffects.Keys;

        #endregion

        #region Logical Clone

        /// <summary>
        /// Copies both mappings from the source; at this point their keys still refer to the
        /// source's effects until UpdateLogicalCloneReferences remaps them.
        /// </summary>
        public void LogicalCloneInit( StatusEffectContainer source, LogicalCloneManager cm ) {
            cm.RegisterObject( source, this );

            statusEffects = new OrderedDictionary< StatusEffectGeneric, LinkedHashSet< IIsStatusEffectTarget >>(
                                    source.statusEffects );
            visibleStatusEffects =
                new OrderedDictionary< StatusEffectGeneric, LinkedHashSet< IIsStatusEffectTarget >>(
                        source.visibleStatusEffects );

            //Must be done after the values themselves have been copied!
            for ( var i = 0; i < transform.childCount; i++ ) {
                // Children are paired by index using this transform's child count, so the clone
                // must have the same status effect children in the same order as the source.
                var oldChild = source.transform.GetChild( i );
                var newChild = transform.GetChild( i );
                newChild.GetComponent< StatusEffectGeneric >().LogicalCloneInit(
                        oldChild.GetComponent< StatusEffectGeneric >(),
                        cm );
            }
        }

        /// <summary>
        /// Replaces each key with its cloned effect, keeping key order, but every value becomes
        /// null. Each effect therefore counts as uncached until its next RecacheTarget.
        /// </summary>
        public void UpdateLogicalCloneReferences( LogicalCloneManager cm ) {
            var newStatusEffects = new OrderedDictionary< StatusEffectGeneric, LinkedHashSet< IIsStatusEffectTarget >>();

            foreach ( var pair in statusEffects ) {
                var statusEffect = pair.Key;
                var newStatusEffect = cm.GetNew< StatusEffectGeneric >( statusEffect );
                newStatusEffects.Add( newStatusEffect, null );
            }

            statusEffects = newStatusEffects;

            var newVisibleStatusEffects = new OrderedDictionary< StatusEffectGeneric, LinkedHashSet< IIsStatusEffectTarget >>();

            foreach ( var pair in visibleStatusEffects ) {
                var statusEffect = pair.Key;
                var newStatusEffect = cm.GetNew< StatusEffectGeneric >( statusEffect );
                newVisibleStatusEffects.Add( newStatusEffect, null );
            }

            visibleStatusEffects = newVisibleStatusEffects;
        }

        #endregion

        #region Public

        #region Fetching

        public LinkedHashSet< IIsStatusEffectTarget > GetTarget( StatusEffectGeneric key ) {
            return GetTargetCore( key, statusEffects );
        }
        public LinkedHashSet< IIsStatusEffectTarget > VisibleGetTarget( StatusEffectGeneric key ) {
            return GetTargetCore( key, visibleStatusEffects );
        }

        private LinkedHashSet< IIsStatusEffectTarget > GetTargetCore(
                StatusEffectGeneric key,
                IDictionary< StatusEffectGeneric, LinkedHashSet< IIsStatusEffectTarget >> dict ) {
            // A null value here means the effect was registered with Add but RecacheTarget has not
            // yet given it a target set.
            var val = dict[ key ];
            if ( val == null ) {
                Debug.LogError( "Target is of the wrong type, or doesn't exist!" );
            }
            return val;
        }

        #endregion

        #region Cache Handling

        /// <summary>
        /// The effect is registered logically with a null set right away. It becomes visible only
        /// when the block plays, and its own RecacheTarget block is queued after that.
        /// </summary>
        public AnimationBlock Add( StatusEffectGeneric statusEffect ) {
            statusEffects.Add( statusEffect, null );

            var ret = new SequentialAnimationCollection();

            ret.Add(
                    new SingleAnimation(
                            () => {
                                visibleStatusEffects.Add( statusEffect, null );

                                return;
                            }
                    )
            );
            ret.Add( statusEffect.RecacheTarget() );

            return ret;
        }

        public AnimationBlock Remove( StatusEffectGeneric statusEffect ) {
            // The targets are captured before removal, so they can still be notified afterwards; a
            // missing or uncached effect yields an empty set, and nobody is notified.
            if ( !statusEffects.TryGetValue( statusEffect, out var atLast ) || atLast == null ) {
                atLast = new LinkedHashSet< IIsStatusEffectTarget >();
            }

            statusEffects.Remove( statusEffect );

            var ret = new SequentialAnimationCollection();

            ret.Add(
                    new SingleAnimation(
                            () => {
                                // Hiding runs before the target notifications in the sequence, so
                                // targets refresh against a visible copy that no longer holds the
                                // effect.
                                visibleStatusEffects.Remove( statusEffect );

                                return;
                            }
                    )
            );

            var caches = new ParallelAnimationCollection();
            ret.Add( caches );

            foreach ( var target in atLast ) {
                caches.Add( target.AfterStatusEffectRecache() );
            }

            return ret;
        }

        public AnimationBlock RecalculateAllCache() {
            var anim = new SequentialAnimationCollection();

            // The loop runs over a copy, so effects whose RecacheTarget call changes statusEffects
            // do not disturb it. Each effect's RecacheTarget runs now, while its animation block
            // is only queued.
            var copiedStatusEffects = new OrderedDictionary< StatusEffectGeneric, LinkedHashSet< IIsStatusEffectTarget >>( statusEffects );

            foreach ( var effect in copiedStatusEffects.Keys ) {
                anim.Add( effect.RecacheTarget() );
            }

            return anim;
        }

        /// <summary>
        /// Stores the new target set logically at once and returns a block that mirrors it into the
        /// visible copy, then refreshes the targets. Unknown keys log an error and yield an empty
        /// animation, with no change made.
        /// </summary>
        public AnimationBlock RecacheTarget( StatusEffectGeneric key, LinkedHashSet< IIsStatusEffectTarget > value ) {
            if ( !statusEffects.ContainsKey( key ) ) {
                Debug.LogError( "That StatusEffect hasn't been cached yet!" );

                return AnimationBlock.EmptyAnimation;
            }

            var oldSet = statusEffects[ key ];
            // The union of the old and new targets is taken, so both targets that lost the effect
            // and targets that gained it are refreshed. For example, old {A,B} and new {B,C} give
            // {A,B,C}, with each refreshed once.
            var setAtLast = new LinkedHashSet< IIsStatusEffectTarget >();
            if ( oldSet != null ) {
                foreach ( var oldTarget in oldSet ) {
                    setAtLast.Add( oldTarget );
                }
            }

            statusEffects[ key ] = value;

            if ( value != null ) {
                foreach ( var target in value ) {
                    setAtLast.Add( target );
                }
            }

            var ret = new SequentialAnimationCollection();

            ret.Add(
                    new SingleAnimation(
                            () => {
                                // The visible copy is updated only if the effect is still visible
                                // at playback. A Remove that has already played is not undone, and
                                // the key is never added here.
                                if ( visibleStatusEffects.ContainsKey( key ) ) {
                                    visibleStatusEffects[ key ] = value;
                                }

                                return;
                            }
                    )
            );

            var caches = new ParallelAnimationCollection();
            ret.Add( caches );

            foreach ( var target in setAtLast ) {
                caches.Add( target.AfterStatusEffectRecache() );
            }

            return ret;
        }

        #endregion

        #region Retrieve Subject

        public List< StatusEffect< TSubject >> GetAllSubjectOf< TSubject >( TSubject subject )
                where TSubject : class, IHasStatusEffects< TSubject > {
            return GetAllSubjectOfCore( subject, statusEffects );
        }

        public List< StatusEffect< TSubject >> VisibleGetAllSubjectOf< TSubject >( TSubject subject )
                where TSubject : class, IHasStatusEffects< TSubject > {
            return GetAllSubjectOfCore( subject, visibleStatusEffects );
        }

        private List< StatusEffect< TSubject >> GetAllSubjectOfCore< TSubject >(
                TSubject subject,
                IDictionary< StatusEffectGeneric, LinkedHashSet< IIsStatusEffectTarget >> dict )
                where TSubject : class, IHasStatusEffects< TSubject > {

            var ret = new List< StatusEffect< TSubject >>();

            foreach ( var key in dict.Keys ) {
                // Keys of other subject types are skipped, so effects on unrelated kinds of
                // subject never match.
                var keyAs = key as StatusEffect< TSubject >;

                if ( keyAs == null ) {
                    continue;
                }

                if ( keyAs.IsSubjectOf( subject ) ) {
                    ret.Add( keyAs );
                }
            }

            return ret;
        }

        #endregion

        #region Retrieve Targeted

        public List< StatusEffectGeneric > GetAllAffectedBy( IIsStatusEffectTarget target ) {
            return GetAllAffectedByCore( target, statusEffects );
        }

        public List< StatusEffectGeneric > VisibleGetAllAffectedBy( IIsStatusEffectTarget target ) {
            return GetAllAffectedByCore( target, visibleStatusEffects );
        }

        private List< StatusEffectGeneric > GetAllAffectedByCore(
                IIsStatusEffectTarget target,
                IDictionary< StatusEffectGeneric, LinkedHashSet< IIsStatusEffectTarget >> dict ) {

            var ret = new List< StatusEffectGeneric >();

            foreach ( var pair in dict ) {
                // Uncached effects, whose sets are null, never count as affecting any target.
                if ( pair.Value != null && pair.Value.Contains( target ) ) {
                    ret.Add( pair.Key );
                }
            }

            return ret;
        }

        #endregion

        #endregion

    }
}
