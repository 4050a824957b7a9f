/*
 * Creates soldiers from the pool handler immediately and returns the animation that initialises
 * and then shows them. Pooling spawns soldiers with no square or owner, removes them logically at
 * once, and queues their physical removal after each one's init animation. All queued sequences
 * play in parallel.
 */
using System;
using System.Collections.Generic;
using Belretec.Battle.LogicalClone;
using UnityEngine;

namespace Belretec.Battle {
    public class UnitSpawner : MonoBehaviour, ILogicalCloneInitableGeneric, ILogicalCloneInitable<UnitSpawner> {

        /// <summary>
        /// The soldier exists as soon as this returns, but it is activated only when the returned
        /// block plays, after its Init animation.
        /// </summary>
        public Tuple< Soldier, AnimationBlockLibrary.AnimationBlock > SpawnSoldier( Singletons singletons, Square sq, Player owner, bool randomColor = true ) {
            var ret = new AnimationBlockLibrary.SequentialAnimationCollection();

            var soldier = Soldier.Create( singletons.poolHandler );

            ret.Add( soldier.Init( singletons, sq, owner, randomColor ) );

            ret.Add(
                    () => {
                        soldier.gameObject.SetActive( true );

                        return;
                    }
            );

            return Tuple.Create( soldier, ( AnimationBlockLibrary.AnimationBlock )ret );
        }

        public AnimationBlockLibrary.AnimationBlock PoolSoldiers( int number, Singletons singletons ) {
            var soldierPoolPairs = new List< Tuple< Soldier, AnimationBlockLibrary.AnimationBlock >>();

            for ( var i = 0; i < number; i++ ) {
                soldierPoolPairs.Add( SpawnSoldier( singletons, null, null, false ) );
            }

            var ret = new AnimationBlockLibrary.ParallelAnimationCollection();

            foreach ( var soldierPoolPair in soldierPoolPairs ) {
                // Logical removal happens right away, while physical removal waits until that
                // soldier's init animation has played. A number of zero or less gives an empty
                // parallel collection.
                soldierPoolPair.Item1.RemoveLogical();

                var sequence = new AnimationBlockLibrary.SequentialAnimationCollection();
                ret.Add( sequence );
                {
                    sequence.Add( soldierPoolPair.Item2 );
                }
                sequence.Add(
                        () => {
                            soldierPoolPair.Item1.RemovePhysical();

                            return;
                        }
                );
            }

            return ret;
        }

        #region Logical Clone

        /// <summary>
        /// Only the source-to-clone mapping is registered, because the spawner holds no state that
        /// needs copying or remapping.
        /// </summary>
        public void LogicalCloneInit( UnitSpawner source, Battle.LogicalClone.LogicalCloneManager cm ) {
            cm.RegisterObject( source, this );
        }

        public void UpdateLogicalCloneReferences( Battle.LogicalClone.LogicalCloneManager cm ) {
        }

        #endregion

    }
}
