/*
 * Turns the columns of a column shape into a push of each column's front. Each push is signed
 * positive for the left player and negative for the right. The column-to-amount map goes to the
 * main loop and is wrapped as one sequential animation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class PushLogic : LogicByL<ShapeResponse<ColumnShape.ColumnShapeShape>, TargetResponse, AnimationBlockLibrary.AnimationBlock>,
        ISetPush
    {
        public enum Pusher { Caster, Opponent }
        public bool onlyToCenter;
        public Pusher pusher;
        public int pushAmount = 1;

        /// <summary>
        /// Replaces pushAmount for every later ApplyLogic call.
        /// </summary>
        public void SetPushedRowCount(int c)
        {
            pushAmount = c;
        }

        public override LogicResponse<AnimationBlockLibrary.AnimationBlock>
            ApplyLogic(TargetResponse target, ShapeResponse<ColumnShape.ColumnShapeShape> shapeResponse)
        {
            Player player = pusher == Pusher.Caster ? caster.Player : caster.Player.OtherPlayer;
            // A column listed twice in the shape makes Dictionary.Add throw.
            Dictionary<int, int> dict = new Dictionary<int, int>();
            for (int i = 0; i < shapeResponse.shape.columns.Count; i++)
            {
                // With onlyToCenter, columns already past the middle are skipped and the amount is
                // capped so the front stops at the middle. Height 6, front 0, push 5 gives min(5,
                // 2) = 2, ending at row 2. A right front at 5 gets -min(5, 2) = -2, ending at row
                // 3.
                if (!onlyToCenter || !IsPastCenter(player, shapeResponse.shape.columns[i]))
                {
                    if (!onlyToCenter)
                        dict.Add(shapeResponse.shape.columns[i], player == Singletons.players.LeftPlayer ? pushAmount : -1 * pushAmount);
                    else if (player == Singletons.players.LeftPlayer)
                        dict.Add(shapeResponse.shape.columns[i], Mathf.Min(pushAmount, caster.Field.Height / 2 - 1 -
                                caster.Field.ColFront(shapeResponse.shape.columns[i], Singletons.players.LeftPlayer)));
                    else
                        dict.Add(shapeResponse.shape.columns[i], -1 * Mathf.Min(pushAmount, caster.Field.ColFront(shapeResponse.shape.columns[i], Singletons.players.RightPlayer) - caster.Field.Height / 2));
                }
            }

            var collection = new AnimationBlockLibrary.SequentialAnimationCollection();
            collection.Add(Singletons.mainLoop.PushForwardColumns(dict));

            return new LogicResponse<AnimationBlockLibrary.AnimationBlock>() { logic = collection };
        }
        private bool IsPastCenter(Player pusher, int column)
        {
            if (pusher == Singletons.players.LeftPlayer && caster.Field.ColFront(column, pusher) >= caster.Field.Height / 2)
                return true;
            if (pusher == Singletons.players.RightPlayer && caster.Field.ColFront(column, pusher) <= caster.Field.Height / 2 - 1)
                return true;
            return false;
        }
    }
}
