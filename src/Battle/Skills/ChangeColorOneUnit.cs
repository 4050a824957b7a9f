/*
 * Gives a unit a random colour from its owner's camp at once, but defers the visible repaint to a
 * single animation that ends right after repainting; it has no end visual.
 */
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class ChangeColorOneUnit : OneUnitLogic
    {
        public override OneUnitLogicResponse Logic(Unit u)
        {
            u.Color = u.Owner.camp.GetRandomColor();
            var newColor = u.Color;

            return new OneUnitLogicResponse(new AnimationBlockLibrary.SingleAnimation(callback => { u.UpdateVisibleColor(newColor); callback(); }), _ => { });
        }
    }
}
