/*
 * Wires an all-squares shape, a unit target, a per-unit logic and a per-unit visual into a skill
 * acting on individually targeted units. All stages share the plain ShapeResponse, and no
 * captain-to-unit mapping is needed.
 */
using Belretec.Common.Enum;
using Belretec;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class CoreIndividualUnit : Core<ShapeResponse, ShapeResponse, TargetResponse<List<Unit>>, ShapeResponse, TargetResponse<List<Unit>>, PerUnitLogic.PerUnitLogicResponse, ShapeResponse, PerUnitLogic.PerUnitLogicResponse>
    {
        public AllSquaresShape shape;
        public UnitTarget target;
        public PerUnitLogic logic;
        public PerUnitVisual visual;

        public override Shape<ShapeResponse> GetShape()
        {
            return shape;
        }

        public override Target<ShapeResponse, TargetResponse<List<Unit>>> GetTarget()
        {
            return target;
        }

        public override Logic<ShapeResponse, TargetResponse<List<Unit>>, PerUnitLogic.PerUnitLogicResponse> GetLogic()
        {
            return logic;
        }

        public override Visual<ShapeResponse, PerUnitLogic.PerUnitLogicResponse> GetVisual()
        {
            return visual;
        }

        protected override List<Unit> GetTargetedUnits(TargetResponse<List<Unit>> targetResponse)
        {
            // Unit targets need no conversion: the target's list is handed back as the targeted
            // units.
            return targetResponse.target;
        }
    }
}
