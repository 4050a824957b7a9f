/*
 * Singleplayer controller that plays random board swaps. Each turn it queues one operation made of
 * randomMoveCount swaps, or a skip when forceAISkip is set.
 */
using UnityEngine;
using Belretec.Common.Enum;
using Belretec.Common;

namespace Belretec.Battle
{
    public class SingleplayerControllerRandom : SingleplayerController
    {
        public int randomMoveCount;

        /// <summary>
        /// Hides the base Create, instantiates this variant's prefab from Resources and returns its
        /// SingleplayerController component.
        /// </summary>
        new public static SingleplayerController Create()
        {
            var prefab = Resources.Load<GameObject>("Prefabs/Battle/Controller/SingleplayerControllerRandom");
            return GameObject.Instantiate(prefab).GetComponent<SingleplayerController>();
        }

        public override void CalculateAndEnqueOperation()
        {
            if (!forceAISkip) {
                PlayerOperation operations = new PlayerOperation();
                var             moves      = new PlayerOperation.OperationMove();
                operations.operations.Add(moves);
                for (int j = 0; j < randomMoveCount; j++) {
                    Square s = null, s2 = null;

                    // Keeps drawing random normal squares until one is owned by OpponentPlayer and
                    // so is its left neighbour. This keeps every swap inside that player's
                    // squares.
                    while (s == null || s.Owner != Singletons.players.OpponentPlayer) {
                        s = Singletons.field.AllNormalSquares.Random();
                        s2 = s.AtLeft;
                        if (s2 == null || s2.Owner != Singletons.players.OpponentPlayer) {
                            s = null;
                        }
                    }

                    moves.swaps.Add(new Unit.SwapMove(s.location, s2.location));
                }
                // All swaps go into one operation tied to previousHash. With randomMoveCount at 0,
                // the move list is sent empty.
                poller.EnqueueOperation(operations, currentTurn.previousHash);
            } else {
                poller.EnqueSkip(currentTurn.previousHash);
            }
        }
    }
}
