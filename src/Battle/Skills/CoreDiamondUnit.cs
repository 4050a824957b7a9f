/*
 * Assembles a diamond-area skill from four inspector-assigned parts, each returned by its getter:
 * a diamond shape, a unit target, a per-unit logic and a diamond visual. Only the visual is typed
 * against the diamond-specific shape response; the target and logic see the plain ShapeResponse,
 * so any UnitTarget or PerUnitLogic can be plugged in.
 */
using Belretec.Common.Enum;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class CoreDiamondUnit : Core<ShapeResponse<DiamondShape.DiamondShapeShape>, ShapeResponse, TargetResponse<List<Unit>>, ShapeResponse, TargetResponse<List<Unit>>, PerUnitLogic.PerUnitLogicResponse, ShapeResponse<DiamondShape.DiamondShapeShape>, PerUnitLogic.PerUnitLogicResponse>
    {
        public DiamondShape shape;
        public UnitTarget target;
        public PerUnitLogic logic;
        public DiamondVisual visual;

        public override Shape<ShapeResponse<DiamondShape.DiamondShapeShape>> GetShape()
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

        public override Visual<ShapeResponse<DiamondShape.DiamondShapeShape>, PerUnitLogic.PerUnitLogicResponse> GetVisual()
        {
            return visual;
        }

        protected override List<Unit> GetTargetedUnits(TargetResponse<List<Unit>> targetResponse)
        {
            // Returns the target's own list, not a copy.
            return targetResponse.target;
        }
    }
}
