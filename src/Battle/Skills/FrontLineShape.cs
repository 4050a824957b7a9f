/*
 * Picks up to depth squares in every column, starting at the front row ColFront reports for the
 * caster's side, the opponent's side or both. The walk goes down for the left player and up for
 * the right.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class FrontLineShape : Shape<ShapeResponse>
    {
        public enum Side { Both, Caster, Opponent }

        public Side side;
        public int depth;
        public override ShapeResponse GetShape()
        {
            ShapeResponse response = new ShapeResponse();
            for (int i = 0; i < caster.Field.Width; i++)
            {
                if (side == Side.Both || side == Side.Caster)
                    AddSquares(i, caster.Player, depth, response.squares);
                if (side == Side.Both || side == Side.Opponent)
                    AddSquares(i, caster.Player.OtherPlayer, depth, response.squares);

            }
            return response;
        }
        private void AddSquares(int x, Player player, int depth, List<Square> ret)
        {
            int y = caster.Field.ColFront(x, player);
            // When ColFront returns int.MinValue, the column is treated as having no front for
            // this player and adds nothing.
            if (y == int.MinValue)
                return;
            for (int i = 0; i < depth; i++)
            {
                // The walk stops at the first position with no normal square, so a column may add
                // fewer than depth squares.
                var normalSquare = caster.Field.GetNormalSquare(x, y);
                if (normalSquare != null)
                    ret.Add(normalSquare);
                else
                    break;

                if (player == Singletons.players.LeftPlayer)
                    y -= 1;
                else
                    y += 1;
            }
        }
        public override bool CasterIsPivot
        {
            get { return false; }
        }
        public override List<Square> GetSquaresInverse(Square target)
        {
            // The target is tested against the current shape only: every normal square if it is
            // inside, none otherwise.
            bool isRelevant = GetShape().squares.Contains(target);
            return isRelevant ? caster.Field.AllNormalSquares : new List<Square>();
        }
    }
}
