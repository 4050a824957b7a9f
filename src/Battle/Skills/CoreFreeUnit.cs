/*
 * Assembles a free-shape skill from four assigned parts returned by its getters: a free shape, a
 * unit target, a per-unit logic and a free visual. The free-shape response type reaches only the
 * visual; the target and logic work on the base ShapeResponse and a list of units.
 */
using Belretec.Common.Enum;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class CoreFreeUnit : Core<ShapeResponse<FreeShape.FreeShapeShape>, ShapeResponse, TargetResponse<List<Unit>>, ShapeResponse, TargetResponse<List<Unit>>, PerUnitLogic.PerUnitLogicResponse, ShapeResponse<FreeShape.FreeShapeShape>, PerUnitLogic.PerUnitLogicResponse>
    {
        public FreeShape shape;
        public UnitTarget target;
        public PerUnitLogic logic;
        public FreeVisual visual;

        public override Shape<ShapeResponse<FreeShape.FreeShapeShape>> GetShape()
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

        public override Visual<ShapeResponse<FreeShape.FreeShapeShape>, PerUnitLogic.PerUnitLogicResponse> GetVisual()
        {
            return visual;
        }

        protected override List<Unit> GetTargetedUnits(TargetResponse<List<Unit>> targetResponse)
        {
            // The targeted units are exactly the target's list, returned without copying.
            return targetResponse.target;
        }
    }
}
