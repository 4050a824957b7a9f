/*
 * Assembles a row skill against captains from a row shape, a captain target, a per-captain logic
 * and a row visual. The visual receives the row-specific shape response. The logic yields a
 * per-unit response, so the targeted captains are converted to units below.
 */
using System.Collections.Generic;
using UnityEngine;
using Belretec.Common.Enum;

namespace Belretec.Battle.Skills
{
    public class CoreRowCaptain : Core<ShapeResponse<RowShape.RowShapeShape>, ShapeResponse, TargetResponse<List<Captain>>, ShapeResponse, TargetResponse<List<Captain>>, PerUnitLogic.PerUnitLogicResponse, ShapeResponse<RowShape.RowShapeShape>, PerUnitLogic.PerUnitLogicResponse>
    {
        public RowShape shape;
        public CaptainTarget target;
        public PerCaptainLogic logic;
        public RowVisual visual;

        public override Shape<ShapeResponse<RowShape.RowShapeShape>> GetShape()
        {
            return shape;
        }

        public override Target<ShapeResponse, TargetResponse<List<Captain>>> GetTarget()
        {
            return target;
        }

        public override Logic<ShapeResponse, TargetResponse<List<Captain>>, PerUnitLogic.PerUnitLogicResponse> GetLogic()
        {
            return logic;
        }

        public override Visual<ShapeResponse<RowShape.RowShapeShape>, PerUnitLogic.PerUnitLogicResponse> GetVisual()
        {
            return visual;
        }

        protected override List<Unit> GetTargetedUnits(TargetResponse<List<Captain>> targetResponse)
        {
            // Collects captain.Unit for each targeted captain in order; for example three captains
            // in the row give a three-unit list.
            var targetedUnits = new List<Unit> { };
            foreach (var captain in targetResponse.target)
            {
                targetedUnits.Add(captain.Unit);
            }

            return targetedUnits;
        }
    }
}
