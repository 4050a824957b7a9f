/*
 * Builds a row skill against units by wiring a row shape, a unit target, a per-unit logic and a
 * row visual. Only the visual is typed on the row-specific shape response. It matches the captain
 * row skill but has no captain-to-unit mapping.
 */
using Belretec.Common.Enum;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class CoreRowUnit : Core<ShapeResponse<RowShape.RowShapeShape>, ShapeResponse, TargetResponse<List<Unit>>, ShapeResponse, TargetResponse<List<Unit>>, PerUnitLogic.PerUnitLogicResponse, ShapeResponse<RowShape.RowShapeShape>, PerUnitLogic.PerUnitLogicResponse>
    {
        public RowShape shape;
        public UnitTarget target;
        public PerUnitLogic logic;
        public RowVisual visual;

        public override Shape<ShapeResponse<RowShape.RowShapeShape>> GetShape()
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

        public override Visual<ShapeResponse<RowShape.RowShapeShape>, PerUnitLogic.PerUnitLogicResponse> GetVisual()
        {
            return visual;
        }

        protected override List<Unit> GetTargetedUnits(TargetResponse<List<Unit>> targetResponse)
        {
            // Unit targets already are units, so the target's list is returned as it is, without a
            // copy.
            return targetResponse.target;
        }
    }
}
