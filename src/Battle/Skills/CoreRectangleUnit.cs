/*
 * Assembles a rectangle-area skill from an assigned rectangle shape, unit target, per-unit logic
 * and rectangle visual, one returned by each getter. The rectangle-specific shape response flows
 * only to the visual. The target and logic are typed on the base ShapeResponse and a list of
 * units, so the per-unit logic's response feeds the visual directly.
 */
using Belretec.Common.Enum;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class CoreRectangleUnit : Core<ShapeResponse<RectangleShape.RectangleShapeShape>, ShapeResponse, TargetResponse<List<Unit>>, ShapeResponse, TargetResponse<List<Unit>>, PerUnitLogic.PerUnitLogicResponse, ShapeResponse<RectangleShape.RectangleShapeShape>, PerUnitLogic.PerUnitLogicResponse>
    {
        public RectangleShape shape;
        public UnitTarget target;
        public PerUnitLogic logic;
        public RectangleVisual visual;

        public override Shape<ShapeResponse<RectangleShape.RectangleShapeShape>> GetShape()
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

        public override Visual<ShapeResponse<RectangleShape.RectangleShapeShape>, PerUnitLogic.PerUnitLogicResponse> GetVisual()
        {
            return visual;
        }

        protected override List<Unit> GetTargetedUnits(TargetResponse<List<Unit>> targetResponse)
        {
            // Returns the target's list itself, so the targeted units are exactly those the target
            // produced.
            return targetResponse.target;
        }
    }
}
