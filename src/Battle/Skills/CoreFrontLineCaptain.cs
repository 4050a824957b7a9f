/*
 * Wires a front-line shape, a captain target, a per-captain logic and a per-unit visual into one
 * skill. Every stage uses the plain ShapeResponse. Captain targets are turned into their units so
 * that the shared per-unit response and visual can handle them.
 */
using Belretec.Common.Enum;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class CoreFrontLineCaptain : Core<ShapeResponse, ShapeResponse, TargetResponse<List<Captain>>, ShapeResponse, TargetResponse<List<Captain>>, PerUnitLogic.PerUnitLogicResponse, ShapeResponse, PerUnitLogic.PerUnitLogicResponse>
    {
        public FrontLineShape shape;
        public CaptainTarget target;
        public PerCaptainLogic logic;
        public PerUnitVisual visual;

        public override Shape<ShapeResponse> GetShape()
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

        public override Visual<ShapeResponse, PerUnitLogic.PerUnitLogicResponse> GetVisual()
        {
            return visual;
        }

        protected override List<Unit> GetTargetedUnits(TargetResponse<List<Captain>> targetResponse)
        {
            // Builds a fresh list holding each captain's Unit in target order; an empty captain
            // list yields an empty unit list.
            var targetedUnits = new List<Unit> { };
            foreach (var captain in targetResponse.target)
            {
                targetedUnits.Add(captain.Unit);
            }

            return targetedUnits;
        }
    }
}
