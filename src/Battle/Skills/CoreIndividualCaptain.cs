/*
 * Wires an all-squares shape, a captain target, a per-captain logic and a per-unit visual into a
 * skill acting on individually chosen captains. The per-captain logic already reports its results
 * keyed by each captain's unit, so the visual is the same per-unit one used for unit skills.
 */
using Belretec.Common.Enum;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class CoreIndividualCaptain : Core<ShapeResponse, ShapeResponse, TargetResponse<List<Captain>>, ShapeResponse, TargetResponse<List<Captain>>, PerUnitLogic.PerUnitLogicResponse, ShapeResponse, PerUnitLogic.PerUnitLogicResponse>
    {
        public AllSquaresShape shape;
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
            // Maps captains to their units one to one, keeping order; for example captains [A, B]
            // give [A.Unit, B.Unit].
            var targetedUnits = new List<Unit> { };
            foreach (var captain in targetResponse.target)
            {
                targetedUnits.Add(captain.Unit);
            }

            return targetedUnits;
        }
    }
}
